/*
 * Serializable configuration of one level: identity and display text, matrix and reel sets,
 * available mini games, powerups, objectives, star rewards, devilkin settings and tutorial data.
 * The constructor creates empty reel sets and lists but leaves matrix and the tutorial members
 * null. DeepClone produces a copy whose matrix, reels, powerups, objectives, stars and mini game
 * list can be changed without touching the source.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.engine.game;

namespace com.pellano.slingo.data
{
    [Serializable]    
    public class LevelData: ICloneable
    {
        public string levelId { get; set; }

        public int levelType { get; set; }
        
        public string themeId { get; set; }

        public string title { get; set; }

        public string subTitle { get; set; }
        
        public string description { get; set; }

        public MatrixData matrix { get; set; }

        public ReelSet reels { get; set; }

        public ReelSet goldReels { get; set; }

        public ReelSet bonusReels { get; set; }

        public List<MiniGameType> AvailableMiniGames { get; set; }

        public List<Powerup> powerups { get; set; }

        public List<ObjectiveData> Objectives { get; set; }

        public List<RewardObjective> Stars { get; set; }

        public int NumDevilkinPests { get; set; }

        public int DevilkinFlipFrequency { get; set; }

        public List<TutorialData> Tutorials { get; set; }

        public CellSet TutorialMatrix { get; set; }

        public List<SpinResultData> TutorialSpinResults { get; set; }

        public List<SpinResultData> TutorialGoldSpinResults { get; set; }

        public LevelData()
        {
            powerups = new List<Powerup>();
            reels = new ReelSet();
            goldReels = new ReelSet();
            bonusReels = new ReelSet();
            Objectives = new List<ObjectiveData>();
            Stars = new List<RewardObjective>();
            AvailableMiniGames = new List<MiniGameType>();
            NumDevilkinPests = 0;
            DevilkinFlipFrequency = 0;
        }

        public object Clone()
        {
            return DeepClone();
        }

        /// <summary>
        /// The matrix and reel sets are cloned only when non-null, but the four lists are iterated
        /// directly, so they must not be null.
        /// </summary>
        public LevelData DeepClone()
        {
            // Members not rebuilt below, such as Tutorials, TutorialMatrix and the two tutorial
            // spin lists, stay shared with the source after this memberwise copy.
            var returnObject = (LevelData)MemberwiseClone();

            if (matrix != null)
                returnObject.matrix = matrix.DeepClone();

            if (reels != null)
                returnObject.reels = reels.DeepClone();

            if (goldReels != null)
                returnObject.goldReels = goldReels.DeepClone();

            if (bonusReels != null)
                returnObject.bonusReels = bonusReels.DeepClone();

            returnObject.powerups = new List<Powerup>();
            foreach(var powerup in this.powerups)
            {
                returnObject.powerups.Add(powerup.DeepClone());
            }

            returnObject.Objectives = new List<ObjectiveData>();
            foreach (var objective in Objectives)
                returnObject.Objectives.Add(objective.DeepClone());

            returnObject.Stars = new List<RewardObjective>();
            foreach (var star in Stars)
                returnObject.Stars.Add(star.DeepClone());

            returnObject.AvailableMiniGames = new List<MiniGameType>();
            // Mini game types are enum values, so copying them into a new list is enough.
            foreach (var minigame in AvailableMiniGames)
                returnObject.AvailableMiniGames.Add(minigame);

            return returnObject;
        }
    }
}
