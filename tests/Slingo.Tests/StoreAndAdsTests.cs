/*
 * Drives the program through the stores, reward videos, Swrve messages, the interstitial and popup
 * dialogs, then checks screen text and the player's saved currencies and powerups. Screens appends
 * a final "screen", fails on any logged exception and splits at map headers. Reach edits a
 * PlayerState in place, and several tests call Play once, change run.Player, then Play again so
 * that the second run loads the edited state.
 */
using System.Linq;
using GameServer;
using Xunit;

namespace Slingo.Tests
{
    /// <summary>The stores (coins, hearts, powerups, spinners for real money), reward videos, the interstitial after a level
    /// result and the dialogs that open and close, run through the program's start. A new player has 1,000 coins, 50
    /// spinners and 5 hearts; coin_store_default sells 1,200 coins for 10 spinners, heart_store_default a refill for 10,
    /// Super Joker costs 800 coins and Slingo Vision 500 (stubs/GameServer/serverdata.json). A purchase billing answers
    /// paid is not tested here: only a test's own code may set Unibiller.TestAnswerPaid, and the program runs in its own
    /// process; running the whole game in the test process instead leaves the game's static state to the other tests.</summary>
    public class StoreAndAdsTests
    {
        /// <summary>
        /// Waits at the title, taps Play and waits for the map to be up.
        /// </summary>
        static readonly string[] ToMap = { "wait 3", "tap ActionButton", "wait 10" };

        /// <summary>Plays the steps (a returning player goes to the map by itself); returns the screens printed.</summary>
        static string[] Screens(ProgramRun run, params string[] steps)
        {
            string output = run.Play(steps.Append("screen").ToArray());
            Assert.DoesNotContain("[Exception]", output);
            // Skip(1) drops the text before the first map header; a screen printed in another mode
            // stays joined to the map screen before it.
            return output.Split("--- MapMode ---").Skip(1).ToArray();
        }

        /// <summary>The player has played L1 .. L(n-1) and stands at Ln, with Slingo Vision and Super Joker already introduced.</summary>
        static void Reach(PlayerState p, int n)
        {
            // Levels already present are kept as they are; each missing one below n gets 3 stars,
            // 5,000 points and one play, and Ln gets none. For n = 8 that is L1 to L7 completed,
            // L8 open and the map's highest level "L7".
            for (int i = 1; i <= n; i++)
                if (!p.Levels.ContainsKey("L" + i)) p.Levels["L" + i] = new LevelState { Id = "L" + i, MapId = "1", MaxStars = i < n ? 3 : 0, MaxScore = i < n ? 5000 : 0, PlayCount = i < n ? 1 : 0 };
            p.MaxMapLevels["1"] = "L" + (n - 1);
            p.CurrentLevel = "L" + n;
            p.Stats["pup.intro.unlocks"] = "3,1";
        }

        [Fact]
        public void CoinsBoughtWithSpinnersReachTheBarAndTheServer()
        {
            using (var run = MapTests.At("L2"))
            {
                // 1,000 starting coins plus the 1,200 bought makes 2,200; 50 spinners minus 10
                // leaves 40, stored under PREMIUM_GOLD.
                string[] screens = Screens(run, ToMap.Concat(new[] { "tap CoinsButton", "wait 2", "screen", "tap StoreCoinRefillItem(Clone)", "wait 3" }).ToArray());
                Assert.Contains("title \"Coin Store\"", screens[0]);
                Assert.Contains("nameLabel \"1,000 Coins\"\n        priceLabel \"10\"", screens[0]);
                Assert.Contains("CoinsLabel \"2,200\"", screens[1]);
                Assert.Contains("SpinnersLabel \"40\"", screens[1]);
                Assert.DoesNotContain("StoreCoinRefillDialog", screens[1]);
                Assert.Equal(2200, run.Player.Currency["COINS"]);
                Assert.Equal(40, run.Player.Currency["PREMIUM_GOLD"]);
            }
        }

        [Fact]
        public void HeartsRefilledForSpinnersAreFullAgain()
        {
            using (var run = MapTests.At("L2"))
            {
                // The first Play takes the player to the map once; HEARTS is set between runs so
                // the second run starts with 2, and its "wait 12" lets the returning player reach
                // the map by itself.
                run.Play(ToMap);
                run.Player.Currency["HEARTS"] = 2;
                string[] screens = Screens(run, "wait 12", "tap HeartsButton", "wait 2", "screen", "tap refillButton", "wait 3");
                Assert.Contains("title \"Out of Hearts\"", screens[0]);
                Assert.Contains("HeartsLabel \"5\"\n    HeartsTimerLabel \"FULL\"", screens[1]);
                Assert.DoesNotContain("StoreHeartRefillDialog", screens[1]);
                Assert.Equal(5, run.Player.Currency["HEARTS"]);
                // The refill costs 10 spinners, 50 − 10 = 40, and hearts read 5 with the timer at
                // FULL.
                Assert.Equal(40, run.Player.Currency["PREMIUM_GOLD"]);
            }
        }

