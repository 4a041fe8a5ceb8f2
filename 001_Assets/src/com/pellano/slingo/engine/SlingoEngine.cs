/*
 * Turns level definitions from a SlingoConfig into game objects. Each path builds a GameData by
 * deep-cloning the level's matrix, reels, objectives and star rewards, plus the config's mini-game
 * settings and scores. It then hands that data to SlingoGameFactory, which picks the game class
 * from the matrix type; the challenge path builds a SlingoGameCharsChallenge directly instead.
 * Because the game works on clones, changes to those cloned parts during play leave the config's
 * level data untouched.
 */
using System.Collections.Generic;
using com.pellano.slingo.data;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.log;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.engine.game.classic;

namespace com.pellano.slingo.engine
{
    /**
    This class is the main point of access to the engine. It allows to create a game object for a specific level.
    From that point on everything is handled by the game object.
    */
    public class SlingoEngine
    {

        /// <summary>
        /// BWLogger.SetLogger is a static call, so constructing another engine replaces the logger
        /// this one installed.
        /// </summary>
        public SlingoEngine(IBWLogger log)
        {
            BWLogger.SetLogger(log);
        }

        //---------------------------------------------
        public SlingoGame CreateGame(string levelId, SlingoConfig conf)
        {
            // The level is looked up by id in conf.Levels before any cloning; the factory then
            // chooses the concrete game from data.matrix.type.
            GameData data = getGameDataForLevel(levelId, conf);
            return SlingoGameFactory.Create(data.matrix.type, data);
        }

        //---------------------------------------------
        public SlingoGame CreateGameWithLevelData(LevelData levelData, SlingoConfig conf)
        {
            GameData data = getGameDataForLevelData(levelData, conf);
            return SlingoGameFactory.Create(data.matrix.type, data);
        }

        //---------------------------------------------
        public SlingoGame CreateChallengeGameWithLevelData(LevelData levelData, SlingoConfig conf)
        {
            // Skips the factory and ignores the matrix type, always building a
            // SlingoGameCharsChallenge from the cloned data.
            GameData data = getGameDataForLevelData(levelData, conf);
            return new SlingoGameCharsChallenge(data);
        }

        //---------------------------------------------
        public SlingoGame CreateBonusGame(SlingoGame game)
        {
            // The factory derives the bonus game from the game passed in.
            SlingoGame bonusGame = SlingoGameFactory.CreateBonus(game);
            return bonusGame;
        }

        //-------------------------------------------------
        protected GameData getGameDataForLevel(string levelId, SlingoConfig conf)
        {
            LevelData level = conf.Levels[levelId];

            return getGameDataForLevelData(level, conf);
        }

        //-------------------------------------------------
        protected GameData getGameDataForLevelData(LevelData level, SlingoConfig conf)
        {
            GameData data = new GameData(level.levelId);
            // Copy the full level data and pass it to the game for future reference
            data.LevelData = (LevelData)level.DeepClone();
            // The game's working matrix and reel sets are cloned by their own calls rather than
            // taken from data.LevelData.
            data.matrix = (MatrixData)level.matrix.DeepClone();
            data.reelSet = (ReelSet)level.reels.DeepClone();
            data.bonusReelSet = (ReelSet)level.bonusReels.DeepClone();

            // Powerups and the Devilkin pest settings are assigned directly, not cloned.
            data.powerups = level.powerups;
            data.NumDevilkinPests = level.NumDevilkinPests;
            data.DevilkinFlipFrequency = level.DevilkinFlipFrequency;

            foreach (ObjectiveData objective in level.Objectives)
            {
                data.LevelObjectives.Add(objective.DeepClone() as ObjectiveData);
            }
            foreach (RewardObjective star in level.Stars)
            {
                data.StarObjectives.Add(star.DeepClone() as RewardObjective);
            }

            // Symbol default values are copied entry by entry into data.GameSymbolDefaultValues.
            foreach (SymbolType key in conf.SymbolDefaultValues.Keys)
            {
                data.GameSymbolDefaultValues.Add(key, conf.SymbolDefaultValues[key]);
            }

            data.MiniGameConfig = (MiniGameConfig)(conf.MiniGameConfig.DeepClone());

            data.Scores = conf.Scores.DeepClone();
            return data;
        }


    }
}
