using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using com.pellano.network;
using com.pellano.network.request;
using com.pellano.slingo;
using com.pellano.slingo.data;
using com.pellano.slingo.events;
using com.pellano.slingo.player;
using Facebook.Unity;
using GameServer;
using UnityEngine;
using Xunit;

namespace Slingo.Tests
{
	public class NetworkTests : IDisposable
	{
		const string Alice = "100000000000002"; // a friend in stubs/Plugins/facebook.json
		readonly string uid = "device-" + Guid.NewGuid().ToString("N");
		readonly GameServerHost server;
		readonly SlingoConfig config;
		readonly DataManager data;

		static NetworkWrapper Network { get { return NetworkWrapper.Instance; } }

		public NetworkTests()
		{
			EngineHost.Reset();
			// A wrapper made while another test's Reset ran (an OnDestroy logging through analytics) outlives it idle: drop it.
			UnityEngine.Object.DestroyImmediate(Network.gameObject);
			EventDispatcher.RemoveAllListeners();
			FB.Reset();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "slingo-tests-" + Guid.NewGuid().ToString("N"));
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			server = GameServerHost.Start(port);
			Environment.SetEnvironmentVariable("SLINGO_SERVER_PORT", port.ToString());
			data = new GameObject("DataManager").AddComponent<DataManager>();
			Assert.True(Run(ConfigManager.Instance.LoadMobileConfig()));
			config = ConfigManager.Instance.Config;
		}

		public void Dispose()
		{
			EngineHost.Reset();
			EventDispatcher.RemoveAllListeners();
			FB.Reset();
			Player.MAX_HEARTS = 0;
			server.Dispose();
			Environment.SetEnvironmentVariable("SLINGO_SERVER_PORT", null);
		}

		bool Run(IEnumerator work)
		{
			bool done = false;
			data.StartCoroutine(Then(work, () => done = true));
			return EngineHost.RunUntil(() => done);
		}

		static IEnumerator Then(IEnumerator work, Action after)
		{
			yield return work;
			after();
		}

		static List<T> Heard<T>(SlingoEventType type) where T : IEvent
		{
			var heard = new List<T>();
			EventDispatcher.AddListener(type, e => heard.Add((T)e));
			return heard;
		}

		// What TitleScreenController and LoadingManager do: heartbeat, session, then DataManager fetches the player.
		Player StartSession()
		{
			Network.InitializeConnectionChecking(config.HeartbeatUrl, config.HeartbeatText);
			Assert.True(Run(Network.Initialize(config.GameServer, uid, config, string.Empty, null, null)));
			Assert.True(Run(data.Initialize(config)));
			return data.GetCurrentPlayer();
		}

		void LogInToFacebook()
		{
			Network.CommenceFacebookLogin();
			Assert.True(EngineHost.RunUntil(() => Network.DetailedFriendDataRetrieved));
		}

		// The same game on another device: a session for that uid (takes the session over when it is ours).
		void InitiateElsewhere(string deviceUid)
		{
			using (var http = new HttpClient())
				http.PostAsync(server.Url + "slingo/session/initiate.json",
					new FormUrlEncodedContent(new Dictionary<string, string> { { "uid", deviceUid } })).Result.EnsureSuccessStatusCode();
		}

		[Fact]
		public void StartingTheSessionFetchesThePlayerTheServerKeeps()
		{
			bool failed = false;
			Assert.True(Run(Network.Initialize(config.GameServer, uid, config, string.Empty, null, () => failed = true)));
			Assert.False(failed);
			Assert.True(Network.IsInitialized());
			PlayerState state = server.GetPlayer(uid);
			state.Currency["COINS"] = 1234;
			state.Currency["HEARTS"] = 7;
			state.MaxHearts = 8;
			state.Levels["L1"].MaxStars = 2;

			Assert.True(Run(data.Initialize(config)));
			Player player = data.GetCurrentPlayer();
			Assert.Equal(state.Id.ToString(), player.UserId);
			Assert.Equal(new[] { 1234, 7, 50 }, new[] { player.Coins, player.Hearts, player.PremiumGold });
			Assert.Equal(2, player.GetLevelDataViaId("L1").maxStars);
			Assert.Equal("L1", player.MaximumLevelIdReached);
			data.HeartTimerComplete(); // refills up to the server's max hearts
			Assert.Equal(8, player.Hearts);
		}

