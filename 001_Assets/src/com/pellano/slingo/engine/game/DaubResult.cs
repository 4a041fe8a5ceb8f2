/*
 * Holds the outcome of a daub: a result type, points split by source, counts of completed patterns
 * and slingos, and the pests removed.
 */
using System.Collections.Generic;

namespace com.pellano.slingo.engine.game
{
    public class DaubResult
    {
        /// <summary>
        /// Starts as DAUB_FAIL with zero points and counts and an empty pest list; the unset point
        /// properties stay 0.
        /// </summary>
        public DaubResult()
        {
            ResultType = DaubResultType.DAUB_FAIL;
            PointsForDaub = 0;
            NumPatternsCompleted = 0;
            NumSlingos = 0;
            PestsRemoved = new List<DevilkinPest>();
        }

        public DaubResultType ResultType { get; set; }
        public int PointsForDaub { get; set; }
        public int PointsForSlingo { get; set; }
        public int PointsForPattern { get; set; }
        public int PointsForPatternBonus { get; set; }
        public int BonusPoints { get; set; }

        public int NumPatternsCompleted { get; set; }
        public int NumSlingos { get; set; }

        public List<DevilkinPest> PestsRemoved { get; set; }
    }
}
