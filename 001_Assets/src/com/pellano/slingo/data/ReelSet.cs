/*
 * Groups an ordered list of ReelData into a set that can deep clone itself and report the distinct
 * symbol types used by any reel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.pellano.slingo.engine.game;
using UnityEngine;

namespace com.pellano.slingo.data{
	[Serializable]
	public class ReelSet : ICloneable {
		public List<ReelData> reels { get; set; }
		
		public ReelSet() {
			reels = new List<ReelData>();
		}
		public object Clone(){
			return DeepClone();
		}
		public ReelSet DeepClone(){
			// MemberwiseClone copies every field, then reels is replaced with a new list of
			// deep-cloned reels, so the clone shares no ReelData with the original.
			ReelSet reelSetClone = (ReelSet)this.MemberwiseClone();
			//Deep clones list of reels
			reelSetClone.reels = new List<ReelData>();
			foreach(ReelData reelData in reels)
			{
				reelSetClone.reels.Add(reelData.DeepClone());
			}
			return reelSetClone;
		}

        /// <summary>
        /// Merges each reel's types in reel order and skips repeats, so reels using [A,B] and [B,C]
        /// give [A,B,C].
        /// </summary>
        public List<SymbolType> GetUsedSymbolTypes()
        {
            var usedSymbolTypes = new List<SymbolType>();
            foreach (var reelData in reels)
            {
                var symbolTypesInSet = reelData.GetUsedSymbolTypes();
                foreach (var symbolType in symbolTypesInSet.Where(symbolType => !usedSymbolTypes.Contains(symbolType)))
                {
                    usedSymbolTypes.Add(symbolType);
                }
            }
            return usedSymbolTypes;
        }
	}
}
