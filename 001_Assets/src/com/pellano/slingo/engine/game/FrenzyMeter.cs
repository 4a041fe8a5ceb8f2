using System;


namespace com.pellano.slingo.engine.game
{
  /// <summary>
  /// Thresholds must be ascending and non-empty. The last threshold is the point cap, and
  /// depleteRates needs an entry for every threshold index.
  /// </summary>
  public class FrenzyMeter
    {
        protected int points;
        protected float[] multipliers;
        // The array that is member of the object matches the array in a LevelData object
        protected float[] depleteRates;
        protected int[] multiplierThresholdPoints;
        protected int currentThresholdIndex;
        private int maxPoints;

        public FrenzyMeter(int[] multiplierThresholds, float[] multipliers, float[] depleteRates)
        {
            multiplierThresholdPoints = multiplierThresholds;
            this.multipliers = multipliers;
            this.depleteRates = depleteRates;
            maxPoints = multiplierThresholdPoints[multiplierThresholdPoints.Length-1];
        }

        public void Reset()
        {
            points = 0;
            currentThresholdIndex = 0;

        }
        

        public void AddPoints(int points)
        {
            this.points += points;
            // Points are capped at the last threshold, for example 350 with thresholds
            // {100,200,300} becomes 300.
            this.points = Math.Min(this.points, maxPoints);
            
            int tempIndex = CalculateCurrentThresholdIndex();

            currentThresholdIndex = tempIndex;
            
        }

        public void Deplete()
        {
            int valueForThreshold = 1;

            if (multiplierThresholdPoints != null && currentThresholdIndex < multiplierThresholdPoints.Length)
            {
                valueForThreshold = multiplierThresholdPoints[currentThresholdIndex];
                if (currentThresholdIndex > 0)
                {
                    // Subtracting the previous multiplier threshold allows us to calculate
                    // how much more the Omnimeter callbacks really add. 
                    // Ex: If the next multiplier threshold is x2 (200) and previous x1 (100),
                    //     the the depleteRate for x1 will actually cause the callback to allow 
                    //     the frenzy meter to deplete until it reaches 100 instead of 200.
                    valueForThreshold -= multiplierThresholdPoints[currentThresholdIndex - 1];
                }
            }
            // The decrement is the current band width times its rate, and at least 1. For example,
            // thresholds 100 and 200 at index 1 with rate 0.05 give (200-100)*0.05 = 5.
            int decrement = Math.Max((int)Math.Round(valueForThreshold * GetDepleteRate()), 1);

            points = Math.Max(0, points - decrement);
            int tempIndex = CalculateCurrentThresholdIndex();
            currentThresholdIndex = tempIndex;
        }

        /// <summary>
        /// This finds the first index whose threshold is above the points. At the cap the loop ends
        /// on the last index. With {100,200,300}, 150 gives 1 and 300 gives 2.
        /// </summary>
        private int CalculateCurrentThresholdIndex()
        {
            int tempIndex = 0;
            for (int i = 0; i < multiplierThresholdPoints.Length; i++)
            {
                tempIndex = i;
                if (points < multiplierThresholdPoints[tempIndex])
                    break;
            }
            return tempIndex;
        }

        public float GetMultiplier()
        {
            // When there are fewer multipliers than threshold indexes, the multiplier falls back
            // to 1.
            if (multipliers != null && currentThresholdIndex < multipliers.Length)
                return multipliers[currentThresholdIndex];
            else
                return 1.0f;
        }

        public int GetMultiplierIndex()
        {
            return currentThresholdIndex;
        }

        /// <summary>
        /// This divides by the second-to-last threshold, so the result can exceed 1: with
        /// {100,200,300}, 300 points gives 1.5.
        /// </summary>
        public float GetFillPercentage()
        {
            int maxValueIndexForPercentage = Math.Max(0, multiplierThresholdPoints.Length - 2);
            return (float)points / multiplierThresholdPoints[maxValueIndexForPercentage];
        }

        public int[] GetMultiplierThresholdPoints()
        {
            return multiplierThresholdPoints;
        }
        
        protected float GetDepleteRate()
        {
            return depleteRates[currentThresholdIndex];
        }
    }
}
