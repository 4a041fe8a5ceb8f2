/*
 * Checks the developer tools and the analytics logging through scripted ProgramRun sessions. Typed
 * cheat commands either act or print a "Cheat refused:" line that names the reason: an unknown
 * command, a bad argument, or a command meant for another mode. The debug panel, toggled with F1,
 * is driven by tapping its buttons by path and checked on the screen dumps and the player's saved
 * data. The analytics tests match NamedEvent log lines by their leading JSON fields and compare
 * recorded values with the player's data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Slingo.Tests
{
    /// <summary>The developer tools (typed cheat commands, the debug panel) and the analytics the game sends (Swrve, Adjust stand-ins log what they record).</summary>
    public class CheatsAnalyticsTests
    {
        // A player seeded on the map (MapTests.At) comes back to it through the title.
        static readonly string[] ToMap = { "wait 3", "tap ActionButton", "wait 10" };
        static readonly string[] IntoLevel1 = { "wait 3", "tap ActionButton", "wait 12" };   // a new player's Play goes into level 1

        [Fact]
        public void TypedCommandsOnTheMapRunThereAndOthersAreRefusedWithAMessage()
        {
            using (var run = MapTests.At("L2"))
            {
                // Each command runs in order on the map. A command meant for ClassicMode is
                // refused here rather than queued, and a misspelt dialog path or a non-numeric
                // powerup argument is refused as a bad argument.
                string output = run.Play(ToMap.Concat(new[] {
                    "/unlocklevel L4 2", "/showdialog Prefabs/Popups/ComingSoonDialog", "wait 2", "/showdialog Prefabs/Popups/NoSuchDialog",
                    "/addcoins 100", "/wingame3stars", "/slingoramatime", "/nosuch 1", "/powerup abc", "/cellreward", "wait 2", "screen" }).ToArray());

                // /unlocklevel L4 2 unlocks L4 and sets 2 stars on L3, the level before it.
                Assert.False(run.Player.Levels["L4"].Locked);
                Assert.Equal(2, run.Player.Levels["L3"].MaxStars);
                Assert.Contains("ComingSoonDialog(Clone)", output);
                Assert.Contains("Cheat refused: bad argument for /showdialog", output);
                Assert.Contains("Cheat refused: /addcoins works in ClassicMode only", output);
                Assert.Contains("Cheat refused: /wingame3stars works in ClassicMode only", output);
                Assert.Contains("Cheat refused: /slingoramatime works in ClassicMode only", output);
                // The coins still read 1000, so the refused /addcoins 100 changed nothing.
                Assert.Equal(1000, run.Player.Currency["COINS"]);
                Assert.Contains("Cheat refused: unknown command /nosuch", output);
                Assert.Contains("Cheat refused: bad argument for /powerup", output);
                Assert.Contains("Cheat refused: /cellreward works in ClassicMode only", output);
            }
        }

        [Fact]
        public void TypedCommandsInALevelSetTheCoinsOpenTheMinigameAndStartTheBonusGame()
        {
            // No seeding: a new player, so IntoLevel1 ends inside level 1, where the
            // ClassicMode-only cheats are accepted.
            using (var run = new ProgramRun())
            {
                string output = run.Play(IntoLevel1.Concat(new[] {
                    "/addcoins 1234", "/devilminigame", "wait 2", "screen", "tap skipGameBtn", "wait 3", "/slingoramatime", "screen" }).ToArray());

                // [0] is the text before the first game screen, [1] the screen after
                // /devilminigame, and [2] the screen after /slingoramatime.
                string[] screens = output.Split("--- ClassicMode ---");
                // /addcoins 1234 sets the coin label to 1,234 and shows it with a thousands
                // separator.
                Assert.Contains("CoinsLabel \"1,234\"", screens[1]);
                Assert.Contains("DevilMinigame(Clone)", screens[1]);
                // The minigame is skipped with skipGameBtn before /slingoramatime, so the last
                // screen shows the bonus game's banner.
                Assert.Contains("Slingorama(Clone) \"Slingorama!\"", screens[2]);
            }
        }

        [Fact]
        public void TheDebugPanelOpensFromItsHotkeyAndItsButtonsRunTheirCheats()
        {
            using (var run = MapTests.At("L2"))
            {
                // The first screen is taken before F1 and the second with the panel open. The
                // second F1 hides the panel again, yet the later taps on panel paths still act, as
                // the player data checks below show.
                string output = run.Play(ToMap.Concat(new[] {
                    "screen", "key F1", "screen", "tap Fireworks/IncrementButton",
                    "key F1", "tap Inventory Item (PUP_SUPER_JOKER)/AddButton", "tap Promotions/StartButton", "wait 2", "screen" }).ToArray());

                // [1] is before the panel, [2] with it open, and [3] after it is closed.
                string[] screens = output.Split("--- MapMode ---");
                Assert.DoesNotContain("DebugPanel", screens[1]);
                Assert.Contains("Hotkey Item (Debug panel)", screens[2]);
                // Inventory rows are named by powerup id; the absent "(15)" row shows that none is
                // named by a bare number.
                Assert.Contains("Inventory Item (PUP_EXTRA_PLAY)", screens[2]);
                Assert.DoesNotContain("Inventory Item (15)", screens[2]);
                Assert.DoesNotContain("DebugPanel", screens[3]);
                Assert.Equal("2", run.Player.Stats["cd.cdp"]);   // day 1 counted by the map, then the cheat's +1
                Assert.Equal(1, run.Player.PowerUps["PUP_SUPER_JOKER"]);
                // Promotions holds dictionaries; the Start button adds one of type
                // HEARTS_HAPPY_HOUR.
                Assert.Contains(run.Player.Promotions, p => (string)((Dictionary<string, object>)p)["type"] == "HEARTS_HAPPY_HOUR");
            }
        }

        [Fact]
        public void TheDebugPanelRefusesAMissingLevelAndUnlocksEveryLevelOfTheLastMap()
        {
            using (var run = MapTests.At("L2"))
            {
                // UnlockButton is tapped with no level chosen, which must not throw.
                // UnlockAllButton then unlocks every level up to L16.
                string output = run.Play(ToMap.Concat(new[] { "key F1", "tap UnlockButton", "screen", "tap UnlockAllButton", "wait 3" }).ToArray());

                Assert.DoesNotContain("[Exception]", output);
                // The level field shows some text whatever is chosen; only a non-empty label is
                // required.
                Assert.Matches("LevelLabel \"[^\"]+\"", output);
                Assert.False(run.Player.Levels["L16"].Locked);
            }
        }

        [Fact]
        public void TheDebugPanelsDialogListOpensTheLevelAndGateDialogsWithTheLevelOfThePlayer()
        {
            using (var run = MapTests.At("L2"))
            {
                var commands = new List<string>(ToMap);
                // For each entry: open the panel, pick it from the dropdown by its quoted label,
                // run 1, take a screen, and close the dialog again so the next entry starts from
                // the plain map.
                foreach (string dialog in new[] { "WIN", "LOSE", "GATE", "GATE_UNLOCK_WITH_RINGO", "FINAL_SPINS" })
                    commands.AddRange(new[] { "key F1", "tap Dialogs/DropdownButton", "tap \"" + dialog + "\"", "run 1", "screen", "tap closeButton", "wait 3" });
                string output = run.Play(commands.ToArray());

                Assert.DoesNotContain("[Exception]", output);
                Assert.Contains("WinPopup(Clone)", output);
                Assert.Contains("LosePopup(Clone)", output);
                Assert.Contains("GateUnlockAskFriendsV2Dialog(Clone)", output);
                // FINAL_SPINS is refused on the map, as it needs a running level.
                Assert.Contains("Cheat refused: FINAL_SPINS opens in ClassicMode only", output);
            }
        }

        [Fact]
        public void PlayingALevelRecordsItsRoundStartFunnelAndRoundEnd()
        {
            using (var run = new ProgramRun())
            {
                // /wingame3stars ends level 1 as a 3-star win, and the wait lets the round-end
                // event be logged.
                string output = run.Play(IntoLevel1.Concat(new[] { "/wingame3stars", "wait 10" }).ToArray());

                // The patterns match only the leading fields, so events can carry further keys
                // after them.
                Assert.Contains("[Swrve] NamedEvent round_start {\"level\":\"L1\",\"roundId\":\"1\",\"replay\":\"False\"", output);
                Assert.Contains("[Swrve] NamedEvent level_funnel {\"step\":\"ringo_0\"", output);
                // The score is captured so it can be compared with the MaxScore saved for L1.
                Match end = Regex.Match(output, "\\[Swrve\\] NamedEvent round_end \\{\"level\":\"L1\",\"roundId\":\"1\",\"success\":\"True\",\"replay\":\"False\",\"score\":\"(\\d+)\",\"stars\":\"3\"");
                // The whole output is the failure message, so a missing event shows what was
                // logged instead.
                Assert.True(end.Success, output);
                Assert.Equal(long.Parse(end.Groups[1].Value), run.Player.Levels["L1"].MaxScore);
                Assert.Equal(3, run.Player.Levels["L1"].MaxStars);
            }
        }

        [Fact]
        public void APurchaseIsRecorded()
        {
            using (var run = MapTests.At("L2"))
            {
                // One coin refill is bought from the coin store opened from the coins button.
                string output = run.Play(ToMap.Concat(new[] { "tap CoinsButton", "wait 2", "tap StoreCoinRefillItem(Clone)", "wait 3" }).ToArray());

                Assert.Contains("[Swrve] NamedEvent purchase {\"currency\":\"coins\",\"firstTime\":\"False\",\"store\":\"coin_store_default\"", output);
                // After the purchase the player holds 2200 coins.
                Assert.Equal(2200, run.Player.Currency["COINS"]);
            }
        }

        [Fact]
        public void ACrashIsReportedOnce()
        {
            using (var run = new ProgramRun())
            {
                // Outside a level the devil minigame has no game to read: its Start throws, as a crash would.
                string output = run.Play("wait 3", "/devilminigame", "wait 1");

                Assert.Contains("[Exception] System.NullReferenceException", output);
                // Exactly one crash_report event, though the exception is also printed to the log.
                Assert.Single(Regex.Matches(output, "NamedEvent custom \\{\"kingdom\":\"crash_report\",\"phylum\":\"sysops\",\"condition\":\"System.NullReferenceException"));
            }
        }
    }
}
