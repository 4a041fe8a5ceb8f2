using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.pellano.slingo.data;
using com.pellano.slingo.data.cellItems;
using com.pellano.slingo.engine;
using com.pellano.slingo.engine.game;
using com.pellano.slingo.engine.game.classic;
using com.pellano.slingo.log;
using Facebook.MiniJSON;
using UnityEngine;
using Xunit;

namespace Slingo.Tests
{
	public class EngineTests : IDisposable
	{
		readonly SlingoConfig config;
		readonly SlingoEngine engine = new SlingoEngine(new UnityLogger());

		public EngineTests()
		{
			EngineHost.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "slingo-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Application.persistentDataPath);
			typeof(RandomProvider).GetField("rand", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(11));
			UnityEngine.Random.InitState(11);
			IEnumerator load = ConfigManager.Instance.LoadMobileConfig();
			while (load.MoveNext()) { }
			config = ConfigManager.Instance.Config;
		}

		public void Dispose()
		{
			EngineHost.Reset();
		}

		// What LoadingManager.SwitchToLevel and the ClassicMode scene give SlingoKingdom before it creates the game.
		void Enter(string levelId, bool tutorial = false)
		{
			GameObject managers = new GameObject("Managers");
			managers.AddComponent<DataManager>().DeleteLocalPlayerData();
			DataManager.Instance.CurrentLevelId = levelId;
			if (tutorial)
			{
				managers.AddComponent<GameTutorial>();
				EngineHost.RunFrames(1);
			}
			new GameObject("SlingoKingdom").AddComponent<SlingoKingdom>();
		}

		SlingoGame Play(string levelId, bool tutorial = false)
		{
			Enter(levelId, tutorial);
			return engine.CreateGame(levelId, config);
		}

		// A level as the server sends it (ChallengeManager, NetworkWrapper.FetchLevelConfigByMapId).
		LevelData Level(string json)
		{
			return new ConfigParser().ParseLevel((Dictionary<string, object>)Json.Deserialize(json.Replace('\'', '"')), config);
		}

		static Cell At(SlingoGame game, int x, int y)
		{
			return game.matrix.matrixData.cellSet.getCell(x, y);
		}

		static int Number(Cell cell)
		{
			return cell.symbol.getSymbolData().symbolValue;
		}

		// MatrixController.ApplyDaubResult: daub with the reel symbol (the cell's own number by default), score a daub that took.
		static DaubResult Daub(SlingoGame game, int x, int y, SymbolData symbol = null)
		{
			Cell cell = At(game, x, y);
			DaubResult res = game.daubCell(cell, symbol ?? cell.symbol.getSymbolData(), null);
			if (res.ResultType == DaubResultType.DAUB_NORMAL)
			{
				game.AddDaubResultScore(res);
			}
			return res;
		}

		static void AssertColumnNumbers(SlingoGame game)
		{
			for (int x = 0; x < 5; x++)
			{
				List<int> numbers = Enumerable.Range(0, 5).Select(y => At(game, x, y)).Where(c => !c.IsVoid).Select(Number).ToList();
				Assert.All(numbers, n => Assert.InRange(n, 15 * x + 1, 15 * x + 15));
				Assert.Equal(numbers.Count, numbers.Distinct().Count());
			}
		}

