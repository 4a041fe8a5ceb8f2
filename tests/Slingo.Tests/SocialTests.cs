/*
 * Drives the whole program through scripted taps, waits and cheat commands, then checks the
 * printed screen trees and the player and server records for Facebook login, inbox gifts, gifting,
 * leaderboards, friend-passed notices and deep-link shares. Screens joins step groups, appends a
 * final "screen" and splits the output at each map-mode header, so assertions index the printed
 * map screens in order. FacebookSettings rewrites the settings file a run reads, and must be
 * called before that run's Play.
 */
using System.IO;
using System.Linq;
using Facebook.Unity;
using Xunit;

namespace Slingo.Tests
{
    /// <summary>Facebook login, gifts and the inbox, friends on the map, the level leaderboard and deep-link gifts, run
    /// through the program's start. The Facebook stand-in's player is Sam; Alice, Ben and Chloe play the game, Dan and
    /// Emma can be invited; the inbox holds gate help from Alice, Ben and Chloe, a heart from Alice and 50 coins from Ben
    /// (stubs/Plugins/facebook.json). The game server knows the friends who play: Alice at L4 (4,000 points on L1), Ben and
    /// Chloe at L2 (1,000 and 500 on L1).</summary>
    public class SocialTests
    {
        /// <summary>
        /// Facebook ids of the player and the three friends who play; their ascending string order
        /// (...2, ...3, ...4) matches the name order, which the recipient check after OrderBy
        /// relies on.
        /// </summary>
        const string Sam = "100000000000001", Alice = "100000000000002", Ben = "100000000000003", Chloe = "100000000000004";
        /// <summary>
        /// Waits at the title, taps Play and waits long enough for the map to be up before the next
        /// group runs.
        /// </summary>
        static readonly string[] ToMap = { "wait 3", "tap ActionButton", "wait 10" };
        /// <summary>
        /// The Facebook and inbox buttons sit in the menu, so both groups open the menu first and
        /// wait for it.
        /// </summary>
        static readonly string[] MenuLogin = { "tap MenuButton", "wait 1", "tap FacebookButton", "wait 2" };
        static readonly string[] OpenInbox = { "tap MenuButton", "wait 1", "tap InboxButton", "wait 2" };
        /// <summary>
        /// Taps the first level's node by its object path, which opens the level popup holding the
        /// level leaderboard.
        /// </summary>
        static readonly string[] OpenL1 = { "tap L1/LevelNode(Clone)/NodeButton", "wait 3" };

        /// <summary>The Facebook stand-in's settings (stubs/Plugins/facebook.json) with these texts replaced, for the run's program.</summary>
        static void FacebookSettings(ProgramRun run, params string[] oldAndNew)
        {
            // Each call starts from the settings file the FB class names, so replacements never
            // build on an earlier run's copy. oldAndNew holds pairs: an odd count makes i + 1 run
            // past the end and throw, and an old text that does not occur leaves the json
            // unchanged without any error.
            string json = File.ReadAllText(FB.SettingsFile);
            for (int i = 0; i < oldAndNew.Length; i += 2) json = json.Replace(oldAndNew[i], oldAndNew[i + 1]);
            // The copy sits beside the run's data path, one per run; setting run.FacebookSettings
            // is what points the program at it.
            run.FacebookSettings = run.DataPath + "-facebook.json";
            File.WriteAllText(run.FacebookSettings, json);
        }

        /// <summary>Plays the steps; returns the screens printed (what came before the first is dropped).</summary>
        static string[] Screens(ProgramRun run, params string[][] steps)
        {
            // Flattening keeps the groups in order, and the appended "screen" prints the state
            // left by the last step.
            string output = run.Play(steps.SelectMany(s => s).Append("screen").ToArray());
            // Any exception the program logs fails the test here, before any screen content is
            // checked.
            Assert.DoesNotContain("[Exception]", output);
            // Only map-mode headers split: Skip(1) drops the startup text before the first one,
            // and a screen printed in another mode stays joined to the map screen before it. For
            // example "boot--- MapMode ---A--- MapMode ---B" yields {"A", "B"}.
            return output.Split("--- MapMode ---").Skip(1).ToArray();
        }