		[Fact]
		public void LevelStartCostsAHeartAndLevelEndRecordsTheResultAndOpensTheNextLevel()
		{
			Player player = StartSession();
			var token = new LevelToken(Guid.NewGuid().ToString());
			Network.LevelStart(token, "L1", "1", player.Coins, player.Hearts, player.PremiumGold, player.GetItemsToPurchase(), player.GetBallPacksEquipped(), false);
			Assert.True(EngineHost.RunUntil(() => player.Hearts == 4));
			Assert.Equal(4, server.GetPlayer(uid).Currency["HEARTS"]);

			var results = Heard<LevelResultEvent>(SlingoEventType.LEVEL_RESULT);
			var earned = new Dictionary<string, int> { { "COINS", 100 }, { "PREMIUM_GOLD", 0 } };
			Network.LevelEnd(token, new LevelResult("L1", 2, 6000, true, false, 3), "1", earned, new Dictionary<string, int>(), new Dictionary<string, object>(), DateTime.UtcNow);
			Assert.True(EngineHost.RunUntil(() => results.Count == 1));
			LevelState level = server.GetPlayer(uid).Levels["L1"];
			Assert.Equal(new[] { 6000L, 2L }, new[] { level.MaxScore, level.MaxStars });
			Assert.Equal(1100, player.Coins);
			Assert.False(player.GetLevelDataViaId("L2").locked);
		}

		[Fact]
		public void ServerConfigIsFetchedReadAndCachedEncryptedAcrossARestart()
		{
			StartSession();
			var updates = Heard<IEvent>(SlingoEventType.GAME_CONFIG_UPDATE);
			Network.FetchGameConfig();
			Assert.True(EngineHost.RunUntil(() => updates.Count == 1));
			Assert.Equal(21600000L, data.serverConfig.GetValue("levels.refresh.interval.ms", 0L));
			Assert.False(data.serverConfig.GetValue(ServerConfig.ELASTIC_LOGGING_ENABLED, true));
			Assert.Equal(7, data.serverConfig.GetValue("no.such.key", 7));
			Assert.DoesNotContain("levels.refresh", File.ReadAllText(Path.Combine(Application.persistentDataPath, "data-001.txt")));

			EngineHost.Reset();
			DataManager restarted = new GameObject("DataManager").AddComponent<DataManager>();
			Assert.Equal(21600000L, restarted.serverConfig.GetValue("levels.refresh.interval.ms", 0L));
		}

		[Fact]
		public void StoreListIsFetchedAndASoftCurrencyPurchaseIsCredited()
		{
			Player player = StartSession();
			new GameObject("PurchaseManager").AddComponent<PurchaseManager>();
			Network.FetchStoreList();
			Assert.True(EngineHost.RunUntil(() => PurchaseManager.instance.IsDataPresent()));
			PurchaseItem vision = PurchaseManager.instance.GetStoreById(PurchaseManager.POWERUP_STORE).GetItems()[0];

			var purchases = Heard<PurchaseCompleteEvent>(SlingoEventType.PURCHASE_COMPLETE);
			EventDispatcher.TriggerEvent(new StorePurchaseEvent(vision, PurchaseManager.NON_PREMIUM_STORES));
			Assert.True(EngineHost.RunUntil(() => purchases.Count == 1));
			Assert.True(purchases[0].Success);
			Assert.Equal(500, player.Coins);
			Assert.Equal(1, server.GetPlayer(uid).PowerUps["PUP_SLINGO_VISION"]);
		}

		[Fact]
		public void GiftsAreSentToFriendsAndClaimedFromTheInbox()
		{
			Player player = StartSession();
			LogInToFacebook();
			var sent = Heard<FriendGiftCompleteEvent>(SlingoEventType.FRIEND_GIFT_COMPLETE);
			Network.SendGiftRequest(data.GetGiftByType(Gift.HEARTS), new List<string> { Alice });
			Assert.True(EngineHost.RunUntil(() => sent.Count == 1));
			Assert.Equal(Alice, server.GetPlayer(uid).GiftsSent.Single().To);
			Assert.False(data.CanGiftFriendByGiftType(Gift.HEARTS, Alice));

			Network.FetchMessages();
			Assert.True(EngineHost.RunUntil(() => player.HasRetrievedFacebookMessages()));
			InboxMessageData heart = player.facebookData.GetCurrentMessages().Single(m => m.fromId == Alice && m.giftData.giftType == Gift.HEARTS);
			int hearts = player.Hearts;
			Network.ClaimGiftAndRemoveMessage(heart);
			Assert.True(EngineHost.RunUntil(() => player.Hearts == hearts + 1));
			Assert.Equal(hearts + 1, server.GetPlayer(uid).Currency["HEARTS"]);
			Assert.True(EngineHost.RunUntil(() => !player.facebookData.GetCurrentMessages().Any(m => m.messageId == heart.messageId)));
		}