		[Fact]
		public void ClassicLevelPlaysFromTheShippedConfig()
		{
			SlingoGame game = Play("L5");
			Assert.IsType<SlingoGameClassic>(game);
			Assert.Throws<KeyNotFoundException>(() => engine.CreateGame("L99", config));
			AssertColumnNumbers(game);
			Assert.True(At(game, 2, 2).IsVoid);

			SymbolType[] specials = { SymbolType.SYM_JOKER, SymbolType.SYM_SUPER_JOKER, SymbolType.SYM_COINS, SymbolType.SYM_FREE_SPIN, SymbolType.SYM_DEVIL };
			for (int spin = 1; spin <= 10; spin++)
			{
				Assert.Equal(SpinType.REGULAR, game.GetSpinTypeForSpin(spin));
				SymbolData[] symbols = game.Spin(false).getReelResults();
				for (int i = 0; i < 5; i++)
				{
					Assert.True(symbols[i].symbolType == SymbolType.SYM_NUMBER ? symbols[i].symbolValue > 15 * i && symbols[i].symbolValue <= 15 * i + 15
						: specials.Contains(symbols[i].symbolType), "reel " + i + ": " + symbols[i].symbolType + " " + symbols[i]);
				}
			}
			Assert.Equal(0, game.gameData.GetRemainingSpinsCount());
			Assert.Equal(SpinType.EXTRA_PREMIUM, game.GetSpinTypeForSpin(11));

			// the classic reel: 85 numbers to 15 specials, a joker 10 of the specials' 22
			List<SymbolData> rolls = Enumerable.Range(0, 4000).Select(i => game.reels[0].spin()).ToList();
			Assert.InRange(rolls.Count(s => s.symbolType == SymbolType.SYM_NUMBER) / 4000.0, 0.82, 0.88);
			Assert.InRange(rolls.Count(s => s.symbolType == SymbolType.SYM_JOKER) / 4000.0, 0.05, 0.087);

			// a number daubs its own cell only, a joker any cell of its column, a super joker any cell (never the void)
			MatrixClassic matrix = game.matrix;
			SymbolData number = At(game, 1, 3).symbol.getSymbolData();
			Assert.Equal(new[] { At(game, 1, 3) }, matrix.getUndaubedCellsBySymbol(number, 1));
			Assert.Empty(matrix.getUndaubedCellsBySymbol(number, 0));
			List<Cell> jokerCells = matrix.getUndaubedCellsBySymbol(new SymbolData(SymbolType.SYM_JOKER, 0), 2);
			Assert.Equal(4, jokerCells.Count);
			Assert.All(jokerCells, c => Assert.Equal(2, c.coordinates.x));
			Assert.Equal(24, matrix.getUndaubedCellsBySymbol(new SymbolData(SymbolType.SYM_SUPER_JOKER, 0), 0).Count);
			Assert.Empty(matrix.getUndaubedCellsBySymbol(new SymbolData(SymbolType.SYM_COINS, 25), 0));

			Assert.Equal(100, Daub(game, 1, 3).PointsForDaub);
			Assert.Empty(matrix.getUndaubedCellsBySymbol(number, 1));
			Assert.Equal(DaubResultType.DAUB_FAIL, Daub(game, 1, 3).ResultType);
			Assert.Equal(23, matrix.getUndaubedCellsBySymbol(new SymbolData(SymbolType.SYM_SUPER_JOKER, 0), 4).Count);

			// a line is a slingo; its points come before the frenzy meter doubles them
			DaubResult res = null;
			for (int x = 0; x < 5; x++)
			{
				res = Daub(game, x, 0);
			}
			Assert.Equal(1, res.NumSlingos);
			Assert.Equal(1000, res.PointsForSlingo);
			Assert.Equal(1600, game.GetCurrentScore());
			Assert.Equal(new[] { 2000, 4500, 9000 }, game.gameData.GetStarPointThresholds());
			Assert.Equal(0, game.gameData.GetStarsEarned());
			Assert.False(game.isGameWon(true));

			// the last cell (4,4) ends row, column and diagonal (through the void) at once, and the card
			foreach (Cell cell in matrix.GetUndaubedCells())
			{
				res = Daub(game, cell.coordinates.x, cell.coordinates.y);
				int score = game.GetCurrentScore();
				Assert.Equal(new[] { 2000, 4500, 9000 }.Count(t => score >= t), game.gameData.GetStarsEarned());
			}
			Assert.True(matrix.isComplete());
			Assert.Equal(3, res.NumSlingos);
			Assert.Equal(2 * 500 + 5000, res.PointsForPatternBonus);
			Assert.Equal(12, game.gameData.SlingosEarned);
			Assert.Equal(3, game.gameData.GetStarsEarned());
			Assert.True(game.isGameWon(true));
		}

