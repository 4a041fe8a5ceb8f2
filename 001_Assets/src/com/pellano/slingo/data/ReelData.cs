/*
 * Stores a reel as a dictionary from SymbolSet to an int weight. DeepClone clones each set and
 * keeps its weight, and GetUsedSymbolTypes collects the distinct symbol types across all sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.pellano.slingo.engine.game;
using UnityEngine;

namespace com.pellano.slingo.data
{
	[Serializable]
	public class ReelData : ICloneable
	{
		protected Dictionary<SymbolSet, int> symbolSets = new Dictionary<SymbolSet, int>();

		/// <summary>
		/// Dictionary.Add throws ArgumentException if an equal set is already present.
		/// </summary>
		public void addSymbolSet(SymbolSet ss, int weight){
			symbolSets.Add(ss, weight);
		}

		/// <summary>
		/// Returns the live dictionary, not a copy.
		/// </summary>
		public Dictionary<SymbolSet, int> getSymbolSets(){
			return symbolSets;
		}

		public object Clone(){
			return DeepClone();
		}
		public ReelData DeepClone(){
			ReelData reelDataClone = new ReelData();
			foreach(var key in symbolSets.Keys)
			{
				reelDataClone.addSymbolSet(key.DeepClone(),symbolSets[key]);
			}
			return reelDataClone;
		}

        /// <summary>
        /// Keeps first-seen order and drops repeats with a linear Contains check, so sets yielding
        /// [A,B] and [B,C] give [A,B,C].
        /// </summary>
        public List<SymbolType> GetUsedSymbolTypes()
        {
            var usedSymbolTypes = new List<SymbolType>();
            foreach (var symbolSet in symbolSets.Keys)
            {
                var symbolTypesInSet = symbolSet.GetUsedSymbolTypes();
                foreach (var symbolType in symbolTypesInSet.Where(symbolType => !usedSymbolTypes.Contains(symbolType)))
                {
                    usedSymbolTypes.Add(symbolType);
                }
            }
            return usedSymbolTypes;
        }
	}
}
