/*
 * Read-only outcome of a played level, with every value set once in the constructor.
 */
using System;

namespace com.pellano.slingo.data
{
    public class LevelResult: ICloneable
    {        
        public string Id { get; private set; }

        public int Ringos { get; private set; }

        public int Points { get; private set; }

        public bool Win { get; private set; }
        
        public bool PatternComplete { get; private set; }
        
        public bool FullCard { get; private set; }
        
        public int Slingos { get; private set; }

        public LevelResult(string id, int ringos, int points, bool patternComplete, bool fullCard, int slingos)
        {
            Id = id;
            Ringos = ringos;
            // Win is derived rather than passed in: any positive ringos count wins, so 0 ringos
            // gives Win false.
            Win = Ringos > 0;
            Points = points;
            PatternComplete = patternComplete;
            FullCard = fullCard;
            Slingos = slingos;
        }           

        public object Clone()
        {
            // A memberwise copy is complete because every member is a string, int or bool.
            LevelResult returnObject = (LevelResult)MemberwiseClone();            
            return returnObject;
        }
    }
}
