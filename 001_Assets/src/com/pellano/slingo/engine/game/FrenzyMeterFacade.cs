/*
 * Wraps a FrenzyMeter to add pause and freeze gating on depletion and a per-multiplier table of
 * depletion delays. Reads and point additions pass straight to the meter; only DepleteMeter checks
 * the flags.
 */
namespace com.pellano.slingo.engine.game
{
    public class FrenzyMeterFacade
    {
        protected FrenzyMeter meter;
        protected bool isPaused;
        protected bool isFrozen;
        /// <summary>
        /// Indexed by multiplier index, so index 2 gives 0.8; an index above 4 would be out of
        /// range.
        /// </summary>
        protected float[] delays = new float[] { 1.0f, 0.9f, 0.8f, 0.7f, 0.6f };


        public FrenzyMeterFacade(FrenzyMeter meter)
        {
            this.meter = meter;
        }

        public int[] GetMultiplierThresholdPoints()
        {
            return meter.GetMultiplierThresholdPoints();
        }

        public float GetDepleteDelay()
        {
            return delays[GetMultiplierIndex()];
        }

        public float GetMultiplier()
        {
            return meter.GetMultiplier();
        }

        public int GetMultiplierIndex()
        {
            return meter.GetMultiplierIndex();
        }

        public float GetFillPercentage()
        {
            return meter.GetFillPercentage();
        }

        public void AddPoints(int points)
        {
          
                // Not gated by pause or freeze, so points are added even while depletion is
                // blocked.
                meter.AddPoints(points);

        }

        /// <summary>
        /// Returns true only when the meter is neither paused nor frozen and a depletion step
        /// actually ran.
        /// </summary>
        public bool DepleteMeter()
        {
            if (!IsPaused() && !IsFrozen())
            {
                meter.Deplete();
                return true;
            }

            return false;
        }

        public void ResetMeter()
        {
            meter.Reset();
        }

        public void PauseMeter(bool pause)
        {
            isPaused = pause;
        }

        public void FreezeMeter(bool freeze)
        {
            isFrozen = freeze;
        }

        public bool IsPaused()
        {
            return isPaused;
        }

        public bool IsFrozen()
        {
            return isFrozen;
        }

        /// <summary>
        /// Adds the last threshold value, which FrenzyMeter also uses as its cap, so the meter ends
        /// full at its top multiplier index.
        /// </summary>
        public void AddPointsForFrenzyMode()
        {
            int[] values = meter.GetMultiplierThresholdPoints();
            meter.AddPoints(values[values.Length-1]);
        }
    }
}
