/*
 * Holds the live state of one level being played: the level's configuration looked up by id, the
 * spins taken, the running score, extra-spin counters, star objectives and the devil coin loss
 * streak. Score flows through AddScore, which scales points by the frenzy meter and any active
 * point multiplier powerup, clamps the total at zero and raises an UpdateScoreEvent. The spins
 * left are the starting, extra and premium counts minus the number of recorded spins. Stars come
 * from comparing the score with the points thresholds in StarObjectives. SetFrenzyMeter must
 * attach a meter before AddScore can apply one.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.data;
using com.pellano.slingo.data.powerups;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.events;

namespace com.pellano.slingo.data
{    
    public class GameData
    {
        public string LevelId { get; set; }

        public MatrixData matrix { get; set; }

        public ReelSet reelSet { get; set; }

        public ReelSet bonusReelSet { get; set; }

        /// <summary>
        /// Appended to by addSpinResult; its length counts the spins taken and its last entry is
        /// the current spin.
        /// </summary>
        public List<SpinResultData> spins;

        public List<Powerup> powerups { get; set; }

        public List<ObjectiveData> LevelObjectives { get; set; }

        public List<RewardObjective> StarObjectives { get; set; }

        public LevelData LevelData;

        public MiniGameConfig MiniGameConfig { get; set; }

        public Dictionary<SymbolType, int> GameSymbolDefaultValues { get; set; }

        public ScoringData Scores { get; set; }

        /// <summary>
        /// Within this class only AddScore changes it, and that method never leaves it below zero.
        /// </summary>
        protected int currentScore;

        private bool gotExtraSpins;

        private bool nisIntroPlayed;

        private bool nisOutroPlayed;

        public int UnreportedCoinsGained;
        public int GoldGained;

        private int ownedExtraSpins;

        private int premiumSpins;

        /// <summary>
        /// Each constructor reads this once, so a later change affects only GameData built
        /// afterwards.
        /// </summary>
        public static int DefaultNumStartingSpins { get; set; } = 10;
        public int NumStartingSpins { get; set; }

        public int NumDevilkinPests { get; set; }

        public int DevilkinFlipFrequency { get; set; }

        public int BonusSpinsCount { get; set; }

        public bool ExitDaubStateNaturalOccured { get; set; }
        public int RewardedVideoSpinsEarned { get; set; }

        protected FrenzyMeterFacade FrenzyMeter{ get; set;}

        private int consecutiveDevilCoinLosses;

        public int SlingosEarned;


        public GameData(string levelId)
        {
            LevelId = levelId;
            // The level's configuration is fetched here by id, so ConfigManager must already hold
            // its config when a GameData is built.
            LevelData = ConfigManager.Instance.Config.getLevelDataById(levelId);
            spins = new List<SpinResultData>();
            powerups = new List<Powerup>();
            LevelObjectives = new List<ObjectiveData>();
            StarObjectives = new List<RewardObjective>();
            MiniGameConfig = null;
            GameSymbolDefaultValues = new Dictionary<SymbolType, int>();
            NumStartingSpins = DefaultNumStartingSpins;
            NumDevilkinPests = 0;
            ExitDaubStateNaturalOccured = false;
        }

        public int GetCurrentScore()
        {
            return currentScore;
        }

        /// <summary>
        /// Add the current score with a multiplier from frenzy or any other
        /// active special powerups
        /// </summary>
        public int AddScore(int score, bool applyFrenzyMeter, bool applyPowerups)
        {            
            // Example: a score of 100 with a frenzy multiplier of 1.5 gives 150, which is the
            // amount the frenzy meter receives; an active point multiplier of 2 then makes it 300
            // before it is added to the total.
            var actualScore = score;
            
            if (applyFrenzyMeter && FrenzyMeter != null)
            {
               float multiplier = FrenzyMeter.GetMultiplier();
                // When the multiplier is exactly 1 the multiply is skipped, so the int score is
                // kept exactly rather than passed through float math.
                if(multiplier != 1)
                {
                    // Math.Round rounds halves to even, so 0.5 times 5 = 2.5 becomes 2.
                    actualScore = (int)Math.Round((multiplier * actualScore));
                }

                // The meter receives the frenzy-scaled amount, before any powerup multiplier is
                // applied.
                FrenzyMeter.AddPoints(actualScore);                
            }
                
            
            if (applyPowerups)
            {
                var ptPowerup = (PointMultiplier)SlingoKingdom.instance.powerupManager.GetActivePowerup(PowerupType.PUP_POINT_MULTIPLIER);

                if (ptPowerup != null)
                {
                    actualScore = actualScore * (int)ptPowerup.Value;
                }
            }

            currentScore += actualScore;

            // A negative score can lower the total, but the clamp stops it at 0; the returned and
            // dispatched delta is still the unclamped actualScore.
            currentScore = Math.Max(currentScore, 0);
                                            
            EventDispatcher.TriggerEvent(new UpdateScoreEvent(currentScore, actualScore));
           
            return actualScore;
        }

        public void SetFrenzyMeter(FrenzyMeterFacade fm)
        {
            FrenzyMeter = fm;
        }
        
        public FrenzyMeterFacade GetFrenzyMeter()
        {
            return FrenzyMeter;
        }

        public int getSpinCount()
        {
            return spins.Count;
        }

        public void addSpinResult(SpinResultData spinResult)
        {
            spins.Add(spinResult);
        }

        public int GetNumExtraSpins()
        {
            return ownedExtraSpins;
        }

        public int GetNumPremiumSpins()
        {
            return premiumSpins;
        }

        public bool HasExtraSpins()
        {
            return gotExtraSpins;
        }

        public int GetNumSpinsOptionA()
        {
            return 4;
        }

        public int GetNumSpinsOptionB()
        {
            return 10;
        }

        public void AddExtraSpins(int numExtraSpins, SpinType spinType)
        {
            // EXTRA_PREMIUM adds to premiumSpins, REGULAR raises NumStartingSpins, and EXTRA_COIN
            // or any other type falls through to ownedExtraSpins.
            switch(spinType)
            {
                    // add extra spins from premium boards
                case SpinType.EXTRA_PREMIUM:
                    premiumSpins += numExtraSpins;
                    break;                    
                case SpinType.REGULAR:
                    NumStartingSpins += numExtraSpins;
                    break;
                case SpinType.EXTRA_COIN:                    
                    // spin adding with Coins
                default:
                    ownedExtraSpins += numExtraSpins;
                    break;
            }
                        

            // Set for every spin type, REGULAR included, and never cleared within this class.
            gotExtraSpins = true;
        }

        public int GetRemainingSpinsCount()
        {
            return GetRemainingSpinsCount(getSpinCount());
        }

        public int GetRemainingSpinsCount(int numSpinsTaken)
        {
            // Example: 10 starting + 2 extra + 1 premium with 5 spins taken gives 8; nothing
            // clamps the result at zero.
            return NumStartingSpins + ownedExtraSpins + premiumSpins - numSpinsTaken;
        }

        public SpinResultData GetCurrentSpinResult()
        {
            // Returns the most recently added spin, or null before the first spin.
            return spins.Count <= 0 ? null : spins[spins.Count - 1];
        }

        public int[] GetStarPointThresholds()
        {
            var thresholds = new List<int>();
            foreach (RewardObjective star in StarObjectives)
            {
                // Only POINTS objectives contribute, in StarObjectives order; other objective
                // types are skipped.
                if (star.Objective.Type == ObjectiveType.POINTS)
                    thresholds.Add(((PointsObjectiveData) star.Objective).Score);
            }

            return thresholds.ToArray();
        }

        public int GetStarsEarned()
        {
            var thresholds = GetStarPointThresholds();
            // Scans from the last threshold down and returns the 1-based index of the first one
            // met, so with thresholds 1000, 5000, 10000 and a score of 6000 it returns 2; no
            // thresholds, or none met, gives 0.
            for (int i=thresholds.Length;i>0;i--)
            {
                if (currentScore >= thresholds[i-1])
                    return i;
            }
            return 0;
        }

        public bool hasPlayedIntroNIS
        {
            get { return nisIntroPlayed; }
            set { nisIntroPlayed = value; }
        }

        public bool hasPlayedOutroNIS
        {
            get { return nisOutroPlayed; }
            set { nisOutroPlayed = value; }
        }

        public void WonDevilCoinGame()
        {
            consecutiveDevilCoinLosses = 0;
        }

        public void LostDevilCoinGame()
        {
            consecutiveDevilCoinLosses++;
        }

        public int GetConsecutiveDevilCoinGameLosses()
        {
            return consecutiveDevilCoinLosses;
        }

        public int GetGameDefaultSymbolValue(SymbolType type)
        {
            // A symbol type with no configured value gets 1.
            return GameSymbolDefaultValues.ContainsKey(type) ? GameSymbolDefaultValues[type] : 1;
        }
    }
}