        [Fact]
        public void ALoginFromTheLeaderboardShowsFriendsOnTheLeaderboardAndTheMapWhereATokenSendsAGiftAndALogoutEndsIt()
        {
            using (var run = MapTests.At("L2"))
            {
                // The four screens are the level popup while logged out, the popup after
                // connecting, the map after closing it, and the map after gifting from a friend
                // token and tapping the menu's Facebook button to log out.
                string[] screens = Screens(run, ToMap, OpenL1, new[] { "screen", "tap FacebookConnectButtonP", "wait 3", "screen", "tap closeButton", "wait 2",
                    "screen", "tap FriendToken(Clone)/giftButton", "wait 1", "tap MenuButton", "wait 1", "tap FacebookButton", "wait 1" });
                Assert.Contains("FacebookConnectButtonP [tap]", screens[0]);
                Assert.DoesNotContain("Alice", screens[0]);
                // [^"]* lets the match cross the row's unquoted lines but no other quoted label,
                // so rank 1, the name and the score must all belong to one entry.
                Assert.Matches("LeaderboardEntry +1\n[^\"]*nameLabel \"Alice\"\n *scoreLabel \"4,000\"", screens[1]);
                // Dan can only be invited, so his row is an invite row, not a score.
                Assert.Contains("nameLabel \"Dan\"", screens[1]);
                Assert.DoesNotContain("Facebook user info", screens[0]); // an invite row finds its friend (and picture)
                Assert.Contains("FriendToken(Clone)", screens[2]);
                Assert.Contains("Label \"Log Out\"", screens[2]);
                Assert.Contains("Label \"Log In\"", screens[3]);
                // 5 is the inbox's three gate-help requests plus one heart plus one coin gift.
                Assert.Contains("InboxCountLabel \"5\"", screens[2]);
                Assert.DoesNotContain("InboxCountLabel", screens[3]); // the badge and the tokens go at once
                Assert.DoesNotContain("FriendToken(Clone)", screens[3]);
                // The token's gift is looked up in the server's record for Sam, with Type 2.
                Assert.Contains(run.Server.GetPlayer(Sam).GiftsSent, g => g.To == Alice && g.Type == 2);
            }
        }

        [Fact]
        public void TheInboxConnectsFirstThenCoinsSentFromTheGiftingDialogReachTheServersRecordAndAFriendTakesOneADay()
        {
            using (var run = MapTests.At("L2"))
            {
                // Before login the inbox shows the connect dialog; after connecting, five
                // RemoveButton taps clear the five inbox items, so the next InboxButton tap opens
                // the gifting dialog. Select-all and send then go out to the listed friends, and
                // reopening finds no one able to take another gift.
                string[] screens = Screens(run, ToMap, OpenInbox, new[] { "screen", "tap ConnectButton", "wait 2", "tap InboxButton", "wait 2",
                    "tap RemoveButton", "tap RemoveButton", "tap RemoveButton", "tap RemoveButton", "tap RemoveButton", "wait 1", "tap closeButton", "wait 2", "tap InboxButton", "wait 2", "screen",
                    "tap selectAllCheckbox", "tap sendButton", "wait 2", "screen", "tap InboxButton", "wait 2" });
                Assert.Contains("SocialNetworkConnectDialog(Clone)", screens[0]);
                Assert.Contains("Label \"Alice - 50 coins\"", screens[1]);
                Assert.Contains("Label \"Chloe - 50 coins\"", screens[1]);
                Assert.DoesNotContain("GiftingDialog", screens[2]);
                Assert.Contains("bodyCopy \"None of your friends can take a gift right now.\"", screens[3]);
                // Only type-4 gifts of 50 are kept; sorting the ids gives Alice, Ben, Chloe, so
                // all three friends got coins, Ben included although his row is not checked on
                // screen.
                Assert.Equal(new[] { Alice, Ben, Chloe }, run.Player.GiftsSent.Where(g => g.Type == 4 && g.Qty == 50).Select(g => g.To).OrderBy(id => id));
            }
        }

        [Fact]
        public void AnInboxGiftAcceptedAddsItsCoinsAndAHeartWaitsWhileHeartsAreFull()
        {
            using (var run = MapTests.At("L2"))
            {
                // MenuLogin logs in from the map's menu before the inbox is opened.
                string[] screens = Screens(run, ToMap, MenuLogin, new[] { "tap InboxButton", "wait 2", "screen", "tap AcceptButton", "wait 2" });
                Assert.Contains("InboxCountLabel \"5\"", screens[0]);
                Assert.Contains("TitleLabel \"50 Coins\"", screens[0]);
                // 1,000 starting coins plus the accepted 50 makes 1,050, and the badge drops from
                // 5 to 4.
                Assert.Contains("CoinsLabel \"1,050\"", screens[1]);
                Assert.Contains("InboxCountLabel \"4\"", screens[1]);
                Assert.Contains("TitleLabel \"Heart\"", screens[1]);
                Assert.Equal(1050, run.Player.Currency["COINS"]);
                // Hearts stay at 5, the full count, so the heart gift is kept and now heads the
                // inbox.
                Assert.Equal(5, run.Player.Currency["HEARTS"]);
            }
        }