		[Fact]
		public void BonusGameFollowsAClassicLevel()
		{
			SlingoGame game = Play("L2");
			game.Spin(false);
			Daub(game, 0, 0);
			Assert.Equal(100, game.GetCurrentScore());

			SlingoGame bonus = engine.CreateBonusGame(game);
			Assert.IsType<SlingoGameClassicBonus>(bonus);
			Assert.Same(game.gameData, bonus.gameData);
			Assert.Null(engine.CreateBonusGame(bonus));
			AssertColumnNumbers(bonus);
			Assert.Equal(25, bonus.matrix.GetUndaubedCells().Count);

			SymbolType[] bonusSymbols = { SymbolType.SYM_JOKER, SymbolType.SYM_SUPER_JOKER, SymbolType.SYM_COINS };
			for (int spin = 0; spin < 20; spin++)
			{
				Assert.All(bonus.Spin(false).getReelResults(), s => Assert.Contains(s.symbolType, bonusSymbols));
			}
			Assert.Equal(21, game.gameData.getSpinCount());
			Assert.Equal(250, bonus.GetPointsForReelSymbol(new SymbolData(SymbolType.SYM_COINS, 25)));
			Assert.Equal(500, bonus.GetPointsForReelSymbol(new SymbolData(SymbolType.SYM_FREE_SPIN, 1)));
			Assert.Equal(0, bonus.GetPointsForReelSymbol(new SymbolData(SymbolType.SYM_JOKER, 0)));

			// MatrixController.AttemptAndApplyBonusDaub: a joker daubs for the daub points; a cell daubed already gives nothing
			for (int i = 0; i < 2; i++)
			{
				DaubResult res = bonus.daubCell(At(bonus, 0, 0), new SymbolData(SymbolType.SYM_JOKER, 0), null);
				bonus.AddDaubResultScore(res);
				Assert.Equal(i == 0 ? 100 : 0, res.PointsForDaub);
				Assert.Equal(200, bonus.GetCurrentScore());
			}
		}

		[Fact]
		public void CascadeRenewsTheCellsOfACompletedLine()
		{
			SlingoGame game = Play("L7");
			SlingoGameCascade cascade = Assert.IsType<SlingoGameCascade>(game);
			Assert.Equal(MatrixType.CASCADE, game.matrix.GetMatrixType());
			AssertColumnNumbers(game);
			Dictionary<CellCoordinate, int> before = game.matrix.GetNonVoidCellCoordinates().ToDictionary(c => c, c => Number(At(game, c.x, c.y)));

			for (int i = 1; i < 5; i++)
			{
				Daub(game, i, 0);
				Daub(game, 0, i);
			}
			DaubResult res = Daub(game, 0, 0);
			Assert.Equal(2, res.NumSlingos);
			Assert.Equal(500, res.PointsForPatternBonus);

			Assert.Equal(9, cascade.ConvertedCells.Count);
			Assert.All(cascade.ConvertedCells, c => Assert.True(c.coordinates.x == 0 || c.coordinates.y == 0));
			Assert.All(cascade.ConvertedCells, c => Assert.False(c.IsDaubed));
			Assert.All(cascade.ConvertedCells, c => Assert.NotEqual(before[c.coordinates], Number(c)));
			AssertColumnNumbers(game);
			Assert.Equal(0, game.matrix.GetDaubCount());
			Assert.True(game.gameData.LevelObjectives.Single().isAchieved());

			for (int x = 0; x < 5; x++)
			{
				res = Daub(game, x, 0);
			}
			Assert.Equal(1, res.NumSlingos);
			Assert.Equal(3, game.gameData.SlingosEarned);
			Assert.Equal(5, cascade.ConvertedCells.Count);
		}

		[Fact]
		public void CharsChallengeGamePlaysItsLevelDataWithoutTutorial()
		{
			Enter("CHARS1", tutorial: true);
			LevelData level = Level("{'id': 'CHARS1', 'type': 3, 'matrix': {'rows': 5, 'cols': 5}, 'reels': 'classic', 'bonusReels': 'bonus',"
				+ " 'stars': [{'type': 'POINTS', 'value': '1000'}]}");
			SlingoGame game = engine.CreateChallengeGameWithLevelData(level, config);

			Assert.IsType<SlingoGameCharsChallenge>(game);
			Assert.Equal(SlingoGameType.CHARS_CHALLENGE, game.GetGameType());
			Assert.False(TutorialManager.Instance.IsTutorialConstructed);
			AssertColumnNumbers(game);
			Assert.Equal(new[] { 1000 }, game.gameData.GetStarPointThresholds());
			// no gold reels in the level: its final spins roll its reels
			for (int spin = 1; spin <= 11; spin++)
			{
				Assert.Equal(5, game.Spin(false).getReelResults().Count(s => s != null));
			}
		}

