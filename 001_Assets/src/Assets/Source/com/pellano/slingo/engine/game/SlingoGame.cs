using System.Collections.Generic;
using com.pellano.slingo.data;
using com.pellano.slingo.data.objectives;
using com.pellano.slingo.data.powerups;
using com.pellano.slingo.log;

namespace com.pellano.slingo.engine.game
{
	/**
	 * A game plays one level: it spins the reels, daubs the matrix and keeps the score and the
	 * spins in its GameData. The subclasses build the matrix and the reels (setup); the constructor
	 * only takes the data, so a bonus game can go on with the GameData of the game it follows.
	 */
	public abstract class SlingoGame
	{
		// The frenzy meter: thresholds of points, the score multiplier and the deplete rate (share of the band per tick) of each.
		protected static readonly int[] FrenzyThresholds = { 1000, 2500, 4500, 7000, 10000 };
		protected static readonly float[] FrenzyMultipliers = { 1f, 2f, 3f, 4f, 5f };
		protected static readonly float[] FrenzyDepleteRates = { 0.05f, 0.08f, 0.1f, 0.12f, 0.15f };

		public GameData gameData { get; protected set; }
		public MatrixClassic matrix { get; protected set; }
		public Reel[] reels { get; protected set; }

		public bool HasLevelEnded { get; set; }
		public bool HeartCostWaivedForHeartsHappyHour { get; set; }
		public bool PlayerQuit { get; set; }
		public int DaubCount { get; set; }

		protected Reel[] goldReels;
		protected List<SpinResultData> tutorialSpinResults;
		protected List<int> reelIndicesToSpin;
		protected bool isRespinning;
		protected bool lastSpinContainedDevil;
		protected int totalMiniGames;

		public SlingoGame(GameData g)
		{
			gameData = g;
		}

		public abstract SlingoGameType GetGameType();

		protected abstract void initializeMatrix();

		protected abstract void initializeReels();

		// Spin the reels (or play the tutorial's scripted spin) and let the devilkin pests act on the result.
		public virtual SpinResultData Spin(bool isRespin)
		{
			isRespinning = isRespin;
			int spinIndex = gameData.getSpinCount();
			SpinResultData result = (!isRespin && tutorialSpinResults != null && spinIndex < tutorialSpinResults.Count)
				? tutorialSpinResults[spinIndex].DeepClone() : SpinReels();

			if (!isRespin)
			{
				// Only add results to the history
				AddNextSpinJoker(result);
				gameData.addSpinResult(result);
				FlipPests(result);
			}
			return result;
		}

		// Roll the reels to spin (the gold reels for final spins); a devil that cannot start a minigame becomes coins.
		public virtual SpinResultData SpinReels()
		{
			int spinNumber = gameData.getSpinCount() + (isRespinning ? 0 : 1);
			Reel[] reelSet = (goldReels != null && GetSpinTypeForSpin(spinNumber) == SpinType.EXTRA_PREMIUM) ? goldReels : reels;
			SymbolData[] results = new SymbolData[reels.Length];
			List<int> indices = isRespinning && reelIndicesToSpin != null ? reelIndicesToSpin : GetAllReelIndices();

			foreach (int i in indices)
			{
				results[i] = reelSet[i].spin();
			}

			bool containsDevil = false;
			for (int i = 0; i < results.Length; i++)
			{
				if (results[i] == null || results[i].symbolType != SymbolType.SYM_DEVIL)
				{
					continue;
				}

				if (containsDevil || lastSpinContainedDevil || !IsMiniGameAllowed(spinNumber))
				{
					results[i] = GetReelReplacementCoin();
				}
				else
				{
					containsDevil = true;
					totalMiniGames++;
				}
			}
			lastSpinContainedDevil = containsDevil;

			return new SpinResultData(results);
		}

		// Points a reel symbol gives by itself (the bonus game scores its coins and free spins).
		public virtual int GetPointsForReelSymbol(SymbolData symbol)
		{
			return 0;
		}