        [Fact]
        public void AcceptAllRecordsEachGiftSentBackUnderItsOwnTypeSoTheGiftingDialogLeavesOutWhoGotCoins()
        {
            using (var run = MapTests.At("L2"))
            {
                run.Player.Currency["HEARTS"] = 4;   // so the inbox heart from Alice can be accepted and one sent back
                // After MenuLogin the menu is tapped once more to close it, then OpenInbox opens
                // it again for the inbox.
                string[] screens = Screens(run, new[] { "wait 5" }, MenuLogin, new[] { "tap MenuButton", "wait 1" }, OpenInbox,
                    new[] { "tap AcceptAllButton", "wait 3", "tap InboxButton", "wait 2" });
                // Ben sent coins and got coins back under the coin type, so the coins dialog
                // leaves him out; Alice's returned gift was a heart, so she can still take coins.
                Assert.Contains("Label \"Alice - 50 coins\"", screens.Last());
                Assert.DoesNotContain("Ben - 50 coins", screens.Last());
            }
        }

        [Fact]
        public void TheLevelLeaderboardListsThePlayerAndFriendsByScoreAndSendsAHeart()
        {
            using (var run = MapTests.At("L2"))
            {
                // 2,500 places the player between Alice's 4,000 and Ben's 1,000, so the expected
                // ranks are Alice 1, Sam 2, Ben 3.
                run.Player.Levels["L1"].MaxScore = 2500;
                // Coming back, the player goes straight to the map and logs in from the menu.
                string[] screens = Screens(run, new[] { "wait 5" }, MenuLogin, new[] { "tap MenuButton", "wait 1" }, OpenL1,
                    new[] { "screen", "tap LeaderboardEntry   3/giftButton", "wait 2", "screen" });
                // The entry names are padded with spaces (as in "LeaderboardEntry   3"), which the
                // " +" in each pattern accepts.
                Assert.Matches("LeaderboardEntry +2\n[^\"]*nameLabel \"Sam\"\n *scoreLabel \"2,500\"", screens[0]);
                Assert.Matches("LeaderboardEntry +3\n[^\"]*nameLabel \"Ben\"\n *scoreLabel \"1,000\"", screens[0]);
                Assert.Matches("LeaderboardEntry +1\n[^\"]*nameLabel \"Alice\"\n *scoreLabel \"4,000\"", screens[0]);
                // Gifting from row 3 reaches Ben in the server's record for Sam as Type 1.
                Assert.Contains(run.Server.GetPlayer(Sam).GiftsSent, g => g.To == Ben && g.Type == 1);
                // Once sent, row 3's gift button shows disabled on the last screen.
                Assert.Matches("LeaderboardEntry +3\n *giftButton \\[disabled\\]", screens.Last());
            }
        }

        [Fact]
        public void ADeclinedFriendsPermissionShowsThePermissionsDialogsUntilAskedForAlone()
        {
            using (var run = new ProgramRun())
            {
                // Replacing the empty list with one naming user_friends makes the login come back
                // without the friends permission.
                FacebookSettings(run, "\"declinedPermissions\": []", "\"declinedPermissions\": [\"user_friends\"]");
                // The output is split at "\n--- " rather than at the map header, because these
                // screens are on the title, the map and inside L1, and each printed mode header
                // starts a new piece.
                string[] screens = run.Play("wait 3", "tap SocialNetworkButton", "wait 2", "screen", "tap closeButton", "wait 1", "tap MenuButton", "wait 1",
                    "tap InboxButton", "wait 2", "screen", "tap actionButton", "wait 2", "tap ActionButton", "wait 10", "tap InboxButton", "wait 2", "screen")
                    .Split("\n--- ").Skip(1).ToArray();
                Assert.Contains("FacebookPermissionsDialog(Clone)", screens[0]);
                Assert.Contains("InboxPermissionsDialog(Clone)", screens[1]);
                Assert.Contains("TitleLabel \"50 Coins\"", screens[2]); // in L1, with the friends permission granted
            }
        }