		[Fact]
		public void DevilkinsFlipEveryNSpinsMoveAndAreRemovedByADaub()
		{
			SlingoGame game = Play("L8");
			Dictionary<CellCoordinate, DevilkinPest> pests = game.matrix.matrixData.PestCells;
			Assert.Equal(2, pests.Count);
			int preferred = 0;

			for (int spin = 1; spin <= 7; spin++)
			{
				Dictionary<CellCoordinate, int> numbers = game.matrix.GetNonVoidCellCoordinates().ToDictionary(c => c, c => Number(At(game, c.x, c.y)));
				SpinResultData result = game.Spin(false);
				SymbolData[] symbols = result.getReelResults();
				Dictionary<string, Cell> flips = result.getPestChanges();
				Assert.Equal(spin % 2 == 1 ? 2 : 0, flips.Count);
				foreach (KeyValuePair<string, Cell> flip in flips)
				{
					CellCoordinate pest = pests.Single(p => p.Value.GetId() == flip.Key).Key;
					CellCoordinate target = flip.Value.coordinates;
					Assert.True(Math.Abs(target.x - pest.x) <= 1 && Math.Abs(target.y - pest.y) <= 1 && !target.Equals(pest));
					Assert.NotEqual(numbers[target], Number(flip.Value));
					// a cell the spin matched is taken first
					bool matched = numbers[target] == symbols[target.x].symbolValue && symbols[target.x].symbolType == SymbolType.SYM_NUMBER;
					bool couldMatch = game.matrix.GetSurroundingCells(pest).Any(c => !pests.ContainsKey(c.coordinates) && !flips.Values.Contains(c)
						&& symbols[c.coordinates.x].Equals(new SymbolData(SymbolType.SYM_NUMBER, numbers[c.coordinates])));
					Assert.True(matched || !couldMatch);
					preferred += matched ? 1 : 0;
				}
				AssertColumnNumbers(game);

				PostDaubData moves = game.PostDaub();
				Assert.Equal(spin == 4 || spin == 7 ? 2 : 0, moves.PestMoves.Count);
				Assert.All(moves.PestMoves, m => Assert.Same(m.Key, pests[m.Value.coordinates]));
			}
			Assert.True(preferred > 0);

			KeyValuePair<CellCoordinate, DevilkinPest> daubed = pests.First();
			DaubResult res = Daub(game, daubed.Key.x, daubed.Key.y);
			Assert.Same(daubed.Value, Assert.Single(res.PestsRemoved));
			Assert.False(pests.ContainsKey(daubed.Key));
			Assert.Single(pests);
		}

		[Fact]
		public void TutorialLevelPlaysItsScriptedCardAndSpins()
		{
			SlingoGame game = Play("L1", tutorial: true);
			Assert.True(TutorialManager.Instance.IsTutorialConstructed);
			Assert.Equal(new[] { 3, 18, 33, 48, 63 }, Enumerable.Range(0, 5).Select(x => Number(At(game, x, 0))));
			Assert.Equal(new[] { 1, 16, 31, 46, 61 }, Enumerable.Range(0, 5).Select(x => Number(At(game, x, 4))));
			Assert.Equal(5, game.gameData.GetRemainingSpinsCount());

			// the tutorial's steps: 3 daubs then 2 that make a slingo, ...
			int[] daubsPerSpin = { 3, 2, 3, 2, 5 };
			int[] slingosAfter = { 0, 1, 1, 2, 3 };
			for (int spin = 0; spin < 5; spin++)
			{
				SymbolData[] symbols = game.Spin(false).getReelResults();
				Assert.Equal(config.Levels["L1"].TutorialSpinResults[spin].getReelResults(), symbols);
				int daubs = 0;
				for (int i = 0; i < 5; i++)
				{
					Cell cell = game.matrix.getUndaubedCellsBySymbol(symbols[i], i).FirstOrDefault();
					daubs += cell != null && Daub(game, cell.coordinates.x, cell.coordinates.y, symbols[i]).ResultType == DaubResultType.DAUB_NORMAL ? 1 : 0;
				}
				Assert.Equal(daubsPerSpin[spin], daubs);
				Assert.Equal(slingosAfter[spin], game.gameData.SlingosEarned);
			}
			Assert.Equal(0, game.gameData.GetRemainingSpinsCount());
		}