		/// <summary>
		/// Daub a cell with a reel symbol or a powerup. A cell under a blocker is not daubed: the blocker takes a hit
		/// (a rocket or the blocker breaker break it). The result holds the points, the patterns completed and the pests removed.
		/// </summary>
		public virtual DaubResult daubCell(Cell c, SymbolData symbolUsed, Powerup powerupUsed)
		{
			DaubResult res = new DaubResult();

			if (matrix.HasActiveCellBlocker(c))
			{
				bool breaksBlocker = (powerupUsed != null && powerupUsed.Type == PowerupType.PUP_BLOCKER_BREAKER)
					|| (symbolUsed != null && symbolUsed.symbolType == SymbolType.SYM_ROCKET);
				int hitsLeft = matrix.HitCellBlocker(c);
				while (breaksBlocker && hitsLeft > 0)
				{
					hitsLeft = matrix.HitCellBlocker(c);
				}
				res.ResultType = DaubResultType.DAUB_BLOCKER;
				return res;
			}

			int numPatternsBefore = matrix.getNumPatternsCompleted();
			if (!c.IsDaubable() || !matrix.daubCell(c))
			{
				return res;
			}

			DaubCount++;
			res.ResultType = DaubResultType.DAUB_NORMAL;
			res.PointsForDaub = gameData.Scores.DaubPoints;

			DevilkinPest pest;
			if (matrix.matrixData.PestCells.TryGetValue(c.coordinates, out pest))
			{
				matrix.RemoveDevilkinPest(c.coordinates);
				res.PestsRemoved.Add(pest);
			}

			List<MatrixPattern> completed = matrix.getCompletedPatterns();
			for (int i = numPatternsBefore; i < completed.Count; i++)
			{
				res.NumPatternsCompleted++;
				if (completed[i].patternData.patternType == PatternType.SLINGO)
				{
					res.NumSlingos++;
					res.PointsForSlingo += gameData.Scores.SlingoPoints;
				}
				else
				{
					res.PointsForPattern += gameData.Scores.PatternPoints;
				}
			}

			if (res.NumPatternsCompleted > 1)
			{
				res.PointsForPatternBonus += (res.NumPatternsCompleted - 1) * gameData.Scores.PatternBonusPoints;
			}
			if (matrix.isComplete())
			{
				res.PointsForPatternBonus += gameData.Scores.FullCardPoints;
			}
			gameData.SlingosEarned += res.NumSlingos;

			BWLogger.Info(res.PointsForDaub + " base daub, " + res.NumSlingos + " slingos, " + res.NumPatternsCompleted + " patterns");
			return res;
		}

		// Add the points of a daub to the score (frenzy and powerups apply); BonusPoints is what they added beyond the daub's base.
		public virtual void AddDaubResultScore(DaubResult res)
		{
			int points = res.PointsForDaub + res.PointsForSlingo + res.PointsForPattern + res.PointsForPatternBonus;
			int newScore = gameData.AddScore(points, true, true);
			res.BonusPoints = newScore - res.PointsForDaub;

			foreach (ObjectiveData objective in gameData.LevelObjectives)
			{
				objective.setAchieved(IsObjectiveMet(objective));
			}
		}

		/// <summary>
		/// Moves the devilkin pests that are due to a better cell (after the daubs of a spin); the view shows the moves.
		/// </summary>
		public virtual PostDaubData PostDaub()
		{
			PostDaubData data = new PostDaubData();
			int spinNumber = gameData.getSpinCount();
			foreach (KeyValuePair<CellCoordinate, DevilkinPest> kvp in new List<KeyValuePair<CellCoordinate, DevilkinPest>>(matrix.matrixData.PestCells))
			{
				Cell target = kvp.Value.IsReadyToMove(spinNumber) ? matrix.GetBestPestTargetCell(kvp.Value, true) : null;
				if (target != null)
				{
					matrix.RemoveDevilkinPest(kvp.Key);
					matrix.AddDevilkinPest(kvp.Value, target.coordinates);
					kvp.Value.Moved(spinNumber);
					data.PestMoves.Add(kvp.Value, target);
				}
			}
			return data;
		}

		public SpinType GetCurrentSpinType()
		{
			return GetSpinTypeForSpin(gameData.getSpinCount());
		}

		// Spins are played in order: the level's balls, then the extra spins owned, then the final spins bought.
		public SpinType GetSpinTypeForSpin(int spinNumber)
		{
			if (spinNumber <= gameData.NumStartingSpins)
			{
				return SpinType.REGULAR;
			}
			if (spinNumber <= gameData.NumStartingSpins + gameData.GetNumExtraSpins())
			{
				return SpinType.EXTRA_COIN;
			}
			return SpinType.EXTRA_PREMIUM;
		}

		// The reels the next spin turns: all of them, or the used ones when the reel spin powerup respins.
		public List<int> GetReelIndicesToSpin()
		{
			ReelSpin reelSpin = GetActivePowerup(PowerupType.PUP_REEL_SPIN) as ReelSpin;
			reelIndicesToSpin = (reelSpin != null && reelSpin.IsRespin) ? new List<int>(reelSpin.GetReelIndicesToRespin()) : GetAllReelIndices();
			return new List<int>(reelIndicesToSpin);
		}

		public int GetCurrentScore()
		{
			return gameData.GetCurrentScore();
		}

		// Won with at least one star (and, when asked, every level objective achieved).
		public virtual bool isGameWon(bool checkLevelObjectives)
		{
			if (gameData.GetStarsEarned() <= 0)
			{
				return false;
			}
			if (checkLevelObjectives)
			{
				foreach (ObjectiveData objective in gameData.LevelObjectives)
				{
					if (!objective.isAchieved())
					{
						return false;
					}
				}
			}
			return true;
		}

		public virtual void Dispose()
		{
			HasLevelEnded = true;
			tutorialSpinResults = null;
			reelIndicesToSpin = null;
		}

		// The frenzy meter, the tutorial (scripted matrix and spins), then the matrix, the reels and the pests.
		protected void SetupGame()
		{
			gameData.SetFrenzyMeter(new FrenzyMeterFacade(new FrenzyMeter(FrenzyThresholds, FrenzyMultipliers, FrenzyDepleteRates)));
			initializeTutorial();
			initializeMatrix();
			initializeReels();
			initializePests();
		}

