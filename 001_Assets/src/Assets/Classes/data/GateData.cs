/*
 * Serializable record of one gate: its id, region, premium and progress costs and its first and
 * last level ids, with a copy method.
 */
using System;

namespace com.pellano.slingo.data
{    
    [Serializable]
    public class GateData : ICloneable
    {        
        public string gateId;
                        
        public string region;

        public int premiumCost;
        public int progressCost;

        public string firstLevel;
        public string lastLevel;

        public GateData()
        {
        }
        
        public object Clone()
        {
            return DeepClone();
        }

        public GateData DeepClone()
        {
            // A memberwise copy is complete here because every field is a string or an int.
            GateData returnObject = (GateData)this.MemberwiseClone();

            return returnObject;        
        }
    }
}
