/*
 * Builds classic, cascade, bonus, challenge and devil games directly from SlingoEngine and checks
 * their cards, reels, daubs, scoring and objectives without any screen. The constructor gives each
 * test its own persistent data folder, seeds both random sources with 11 so reel rolls repeat from
 * run to run, and loads the mobile config by draining its coroutine. Enter builds the manager
 * objects a level scene would hold, Play then creates the game, and Daub/DaubAll apply and score a
 * daub the way the matrix controller does. Dispose removes the test-only "devils" reel set and
 * resets the host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using com.pellano.slingo.data;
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
		/// <summary>
		/// Taken from ConfigManager.Instance, so changes made to it outlive the test unless undone
		/// in Dispose.
		/// </summary>
		readonly SlingoConfig config;
		/// <summary>
		/// xUnit creates a new class instance for each test, so each test gets a fresh engine.
		/// </summary>
		readonly SlingoEngine engine = new SlingoEngine(new UnityLogger());

		public EngineTests()
		{
			EngineHost.Reset();
			// A unique temp folder per test keeps player data saved by one test out of the next.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "slingo-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Application.persistentDataPath);
			// RandomProvider's private static rand field is replaced by reflection with a seeded
			// System.Random, and UnityEngine.Random is seeded too, so both random sources give the
			// same rolls each run.
			typeof(RandomProvider).GetField("rand", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new System.Random(11));
			UnityEngine.Random.InitState(11);
			// LoadMobileConfig is a coroutine; calling MoveNext until it returns false runs it to
			// its end here, with no frames.
			IEnumerator load = ConfigManager.Instance.LoadMobileConfig();
			while (load.MoveNext()) { }
			config = ConfigManager.Instance.Config;
		}

		public void Dispose()
		{
			// Only DevilBecomesCoinsUnlessItCanStartTheMinigame adds this set; removing it gives
			// later tests the config as it was loaded.
			config.ReelSets.Remove("devils");
			EngineHost.Reset();
		}

		// What LoadingManager.SwitchToLevel and the ClassicMode scene give SlingoKingdom before it creates the game.
		void Enter(string levelId, bool tutorial = false)
		{
			GameObject managers = new GameObject("Managers");
			// The player data is deleted so every level starts as a new player.
			managers.AddComponent<DataManager>().DeleteLocalPlayerData();
			// The level id is set before SlingoKingdom is created.
			DataManager.Instance.CurrentLevelId = levelId;
			managers.AddComponent<GameTutorial>(); // the scene's tutorial; it reads the config when it starts
			if (tutorial)
			{
				// One frame lets GameTutorial start and read the config before the game exists;
				// without it, the tutorial checks in TutorialLevelPlaysItsScriptedCardAndSpins
				// have nothing to find.
				EngineHost.RunFrames(1);
			}
			new GameObject("SlingoKingdom").AddComponent<SlingoKingdom>();
		}

		SlingoGame Play(string levelId, bool tutorial = false)
		{
			Enter(levelId, tutorial);
			// CreateGame looks the level up by id; an unknown id throws KeyNotFoundException.
			return engine.CreateGame(levelId, config);
		}

		// A level as the server sends it (ChallengeManager, NetworkWrapper.FetchLevelConfigByMapId).
		LevelData Level(string json)
		{
			// Single quotes become double quotes so the JSON can be written in C# strings without
			// escapes; an apostrophe inside a value would be changed too.
			return new ConfigParser().ParseLevel((Dictionary<string, object>)Json.Deserialize(json.Replace('\'', '"')), config);
		}

		/// <summary>
		/// x is the column and y the row: Row(y) varies x, and AssertColumnNumbers groups cells by
		/// x.
		/// </summary>
		static Cell At(SlingoGame game, int x, int y) { return game.matrix.matrixData.cellSet.getCell(x, y); }

		static int Number(Cell cell) { return cell.symbol.getSymbolData().symbolValue; }

		static SymbolData Symbol(SymbolType type, int value = 0) { return new SymbolData(type, value); }

		static Dictionary<CellCoordinate, int> Numbers(SlingoGame game)
		{
			// Void cells are left out, so the free centre of L5 is not checked against a column
			// range.
			return game.matrix.GetNonVoidCellCoordinates().ToDictionary(c => c, c => Number(At(game, c.x, c.y)));
		}

		// MatrixController.ApplyDaubResult: daub with the reel symbol (the cell's own number by default), score a daub that took.
		static DaubResult Daub(SlingoGame game, int x, int y, SymbolData symbol = null)
		{
			// Without a symbol the cell's own number is used, so the daub matches unless the cell
			// is blocked or already daubed.
			DaubResult res = game.daubCell(At(game, x, y), symbol ?? At(game, x, y).symbol.getSymbolData(), null);
			// Only DAUB_NORMAL results are scored; blocker hits and failed daubs add nothing.
			if (res.ResultType == DaubResultType.DAUB_NORMAL)
			{
				game.AddDaubResultScore(res);
			}
			return res;
		}

		static DaubResult DaubAll(SlingoGame game, IEnumerable<int[]> cells)
		{
			// Daubs in the given order and returns the last result, which carries the slingos and
			// patterns completed by the last daub.
			return cells.Select(c => Daub(game, c[0], c[1])).ToList().Last();
		}

		static IEnumerable<int[]> Row(int y) { return Enumerable.Range(0, 5).Select(x => new[] { x, y }); }

		static void AssertColumnNumbers(SlingoGame game)
		{
			foreach (IGrouping<int, KeyValuePair<CellCoordinate, int>> column in Numbers(game).GroupBy(kv => kv.Key.x))
			{
				// Column x holds 15x+1 to 15x+15: column 0 holds 1–15 and column 2 holds 31–45.
				Assert.All(column, kv => Assert.InRange(kv.Value, 15 * column.Key + 1, 15 * column.Key + 15));
				// No number appears twice in a column.
				Assert.Equal(column.Count(), column.Select(kv => kv.Value).Distinct().Count());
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
			// Ten regular spins use up all the spins; the 11th would be an EXTRA_PREMIUM one.
			for (int spin = 1; spin <= 10; spin++)
			{
				Assert.Equal(SpinType.REGULAR, game.GetSpinTypeForSpin(spin));
				SymbolData[] symbols = game.Spin(false).getReelResults();
				for (int i = 0; i < 5; i++)
				{
					// Reel i shows either a number in column i's range or one of the five special
					// symbols.
					Assert.True(symbols[i].symbolType == SymbolType.SYM_NUMBER ? symbols[i].symbolValue > 15 * i && symbols[i].symbolValue <= 15 * i + 15
						: specials.Contains(symbols[i].symbolType), "reel " + i + ": " + symbols[i].symbolType + " " + symbols[i]);
				}
			}
			Assert.Equal(0, game.gameData.GetRemainingSpinsCount());
			Assert.Equal(SpinType.EXTRA_PREMIUM, game.GetSpinTypeForSpin(11));

			// the classic reel: 85 numbers to 15 specials, a joker 10 of the specials' 22
			List<SymbolData> rolls = Enumerable.Range(0, 4000).Select(i => game.reels[0].spin()).ToList();
			// With 85 numbers to 15 specials, numbers should come up about 85% of the time, and
			// jokers about 15% × 10/22 ≈ 6.8%; the ranges allow for 4000 seeded rolls.
			Assert.InRange(rolls.Count(s => s.symbolType == SymbolType.SYM_NUMBER) / 4000.0, 0.82, 0.88);
			Assert.InRange(rolls.Count(s => s.symbolType == SymbolType.SYM_JOKER) / 4000.0, 0.05, 0.087);

			// a number daubs its own cell only, a joker any cell of its column, a super joker any cell, never the void
			MatrixClassic matrix = game.matrix;
			SymbolData number = At(game, 1, 3).symbol.getSymbolData();
			// The second argument is the column: the number matches only its own cell in column 1
			// and nothing in column 0.
			Assert.Equal(new[] { At(game, 1, 3) }, matrix.getUndaubedCellsBySymbol(number, 1));
			Assert.Empty(matrix.getUndaubedCellsBySymbol(number, 0));
			// A joker in column 2 matches the 4 non-void cells of that column.
			Assert.Equal(Enumerable.Range(0, 5).Where(y => y != 2).Select(y => At(game, 2, y)), matrix.getUndaubedCellsBySymbol(Symbol(SymbolType.SYM_JOKER), 2));
			// 24 is the 25 cells minus the void.
			Assert.Equal(24, matrix.getUndaubedCellsBySymbol(Symbol(SymbolType.SYM_SUPER_JOKER), 0).Count);
			Assert.Empty(matrix.getUndaubedCellsBySymbol(Symbol(SymbolType.SYM_COINS, 25), 0));
			Assert.Equal(100, Daub(game, 1, 3).PointsForDaub);
			Assert.Empty(matrix.getUndaubedCellsBySymbol(number, 1));
			Assert.Equal(DaubResultType.DAUB_FAIL, Daub(game, 1, 3).ResultType);
			// After (1,3) is daubed, 23 cells remain open to a super joker.
			Assert.Equal(23, matrix.getUndaubedCellsBySymbol(Symbol(SymbolType.SYM_SUPER_JOKER), 4).Count);

			// a line is a slingo, scored before the frenzy meter doubles the points
			DaubResult res = DaubAll(game, Row(0));
			Assert.Equal(1, res.NumSlingos);
			Assert.Equal(1000, res.PointsForSlingo);
			Assert.Equal(1600, game.GetCurrentScore());
			int[] thresholds = { 2000, 4500, 9000 };
			Assert.Equal(thresholds, game.gameData.GetStarPointThresholds());
			// At 1600 the score is still below the first star's 2000.
			Assert.False(game.isGameWon(true));

			// the last cell (4,4) ends a row, a column and a diagonal (through the void) at once, and the card
			foreach (Cell cell in matrix.GetUndaubedCells())
			{
				res = Daub(game, cell.coordinates.x, cell.coordinates.y);
				// At every step the stars earned equal the number of thresholds already reached.
				Assert.Equal(thresholds.Count(t => game.GetCurrentScore() >= t), game.gameData.GetStarsEarned());
			}
			Assert.True(matrix.isComplete());
			Assert.Equal(3, res.NumSlingos);
			Assert.Equal(2 * 500 + 5000, res.PointsForPatternBonus);
			// 12 is every line of a 5×5 card: 5 rows, 5 columns and 2 diagonals.
			Assert.Equal(12, game.gameData.SlingosEarned);
			Assert.Equal(3, game.gameData.GetStarsEarned());
			Assert.True(game.isGameWon(true));
		}

		[Fact]
		public void PatternObjectiveScoresAndIsNeededToWin()
		{
			SlingoGame game = Play("L3");
			// Rows 1 to 3 give three slingos, with their points listed in order in the assertion
			// below.
			DaubAll(game, Row(1).Concat(Row(2)).Concat(Row(3)));
			Assert.Equal(1500 + 3000 + 6000, game.GetCurrentScore());
			// Points alone satisfy isGameWon(false); isGameWon(true) stays false until the level's
			// pattern objective is complete.
			Assert.True(game.isGameWon(false));
			Assert.False(game.isGameWon(true));

			// Rows 1–3 are already done, so the four corners complete columns 0 and 4, which are
			// the 2 slingos counted here.
			DaubResult res = DaubAll(game, new[] { new[] { 0, 0 }, new[] { 4, 0 }, new[] { 0, 4 }, new[] { 4, 4 } });
			Assert.Equal(3, res.NumPatternsCompleted);
			Assert.Equal(2, res.NumSlingos);
			Assert.Equal(2000, res.PointsForPattern);
			Assert.True(game.isGameWon(true));
		}

		[Fact]
		public void BonusGameFollowsAClassicLevel()
		{
			SlingoGame game = Play("L2");
			game.Spin(false);
			Daub(game, 0, 0);

			// A bonus game is made from the level game; asking for a bonus of a bonus returns
			// null.
			SlingoGame bonus = engine.CreateBonusGame(game);
			Assert.IsType<SlingoGameClassicBonus>(bonus);
			// The two games share gameData, so the spin count keeps running: 1 level spin plus 20
			// bonus spins gives 21.
			Assert.Same(game.gameData, bonus.gameData);
			Assert.Null(engine.CreateBonusGame(bonus));
			AssertColumnNumbers(bonus);
			// The bonus card has no void and carries no daubs over: all 25 cells are open.
			Assert.Equal(25, bonus.matrix.GetUndaubedCells().Count);

			SymbolType[] bonusSymbols = { SymbolType.SYM_JOKER, SymbolType.SYM_SUPER_JOKER, SymbolType.SYM_COINS };
			for (int spin = 0; spin < 20; spin++)
			{
				Assert.All(bonus.Spin(false).getReelResults(), s => Assert.Contains(s.symbolType, bonusSymbols));
			}
			Assert.Equal(21, game.gameData.getSpinCount());
			// Alone, a 25-coin symbol is worth 250 points, a free spin 500, and a joker nothing.
			Assert.Equal(250, bonus.GetPointsForReelSymbol(Symbol(SymbolType.SYM_COINS, 25)));
			Assert.Equal(500, bonus.GetPointsForReelSymbol(Symbol(SymbolType.SYM_FREE_SPIN, 1)));
			Assert.Equal(0, bonus.GetPointsForReelSymbol(Symbol(SymbolType.SYM_JOKER)));

			// MatrixController.AttemptAndApplyBonusDaub: a joker daubs for the daub points, a cell daubed already gives nothing
			for (int i = 0; i < 2; i++)
			{
				DaubResult res = bonus.daubCell(At(bonus, 0, 0), Symbol(SymbolType.SYM_JOKER), null);
				bonus.AddDaubResultScore(res);
				// Only the first joker daub on (0,0) scores its 100; the repeat scores 0, so the
				// score stays at 200.
				Assert.Equal(i == 0 ? 100 : 0, res.PointsForDaub);
				Assert.Equal(200, bonus.GetCurrentScore());
			}
		}

		[Fact]
		public void CascadeRenewsTheCellsOfACompletedLine()
		{
			SlingoGame game = Play("L7");
			SlingoGameCascade cascade = Assert.IsType<SlingoGameCascade>(game);
			AssertColumnNumbers(game);
			Dictionary<CellCoordinate, int> before = Numbers(game);

			// the corner ends row 0 and column 0: their 9 cells get new numbers and are open again
			DaubResult res = DaubAll(game, Row(0).Skip(1).Concat(Row(0).Skip(1).Select(c => new[] { 0, c[0] })).Append(new[] { 0, 0 }));
			Assert.Equal(2, res.NumSlingos);
			// 9 = 5 + 5 cells, minus the corner the two lines share.
			Assert.Equal(9, cascade.ConvertedCells.Count);
			Assert.All(cascade.ConvertedCells, c => Assert.True((c.coordinates.x == 0 || c.coordinates.y == 0) && !c.IsDaubed && before[c.coordinates] != Number(c)));
			AssertColumnNumbers(game);
			// Every daubed cell was renewed, so none stays daubed.
			Assert.Equal(0, game.matrix.GetDaubCount());
			Assert.True(game.gameData.LevelObjectives.Single().isAchieved());

			res = DaubAll(game, Row(0));
			Assert.Equal(1, res.NumSlingos);
			Assert.Equal(3, game.gameData.SlingosEarned);
			// A single renewed row turns 5 cells, and the slingo total reaches 2 + 1.
			Assert.Equal(5, cascade.ConvertedCells.Count);
		}

		[Fact]
		public void CharsChallengeGamePlaysItsLevelDataWithoutTutorial()
		{
			// The tutorial frame runs here too, so the assertion below shows that the challenge
			// game itself builds no tutorial.
			Enter("CHARS1", tutorial: true);
			LevelData level = Level("{'id': 'CHARS1', 'type': 3, 'matrix': {'rows': 5, 'cols': 5}, 'reels': 'classic', 'bonusReels': 'bonus',"
				+ " 'stars': [{'type': 'POINTS', 'value': '1000'}]}");
			// The level comes from parsed server JSON, not from config.Levels.
			SlingoGame game = engine.CreateChallengeGameWithLevelData(level, config);

			Assert.Equal(SlingoGameType.CHARS_CHALLENGE, Assert.IsType<SlingoGameCharsChallenge>(game).GetGameType());
			Assert.False(TutorialManager.Instance.IsTutorialConstructed);
			AssertColumnNumbers(game);
			// The thresholds come from the level's stars list, a single 1000.
			Assert.Equal(new[] { 1000 }, game.gameData.GetStarPointThresholds());
			// no gold reels in the level: its final spins roll its reels
			for (int spin = 1; spin <= 11; spin++)
			{
				// Each of the 11 spins fills all 5 reels.
				Assert.Equal(5, game.Spin(false).getReelResults().Count(s => s != null));
			}
		}

		[Fact]
		public void DevilkinsFlipEveryNSpinsMoveAndAreRemovedByADaub()
		{
			SlingoGame game = Play("L8");
			// This is the live dictionary, keyed by the cell each pest sits on, so the checks
			// below see its moves and removals.
			Dictionary<CellCoordinate, DevilkinPest> pests = game.matrix.matrixData.PestCells;
			Assert.Equal(2, pests.Count);
			int preferred = 0;

			for (int spin = 1; spin <= 7; spin++)
			{
				Dictionary<CellCoordinate, int> numbers = Numbers(game);
				SpinResultData result = game.Spin(false);
				SymbolData[] symbols = result.getReelResults();
				Dictionary<string, Cell> flips = result.getPestChanges();
				// With seed 11, both pests flip on odd spins (1, 3, 5, 7) and neither flips on
				// even ones.
				Assert.Equal(spin % 2 == 1 ? 2 : 0, flips.Count);
				foreach (KeyValuePair<string, Cell> flip in flips)
				{
					// A flip is keyed by pest id; the pest's current cell is found from that id.
					CellCoordinate pest = pests.Single(p => p.Value.GetId() == flip.Key).Key;
					CellCoordinate target = flip.Value.coordinates;
					// The flipped cell is a neighbour of the pest and gets a new number.
					Assert.Contains(flip.Value, game.matrix.GetSurroundingCells(pest));
					Assert.NotEqual(numbers[target], Number(flip.Value));
					// a cell the spin matched is taken first
					bool matched = symbols[target.x].Equals(Symbol(SymbolType.SYM_NUMBER, numbers[target]));
					bool couldMatch = game.matrix.GetSurroundingCells(pest).Any(c => !pests.ContainsKey(c.coordinates) && !flips.Values.Contains(c)
						&& symbols[c.coordinates.x].Equals(Symbol(SymbolType.SYM_NUMBER, numbers[c.coordinates])));
					// Either the pest took a cell the spin matched, or no free neighbour, meaning
					// one not holding a pest or already flipped, could have matched.
					Assert.True(matched || !couldMatch);
					preferred += matched ? 1 : 0;
				}
				AssertColumnNumbers(game);

				PostDaubData moves = game.PostDaub();
				// Pests move only after spins 4 and 7 in this seeded run.
				Assert.Equal(spin == 4 || spin == 7 ? 2 : 0, moves.PestMoves.Count);
				// Each move maps a pest to its new cell, and the dictionary already holds it at
				// that cell.
				Assert.All(moves.PestMoves, m => Assert.Same(m.Key, pests[m.Value.coordinates]));
			}
			// Ensures the matched-first case happened at least once with this seed, so the check
			// above is not passed vacuously.
			Assert.True(preferred > 0);

			KeyValuePair<CellCoordinate, DevilkinPest> daubed = pests.First();
			// Daubing a pest's cell removes exactly that pest, and only one remains.
			Assert.Same(daubed.Value, Assert.Single(Daub(game, daubed.Key.x, daubed.Key.y).PestsRemoved));
			Assert.False(pests.ContainsKey(daubed.Key));
			Assert.Single(pests);
		}

		[Fact]
		public void TutorialLevelPlaysItsScriptedCardAndSpins()
		{
			SlingoGame game = Play("L1", tutorial: true);
			Assert.True(TutorialManager.Instance.IsTutorialConstructed);
			// The tutorial card is scripted: row 0 holds 3, 18, 33, 48 and 63, one number per
			// column, each 15 above the last.
			Assert.Equal(new[] { 3, 18, 33, 48, 63 }, Row(0).Select(c => Number(At(game, c[0], c[1]))));
			Assert.Equal(new[] { 1, 16, 31, 46, 61 }, Row(4).Select(c => Number(At(game, c[0], c[1]))));
			Assert.Equal(5, game.gameData.GetRemainingSpinsCount());

			// the tutorial's steps: 3 daubs, then 2 that make a slingo, ...
			int[] daubsPerSpin = { 3, 2, 3, 2, 5 };
			int[] slingosAfter = { 0, 1, 1, 2, 3 };
			for (int spin = 0; spin < 5; spin++)
			{
				SymbolData[] symbols = game.Spin(false).getReelResults();
				// Each spin gives the level's scripted TutorialSpinResults, in order.
				Assert.Equal(config.Levels["L1"].TutorialSpinResults[spin].getReelResults(), symbols);
				int daubs = 0;
				for (int i = 0; i < 5; i++)
				{
					Cell cell = game.matrix.getUndaubedCellsBySymbol(symbols[i], i).FirstOrDefault();
					// For each reel, the first open matching cell in its column is daubed with the
					// reel symbol; only normal daubs are counted.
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
			// Reel 0 of L1 holds weighted symbol sets: one of numbers only, the other of specials.
			Dictionary<SymbolSet, int> sets = config.Levels["L1"].reels.reels[0].getSymbolSets();
			SymbolSet numbers = sets.Keys.Single(s => s.GetUsedSymbolTypes().SequenceEqual(new[] { SymbolType.SYM_NUMBER }));
			SymbolSet specials = sets.Keys.Single(s => s != numbers);
			// Lookups with new SymbolData objects find entries only because equality and hashing
			// go by type and value.
			Assert.Equal(1, numbers.symbolWeights[Symbol(SymbolType.SYM_NUMBER, 7)]);
			Assert.False(numbers.symbolWeights.ContainsKey(Symbol(SymbolType.SYM_NUMBER, 16)));
			Assert.Equal(5, specials.symbolWeights[Symbol(SymbolType.SYM_COINS, 25)]);
			Assert.False(specials.symbolWeights.ContainsKey(Symbol(SymbolType.SYM_COINS, 7)));
			// The same value with a different type is not equal, and Equals(null) is false rather
			// than an exception.
			Assert.NotEqual(Symbol(SymbolType.SYM_COINS, 7), Symbol(SymbolType.SYM_NUMBER, 7));
			Assert.False(Symbol(SymbolType.SYM_NUMBER, 7).Equals(null));
		}

		[Fact]
		public void GamesDoNotShareStateWithTheConfigOrEachOther()
		{
			// L6: ice takes two hits, wood one, a rocket breaks ice at once; a blocked cell is not daubed
			SlingoGame game = Play("L6");
			// Each blocker hit returns DAUB_BLOCKER and leaves the cell undaubed; the daub after
			// the last hit is normal.
			Assert.Equal(DaubResultType.DAUB_BLOCKER, Daub(game, 1, 1).ResultType);
			Assert.False(At(game, 1, 1).IsDaubed);
			Assert.Equal(DaubResultType.DAUB_BLOCKER, Daub(game, 1, 1).ResultType);
			Assert.Equal(DaubResultType.DAUB_NORMAL, Daub(game, 1, 1).ResultType);
			Assert.Equal(DaubResultType.DAUB_BLOCKER, Daub(game, 3, 1, Symbol(SymbolType.SYM_ROCKET)).ResultType);
			Assert.Equal(DaubResultType.DAUB_NORMAL, Daub(game, 3, 1).ResultType);
			Assert.Equal(DaubResultType.DAUB_BLOCKER, Daub(game, 2, 2).ResultType);
			Assert.Equal(DaubResultType.DAUB_NORMAL, Daub(game, 2, 2).ResultType);
			DaubAll(game, Row(0));
			// Daubing row 0 completes pattern R1 in this game.
			Assert.True(game.matrix.matrixData.patternSet.GetPatternById("R1").isComplete());

			MatrixData shipped = config.Levels["L6"].matrix;
			// The config's L6 matrix still has every blocker above 0 and R1 incomplete, so the
			// game worked on its own copy.
			Assert.All(shipped.CellBlockers, b => Assert.True(b.Item.Value > 0));
			Assert.False(shipped.patternSet.GetPatternById("R1").isComplete());
			SlingoGame again = engine.CreateGame("L6", config);
			// A second game from the same config starts with the blocker at (1,1) and no completed
			// pattern.
			Assert.True(again.matrix.HasActiveCellBlocker(At(again, 1, 1)));
			Assert.Empty(again.matrix.getCompletedPatterns());

			// the tutorial's scripted card is copied too
			EngineHost.Reset();
			Daub(Play("L1", tutorial: true), 0, 0);
			// The config's scripted tutorial card and a new L1 game both keep (0,0) undaubed.
			Assert.False(config.Levels["L1"].TutorialMatrix.getCell(0, 0).IsDaubed);
			Assert.False(At(engine.CreateGame("L1", config), 0, 0).IsDaubed);
		}

		[Fact]
		public void DevilBecomesCoinsUnlessItCanStartTheMinigame()
		{
			Enter("D1");
			// A reel set of devils only, added to the shared config; Dispose removes it.
			config.ReelSets["devils"] = (List<object>)Json.Deserialize("[{\"weight\": 1, \"symbols\": {\"SYM_DEVIL\": 1}}]");
			// D1 lists a COINS minigame while D2 lists none, so only D1 can turn a devil into a
			// minigame start.
			SlingoGame game = engine.CreateGameWithLevelData(Level("{'id': 'D1', 'matrix': {'rows': 5, 'cols': 5}, 'reels': 'devils', 'miniGames': ['COINS']}"), config);
			SlingoGame noMinigame = engine.CreateGameWithLevelData(Level("{'id': 'D2', 'matrix': {'rows': 5, 'cols': 5}, 'reels': 'devils'}"), config);

			// spins 1-2 are restricted, one devil a spin, none after a devil spin, 2 minigames a game
			SymbolData coins = Symbol(SymbolType.SYM_COINS, 25);
			// Devils per spin: spins 1–2 are restricted, spin 3 has one, spin 4 none after a devil
			// spin, spin 5 one, and spins 6–7 none, after a spin with a devil and then once two
			// minigames are used. Every other reel shows the 25-coin symbol, and D2 shows coins on
			// every reel.
			foreach (int devils in new[] { 0, 0, 1, 0, 1, 0, 0 })
			{
				SymbolData[] symbols = game.Spin(false).getReelResults();
				Assert.Equal(devils, symbols.Count(s => s.symbolType == SymbolType.SYM_DEVIL));
				Assert.Equal(5 - devils, symbols.Count(s => s.Equals(coins)));
				Assert.All(noMinigame.Spin(false).getReelResults(), s => Assert.Equal(coins, s));
			}
		}
	}
}
