/*
 * Holds the point value of each ScoreType, filled by ConfigParser from the config's "Scores". The
 * named properties each read the indexer for one kind. DeepClone copies the dictionary, so a
 * clone's points can change without touching the original.
 */
using System;
using System.Collections.Generic;

namespace com.pellano.slingo.data
{
    /// <summary>
    /// The points the game gives, by ScoreType (the config's "Scores"); a kind not set is worth 0.
    /// </summary>
    [Serializable]
    public class ScoringData : ICloneable
    {
        protected Dictionary<ScoreType, int> points = new Dictionary<ScoreType, int>();

        public int this[ScoreType type]
        {
            get { return points.ContainsKey(type) ? points[type] : 0; }
            set { points[type] = value; }
        }

        public int DaubPoints { get { return this[ScoreType.DAUB]; } }

        public int SlingoPoints { get { return this[ScoreType.SLINGO]; } }

        public int PatternPoints { get { return this[ScoreType.PATTERN]; } }

        public int PatternBonusPoints { get { return this[ScoreType.PATTERN_BONUS]; } }

        public int FullCardPoints { get { return this[ScoreType.FULL_CARD]; } }

        public int CoinCollect { get { return this[ScoreType.COIN_COLLECT]; } }

        public int FreeSpinCollect { get { return this[ScoreType.FREE_SPIN_COLLECT]; } }

        public int BallExplodePoints { get { return this[ScoreType.BALL_EXPLODE]; } }

        public object Clone()
        {
            return DeepClone();
        }

        public ScoringData DeepClone()
        {
            // MemberwiseClone alone would leave both copies sharing one points dictionary.
            ScoringData returnObject = (ScoringData)MemberwiseClone();
            returnObject.points = new Dictionary<ScoreType, int>(points);
            return returnObject;
        }
    }
}
