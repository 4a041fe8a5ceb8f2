/*
 * Drives a scripted session through ProgramRun and checks the weekly chars challenge as the player
 * sees it: hidden below L6, shown with its countdown on the map, played without spending a heart,
 * then tallied and rewarded once. Most tests seed a player on the map with MapTests.At, then raise
 * their max map level to L8 before the map is shown again. They move the server's time past the
 * week's end and the tally hour, either through TimeOffsetMs or the typed clock command.
 * Assertions read the text screen dumps that Play returns, cut at their "--- MapMode ---" and "---
 * ClassicMode ---" headers.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Slingo.Tests
{
    /// <summary>The weekly chars challenge: on the map, its level, and its settling after the tally.</summary>
    public class ChallengeTests
    {
        /// <summary>
        /// WeekMs is 7 × 24 × 3600 × 1000 ms and TallyMs is 3600 × 1000 ms; the offsets below add
        /// 60000 (one minute) so each check lands just inside the next phase rather than on its
        /// boundary.
        /// </summary>
        const long WeekMs = 604800000L, TallyMs = 3600000L;

        // A player on the map below L6 (the challenge is hidden there) comes back having reached L8; returns the first map visit.
        static string NewPlayerAtL8(ProgramRun run)
        {
            // The first map visit is played before MaxMapLevels changes, so it shows what a player
            // below L6 sees; the next map load reads L8.
            string first = run.Play("wait 3", "tap ActionButton", "wait 15", "screen");
            // Set between visits, so only map screens after this point see L8.
            run.Player.MaxMapLevels["1"] = "L8";
            return first;
        }

        // Back on the map: closes the daily powerup, opens the challenge, plays it and wins it with 3 stars (8,000 points).
        static string PlayTheChallenge(ProgramRun run)
        {
            // The order follows what covers the map: the daily powerup dialog is closed before the
            // challenge icon can be tapped, and /wingame3stars ends the challenge game as a 3-star
            // win. The first screen is taken inside the game and the last one back on the map.
            return run.Play("wait 15", "tap closeButton", "wait 2", "tap ChallengeMapIcon", "wait 3", "tap actionButton", "wait 10",
                "screen", "/wingame3stars", "wait 20", "screen");
        }

        [Fact]
        public void ARunningChallengeShowsOnTheMapWithItsCountdownAndOpensItsStartDialog()
        {
            using (var run = MapTests.At("L2"))
            {
                // The first visit, taken before the L8 change, must not offer a tappable challenge
                // icon.
                Assert.DoesNotContain("ChallengeMapIcon [tap]", NewPlayerAtL8(run));
                // The start dialog is screened, then a powerup icon on it is tapped to check the
                // purchase popup it opens.
                string output = run.Play("wait 15", "tap closeButton", "wait 2", "screen", "tap ChallengeMapIcon", "wait 3", "screen", "tap PowerupIconMap(Clone)", "wait 2", "screen");
                // The countdown shows whole hours, so "167" is one below the 168 hours of a week.
                Assert.Contains("ChallengeMapIcon [tap]\n    hoursLabel \"167\"", output);
                // Cutting at the start dialog keeps the label checks from matching labels of
                // earlier screens.
                string start = output.Substring(output.IndexOf("CharStartDialog(Clone)"));
                Assert.Contains("titleLabel \"Weekly Challenge\"", start);
                Assert.Contains("actionButtonLabel \"Play\"", start);
                // Before the player plays, the leader shown is Char with 10,000; 1,000 is the
                // prize that a later test sees added to the coins.
                Assert.Contains("leaderScoreLabel \"10,000\"", start);
                Assert.Contains("prizeAmountLabel \"1,000\"", start);
                // A powerup the player has none of opens its purchase popup once.
                Assert.Single(Regex.Matches(output.Substring(output.LastIndexOf("--- MapMode ---")), "PowerupPurchaseDialog\\(Clone\\)"));
            }
        }

        [Fact]
        public void TheChallengeGameCostsNoHeartAndEndsWithItsScoreOnTheServersLeaderboard()
        {
            using (var run = MapTests.At("L2"))
            {
                NewPlayerAtL8(run);
                string output = PlayTheChallenge(run);
                // The dump from the ClassicMode header on is the challenge game; its objective
                // indicator names the leader Char and the 10,000 to beat.
                string game = output.Substring(output.IndexOf("--- ClassicMode ---"));
                Assert.Contains("ChallengeObjectiveIndicator\n      PlayerName \"Char\"\n      ScoreLabel \"10,000\"", game);
                // LastIndexOf picks the map screen taken after the game ended, not the one before
                // it.
                string lead = output.Substring(output.LastIndexOf("--- MapMode ---"));
                Assert.Contains("titleLabel \"You're in the Lead!\"", lead);
                // After the win, the leader score reads the player's own 8,000.
                Assert.Contains("leaderScoreLabel \"8,000\"", lead);
                Assert.Contains("actionButtonLabel \"Keep Playing\"", lead);
                // Hearts still read 5 after the game, so the challenge took none.
                Assert.Equal(5, run.Player.Currency["HEARTS"]);
                // The stat named cc.lcp reads "1" after this one challenge game.
                Assert.Equal("1", run.Player.Stats["cc.lcp"]);
            }
        }

        [Fact]
        public void TheClockCommandMovesAPlayedChallengeToItsTallyAndThenItsReward()
        {
            // This run starts a new player with no MapTests seeding, and passes hostServer: true.
            using (var run = new ProgramRun(hostServer: true))
            {
                // A new player wins L1 (the tutorial level) to reach the map, then is taken to L8.
                string[] again = { "tap MainMenuButton", "wait 3", "tap ActionButton", "wait 10" };
                // The player reaches the map through the tutorial level, gets L8 by cheat, and
                // wins the challenge. "clock 7.00:01" is seven days and one minute, and "0.01:00"
                // is one hour: together they pass the week's end and then the tally hour, as
                // TimeOffsetMs does in the next test.
                string output = run.Play(new[] { "wait 3", "tap ActionButton", "wait 10", "/wingame3stars", "wait 15", "tap NextButton", "wait 6",
                    "/unlocklevel L8", "wait 3", "tap ChallengeMapIcon", "wait 3", "tap actionButton", "wait 10", "/wingame3stars", "wait 20", "tap closeButton",
                    "wait 2", "clock 7.00:01" }.Concat(again).Concat(new[] { "tap closeButton", "wait 2", "tap ChallengeMapIcon", "wait 3", "screen", "clock 0.01:00" })
                    .Concat(again).Concat(new[] { "screen", "tap actionButton", "wait 5", "screen" }).ToArray());
                // Only the screen commands print a MapMode dump here: [0] is the challenge at
                // tally time, [1] the reward dialog, and [2] the map after its action button is
                // tapped.
                string[] screens = output.Split("--- MapMode ---").Skip(1).ToArray();
                Assert.Contains("BodyText \"The weekly challenge is being tallied.\"", screens[0]);
                Assert.Contains("titleLabel \"You Won!\"", screens[1]);
                // The coins are read from the CoinsLabel of the reward screen and of the screen
                // after claiming; the commas are dropped, so "2,200" parses as 2200.
                long[] coins = screens.Skip(1).Select(screen => long.Parse(Regex.Match(screen, "CoinsLabel \"([0-9,]+)\"").Groups[1].Value.Replace(",", ""))).ToArray();
                // Claiming adds exactly the 1,000 shown as the prize on the start dialog.
                Assert.Equal(coins[0] + 1000, coins[1]);
            }
        }

        [Fact]
        public void AfterTheTallyAWonChallengesRewardIsClaimedOnce()
        {
            using (var run = MapTests.At("L2"))
            {
                NewPlayerAtL8(run);
                PlayTheChallenge(run);
                // TimeOffsetMs is set, not added to, so this lands one minute after the week ends.
                run.Server.TimeOffsetMs = WeekMs + 60000;
                string tally = run.Play("wait 15", "tap closeButton", "wait 2", "tap ChallengeMapIcon", "wait 3", "screen");
                // Once the week is over, the countdown reads 00 while the result is tallied.
                Assert.Contains("hoursLabel \"00\"", tally);
                Assert.Contains("BodyText \"The weekly challenge is being tallied.\"", tally);

                // One minute past the tally hour, the result can be shown.
                run.Server.TimeOffsetMs = WeekMs + TallyMs + 60000;
                // The coins are read before the claim so the gain can be measured from here.
                long coins = run.Player.Currency["COINS"];
                string won = run.Play("wait 15", "screen", "tap actionButton", "wait 5");
                Assert.Contains("titleLabel \"You Won!\"", won);
                // The dialog repeats the 8,000 that the player scored in PlayTheChallenge.
                Assert.Contains("playerScoreLabel \"8,000\"", won);
                Assert.Equal(coins + 1000, run.Player.Currency["COINS"]);
                // A later map visit shows no "You Won!" again: the reward is offered only once.
                Assert.DoesNotContain("You Won!", run.Play("wait 15", "screen"));
            }
        }
    }
}