		[Fact]
		public void SymbolsAreEqualByValue()
		{
			Dictionary<SymbolSet, int> sets = config.Levels["L1"].reels.reels[0].getSymbolSets();
			SymbolSet numbers = sets.Keys.Single(s => s.GetUsedSymbolTypes().SequenceEqual(new[] { SymbolType.SYM_NUMBER }));
			SymbolSet specials = sets.Keys.Single(s => s != numbers);
			Assert.Equal(85, sets[numbers]);
			Assert.Equal(1, numbers.symbolWeights[new SymbolData(SymbolType.SYM_NUMBER, 7)]);
			Assert.False(numbers.symbolWeights.ContainsKey(new SymbolData(SymbolType.SYM_NUMBER, 16)));
			Assert.Equal(5, specials.symbolWeights[new SymbolData(SymbolType.SYM_COINS, 25)]);
			Assert.False(specials.symbolWeights.ContainsKey(new SymbolData(SymbolType.SYM_COINS, 7)));
			Assert.NotEqual(new SymbolData(SymbolType.SYM_COINS, 7), new SymbolData(SymbolType.SYM_NUMBER, 7));
			Assert.False(new SymbolData(SymbolType.SYM_NUMBER, 7).Equals(null));
		}

		[Fact]
		public void GamesDoNotShareStateWithTheConfigOrEachOther()
		{
			// L6: ice takes two hits, wood one; a rocket breaks ice at once
			SlingoGame game = Play("L6");
			Assert.Equal(DaubResultType.DAUB_BLOCKER, Daub(game, 1, 1).ResultType);
			Assert.False(At(game, 1, 1).IsDaubed);
			Assert.Equal(DaubResultType.DAUB_BLOCKER, Daub(game, 1, 1).ResultType);
			Assert.Equal(DaubResultType.DAUB_NORMAL, Daub(game, 1, 1).ResultType);
			Assert.Equal(DaubResultType.DAUB_BLOCKER, Daub(game, 3, 1, new SymbolData(SymbolType.SYM_ROCKET, 0)).ResultType);
			Assert.Equal(DaubResultType.DAUB_NORMAL, Daub(game, 3, 1).ResultType);
			Assert.Equal(DaubResultType.DAUB_BLOCKER, Daub(game, 2, 2).ResultType);
			Assert.Equal(DaubResultType.DAUB_NORMAL, Daub(game, 2, 2).ResultType);
			for (int x = 0; x < 5; x++)
			{
				Daub(game, x, 0);
			}
			Assert.True(game.matrix.matrixData.patternSet.GetPatternById("R1").isComplete());

			MatrixData shipped = config.Levels["L6"].matrix;
			Assert.All(shipped.CellBlockers, b => Assert.True(b.Item.Value > 0));
			Assert.False(shipped.patternSet.GetPatternById("R1").isComplete());
			SlingoGame again = engine.CreateGame("L6", config);
			Assert.True(again.matrix.HasActiveCellBlocker(At(again, 1, 1)));
			Assert.Empty(again.matrix.getCompletedPatterns());
			Assert.Equal(0, again.GetCurrentScore());

			// the tutorial's scripted card is copied too
			EngineHost.Reset();
			SlingoGame tutorial = Play("L1", tutorial: true);
			Daub(tutorial, 0, 0);
			Assert.False(config.Levels["L1"].TutorialMatrix.getCell(0, 0).IsDaubed);
			Assert.False(At(engine.CreateGame("L1", config), 0, 0).IsDaubed);
		}

		[Fact]
		public void DevilBecomesCoinsUnlessItCanStartTheMinigame()
		{
			Enter("D1");
			config.ReelSets["devils"] = (List<object>)Json.Deserialize("[{\"weight\": 1, \"symbols\": {\"SYM_DEVIL\": 1}}]");
			SlingoGame game = engine.CreateGameWithLevelData(Level("{'id': 'D1', 'matrix': {'rows': 5, 'cols': 5}, 'reels': 'devils', 'miniGames': ['COINS']}"), config);
			SlingoGame noMinigame = engine.CreateGameWithLevelData(Level("{'id': 'D2', 'matrix': {'rows': 5, 'cols': 5}, 'reels': 'devils'}"), config);

			// spins 1-2 are restricted, one devil a spin, none after a devil spin, 2 minigames a game
			int[] devils = { 0, 0, 1, 0, 1, 0, 0 };
			SymbolData coins = new SymbolData(SymbolType.SYM_COINS, 25);
			foreach (int expected in devils)
			{
				SymbolData[] symbols = game.Spin(false).getReelResults();
				Assert.Equal(expected, symbols.Count(s => s.symbolType == SymbolType.SYM_DEVIL));
				Assert.Equal(5 - expected, symbols.Count(s => s.Equals(coins)));
				Assert.All(noMinigame.Spin(false).getReelResults(), s => Assert.Equal(coins, s));
			}
		}
	}
}
