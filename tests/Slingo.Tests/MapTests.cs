/*
 * Drives the whole program through scripted command lists (taps, waits, keys, screen and sounds
 * dumps, slash commands) and checks both the printed screens and the player record held by
 * run.Server. At gets a player to a chosen node: a first run reaches the map or level 1, then
 * dev-cheats posted over HTTP reset the player and set the level. Play then launches again,
 * prepends the title-to-map steps, fails on any printed exception and splits the output into
 * screens. Between runs, Cheat calls or direct edits of run.Player, run.Server.TimeOffsetMs and
 * Stats change the state that the next Play loads.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xunit;

namespace Slingo.Tests
{
	/// <summary>The map: nodes and top bar, back and quit, gates, maps, Hearts Happy Hour, daily fireworks, settings, sounds, tutorial.</summary>
	public class MapTests
	{
		/// <summary>
		/// Title, Play, then time to load; for a new player these steps end inside level 1, not on
		/// the map.
		/// </summary>
		static readonly string[] ToMap = { "wait 3", "tap ActionButton", "wait 8" };
		/// <summary>
		/// Used first in tests whose map opens with the daily fireworks popup, so the later taps
		/// reach the map.
		/// </summary>
		const string CloseDaily = "tap DailyFireworksPowerup(Clone)/closeButton";

		/// <summary>The program from its start to the map, then these commands; returns the screens (and sounds) it printed.</summary>
		static string[] Play(ProgramRun run, params string[] commands)
		{
			// run.Play starts again from the title screen on each call, so ToMap comes first every
			// time.
			string output = run.Play(ToMap.Concat(commands).ToArray());
			Assert.DoesNotContain("[Exception]", output);
			// Splitting on "\n--- " and skipping the first piece drops what was printed before the
			// first screen, so each element starts with the mode name, e.g. "MapMode ---", which
			// the StartsWith checks rely on.
			return output.Split("\n--- ").Skip(1).ToArray();
		}

		/// <summary>The clips a "sounds" command printed (at the start of its screen).</summary>
		static string[] Sounds(string screen)
		{
			// Removes "\r" so Windows line ends don't cling to names, drops the header line, and
			// then keeps lines up to the first empty one or the first one with a space. Clip names
			// have no spaces but screen rows do: the lines header, "GSKLevelSelect",
			// "LevelPopup(Clone) [tap]" give { "GSKLevelSelect" }.
			return screen.Replace("\r", "").Split('\n').Skip(1).TakeWhile(line => line.Length > 0 && !line.Contains(' ')).ToArray();
		}

		/// <summary>The test's own call of the server stand-in's dev-cheats for the player.</summary>
		static void Cheat(ProgramRun run, string json)
		{
			using (var http = new HttpClient())
			{
				// One JSON object can carry several cheats, as in setLevel together with ringos;
				// the session ties them to this player.
				var form = new FormUrlEncodedContent(new Dictionary<string, string> { { "game_session", run.Player.Session }, { "data", json } });
				// Blocking on Result makes the cheat land before the next Play loads. An answer
				// without "success":true fails the test.
				Assert.Contains("\"success\":true", http.PostAsync(run.Server.Url + "slingo/game/service/dev-cheats", form).Result.Content.ReadAsStringAsync().Result);
			}
		}

		/// <summary>A player who reached this node (the levels before it won with 3 stars), and more cheats: after a first Play
		/// that took the new player into level 1, the next Play starts on the map.</summary>
		internal static ProgramRun At(string node, string more = "")
		{
			var run = new ProgramRun();
			// This first run creates the player and its session, and the cheats need both.
			run.Play(ToMap);
			Cheat(run, "{\"deletePlayer\":\"delete\"}");
			// more is spliced into the object, so it must begin with a comma: ",\"setRingos\":40"
			// gives {"setLevel":"G2","ringos":3,"setRingos":40}.
			Cheat(run, "{\"setLevel\":\"" + node + "\",\"ringos\":3" + more + "}");
			return run;
		}

		[Fact]
		public void TheMapShowsTheLevelsReachedAndTheTopBarCountsDown()
		{
			using (var run = At("L2"))
			{
				string map = Play(run, "screen")[0];
				Assert.StartsWith("MapMode ---", map);
				Assert.Contains("LevelNumber \"2\"", map);
				Assert.DoesNotContain("LevelNumber \"3\"", map);
				Assert.Contains("CoinsLabel \"1,000\"", map);
				Assert.Contains("SpinnersLabel \"50\"", map);
				Assert.Contains("HeartsLabel \"5\"", map);
				Assert.Contains("HeartsTimerLabel \"FULL\"", map);

				// Cheats sent between runs show up on the next Play's map.
				Cheat(run, "{\"setLevel\":\"L3\",\"ringos\":2,\"setHearts\":3,\"setCoins\":2500}");
				map = Play(run, "screen")[0];
				Assert.Contains("LevelNumber \"3\"", map);
				Assert.DoesNotContain("LevelNumber \"4\"", map);
				Assert.Contains("CoinsLabel \"2,500\"", map);
				Assert.Contains("HeartsLabel \"3\"", map);
				// With three of five hearts the timer counts down. Either 29 or 30 minutes is
				// accepted because time passes before the screen prints.
				Assert.Matches("HeartsTimerLabel \"0:(29|30):\\d\\d\"", map);
			}
		}

		[Fact]
		public void EscapeClosesAPopupThenLeavesTheMapThenQuits()
		{
			using (var run = At("L2"))
			{
				string[] screens = Play(run, "tap L1/LevelNode(Clone)/NodeButton", "wait 2", "screen", "key Escape", "wait 2", "screen",
					"key Escape", "wait 3", "screen", "key Escape", "screen");
				Assert.Contains("LevelPopup(Clone)", screens[0]);
				Assert.StartsWith("MapMode ---", screens[1]);
				Assert.DoesNotContain("LevelPopup(Clone)", screens[1]);
				Assert.StartsWith("TitleScreenMode ---", screens[2]);
				// The third Escape quits, so its screen command prints nothing and only three
				// screens come back.
				Assert.Equal(3, screens.Length);
			}
		}

		[Fact]
		public void TheServerDownAtLoadingShowsNoConnectionAndGoesBackToTheTitle()
		{
			using (var run = new ProgramRun())
			{
				run.Play(ToMap);
				// With the server gone, the next launch's loading requests fail.
				run.Server.Dispose();
				// Calls run.Play directly, without the Play helper: that helper would prepend
				// ToMap and would reject this run's output.
				string[] screens = run.Play("wait 3", "screen", "tap CustomMessageDialog(Clone)/closeButton", "wait 2", "screen").Split("\n--- ").Skip(1).ToArray();
				Assert.StartsWith("LoadingMode ---", screens[0]);
				Assert.Contains("title \"No Connection\"", screens[0]);
				Assert.StartsWith("TitleScreenMode ---", screens[1]);
			}
		}

		[Fact]
		public void AfterLevel8TheTutorialGateOpensFreeAndTheNextMapCanBeVisited()
		{
			using (var run = At("L8"))
			{
				string[] screens = Play(run, CloseDaily, "tap L8/LevelNode(Clone)/NodeButton", "wait 2", "tap GotitButton", "wait 1", "tap playButton", "wait 12",
					"/wingame3stars", "wait 15", "tap NextButton", "wait 6", "screen", "tap unlockButton", "wait 5",
					"screen", "tap NextMapButton", "wait 8", "screen", "tap PreviousMapButton", "wait 8", "screen");
				Assert.Contains("unlockButtonFreeLabel \"Free\"", screens[0]); // the token went on to the gate after the win
				Assert.DoesNotContain("NextMapButton", screens[0]);
				Assert.Contains("NextMapButton [tap]", screens[1]);
				Assert.StartsWith("MapMode2 ---", screens[2]);
				Assert.Contains("LevelNumber \"9\"", screens[2]);
				Assert.DoesNotContain("LevelNumber \"10\"", screens[2]);
				Assert.StartsWith("MapMode ---", screens[3]);
				// The gate past L8 is open and L9 is reached, which is what makes the second map
				// visitable.
				Assert.False(run.Player.Gates["G1"].Locked);
				Assert.True(run.Player.Levels.ContainsKey("L9"));
			}
		}

		[Fact]
		public void AGateOpensWithRingosSpinnersFriendsOrTimeAndTheLastSaysComingSoon()
		{
			const string TapG2 = "tap G2/GateNode(Clone)/NodeButton";
			// Four separate runs, each opening G2 a different way: 40 ringos, 10 ringos plus
			// spinners, friends' help, and an elapsed wait.
			using (var run = At("G2", ",\"setRingos\":40"))
			{
				string[] screens = Play(run, CloseDaily, TapG2, "wait 1", "sounds", "wait 5", "screen");
				Assert.Contains("GSKKeyGateUnlockGeneric", Sounds(screens[0])); // the gate opens
				Assert.Contains("GSKMapCloudDisperse", Sounds(screens[0])); // its clouds go
				Assert.Contains("LevelNumber \"13\"", screens[1]); // the token moved on to the level behind
				// The gate costs 30 ringos, the figure its sign shows as 10/30, so 40 - 30 leaves
				// 10.
				Assert.Equal(10, run.Player.Currency["RINGOS"]);
				Assert.False(run.Player.Gates["G2"].Locked);

				Cheat(run, "{\"setLevel\":\"G3\",\"ringos\":3}");
				Assert.Contains("title \"Coming Soon\"", Play(run, CloseDaily, "tap G3/GateNode(Clone)/NodeButton", "wait 2", "screen")[0]);
			}
			using (var run = At("G2", ",\"setRingos\":10"))
			{
				string[] screens = Play(run, CloseDaily, TapG2, "wait 2", "screen", "tap unlockButton", "wait 6", "screen");
				Assert.Contains("RingoLabel \"10/30\"", screens[0]); // the sign at the gate
				Assert.Contains("RingoUnlockCount \"20\"", screens[0]);
				Assert.Contains("unlockButtonQuantity \"20\"", screens[0]);
				Assert.Contains("LevelNumber \"13\"", screens[1]);
				// With 10 of 30 ringos, 20 are missing. unlockButton pays them with 20 spinners,
				// so the starting 50 drops to 30.
				Assert.Equal(30, run.Player.Currency["PREMIUM_GOLD"]);
				Assert.False(run.Player.Gates["G2"].Locked);
			}
			using (var run = At("G2"))
			{
				// The three unlock entries go straight into the player record, each with itemType
				// 1 and its own sender, before the program loads them.
				for (int i = 0; i < 3; i++)
					run.Player.Unlocks.Add(new Dictionary<string, object> { { "id", 9000L + i }, { "itemType", 1L },
						{ "attributes", new Dictionary<string, object> { { "sender", "friend" + i } } } });
				string[] screens = Play(run, CloseDaily, TapG2, "wait 2", "screen", "tap actionButton", "wait 6");
				Assert.Contains("FriendGateHelpDialog(Clone)", screens[0]);
				// Metadata lists the senders in the order of the Unlocks entries.
				Assert.Equal(new object[] { "friend0", "friend1", "friend2" }, run.Player.Gates["G2"].Metadata);
			}
			using (var run = At("G2"))
			{
				run.Player.Stats["gt.rchd.ms"] = "1000";
				// The stored stat is set to 1000 and the server clock moves 4 * 24 * 3600 * 1000 =
				// 345,600,000 ms ahead.
				run.Server.TimeOffsetMs = 4 * 24 * 3600 * 1000L;
				// Nobody taps the gate; wait 12 leaves time for the periodic check to open the
				// dialog before the screen prints.
				string[] screens = Play(run, CloseDaily, "wait 12", "screen", "tap actionButton", "wait 6");
				Assert.Contains("title \"Gate Unlocked!\"", screens[0]); // the 10 s check found the wait over
				Assert.False(run.Player.Gates["G2"].Locked);
			}
		}

		[Fact]
		public void GateHelpFromFriendsInTheFacebookInboxOpensTheGate()
		{
			using (var run = At("G2"))
			{
				// The help requests are accepted from the menu's inbox before the gate is tapped,
				// so the gate dialog finds them already received.
				string[] screens = Play(run, CloseDaily, "tap MenuButton", "wait 1", "tap FacebookButton", "wait 2", "tap InboxButton", "wait 2", "tap AcceptAllButton",
					"wait 3", "tap closeButton", "wait 2", "tap G2/GateNode(Clone)/NodeButton", "wait 2", "screen", "tap actionButton", "wait 6");
				Assert.Contains("FriendGateHelpDialog(Clone)", screens[0]);
				Assert.False(run.Player.Gates["G2"].Locked);
				Assert.Equal(new object[] { "100000000000004", "100000000000003", "100000000000002" }, run.Player.Gates["G2"].Metadata); // Chloe, Ben, Alice: Accept All takes the last first
			}
		}

		[Fact]
		public void HeartsHappyHourLetsPlayWithoutHeartsUntilItEnds()
		{
			using (var run = At("L2"))
			{
				// Zero hearts and an hour-long promotion: without the promotion, Play would open
				// the heart store.
				Cheat(run, "{\"setHearts\":0,\"startPromotion\":\"HEARTS_HAPPY_HOUR\",\"durationMs\":3600000}");
				var promotion = (Dictionary<string, object>)run.Player.Promotions[0];
				promotion["startTime"] = (long)promotion["startTime"] - 60000; // begun a minute ago: the device's clock may lag the server's by a second
				string[] screens = Play(run, "wait 2", "screen", "tap HeartsHappyHourDialog(Clone)/closeButton", "wait 2",
					"tap L1/LevelNode(Clone)/NodeButton", "wait 2", "tap playButton", "wait 10", "screen");
				Assert.Contains("TitleText \"Hearts Happy Hour!\"", screens[0]);
				Assert.Matches("CountdownText \"(0:5\\d:\\d\\d|1:00:00)\"", screens[0]); // an hour, as the device clock counts it
				Assert.StartsWith("ClassicMode ---", screens[1]);
				// The level started while HEARTS stayed at 0.
				Assert.Equal(0, run.Player.Currency["HEARTS"]);

				screens = Play(run, "wait 2", "tap HeartsHappyHourDialog(Clone)/closeButton", "wait 2", "key F1", "tap Promotions/EndButton", "wait 5", "screen");
				Assert.Contains("TitleText \"Happy Hour Is Over\"", screens[0]);
				// Ending the promotion from the F1 panel's Promotions/EndButton clears it from the
				// player record.
				Assert.Empty(run.Player.Promotions);
			}
		}

		[Fact]
		public void AHappyHourEndedEarlyStaysQuietWhenItsTimeComes()
		{
			using (var run = new ProgramRun(hostServer: true))
			{
				// The test passes when Play's exception check sees no exception across both starts
				// and the end between them.
				string[] start = { "key F1", "tap Promotions/StartButton", "wait 3" };
				// the next start's answers bring the server's time past the first one's end: its dropped timer must not fire
				Play(run, start.Concat(new[] { "key F1", "tap Promotions/EndButton", "wait 3", "clock 0.00:11" }).Concat(start).ToArray());
			}
		}

		[Fact]
		public void TheDailyFireworksGrowWithConsecutiveDays()
		{
			using (var run = At("L5"))
			{
				Assert.Contains("MessageRockets \"Day 1: 1 rocket\"", Play(run, "screen")[0]);
				// The popup shows on the day's first load only, so a second Play on the same day
				// has none.
				Assert.DoesNotContain("DailyFireworksPowerup", Play(run, "screen")[0]);
				// Moving the server clock one day ahead makes the next load a consecutive day.
				run.Server.TimeOffsetMs = 24 * 3600 * 1000L;
				Assert.Contains("MessageRockets \"Day 2: 2 rockets\"", Play(run, "screen")[0]);
				// The stored stat follows the day count shown, here 2.
				Assert.Equal("2", run.Player.Stats["cd.cdp"]);
			}
		}

		[Fact]
		public void TheDailyFireworksBoxIsFreeInTheLevelPopupOnceADay()
		{
			using (var run = At("L5"))
			{
				string[] popup = { CloseDaily, "tap L5/LevelNode(Clone)/NodeButton", "wait 2", "tap GotitButton", "wait 1", "screen" };
				string[] first = Play(run, popup.Concat(new[] { "tap PowerupSlot4/PowerupIconMap(Clone)", "wait 2", "tap playButton", "wait 16" }).ToArray());
				string again = Play(run, popup)[0];
				// On the first visit, slot 4 holds one free box; it is selected, and Play consumes
				// it.
				Assert.Contains("PowerupSlot4\n        PowerupIconMap(Clone) [tap]\n          Quantity\n            Number \"1\"", first[0].Replace("\r", ""));
				Assert.Contains("Powerup instance consumed:PUP_FIREWORKS_BOX", first[0]);
				// On the same day slot 4 has no Quantity, and PowerupSlot5 comes straight after
				// its icon.
				Assert.Contains("PowerupSlot4\n        PowerupIconMap(Clone) [tap]\n      PowerupSlot5", again.Replace("\r", ""));
			}
		}

		[Fact]
		public void TheSettingsMenuTogglesSoundAndMusicOpensLinksAndLeaves()
		{
			using (var run = At("L2"))
			{
				// Calls run.Play directly because the OpenURL checks need the whole output, not
				// the split screens.
				string output = run.Play(ToMap.Concat(new[] { "screen", "tap MenuButton", "wait 1", "tap MusicButton", "tap SoundButton",
					"tap TermsButton", "tap CustomerServiceButton", "tap L1/LevelNode(Clone)/NodeButton", "sounds", "tap MainMenuButton", "wait 3", "screen" }).ToArray());
				string[] screens = output.Split("\n--- ").Skip(1).ToArray();
				Assert.Contains("buildVersionLabel \"Version 1.0.0\"", screens[0]);
				// Music and sound were both switched off, so the node tap plays no clip.
				Assert.Empty(Sounds(screens[1]));
				Assert.Contains("OpenURL: https://", output);
				Assert.Contains("OpenURL: mailto:", output);
				Assert.StartsWith("TitleScreenMode ---", screens[2]);

				screens = Play(run, "sounds", "tap L1/LevelNode(Clone)/NodeButton", "wait 2", "tap playButton", "wait 12", "tap MenuButton", "wait 1",
					"tap MainMenuButton", "wait 2", "screen");
				Assert.Empty(Sounds(screens[0])); // still off after a restart
				Assert.StartsWith("ClassicMode ---", screens[1]);
				// From inside a level, MainMenuButton asks to quit first instead of leaving.
				Assert.Contains("title \"Quit Level?\"", screens[1]);
			}
		}

		[Fact]
		public void MusicFollowsTheMapOrLevelAndTapsSound()
		{
			using (var run = At("L11"))
			{
				string[] screens = Play(run, CloseDaily, "wait 1", "sounds", "tap L11/LevelNode(Clone)/NodeButton", "sounds", "wait 2", "tap GotitButton", "wait 1", "tap playButton", "wait 12", "sounds");
				Assert.Contains("MapMusicLoop2", Sounds(screens[0]));
				Assert.Contains("GSKLevelSelect", Sounds(screens[1]));
				Assert.Contains("meadowsAmbientLoop", Sounds(screens[2]));
				// Entering the level swaps the map loop for the level's ambient loop.
				Assert.DoesNotContain("MapMusicLoop2", Sounds(screens[2]));
			}
		}

		[Fact]
		public void ANewPlayerGoesIntoLevel1AndAfterTheWinTheMapTutorialPointsAtLevel2()
		{
			using (var run = new ProgramRun())
			{
				// No At: a new player lands in level 1, and /wingame3stars ends it with three
				// stars.
				string[] screens = Play(run, "wait 2", "screen", "/wingame3stars", "wait 15",
					"tap NextButton", "wait 5", "screen", "tap Step1/L2Node/NodeButton", "wait 3", "screen");
				Assert.StartsWith("ClassicMode ---", screens[0]);
				// The second-to-last screen is the map after the win, where the tutorial's Step1
				// points at L2.
				Assert.Contains("Step1", screens[screens.Length - 2]);
				Assert.Contains("titleLabel \"Jokers\"", screens[screens.Length - 1]);
				Assert.Equal("1", run.Player.Stats["MapFUXState"]);
			}
		}

		[Fact]
		public void TheTopBarOffersARewardVideoWhenCoinsRunLow()
		{
			using (var run = At("L2"))
			{
				// At 1,000 coins the top bar has no video button; the setCoins cheat of 400 makes
				// it appear.
				Assert.DoesNotContain("RewardVideoCoinButton", Play(run, "screen")[0]);
				Cheat(run, "{\"setCoins\":400}");
				string[] screens = Play(run, "screen", "tap RewardVideoCoinButton", "wait 3", "screen", "tap ClaimRewardDialog(Clone)/actionButton", "wait 3", "screen");
				Assert.Contains("RewardVideoCoinButton [tap]", screens[0]);
				Assert.Contains("caption \"100 Coins!\"", screens[1]);
				// The video's 100 coins on top of 400 give 500.
				Assert.Contains("CoinsLabel \"500\"", screens[2]);
				Assert.Equal(500, run.Player.Currency["COINS"]);
			}
		}
	}
}
