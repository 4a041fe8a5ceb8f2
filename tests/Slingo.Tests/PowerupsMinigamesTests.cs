/*
 * Drives the whole game as a separate process through ProgramRun. Start gives the server's player
 * two of each powerup and opens levels up to L16 through MapTests.At. Play prefixes the steps that
 * close the daily popup, open a level node and start the level, and each test then appends its own
 * tap, wait and screen commands. The printed output is split into ClassicMode screen dumps by
 * Screens and checked with regexes and counts. Afterwards the server inventory is read, where
 * OneFewer expects each used powerup to have dropped from 2 to 1.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Slingo.Tests
{
    // Powerups and minigames in a level started from the map: the player's inventory is set on the server, levels up to
    // L16 opened by the typed dev cheat, then the program comes back to map 2 and plays a level (every powerup in the bar
    // of L15 and L16, L16 with blockers and devilkins; L11: the joker cup minigame; L13: the race against the devil).
    public class PowerupsMinigamesTests
    {
        /// <summary>
        /// Twelve names without their PUP_ prefix; Start stores each one as "PUP_" + name with a
        /// count of 2, so a single use leaves 1.
        /// </summary>
        static readonly string[] Pups = { "SLINGO_VISION", "SUPER_JOKER", "BLOCKER_BREAKER", "POINT_MULTIPLIER", "NEXT_SPIN_JOKER", "MINIGAME_BLOCKER",
            "DEVILKIN_ZAPPER", "REEL_SPIN", "PREMIUM_VISION", "AUTO_DAUB", "FIREWORKS_BOX", "FIREWORKS_BOX_PREMIUM" };

        static ProgramRun Start()
        {
            var run = MapTests.At("L16");
            // The inventory is written on the server before any Play, so the game sees it when it
            // fetches the player.
            foreach (string pup in Pups) run.Player.PowerUps["PUP_" + pup] = 2;
            return run;
        }

        static string Play(ProgramRun run, string level, params string[] commands)
        {
            // Fixed waits give each screen time to appear; level must match a map node name, such
            // as "L15".
            return run.Play(new[] { "wait 12", "tap DailyFireworksPowerup(Clone)/closeButton", "wait 2", "tap " + level + "/LevelNode(Clone)/NodeButton", "wait 3",
                "tap GotitButton", "wait 1", "tap playButton", "wait 16" }.Concat(commands).ToArray());
        }

        // The debug panel's reel cheats: the next spin shows these symbols from the first reel on.
        static string[] Reels(params string[] symbols)
        {
            // For example, Reels("A","B") yields: key F1, tap ReelList1, tap "A", tap ReelList2,
            // tap "B", key F1, which opens the panel, sets each reel and closes it again.
            return new[] { "key F1" }.Concat(symbols.SelectMany((s, i) => new[] { "tap ReelList" + (i + 1), "tap \"" + s + "\"" })).Concat(new[] { "key F1" }).ToArray();
        }

        /// <summary>
        /// A devil on the first reel with coins on the rest; this spin starts the devil minigames
        /// in the tests below.
        /// </summary>
        static readonly string[] DevilAndCoins = Reels("SYM_DEVIL", "SYM_COINS", "SYM_COINS", "SYM_COINS", "SYM_COINS");

        static string[] Screens(string output)
        {
            // \r is removed so the \n in the regexes matches on any line ending; Skip(1) drops the
            // text before the first dump, so index 0 is the first ClassicMode screen.
            return output.Replace("\r", "").Split("--- ClassicMode ---").Skip(1).ToArray();
        }

        static int Count(string text, string what)
        {
            // Regex.Escape makes the text match literally; matches are counted without
            // overlapping.
            return Regex.Matches(text, Regex.Escape(what)).Count;
        }

        static void OneFewer(ProgramRun run, params string[] used)
        {
            foreach (string pup in used) Assert.Equal(1, run.Player.PowerUps["PUP_" + pup]);
        }

        [Fact]
        public void ALevelPopupSlotShowsItsCountAndATapEquipsIt()
        {
            using (var run = Start())
            {
                // Stops at the level popup, so this test calls run.Play itself and splits on the
                // MapMode2 marker: index 1 is the popup before the tap, index 2 the popup after
                // it.
                string[] screens = run.Play("wait 12", "tap DailyFireworksPowerup(Clone)/closeButton", "wait 2", "tap L15/LevelNode(Clone)/NodeButton", "wait 3",
                    "tap GotitButton", "wait 1", "screen", "tap PowerupSlot2/PowerupIconMap(Clone)", "wait 2", "screen").Replace("\r", "").Split("--- MapMode2 ---");
                Assert.Matches("PowerupSlot2\n\\s+PowerupIconMap\\(Clone\\) \\[tap\\]\n\\s+Quantity\n\\s+Number \"2\"\n\\s+PowerupSlot3", screens[1]);
                // After the tap the slot shows a checkmark in place of its count of 2.
                Assert.Matches("PowerupSlot2\n\\s+PowerupIconMap\\(Clone\\) \\[tap\\]\n\\s+Quantity\n\\s+Checkmark \"✓\"\n\\s+PowerupSlot3", screens[2]);
            }
        }

        [Fact]
        public void CellPowerupsZapTheDevilkinsDaubBreakTheBlockerAndShowTheBestCells()
        {
            using (var run = Start())
            {
                var zap = new List<string> { "tap PUP_DEVILKIN_ZAPPER", "wait 1", "screen" };
                // Thirty taps on the devilkins, half a second apart, play the douser minigame
                // through.
                for (int i = 0; i < 30; i++) zap.AddRange(new[] { "wait 0.5", "tap DevilkinItem(Clone)/Peek" });
                // A second zapper tap, a joker on Cell_0_0, the breaker on Cell_1_1, then vision
                // before a spin rigged to a joker; each step ends in one of four screens.
                string output = Play(run, "L16", zap.Concat(new[] { "wait 3", "tap PUP_DEVILKIN_ZAPPER", "wait 2", "screen",
                    "tap PUP_SUPER_JOKER", "wait 2", "tap Cell_0_0", "wait 3", "tap PUP_BLOCKER_BREAKER", "wait 2", "tap Cell_1_1", "wait 8", "screen",
                    "tap PUP_SLINGO_VISION", "wait 2" }).Concat(Reels("SYM_JOKER")).Concat(new[] { "tap SpinButton", "wait 8", "screen" }).ToArray());
                string[] screens = Screens(output);

                Assert.Contains("DevilkinDouserMiniGame(Clone)", screens[0]);
                // The zapper was tapped a second time, yet no minigame shows.
                Assert.DoesNotContain("DevilkinDouserMiniGame(Clone)", screens[1]);   // no devilkin left: the zapper does not start again
                Assert.Matches(new Regex("Cell_0_0\n\\s+Number \"\\d+\"\n\\s+DaubMark \"X\""), screens[2]);
                // Exactly one blocker remains after the breaker's use.
                Assert.Equal(1, Count(screens[2], "BlockerController"));
                Assert.Contains("Highlight \"*\"", screens[3]);
                OneFewer(run, "DEVILKIN_ZAPPER", "SUPER_JOKER", "BLOCKER_BREAKER", "SLINGO_VISION");
            }
        }

        [Fact]
        public void ADevilStartsTheCoinMinigameItsBetChangesTheTripledScoreAndTheBlockerKeepsTheDevilAway()
        {
            using (var run = Start())
            {
                // The multiplier is used first, so the joker daub on Cell_0_0 is worth triple its
                // points.
                string output = Play(run, "L16", new[] { "tap PUP_POINT_MULTIPLIER", "wait 2", "tap PUP_SUPER_JOKER", "wait 2", "tap Cell_0_0", "wait 3" }
                    .Concat(DevilAndCoins).Concat(new[] { "tap SpinButton", "wait 12", "screen", "tap perc10Btn", "wait 2", "tap DevilMinigame(Clone)", "wait 6", "screen",
                    "tap PUP_MINIGAME_BLOCKER", "wait 2" }).Concat(DevilAndCoins).Concat(new[] { "tap SpinButton", "wait 12", "screen" }).ToArray());
                string[] screens = Screens(output);

                Assert.Contains("perc10Btn [tap]", screens[0]);
                // a daub of 100 points tripled: 10% of 300 won or lost
                Assert.Matches(new Regex("Points \"[+-]30 Points\"\n\\s+Wager \"10% Wager\""), screens[1]);
                // The minigame is gone after its round, and the minigame blocker keeps it from
                // starting on the second devil spin.
                Assert.DoesNotContain("DevilMinigame(Clone)", screens[1]);
                Assert.DoesNotContain("DevilMinigame(Clone)", screens[2]);
                OneFewer(run, "POINT_MULTIPLIER", "SUPER_JOKER", "MINIGAME_BLOCKER");
            }
        }

        [Fact]
        public void SpinPowerupsAndFireworksDaubForThePlayer()
        {
            using (var run = Start())
            {
                string output = Play(run, "L15", new[] { "tap PUP_PREMIUM_VISION", "wait 2", "tap PUP_NEXT_SPIN_JOKER", "wait 3", "tap SpinButton", "wait 8", "screen",
                    "key F1", "tap AutoDaubButton", "key F1", "wait 3", "tap PUP_AUTO_DAUB", "wait 2", "tap PUP_REEL_SPIN", "wait 2" }
                    .Concat(Reels("SYM_JOKER", "SYM_COINS", "SYM_COINS", "SYM_COINS", "SYM_COINS")).Concat(new[] { "tap SpinButton", "wait 12", "screen",
                    "tap PUP_FIREWORKS_BOX_PREMIUM", "wait 5", "screen", "tap PUP_FIREWORKS_BOX", "wait 5", "screen" }).ToArray());
                string[] screens = Screens(output);
                // The output is split on spin taps, so spins[2] is everything printed after the
                // second SpinButton tap.
                string[] spins = output.Replace("\r", "").Split("tapped SpinButton");

                // the joker of the next spin: premium vision shows its best cell
                Assert.Contains("next spin joker on reel", output);
                Assert.Contains("Highlight \"*\"", screens[0]);
                // the auto dauber daubs the joker's reel, the reel spin turns the used reel again (no ball), the auto dauber goes on
                Assert.True(Count(spins[2].Split("--- ClassicMode ---")[0], "SpinState -> ") >= 2);
                Assert.True(Count(screens[1], "DaubMark \"X\"") > Count(screens[0], "DaubMark \"X\""));
                // The premium fireworks box adds 5 daubs; the plain box on the next line adds 1.
                Assert.Equal(Count(screens[1], "DaubMark \"X\"") + 5, Count(screens[2], "DaubMark \"X\""));
                Assert.Equal(Count(screens[2], "DaubMark \"X\"") + 1, Count(screens[3], "DaubMark \"X\""));
                OneFewer(run, "PREMIUM_VISION", "NEXT_SPIN_JOKER", "AUTO_DAUB", "REEL_SPIN", "FIREWORKS_BOX_PREMIUM", "FIREWORKS_BOX");
            }
        }

        [Fact]
        public void PreLevelPowerupsStartWithTheLevelAndOneWithNoneLeftIsForSale()
        {
            using (var run = Start())
            {
                // With no super jokers left, tapping it offers the purchase shown with price 800,
                // and buying it brings the count from 0 to 1.
                run.Player.PowerUps["PUP_SUPER_JOKER"] = 0;
                // Slots 5 and 6 are equipped before play; the log shows that they were premium
                // vision and auto daub, used up as the level started.
                string output = run.Play("wait 12", "tap DailyFireworksPowerup(Clone)/closeButton", "wait 2", "tap L16/LevelNode(Clone)/NodeButton", "wait 3",
                    "tap GotitButton", "wait 1", "tap PowerupSlot5/PowerupIconMap(Clone)", "tap PowerupSlot6/PowerupIconMap(Clone)", "wait 1", "tap playButton", "wait 22",
                    "tap PUP_SUPER_JOKER", "wait 2", "screen", "tap PurchaseItem1/PurchaseButton", "wait 3");

                Assert.Contains("Powerup instance consumed:PUP_PREMIUM_VISION", output);
                Assert.Contains("Powerup instance consumed:PUP_AUTO_DAUB", output);
                Assert.Contains("PriceLabel \"800\"", Screens(output)[0]);
                OneFewer(run, "PREMIUM_VISION", "AUTO_DAUB");
                Assert.Equal(1, run.Player.PowerUps["PUP_SUPER_JOKER"]);
            }
        }

        [Fact]
        public void APowerupWithNoneInStockOffersItsPurchaseInstead()
        {
            using (var run = Start())
            {
                // With none in stock, the tap opens the purchase dialog and shows no highlight.
                run.Player.PowerUps["PUP_PREMIUM_VISION"] = 0;
                string screen = Screens(Play(run, "L15", "tap PUP_PREMIUM_VISION", "wait 2", "screen")).Last();

                Assert.Contains("PowerupPurchaseDialog(Clone)", screen);
                Assert.DoesNotContain("Highlight \"*\"", screen);
            }
        }

        [Fact]
        public void TheJokerCupAndTheDevilRaceRunToTheirEnd()
        {
            using (var run = Start())
            {
                // No multiplier here, so at the 50% wager a 100-point daub is won or lost as ±50.
                string cup = Play(run, "L11", new[] { "tap PUP_SUPER_JOKER", "wait 2", "tap Cell_0_0", "wait 3" }.Concat(DevilAndCoins)
                    .Concat(new[] { "tap SpinButton", "wait 12", "screen", "tap perc50Btn", "wait 8", "tap CenterCup", "wait 6", "screen" }).ToArray());
                // The race is left alone for 300 seconds with no input; the devil wins and the map
                // shows the level as failed.
                string race = Play(run, "L13", "screen", "wait 300", "screen");

                Assert.Contains("CenterCup [disabled]", cup);   // the cups take taps only while the player picks one
                string afterCup = Screens(cup).Last();
                Assert.Matches(new Regex("Points \"[+-]50 Points\"\n\\s+Wager \"50% Wager\""), afterCup);
                Assert.DoesNotContain("MiniGameJokerBallCup(Clone)", afterCup);
                Assert.Contains("PVERace(Clone)", Screens(race)[0]);
                Assert.Contains("titleLabel \"Level Failed\"", race.Replace("\r", "").Split("--- MapMode2 ---").Last());
            }
        }
    }
}
