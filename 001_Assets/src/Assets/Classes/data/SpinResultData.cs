using System;
using System.Collections.Generic;
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.data
{
    /// <summary>
    /// The result of one spin: a symbol per reel (null for a reel that was not spun) and the cells the devilkin pests
    /// changed after the spin, keyed by pest id.
    /// </summary>
    [Serializable]
    public class SpinResultData : ICloneable
    {
        protected SymbolData[] reelResults;

        protected Dictionary<string, Cell> pestChanges;

        public SpinResultData(SymbolData[] reelResults)
        {
            this.reelResults = reelResults;
            pestChanges = new Dictionary<string, Cell>();
        }

        public SymbolData[] getReelResults()
        {
            return reelResults;
        }

        public Dictionary<string, Cell> getPestChanges()
        {
            return pestChanges;
        }

        public object Clone()
        {
            return DeepClone();
        }

        public SpinResultData DeepClone()
        {
            SymbolData[] results = new SymbolData[reelResults.Length];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = reelResults[i] != null ? reelResults[i].DeepClone() : null;
            }
            return new SpinResultData(results);
        }
    }
}
