using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Slingo.Tests
{
	/// <summary>Playing a level as a person does: the start popup on the map, spins and daubs, final spins, the result.</summary>
	public class LevelPlayTests
	{
		// A new player: title, Play, straight into level L1; a level is playable some 7 s after it loads.
		static readonly string[] PlayL1 = { "wait 3", "tap ActionButton", "wait 25" };

		// Each spin: the spin button, the devil coin minigame skipped (1,000 coins) if one comes, then a tap on every cell of the card
		// (a tap daubs the cell if a reel matches it, and does nothing else).
		static IEnumerable<string> Spins(int count)
		{
			for (int spin = 0; spin < count; spin++)
			{
				yield return "tap SpinButton";
				yield return "wait 10";
				yield return "tap skipGameBtn";
				yield return "wait 3";
				for (int row = 0; row < 5; row++)
					for (int col = 0; col < 5; col++) { yield return "tap Cell_" + col + "_" + row; yield return "wait 0.5"; }
			}
		}

		static string[] Commands(params IEnumerable<string>[] parts) { return parts.SelectMany(p => p).ToArray(); }

		static long Value(Dictionary<string, object> result, string key) { return Convert.ToInt64(result[key].ToString()); }

		[Fact]
		public void TheStartPopupShowsTheLevelAndPlaySpendsAHeartOrOpensTheHeartStore()
		{
			using (var run = MapTests.At("L2"))
			{
				string output = run.Play("wait 3", "tap ActionButton", "wait 15", "tap L1/LevelNode(Clone)/NodeButton", "wait 3", "screen", "tap playButton", "wait 20", "screen");
				Assert.Contains("titleLabel \"Spin and Daub\"", output);
				Assert.Contains("subTitleLabel \"Make a Slingo!\"", output); // won with 3 stars: no goal left, the subtitle
				Assert.Contains("PowerupIconMap(Clone) [tap]", output);
				Assert.Contains("Leaderboard(Clone)", output);
				Assert.Contains("--- ClassicMode ---", output);
				Assert.Contains("SpinButton [tap]", output);
				Assert.Equal(4, run.Player.Currency["HEARTS"]);

				run.Player.Currency["HEARTS"] = 0;
				output = run.Play("wait 15", "tap L1/LevelNode(Clone)/NodeButton", "wait 3", "tap playButton", "wait 3", "screen");
				Assert.Contains("StoreHeartRefillDialog(Clone)", output);
				Assert.DoesNotContain("--- ClassicMode ---", output);
			}
		}

		[Fact]
		public void TheTutorialLevelPlaysItsScriptedSpinsToAWinAndOpensTheNextLevel()
		{
			using (var run = new ProgramRun())
			{
				string output = run.Play(Commands(PlayL1, Spins(1), new[] { "screen" }, Spins(4),
					new[] { "wait 5", "screen", "tap closeButton", "wait 25", "screen", "tap NextButton", "wait 10", "screen" }));
				// the first scripted spin and its three daubs
				Assert.Matches("label \"3\"\\s+Reel\\(Clone\\)\\s+label \"18\"\\s+Reel\\(Clone\\)\\s+label \"35\"\\s+Reel\\(Clone\\)\\s+label \"48\"", output);
				Assert.Matches("Cell_3_0\\s+Number \"48\"\\s+DaubMark \"X\"", output);
				// out of spins: the final spins offer, declined
				Assert.Contains("title \"Last Ringo!\"", output);
				Assert.Contains("subtitle \"1,500 points to go!\"", output);
				Assert.DoesNotContain("[Exception]", output); // no level reached yet: no final-spins video before its starting level
				// the result on the map: score and coins won; then the next level is open
				Assert.Contains("SubTitleLabel \"4,500\"", output);
				Assert.Contains("CoinsWonLabel \"You have won 20 coins!\"", output);
				// round_end analytics: the coins won, the spins used and the next star's points
				Assert.Contains("\"coinsWon\":\"20\",\"spinnersWon\":\"0\",\"rewardedVideoSpins\":\"0\",\"spinsUsed\":\"5\",\"nextGoal\":\"6000\"", output);
				Assert.Matches("L2\\s+LevelNode\\(Clone\\)\\s+LevelNumber \"2\"", output);

				Dictionary<string, object> end = run.Player.LevelEnds.Last();
				Assert.Equal("L1", end["levelId"].ToString());
				Assert.Equal(4500, Value(end, "score"));
				Assert.Equal(2, Value(end, "stars"));
				Assert.Equal(2, run.Player.Levels["L1"].MaxStars);
				Assert.True(run.Player.Levels.ContainsKey("L2"));
			}
		}

		[Fact]
		public void TheTutorialStartsWithTheLevelSoItsNextStepFollowsTheSecondSpinsSlingo()
		{
			using (var run = new ProgramRun())
			{
				string output = run.Play(Commands(PlayL1, Spins(2), new[] { "wait 3", "screen" }));
				Assert.Matches("Step5\\s+TutorialNextButton \\[tap\\]", output);
			}
		}

		[Fact]
		public void Level4sTutorialOffersFreeSpinnersWhenItsScriptedSpinsRunOut()
		{
			using (var run = MapTests.At("L4"))
			{
				string output = run.Play(Commands(new[] { "wait 12", "tap DailyFireworksPowerup(Clone)/closeButton", "wait 2", "tap L4/LevelNode(Clone)/NodeButton",
					"wait 3", "tap PowerupUnlockMoment/closeButton", "wait 2", "tap PowerupSlot1/PowerupIconMap(Clone)", "wait 1",
					"tap PowerupSlot3/PowerupIconMap(Clone)", "wait 1", "tap playButton", "wait 20", // L4 not won yet: its popup's tutorial hands out an Extra Play
					"tap Step31/TutorialNextButton", "wait 2" }, Spins(10), Enumerable.Repeat(new[] { "tap SpinButton", "wait 10" }, 4).SelectMany(s => s),
					new[] { "wait 10", "screen" }));
				Assert.Matches("Step62\\s+TutorialNextButton \\[tap\\]", output); // spins used up, the free spinners claimed (Step61): its last step
			}
		}

		[Fact]
		public void FinalSpinsBoughtWithSpinnersFillTheHopperAndPlayOn()
		{
			using (var run = new ProgramRun())
			{
				string output = run.Play(Commands(PlayL1, Spins(5), new[] { "wait 10", "screen", "tap optionABtn", "wait 5", "screen" }, Spins(4), new[] { "wait 15", "screen" }));
				Assert.Contains("SpinnersLabel \"45\"", output);
				Assert.Equal(4, Regex.Matches(output, "\"SpinType\":\"gold\"").Count);
				Assert.Equal(45, run.Player.Currency["PREMIUM_GOLD"]);
				// offered before the purchase, and again if the bought (random) spins are spent without a win
				Assert.InRange(Regex.Matches(output, "FinalSpins\\(Clone\\)").Count, 1, 2);
			}
		}

		[Fact]
		public void FinalSpinsVideoGivesASpinAndPlayGoesOn()
		{
			using (var run = MapTests.At("L3"))
			{
				string output = run.Play(Commands(new[] { "wait 12", "tap L3/LevelNode(Clone)/NodeButton", "wait 3", "tap playButton", "wait 16" }, Spins(7),
					new[] { "wait 10", "screen", "tap RewardedVideoButton", "wait 10" }, Spins(1)));
				Assert.Contains("RewardedVideoAwardLabel \"+1\\nSpin\"", output);
				string after = output.Substring(output.IndexOf("tapped RewardedVideoButton"));
				Assert.Contains("\"type\":\"rewarded_video_last_spins\"", after);
				Assert.Contains("\"action\":\"spin\"", after);
			}
		}

		[Fact]
		public void QuittingALevelLosesTheHeartAndShowsTheFirstGoal()
		{
			using (var run = new ProgramRun())
			{
				string output = run.Play(Commands(PlayL1, new[] { "tap SpinButton", "wait 5", "key Escape", "wait 2", "screen", "tap quitButton", "wait 25", "screen" }));
				Assert.Contains("message \"If you quit now you will lose a heart.\"", output);
				string map = output.Substring(output.LastIndexOf("--- "));
				Assert.StartsWith("--- MapMode ---", map);
				Assert.Contains("titleLabel \"Level Failed\"", map);
				Assert.Contains("descriptionLabel \"Score 2000 points\"", map);
				Assert.DoesNotContain("Hearts Happy Hour Helper", output); // the popup manager started before the map

				Dictionary<string, object> end = run.Player.LevelEnds.Single();
				Assert.Equal("L1", end["levelId"].ToString());
				Assert.Equal(0, Value(end, "stars"));
				Assert.Equal(4, run.Player.Currency["HEARTS"]);
			}
		}

		[Fact]
		public void SlingoramaPlaysTheBonusGameToTheResult()
		{
			using (var run = new ProgramRun())
			{
				string output = run.Play(Commands(PlayL1, Spins(1), new[] { "/slingoramatime", "wait 10", "screen", "wait 60", "screen" }));
				// the bonus reels hold jokers and coins, shown by name
				Assert.Matches("label \"(JOKER|SUPER JOKER|COINS)\"", output);
				Assert.Contains("WinPopup(Clone)", output);

				Dictionary<string, object> end = run.Player.LevelEnds.Single();
				Assert.True(Value(end, "stars") > 0);	// 300 points before the bonus game, 2,000 for the first star
			}
		}

		[Fact]
		public void ALevelAlreadyWonStillPlacesItsMysteryRewardOnTheCard()
		{
			using (var run = MapTests.At("L6"))
			{
				// L5, won with 3 stars: the debug panel's rewards grid shows the card's rewards, "?" a mystery
				string output = run.Play("wait 12", "tap DailyFireworksPowerup(Clone)/closeButton", "wait 2", "tap L5/LevelNode(Clone)/NodeButton", "wait 3",
					"tap GotitButton", "wait 1", "tap playButton", "wait 20", "key F1", "screen");
				Assert.Contains("GridItem_0-1 \"¢\"", output);
				Assert.Matches("GridItem_\\d-\\d \"\\?\"", output);
			}
		}

		[Fact]
		public void TheCoinsOfAReelAndOfTheStarWonAllReachTheServer()
		{
			using (var run = MapTests.At("L2"))
			{
				string output = run.Play("wait 12", "tap L2/LevelNode(Clone)/NodeButton", "wait 3", "tap GotitButton", "wait 1", "tap playButton", "wait 16",
					"key F1", "tap ReelList1", "tap \"SYM_COINS\"", "key F1", "tap SpinButton", "wait 12", "screen", "/wingame1stars", "wait 15", "screen");
				Assert.Contains("CoinsLabel \"1,025\"", output.Substring(output.IndexOf("--- ClassicMode ---"))); // the reel's coin on the level's top bar
				Assert.Contains("CoinsWonLabel \"You have won 10 coins!\"", output);
				Assert.Contains("CoinsLabel \"1,035\"", output.Substring(output.LastIndexOf("--- MapMode ---")));
				Assert.Equal(1035, run.Player.Currency["COINS"]); // 1,000, the reel's 25 (coins.json), the star's 10 (level end)
			}
		}

		[Fact]
		public void ACascadeLevelAndADevilkinLevelPlayToTheEnd()
		{
			using (var run = MapTests.At("L8"))
			{
				foreach (string level in new[] { "L7", "L8" })
				{
					string output = run.Play(Commands(new[] { "wait 15", "tap DailyFireworksPowerup(Clone)/closeButton" },
						new[] { "tap " + level + "/LevelNode(Clone)/NodeButton", "wait 3", "tap GotitButton", "wait 2", "tap playButton", "wait 20", "/addcoins 5000" },
						Spins(18), new[] { "wait 10", "tap closeButton", "wait 25", "screen" }));
					Assert.DoesNotContain("[Exception]", output);
					string map = output.Substring(output.LastIndexOf("--- "));
					Assert.StartsWith("--- MapMode ---", map);
					Assert.Matches("(WinPopup|LosePopup)\\(Clone\\)", map);
					Assert.Contains(run.Player.LevelEnds, end => end["levelId"].ToString() == level);
				}
			}
		}
	}
}