		protected virtual void initializeTutorial()
		{
			TutorialManager.Instance.ConstructTutorialData(gameData);
			LevelData level = gameData.LevelData;
			if (TutorialManager.Instance.IsTutorialConstructed && level.TutorialSpinResults != null)
			{
				tutorialSpinResults = new List<SpinResultData>(level.TutorialSpinResults);
				if (level.TutorialGoldSpinResults != null)
				{
					tutorialSpinResults.AddRange(level.TutorialGoldSpinResults);
				}
			}
		}

		protected void initializePests()
		{
			for (int i = 0; i < gameData.NumDevilkinPests; i++)
			{
				DevilkinPest pest = new DevilkinPest("pest" + i, gameData.DevilkinFlipFrequency);
				Cell cell = matrix.GetBestPestTargetCell(pest, true);
				if (cell != null)
				{
					matrix.AddDevilkinPest(pest, cell.coordinates);
				}
			}
		}

		// Each pest due to flip changes the number of a cell around it, first one the spin would have matched.
		protected void FlipPests(SpinResultData result)
		{
			int spinNumber = gameData.getSpinCount();
			SymbolData[] symbols = result.getReelResults();
			foreach (KeyValuePair<CellCoordinate, DevilkinPest> kvp in matrix.matrixData.PestCells)
			{
				if (!kvp.Value.IsReadyToFlip(spinNumber))
				{
					continue;
				}

				List<Cell> targets = matrix.GetSurroundingCells(kvp.Key).FindAll(cell => cell.IsDaubable()
					&& !matrix.HasActiveCellBlocker(cell) && !matrix.matrixData.PestCells.ContainsKey(cell.coordinates));
				if (targets.Count == 0)
				{
					continue;
				}

				Cell target = targets.Find(cell => cell.symbol.getSymbolData().Equals(symbols[cell.coordinates.x]));
				if (target == null)
				{
					target = targets[RandomProvider.GetThreadRandom().Next(targets.Count)];
				}
				target.symbol = new MatrixSymbol(matrix.GenerateReplacementSymbolByColumn(target.coordinates.x));
				kvp.Value.Flipped(spinNumber);
				result.getPestChanges()[kvp.Value.GetId()] = target;
			}
		}

		// The next spin joker powerup turns one reel into a joker, one that matched nothing if it can.
		protected void AddNextSpinJoker(SpinResultData result)
		{
			Powerup joker = GetActivePowerup(PowerupType.PUP_NEXT_SPIN_JOKER);
			if (joker == null || !joker.IsConsumed())
			{
				return;
			}

			SymbolData[] symbols = result.getReelResults();
			List<int> columns = GetAllReelIndices().FindAll(i => matrix.GetUndaubedCellsByColumn(i).Count > 0);
			List<int> unmatched = columns.FindAll(i => symbols[i] == null || matrix.getUndaubedCellsBySymbol(symbols[i], i).Count == 0);
			List<int> candidates = unmatched.Count > 0 ? unmatched : columns;
			if (candidates.Count > 0)
			{
				int reel = candidates[RandomProvider.GetThreadRandom().Next(candidates.Count)];
				symbols[reel] = new SymbolData(SymbolType.SYM_NEXT_SPIN_JOKER, 0);
				BWLogger.Info("next spin joker on reel " + (reel + 1));
			}
		}

		protected bool IsObjectiveMet(ObjectiveData objective)
		{
			switch (objective.Type)
			{
				case ObjectiveType.POINTS:
					return GetCurrentScore() >= ((PointsObjectiveData)objective).Score;

				case ObjectiveType.SLINGOS:
					return gameData.SlingosEarned >= ((SlingosObjectiveData)objective).TargetNumSlingos;

				case ObjectiveType.PATTERN:
					string patternId = ((PatternObjectiveData)objective).PatternData.patternId;
					return objective.isAchieved() || matrix.getCompletedPatterns().Exists(p => p.patternData.patternId == patternId);
			}
			return objective.isAchieved();
		}

		// A devil starts the level's minigame only if the level has one, the minigames left, the spin allows it and no blocker runs.
		protected bool IsMiniGameAllowed(int spinNumber)
		{
			MiniGameConfig config = gameData.MiniGameConfig;
			return gameData.LevelData.AvailableMiniGames.Count > 0
				&& totalMiniGames < config.MaxGames
				&& !config.MiniGameRestrictedSpins.Contains(spinNumber)
				&& GetActivePowerup(PowerupType.PUP_MINIGAME_BLOCKER) == null;
		}

		protected SymbolData GetReelReplacementCoin()
		{
			int value = gameData.GetGameDefaultSymbolValue(SymbolType.SYM_COINS);

			return new SymbolData(SymbolType.SYM_COINS, value);
		}

		protected List<int> GetAllReelIndices()
		{
			List<int> indices = new List<int>();
			for (int i = 0; i < reels.Length; i++)
			{
				indices.Add(i);
			}
			return indices;
		}

		protected Powerup GetActivePowerup(PowerupType type)
		{
			return SlingoKingdom.instance.powerupManager.GetActivePowerup(type);
		}
	}
}