		[Fact]
		public void GateUnlockPaysRingosAndOpensTheGate()
		{
			Player player = StartSession();
			bool? cheated = null;
			Network.DevCheats(new Dictionary<string, object> { { "setLevel", "G1" }, { "ringos", 3 } }, ok => cheated = ok);
			Assert.True(EngineHost.RunUntil(() => cheated != null));
			Assert.True(cheated.Value);
			server.GetPlayer(uid).Currency["RINGOS"] = 40;

			var unlocked = Heard<GateUnlockedEvent>(SlingoEventType.GATE_UNLOCKED);
			Network.UnlockGateRequest(new GateDialogData { gateId = "G1", unlockType = GateType.RINGOS, progressRequirement = 30 });
			Assert.True(EngineHost.RunUntil(() => unlocked.Count == 1));
			Assert.Equal("G1", unlocked[0].gateId);
			Assert.Equal(10, player.Ringos);
			Assert.False(player.GetGateDataViaId("G1").locked);
			Assert.True(server.GetPlayer(uid).Levels.ContainsKey("L9"));
		}

		[Fact]
		public void LevelLeaderboardRanksThePlayerAmongFacebookFriends()
		{
			StartSession();
			LogInToFacebook();
			InitiateElsewhere(Alice);
			server.GetPlayer(Alice).Levels["L1"].MaxScore = 9000;
			server.GetPlayer(uid).Levels["L1"].MaxScore = 4000;

			List<object> board = null;
			Network.LevelLeaderboard("L1", "1", entries => board = entries);
			Assert.True(EngineHost.RunUntil(() => board != null));
			Assert.Equal(new[] { Alice + ":1", AccessToken.CurrentAccessToken.UserId + ":2" },
				board.Cast<Dictionary<string, object>>().Select(e => e["friendId"] + ":" + e["place"]));
		}

		[Fact]
		public void CheatSetsTheCurrencyOnTheServerAndThePlayer()
		{
			Player player = StartSession();
			Network.SetPlayerCurrency(CurrencyType.COINS, 777);
			Assert.True(EngineHost.RunUntil(() => player.Coins == 777));
			Assert.Equal(777, server.GetPlayer(uid).Currency["COINS"]);
		}

		[Fact]
		public void PlayerStatReachesTheServer()
		{
			Player player = StartSession();
			player.SetStat("pup.npd.map", "1");
			Assert.True(EngineHost.RunUntil(() => server.GetPlayer(uid).Stats.ContainsKey("pup.npd.map")));
			Assert.Equal("1", server.GetPlayer(uid).Stats["pup.npd.map"]);
		}

		[Fact]
		public void RefusalsAndErrorAnswersReachTheFailurePaths()
		{
			Player player = StartSession();
			server.GetPlayer(uid).Currency["COINS"] = 100;
			var purchases = Heard<PurchaseCompleteEvent>(SlingoEventType.PURCHASE_COMPLETE);
			Network.BuyItems(new PurchaseItem(new Dictionary<string, object> { { "id", 1 } }, PurchaseManager.POWERUP_STORE));
			bool? cheated = null;
			Network.DevCheats(new Dictionary<string, object> { { "setLevel", "L999" } }, ok => cheated = ok);
			Assert.True(EngineHost.RunUntil(() => purchases.Count == 1 && cheated != null));
			Assert.False(purchases[0].Success);
			Assert.False(cheated.Value);
			Assert.Equal(100, server.GetPlayer(uid).Currency["COINS"]);

			InitiateElsewhere(uid);
			string answered = null;
			Network.GetActiveChallenge((r, json) => answered = "complete", r => answered = "failure");
			Assert.True(EngineHost.RunUntil(() => answered != null));
			Assert.Equal("failure", answered);
		}

		[Fact]
		public void StartingWithTheServerDownFailsAndGoesOffline()
		{
			server.Dispose();
			var changes = Heard<InternetConnectionChangeEvent>(SlingoEventType.INTERNET_CONNECTION_CHANGE);
			Network.InitializeConnectionChecking(config.HeartbeatUrl, config.HeartbeatText);
			bool failed = false;
			Assert.True(Run(Network.Initialize(config.GameServer, uid, config, string.Empty, null, () => failed = true)));
			Assert.True(failed);
			Assert.False(Network.IsInitialized());
			Assert.False(Network.IsOnline);
			Assert.Equal(new[] { false }, changes.Select(e => e.isOnline));
		}

		[Fact]
		public void ServerGoingDownFailsRequestsAndGoesOffline()
		{
			StartSession();
			var changes = Heard<InternetConnectionChangeEvent>(SlingoEventType.INTERNET_CONNECTION_CHANGE);
			server.Dispose();
			bool? cheated = null;
			Network.DevCheats(new Dictionary<string, object> { { "clearGiftHistory", 1 } }, ok => cheated = ok);
			FetchPlayerDataRequest fetch = Network.FetchPlayerData();
			Assert.True(EngineHost.RunUntil(() => cheated != null && fetch.IsDone));
			Assert.False(cheated.Value);
			Assert.False(Network.IsOnline);
			Assert.Equal(new[] { false }, changes.Select(e => e.isOnline));
		}
	}
}
