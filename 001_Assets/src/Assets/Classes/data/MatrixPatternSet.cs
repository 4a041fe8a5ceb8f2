/*
 * Ordered collection of MatrixPattern objects that also tracks how many cells its smallest pattern
 * has. Patterns arrive either as raw PatternData, which gets wrapped, or as ready MatrixPattern
 * objects, and both routes update smallestPatternSize. DeepClone rebuilds the set through
 * addPattern, so the copy recomputes that size.
 */
using com.pellano.slingo.engine.game;
using System;

using System.Collections.Generic;

namespace com.pellano.slingo.data
{
    [Serializable]
    public class MatrixPatternSet: ICloneable
    {        
        protected List<MatrixPattern> matrixPatterns{ get; set; }

        /// <summary>
        /// 0 means no pattern has been added yet; each add keeps the minimum, so adding a 5-cell
        /// pattern and then a 3-cell one gives 3.
        /// </summary>
        public int smallestPatternSize;
        public MatrixPatternSet()
        {
            matrixPatterns = new List<MatrixPattern>();
        }

        /// <summary>
        /// Returns the live list; patterns added through it skip the smallestPatternSize update.
        /// </summary>
        public List<MatrixPattern> getPatterns()
        {
            return matrixPatterns;
        }

        public MatrixPattern GetPatternById(string id)
        {
            foreach (var pattern in matrixPatterns)
            {
                // The first pattern with a matching id is returned, or null if none matches.
                if (pattern.patternData.patternId == id)
                    return pattern;
            }

            return null;
        }

        public void addPattern(PatternData p)
        {
            var newPattern = new MatrixPattern(p);
            smallestPatternSize = smallestPatternSize != 0 ? Math.Min(smallestPatternSize, p.cellCoordinates.Count) : p.cellCoordinates.Count;
            matrixPatterns.Add(newPattern);
        }

        public void addPattern(MatrixPattern p)
        {
            smallestPatternSize = smallestPatternSize != 0 ? Math.Min(smallestPatternSize, p.patternData.cellCoordinates.Count) : p.patternData.cellCoordinates.Count;
            matrixPatterns.Add(p);
        }

        public void addPatterns(List<PatternData> patterns)
        {
            foreach (PatternData pattern in patterns)
            {
                addPattern(pattern);
            }
        }

        public void addPatterns(List<MatrixPattern> patterns)
        {
            foreach (MatrixPattern pattern in patterns)
            {
                addPattern(pattern);
            }
        }

        public object Clone()
        {
            return DeepClone();
        }

        public MatrixPatternSet DeepClone()
        {
            MatrixPatternSet returnObject = new MatrixPatternSet();

            foreach(MatrixPattern pattern in this.matrixPatterns)
            {
                returnObject.addPattern(pattern.DeepClone());
            }
            
            return returnObject;
        }
    }
}
