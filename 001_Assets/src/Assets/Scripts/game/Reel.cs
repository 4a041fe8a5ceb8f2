using com.pellano.slingo.data;
using static TelmeVan.Development.MCM.Tweaks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Debug = TelmeVan.Utils.Debug;

namespace com.pellano.slingo.engine.game
{
    public class Reel
    {
        protected ReelData reelData;

        [Bind(Description = "Dumps the spin weights statistics to the console.")]
        static private bool DumpSpinWeightStatistics;

        public Reel(ReelData r)
        {
            reelData = r;
        }

        /// <summary>
        /// With a single symbol set the set roll is skipped. Otherwise a set is picked by weight,
        /// then a symbol is picked by weight within it.
        /// </summary>
        public virtual SymbolData spin()
        {
            var symbolSets = this.reelData.getSymbolSets();

            SymbolSet symbolSet = symbolSets.Count <= 1 ? symbolSets.Keys.First() : rollWeightedDictionary(symbolSets);
            SymbolData symbol = rollWeightedDictionary(symbolSet.symbolWeights);

            return symbol;
        }

        /// <summary>
        /// Takes a dictionary of weighted items and randomizes them.
        /// This generalizes this function so we can use it for SymbolSet containers and SymbolData containers.
        /// </summary>
        protected T rollWeightedDictionary<T>(Dictionary<T, int> dict)
        {
            // get our random number
            System.Random rand = RandomProvider.GetThreadRandom();

            // go through every item in the list
            int totalWeight = 0;
            // If the weights total zero, Next returns 1 and no key reaches it, so the exception
            // below is thrown.
            int sum = dict.Values.Sum();

            // The roll lies in 1..sum, and the first key whose running total reaches it wins.
            // Weights {A:2, B:3} give A for rolls 1-2 and B for rolls 3-5.
            int randomRoll = rand.Next(1, sum + 1);

            // And determine the item selected based off of the single random roll value we have
            foreach (T key in dict.Keys)
            {
                // Zero-weight keys never raise the running total past the roll, so they are never
                // chosen.
                totalWeight += dict[key];
                if (totalWeight >= randomRoll)
                {
                    // The bound flag only gates logging; the selection is the same either way.
                    if (Reel.DumpSpinWeightStatistics == true)
                    {
                        Debug.Log($"Total Weight: {sum}, Roll: {randomRoll}, Selected: {key}, Weight: {dict[key]}");
                    }

                    return key;
                }
            }

            // Should never happen, if it does then the weights are probably wrong
            throw new Exception("Invalid weight encountered in Reel.rollWeightedDictionary. Total weight: " + sum + ", Roll: " + randomRoll);
        }
    }
}