        [Fact]
        public void ACancelledLoginLeavesThePlayerLoggedOutAndACancelledRequestIsRecorded()
        {
            using (var run = new ProgramRun())
            {
                // Both counters go from 0 to 1 in the settings copy; the test expects the first
                // login tap to leave "Log In" showing and the request made by accepting the coin
                // gift to be logged as cancelled.
                FacebookSettings(run, "\"cancelledLogins\": 0", "\"cancelledLogins\": 1", "\"cancelledRequests\": 0", "\"cancelledRequests\": 1");
                string output = run.Play("wait 3", "tap SocialNetworkButton", "wait 2", "screen", "tap SocialNetworkButton", "wait 2", "tap ActionButton", "wait 10",
                    "tap InboxButton", "wait 2", "tap AcceptButton", "wait 2");
                Assert.Contains("SocialNetworkButton [tap]\n    Label \"Log In\"", output);
                // The Swrve event line is matched exactly, field order of its JSON included.
                Assert.Contains("[Swrve] NamedEvent social {\"action\":\"cancelled\",\"network\":\"request\",\"RequestType\":\"COINS\"}", output);
            }
        }

        [Fact]
        public void AFirstWinOnTheLevelWhereFriendsStandShowsThatThePlayerPassedOne()
        {
            using (var run = new ProgramRun())
            {
                // A new player logs in on the title, wins L1 (Play goes straight into it), then L2, where Ben and Chloe stand.
                string[] screens = Screens(run, new[] { "wait 3", "tap SocialNetworkButton", "wait 2", "tap ActionButton", "wait 12", "/wingame3stars", "wait 15",
                    "tap NextButton", "wait 6", "tap Step1/L2Node/NodeButton", "wait 3", "tap playButton", "wait 15", "/wingame3stars", "wait 15", "tap NextButton", "wait 8" });
                // Both Ben and Chloe stand on L2, so which one the notice names is not fixed and
                // the pattern accepts either.
                Assert.Contains("title \"Friend Passed!\"", screens.Last());
                Assert.Matches("friendInformation \"You passed (Ben Carter|Chloe Davis)!\"", screens.Last());
            }
        }

        [Fact]
        public void AWinBelowEveryFriendsScoreListsThePlayerLastOnTheWinLeaderboard()
        {
            using (var run = new ProgramRun())
            {
                FacebookSettings(run, "\"installed\": false", "\"installed\": true");   // no invite rows: every row is a friend's score
                // 9,000 on L2 sits above the player's 1-star win, which the test expects to score
                // 4,000, so Alice is ranked 1 and the player 2.
                run.Server.GetPlayer(Alice).Levels["L2"].MaxScore = 9000;
                string output = run.Play("wait 3", "tap SocialNetworkButton", "wait 2", "tap ActionButton", "wait 12", "/wingame3stars", "wait 15",
                    "tap NextButton", "wait 6", "tap Step1/L2Node/NodeButton", "wait 3", "tap playButton", "wait 15", "/wingame1stars", "wait 15", "screen");
                // Cutting from the last WinPopup skips the L1 win's popup, so only the L2 result's
                // leaderboard is matched.
                string win = output.Substring(output.LastIndexOf("WinPopup(Clone)"));
                Assert.Matches("LeaderboardEntry +1\n[^\"]*nameLabel \"Alice\"\n *scoreLabel \"9,000\"", win);
                Assert.Matches("LeaderboardEntry +2\n[^\"]*nameLabel \"Sam\"\n *scoreLabel \"4,000\"", win);
            }
        }

        [Fact]
        public void ADeepLinkOnTheTitleClaimsItsShareWhenTheMapStarts()
        {
            using (var run = MapTests.At("L2"))
            {
                // ToMap.Skip(1) drops its opening wait, since this group already waits 3 before
                // sending the deep link to SceneManager; the share is claimed once the map starts.
                string[] screens = Screens(run, new[] { "wait 3", "send SceneManager OnDeepLink slingo://?source=push&senderId=777&shareId=S1" }, ToMap.Skip(1).ToArray(),
                    new[] { "screen", "tap actionButton", "wait 2" });
                Assert.Contains("caption \"250 Coins!\"", screens[0]);
                // 1,000 coins plus the 250 share makes 1,250, and S1 is recorded among the claimed
                // shares.
                Assert.Contains("CoinsLabel \"1,250\"", screens[1]);
                Assert.Contains("S1", run.Player.SharesClaimed);
                Assert.Equal(1250, run.Player.Currency["COINS"]);
            }
        }
    }
}