        [Fact]
        public void APowerupShortOfCoinsOpensTheCoinStoreAndIsBoughtOnceTheCoinsArriveAndOneWithEnoughCoinsAtOnce()
        {
            using (var run = new ProgramRun())
            {
                run.Play(ToMap);
                // Reach(8) puts the player at L8, and 600 coins falls short of Super Joker's 800.
                Reach(run.Player, 8);
                run.Player.Currency["COINS"] = 600;
                // The script closes a dialog on the map, opens L8's popup, dismisses its tutorial,
                // tries Super Joker in slot 2, is sent to the coin store, buys coins, then buys
                // Slingo Vision in slot 1.
                string[] screens = Screens(run, "wait 12", "tap closeButton", "wait 2", "tap L8/LevelNode(Clone)/NodeButton", "wait 3", "tap GotitButton",
                    "tap PowerupSlot2/PowerupIconMap(Clone)", "wait 2", "screen", "tap PurchaseItem1/PurchaseButton", "wait 2", "screen",
                    "tap StoreCoinRefillItem(Clone)", "wait 3", "screen", "tap PowerupSlot1/PowerupIconMap(Clone)", "wait 2", "tap PurchaseItem1/PurchaseButton", "wait 3");
                Assert.DoesNotContain("GotitButton", screens[0]);
                Assert.Contains("TitleLabel \"Super Joker\"", screens[0]);
                Assert.Contains("PriceLabel \"800\"", screens[0]);
                Assert.Contains("title \"Coin Store\"", screens[1]);
                Assert.Contains("coinQuantity \"600\"", screens[1]);
                Assert.DoesNotContain("PowerupPurchaseDialog", screens[2]);
                // Buying 1,200 coins raises 600 to 1,800, and the waiting Super Joker purchase
                // then completes by itself: 1,800 − 800 = 1,000.
                Assert.Contains("CoinsLabel \"1,000\"", screens[2]);
                Assert.Contains("LevelPopup(Clone)", screens[3]);
                Assert.DoesNotContain("PowerupPurchaseDialog", screens[3]);
                // Slingo Vision at 500 is then bought at once: 1,000 − 500 = 500, leaving one of
                // each powerup.
                Assert.Equal(500, run.Player.Currency["COINS"]);
                Assert.Equal(1, run.Player.PowerUps["PUP_SUPER_JOKER"]);
                Assert.Equal(1, run.Player.PowerUps["PUP_SLINGO_VISION"]);
            }
        }

        [Fact]
        public void AnExtraPlayEquippedInTheLevelPopupIsUsedUpWhenTheLevelStarts()
        {
            using (var run = MapTests.At("L5"))
            {
                run.Player.PowerUps["PUP_EXTRA_PLAY"] = 1; // as the power-up store sells it
                // The daily fireworks dialog is closed first; slot 3 equips the extra play before
                // playButton starts the level.
                string output = run.Play("wait 12", "tap DailyFireworksPowerup(Clone)/closeButton", "wait 2", "tap L5/LevelNode(Clone)/NodeButton", "wait 3",
                    "tap PowerupSlot3/PowerupIconMap(Clone)", "wait 2", "tap playButton", "wait 16", "screen");
                Assert.Contains("--- ClassicMode ---", output);
                // The count drops from 1 to 0 once the level has started in ClassicMode.
                Assert.Equal(0, run.Player.PowerUps["PUP_EXTRA_PLAY"]);
            }
        }

        [Fact]
        public void ARealMoneyPurchaseAnsweredUnpaidShowsTheCancelledErrorWhichClosesAndGrantsNothing()
        {
            using (var run = MapTests.At("L2"))
            {
                // Billing answers unpaid, so the purchase shows the cancelled error, and tapping
                // its ActionButton closes it.
                string[] screens = Screens(run, ToMap.Concat(new[] { "tap SpinnersButton", "wait 2", "screen", "tap StoreItem(Clone)", "wait 2", "screen", "tap ActionButton", "wait 2" }).ToArray());
                Assert.Contains("nameLabel \"60 Spinners\"\n        priceLabel \"$4.99\"", screens[0]);
                Assert.Contains("title \"Purchase Cancelled\"\n    caption \"Your purchase was cancelled.\"", screens[1]);
                Assert.DoesNotContain("StoreDialog", screens[1]);
                Assert.DoesNotContain("ActivityIndicator", screens[1]);
                Assert.DoesNotContain("ErrorDialog", screens[2]);
                Assert.Contains("SpinnersLabel \"50\"", screens[2]);
                // Spinners stay at 50: nothing is granted.
                Assert.Equal(50, run.Player.Currency["PREMIUM_GOLD"]);
            }
        }

        [Fact]
        public void ARewardVideoFromTheTopBarGrantsCoinsOnceClaimed()
        {
            using (var run = MapTests.At("L2"))
            {
                run.Play(ToMap);
                // Coins are set to 300 between runs; the video button is expected on the top bar,
                // and collecting its reward adds 100 to reach 400.
                run.Player.Currency["COINS"] = 300;
                string[] screens = Screens(run, "wait 12", "screen", "tap RewardVideoCoinButton", "wait 3", "screen", "tap actionButton", "wait 3");
                Assert.Contains("RewardVideoCoinButton [tap]", screens[0]);
                Assert.Contains("caption \"100 Coins!\"", screens[1]);
                Assert.Contains("actionButtonLabel \"Collect\"", screens[1]);
                Assert.Contains("CoinsLabel \"400\"", screens[2]);
                Assert.DoesNotContain("ClaimRewardDialog", screens[2]);
                Assert.Equal(400, run.Player.Currency["COINS"]);
            }
        }

        [Fact]
        public void ASwrveMessagesFreePowerupButtonPlaysTheVideoAndGrantsItsPowerup()
        {
            using (var run = new ProgramRun())
            {
                // Each "swrve" step feeds a message action: adView=true plays the video that
                // grants the powerup, then a url action opens its address.
                string output = run.Play(ToMap.Concat(new[] { "swrve adView=true", "wait 3", "swrve url=https://127.0.0.1/offer?id=1" }).ToArray());
                Assert.DoesNotContain("[Exception]", output);
                Assert.Equal(1, run.Player.PowerUps["PUP_SUPER_JOKER"]);
                Assert.Contains("OpenURL: https://127.0.0.1/offer?id=1\n", output);   // a url button's address keeps its own '='
            }
        }

        [Fact]
        public void AnInterstitialIsShownAfterALevelResult()
        {
            using (var run = MapTests.At("L2"))
            {
                // A 1-star win on L1 from the map; the last map screen must show the WinPopup.
                string output = run.Play(ToMap.Concat(new[] { "tap L1/LevelNode(Clone)/NodeButton", "wait 3", "tap playButton", "wait 15", "/wingame1stars", "wait 15", "screen" }).ToArray());
                Assert.Contains("WinPopup(Clone)", output.Split("--- MapMode ---").Last());
                Assert.Equal("1", run.Player.Stats["ra.count"]); // the ad view the interstitial records (no reward video was watched)
            }
        }

        [Fact]
        public void DialogsOnlyACheatOrATutorialOpensOpenAndCloseByTheirCloseButtonOrEscape()
        {
            // Dialogs opened only by the /showdialog cheat from their prefab path.
            string[] dialogs = { "NotOnlineDialog", "CustomMessageDialog", "ConfirmQuitDialog", "WifiAssetDownloadDialog", "GetCoinsDialog",
                "GetSpinnersDialog", "ComingSoonDialog", "PurchaseCompleteDialog", "JokerPlusTutorial" };
            using (var run = MapTests.At("L2"))
            {
                // Each dialog gets two screens, open and after closing; even indices close with
                // closeButton and odd ones with Escape, so both ways are covered.
                string[] screens = Screens(run, ToMap.Concat(dialogs.SelectMany((d, i) => new[] { "/showdialog Prefabs/Popups/" + d, "wait 1", "screen",
                    i % 2 == 0 ? "tap closeButton" : "key Escape", "wait 1", "screen" })).ToArray());
                for (int i = 0; i < dialogs.Length; i++)
                {
                    // Screen 2i holds dialog i open at its indent with a child line beneath, and
                    // screen 2i+1 must show no PopupManager at all.
                    Assert.Contains("  " + dialogs[i] + "(Clone)\n    ", screens[2 * i]);
                    Assert.DoesNotContain("PopupManager", screens[2 * i + 1]);
                }
                // screens[0] is NotOnlineDialog, screens[8] is dialog 4 (GetCoinsDialog) and
                // screens[12] dialog 6 (ComingSoonDialog); the appended last screen is not
                // checked.
                Assert.Contains("title \"No Connection\"", screens[0]);
                Assert.Contains("title \"More Coins\"", screens[8]);
                Assert.Contains("title \"Coming Soon\"", screens[12]);
            }
        }
    }
}
