// Stand-in for the Slingo game server (not the real server): what each path does to the player's state, and the answer.
// Every answer is {"success": true|false, ...}; answers about a player carry "player" in the player-data shape.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace GameServer
{
	public sealed partial class GameServerHost
	{
		static readonly string[] CurrencyNames = { "COINS", "PREMIUM_GOLD", "HEARTS", "RINGOS" };
		const long Day = 24L * 3600 * 1000;

		// The batched "operation" form (AbstractElreviaGameRequest.GetRequestOperation): request type name -> path.
		static readonly Dictionary<string, string> OperationPaths = new Dictionary<string, string> {
			{ "GIFT", "gifts" }, { "LEVEL_CONFIG", "config/levels" }, { "LEVEL_END", "level-end" }, { "LEADERBOARD", "level-leaderboard" },
			{ "LEVEL_START", "level-start" }, { "PURCHASE_NONPREMIUM", "store/purchase-non-premium" }, { "PLAYER_AD_STATUS", "ads/player-ad-status" },
			{ "DEV_CHEATS", "dev-cheats" }, { "FETCH_PLAYER_DATA", "player-data" }, { "FRIEND_DATA", "friend-data" }, { "GAME_CONFIG", "game-config" },
			{ "GATE_UNLOCK", "gate-unlock" }, { "RECORD_AD_VIEW", "ads/view-ad" }, { "AWARD_INVENTORY", "inventory/award" },
			{ "CHALLENGE_ACTIVE", "challenge/active" }, { "CHALLENGE_CLAIM_REWARD", "challenge/claim" }, { "CHALLENGE_COINS", "challenge/coins" },
			{ "CHALLENGE_END", "challenge/end" }, { "CHALLENGE_LEADERBOARD", "challenge/leaderboard" }, { "CHALLENGE_RESULT", "challenge/result" },
			{ "CHALLENGE_START", "challenge/start" }, { "CHANGE_STATS", "change-stats" }, { "SERVER_TIME", "current-time" },
			{ "CLAIM_REWARD", "ads/claim-reward" }, { "CLAIM_SHARE", "claim-share" }, { "COIN_AWARD", "currency/award/coins" },
			{ "DEDUCT_INVENTORY", "inventory/deduct" }, { "CURRENCY_DEBIT", "store/currency-debit" } };
		static readonly HashSet<string> NoSession = new HashSet<string> { "game-config", "config/levels", "store/list", "current-time" };

		readonly List<string> nodes = new List<string>();                                  // map order: L1 ... L10, G1, L11 ...
		readonly Dictionary<string, string> nodeMap = new Dictionary<string, string>();     // node -> map id
		readonly List<Challenge> challenges = new List<Challenge>();
		sealed class Challenge { public long Id, Start, End, Tally; public Dictionary<long, long> Scores = new Dictionary<long, long>(); public HashSet<long> Claimed = new HashSet<long>(); }

		long HeartMs { get { return L(data["heartFillIntervalMs"]); } }

		void BuildMap()
		{
			var gates = D(data["gates"]);
			foreach (var map in D(data["maps"]).OrderBy(m => L(m.Key)))
			{
				for (long n = L(D(map.Value)["minLevel"]); n <= L(D(map.Value)["maxLevel"]); n++)
				{
					nodes.Add("L" + n); nodeMap["L" + n] = map.Key;
					foreach (var gate in gates.Where(g => S(g.Value) == "L" + n)) { nodes.Add(gate.Key); nodeMap[gate.Key] = map.Key; }
				}
			}
		}

		// The Facebook stand-in's friends who play ("installed" in facebook.json), on their own devices: uid, Facebook id and
		// player id their Facebook id; the levels of "friends" in serverdata.json (by name) won with those scores, the next one open.
		void AddFriends(Dictionary<string, object> facebook)
		{
			foreach (var f in A(Get(facebook, "friends")).Select(D).Where(f => Get(f, "installed") is true))
			{
				PlayerState p = NewPlayer(S(f["id"]), L(f["id"]));
				p.FbId = S(f["id"]);
				foreach (var kv in D(Get(D(data["friends"]), S(Get(f, "name")))))
				{
					OpenNode(p, kv.Key);
					p.Levels[kv.Key].MaxScore = L(kv.Value);
					p.Levels[kv.Key].PlayCount = 1;
					Passed(p, kv.Key);
					OpenNode(p, Next(kv.Key));
				}
			}
		}

		object Handle(string path, Dictionary<string, string> form)
		{
			if (path.EndsWith(".json", StringComparison.Ordinal)) path = path.Substring(0, path.Length - 5);
			if (path == "slingo/session/initiate") return Initiate(form);
			Match m = Regex.Match(path, "^(slingo|elrevia)/game/service/(.+)$");
			if (!m.Success) return null;
			PlayerState p = null;
			string token, d;
			if (form.TryGetValue("game_session", out token) && token != null) sessions.TryGetValue(token, out p);
			if (p == null && !NoSession.Contains(m.Groups[2].Value)) return Error("unknown game_session");
			form.TryGetValue("data", out d);
			return Run(m.Groups[2].Value, p, DecodeData(d));
		}

		object Initiate(Dictionary<string, string> form)
		{
			string uid, alt, version;
			if (!form.TryGetValue("uid", out uid) || string.IsNullOrEmpty(uid)) return Error("uid missing");
			PlayerState p = Find(uid) ?? NewPlayer(uid, 0);
			if (form.TryGetValue("altUid", out alt) && !string.IsNullOrEmpty(alt)) p.FbId = alt;
			if (p.Session != null) sessions.Remove(p.Session);
			p.Session = Guid.NewGuid().ToString("N");
			sessions[p.Session] = p;
			Refresh(p);
			Version have, need;
			form.TryGetValue("clientVersion", out version);
			bool update = Version.TryParse(version, out have) && Version.TryParse(S(Get(data, "minClientVersion")), out need) && have < need;
			return Ok(p, "game_session", p.Session, "updateRequired", update, "serverTimeMS", Now);
		}

		object Run(string op, PlayerState p, Dictionary<string, object> d)
		{
			if (p != null) Refresh(p);
			if (op.StartsWith("challenge/", StringComparison.Ordinal)) CurrentChallenge();
			Challenge c = d.ContainsKey("challengeId") ? challenges.FirstOrDefault(x => x.Id == L(d["challengeId"])) : null;
			string err;
			switch (op)
			{
				case "player-data": return Ok(p);
				case "current-time": return Ok(null, "serverTimeMS", Now);
				case "store/list": return Ok(null, "stores", data["stores"], "nonPremiumStores", data["nonPremiumStores"]);
				case "game-config":
					var keys = A(Get(d, "keys")).Select(S).ToList();
					return Ok(null, "configData", D(data["gameConfig"]).Where(kv => keys.Count == 0 || keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => (object)S(kv.Value)));
				case "config/levels":
					IEnumerable<string> ids = L(Get(d, "min")) != 0 ? Enumerable.Range((int)L(d["min"]), (int)(L(d["max"]) - L(d["min"]) + 1)).Select(n => "L" + n)
						: L(Get(d, "level")) != 0 ? new[] { "L" + L(d["level"]) } : nodes.Where(n => n[0] == 'L' && nodeMap[n] == S(Get(d, "mapId")));
					return Ok(null, "levels", ids.Where(D(data["levels"]).ContainsKey).Select(LevelConfig).ToList());
				case "level-start": return LevelStart(p, d);
				case "level-end": return LevelEnd(p, d);
				case "level-leaderboard": return LevelLeaderboard(p, d);
				case "gate-unlock": return GateUnlock(p, d);
				case "gifts": return Gifts(p, d);
				case "dev-cheats": return DevCheats(p, d);
				case "friend-data":
					return Ok(p, "friends", A(Get(d, "friendIds")).Select(S).Select(Find).Where(x => x != null).Select(x => (object)new Dictionary<string, object> {
						{ "friendId", x.FbId ?? x.Uid }, { "playerId", x.Id }, { "currentMapLevel", x.CurrentLevel },
						{ "maxLevelId", x.MaxMapLevels.Values.OrderBy(nodes.IndexOf).LastOrDefault() } }).ToList());
				case "store/purchase-non-premium":
					err = Buy(p, S(Get(d, "storeId")), L(Get(d, "itemId")));
					return err == null ? Ok(p, "storeId", Get(d, "storeId"), "itemId", Get(d, "itemId")) : Refused(err);
				case "store/track-purchase":
					// A real-money purchase the billing stand-in answered paid (only a test can make it so): credit the item.
					var bought = A(data["stores"]).Select(D).Where(st => S(Get(st, "id")) == S(Get(d, "storeId")))
						.SelectMany(st => A(Get(st, "items")).Select(D)).FirstOrDefault(i => L(Get(i, "id")) == L(Get(d, "itemId")));
					if (bought == null) return Refused("no item " + Get(d, "itemId") + " in store " + Get(d, "storeId"));
					foreach (var kv in D(Get(bought, "currency"))) Add(p, kv.Key, L(kv.Value));
					return Ok(p, "storeId", Get(d, "storeId"), "itemId", Get(d, "itemId"));
				case "store/currency-debit": return Debit(p, D(Get(d, "currencyUsed"))) ? Ok(p) : Refused("not enough currency");
				case "currency/award/coins":
					Add(p, "COINS", L(Get(d, "award")));
					return Ok(p, "awarded", L(Get(d, "award")));
				case "inventory/award":
				case "inventory/deduct":
					long sign = op == "inventory/award" ? 1 : -1;
					var items = A(Get(d, "items")).Select(D).ToList();
					if (sign < 0 && items.Any(i => Has(p.PowerUps, S(Get(i, "item"))) < L(Get(i, "quantity")))) return Refused("not enough items");
					foreach (var i in items) Add(p, S(Get(i, "item")), sign * L(Get(i, "quantity")));
					return Ok(p);
				case "change-stats":
					foreach (var s in A(Get(d, "stats")).Select(D))
					{
						string k = S(Get(s, "param")), v = S(Get(s, "paramValue")), action = S(Get(s, "action"));
						long step = string.IsNullOrEmpty(v) ? 1 : L(v);
						string old;
						p.Stats.TryGetValue(k, out old);
						if (action == "remove") p.Stats.Remove(k);
						else p.Stats[k] = action == "inc" ? (L(old) + step).ToString() : action == "dec" ? (L(old) - step).ToString() : v;
					}
					return Ok(p);
				case "ads/player-ad-status": return Ok(p, "showAds", Stat(p, "ad.remove.life") != "1", "adsViewed", L(Stat(p, "ra.count")));
				case "ads/view-ad":
					p.Stats["ra.count"] = (L(Stat(p, "ra.count")) + 1).ToString();
					p.Stats["ra.timestamp"] = Now.ToString();
					return Ok(p, "adsViewed", L(p.Stats["ra.count"]));
				case "ads/claim-reward":
					var reward = D(Get(D(data["adRewards"]), S(Get(d, "placement_type")) ?? ""));
					if (reward.Count == 0) return Refused("no reward for placement " + S(Get(d, "placement_type")));
					foreach (var kv in reward) Add(p, kv.Key, L(kv.Value));
					return Ok(p, "placementType", Get(d, "placement_type"), "reward", reward);
				case "claim-share":
					string share = S(Get(d, "shareId")), sender = S(Get(d, "senderId"));
					if (share == null) return Ok(p, "claimed", false);
					if (sender == p.Uid || sender == p.FbId || sender == p.Id.ToString()) return Refused("own share");
					if (!p.SharesClaimed.Add(share)) return Refused("share already claimed");
					foreach (var kv in D(data["shareReward"])) Add(p, kv.Key, L(kv.Value));
					return Ok(p, "claimed", true, "shareId", share, "reward", data["shareReward"]);
				case "challenge/active":
					c = challenges.Last();
					return Ok(null, "challenge", ChallengeJson(c), "leaderboard", Board(c, 100));
				case "challenge/result": return Ok(null, "challenge", c == null ? null : ChallengeJson(c), "leaderboard", c == null ? new List<object>() : Board(c, 100));
				case "challenge/leaderboard": return c == null ? Refused("no such challenge") : Ok(null, "leaderboard", Board(c, L(Get(d, "limit")) > 0 ? L(d["limit"]) : 100));
				case "challenge/start":
					if (c == null || Now > c.End) return Refused("challenge not running");
					err = A(Get(d, "purchases")).Select(D).Select(i => Buy(p, S(Get(i, "storeId")), L(Get(i, "itemId")))).FirstOrDefault(e => e != null);
					if (err != null) return Refused(err);
					string t = Guid.NewGuid().ToString("N");
					p.TokenCoins[t] = 0;
					return Ok(p, "token", t);
				case "challenge/coins":
					if (c == null || !p.TokenCoins.ContainsKey(S(Get(d, "token")) ?? "")) return Refused("unknown challenge or token");
					Add(p, "COINS", L(Get(d, "amount")));
					return Ok(p);
				case "challenge/end":
					if (c == null || Now > c.Tally || !p.TokenCoins.ContainsKey(S(Get(d, "token")) ?? "")) return Refused("unknown challenge or token, or challenge over");
					c.Scores[p.Id] = Math.Max(Has(c.Scores, p.Id), L(Get(d, "score")));
					Earn(p, D(Get(d, "currencyEarned")), S(Get(d, "token")));
					return Ok(p, "leaderboard", Board(c, 100));
				case "challenge/claim":
					var cd = D(data["challenge"]);
					if (c == null || Now <= c.End) return Refused("challenge not finished");
					p.Stats.Remove("cc.lcp"); // its result was shown: the map stops showing it (stat of the last challenge played)
					if (c.Scores.Count == 0 || c.Scores.OrderByDescending(kv => kv.Value).First().Key != p.Id) return Refused("not the winner");
					if (!c.Claimed.Add(p.Id)) return Refused("already claimed");
					Add(p, S(cd["rewardType"]), L(cd["rewardAmount"]));
					return Ok(p, "rewardType", cd["rewardType"], "rewardAmount", cd["rewardAmount"]);
				case "resume":
					var results = new List<object>();
					foreach (var o in A(Get(d, "operations")).Select(D))
					{
						string path;
						var od = Get(o, "data") is string js ? D(Parse(js)) : D(Get(o, "data"));
						if (!OperationPaths.TryGetValue(S(Get(o, "type")) ?? "", out path)) results.Add(Refused("unknown operation " + S(Get(o, "type"))));
						else if (L(Get(od, "timestamp")) < p.LastResumeTs) results.Add(new Dictionary<string, object> { { "success", false }, { "code", 240 }, { "error", "INVALID_RESUME_OPERATION_TS" } });
						else { p.LastResumeTs = L(Get(od, "timestamp")); results.Add(Run(path, p, od)); }
					}
					return Ok(p, "results", results);
			}
			return null;
		}

		// cost: currency -> amount to take. HEARTS defaults to 1; {"HEARTS": 0} or a running HEARTS_HAPPY_HOUR waives it.
		object LevelStart(PlayerState p, Dictionary<string, object> d)
		{
			string levelId = S(Get(d, "levelId"));
			if (levelId == null || !p.Levels.ContainsKey(levelId)) return Refused("level " + levelId + " is not open");
			var cost = new Dictionary<string, object>(D(Get(d, "cost")));
			if (!cost.ContainsKey("HEARTS")) cost["HEARTS"] = 1L;
			if (p.Promotions.Select(D).Any(x => S(Get(x, "type")) == "HEARTS_HAPPY_HOUR" && L(Get(x, "startTime")) <= Now && Now < L(Get(x, "endTime")))) cost["HEARTS"] = 0L;
			if (!Debit(p, cost)) return Refused("not enough currency to start " + levelId);
			string err = A(Get(d, "purchases")).Select(D).Select(i => Buy(p, S(Get(i, "storeId")), L(Get(i, "itemId")))).FirstOrDefault(e => e != null);
			if (err != null) return Refused(err);
			// The ball packs used (BallPackType: EXTRA_BALL 4 only, which the level popup equips for Extra Play) are the store's PUP_EXTRA_PLAY.
			foreach (var s in A(Get(D(Get(d, "inventoryUsed")), "EXTRA_SPIN")).Select(D)) Add(p, "PUP_EXTRA_PLAY", -L(Get(s, "amount")));
			string token = S(Get(d, "levelToken")) ?? Guid.NewGuid().ToString("N");
			p.TokenCoins[token] = 0;
			p.LastPlayedLevel = levelId;
			return Ok(p, "levelToken", token, "levelId", levelId, "cost", cost);
		}

		// Records score and stars; a win (stars > 0) goes into maxMapLevels and opens the next node (level or gate). RINGOS grow by
		// the new stars unless currencyEarned names them; COINS (those coins.json did not report, and the star rewards) are given in full.
		object LevelEnd(PlayerState p, Dictionary<string, object> d)
		{
			var r = D(Get(d, "gameResult"));
			string levelId = S(Get(r, "levelId"));
			LevelState lvl;
			if (levelId == null || !p.Levels.TryGetValue(levelId, out lvl)) return Refused("level " + levelId + " is not open");
			long score = L(Get(r, "score")), stars = L(Get(r, "stars"));
			var earned = D(Get(r, "currencyEarned"));
			if (!earned.ContainsKey("RINGOS")) Add(p, "RINGOS", Math.Max(0, stars - lvl.MaxStars));
			Earn(p, earned, S(Get(d, "levelToken")));
			lvl.MaxScore = Math.Max(lvl.MaxScore, score);
			lvl.MaxStars = Math.Max(lvl.MaxStars, stars);
			lvl.PlayCount++;
			lvl.LastPlayed = Now;
			p.LastPlayedLevel = levelId;
			p.LevelEnds.Add(r);
			string next = stars > 0 ? Next(levelId) : null;
			if (stars > 0) Passed(p, levelId);
			if (next != null) OpenNode(p, next);
			return Ok(p, "level", LevelJson(lvl), "unlocked", next,
				"levelResult", new Dictionary<string, object> { { "id", levelId }, { "ringos", stars }, { "points", score }, { "win", stars > 0 } });
		}

		object LevelLeaderboard(PlayerState p, Dictionary<string, object> d)
		{
			var who = A(Get(d, "friendIds")).Select(S).Select(Find).Where(x => x != null).Append(p).Distinct().ToList();
			var levelIds = A(Get(d, "levelIds")).Select(S).DefaultIfEmpty(S(Get(d, "levelId")));
			var list = new List<object>();
			foreach (string id in levelIds)
			{
				int place = 0;
				foreach (var x in who.Where(x => x.Levels.ContainsKey(id ?? "") && x.Levels[id].MaxScore > 0).OrderByDescending(x => x.Levels[id].MaxScore))
					list.Add(new Dictionary<string, object> { { "levelId", id }, { "friendId", x.FbId ?? x.Uid }, { "score", x.Levels[id].MaxScore }, { "place", ++place } });
			}
			return Ok(null, "leaderboard", list);
		}

		// unlockType: auto (after gate.auto.unlock.ms since the gate was reached), friends (3 UNLOCK items), else currencyCost.
		object GateUnlock(PlayerState p, Dictionary<string, object> d)
		{
			string id = S(Get(d, "gateId")), how = S(Get(d, "unlockType"));
			GateState g;
			if (id == null || !p.Gates.TryGetValue(id, out g)) return Refused("gate " + id + " not reached");
			if (!g.Locked) return Ok(p, "gate", GateJson(g));
			var helpers = p.Unlocks.Where(u => Get(u, "gateId") == null || S(u["gateId"]) == id).Take(3).ToList();
			if (how == "auto" && Now < g.Reached + L(Get(D(data["gameConfig"]), "gate.auto.unlock.ms"))) return Refused("gate " + id + " cannot unlock by itself yet");
			if (how == "friends" && helpers.Count < 3) return Refused("gate " + id + " needs 3 friends");
			if (!Debit(p, D(Get(d, "currencyCost")))) return Refused("not enough currency");
			if (how == "friends")
			{
				helpers.ForEach(u => p.Unlocks.Remove(u));
				g.Metadata = helpers.Select(u => Get(D(Get(u, "attributes")), "sender")).ToList();
			}
			g.Locked = false;
			g.UnlockDate = Now;
			string next = Next(id);
			if (next != null) OpenNode(p, next);
			return Ok(p, "gate", GateJson(g), "unlocked", next);
		}

		// giftType: Gift.HEARTS 1, SPINS 2, ITEMS 3, COINS 4, UNLOCK 5, UNLOCK_REQUEST 6, HEARTS_REQUEST 7.
		// A send to the same friend of the same type is skipped for a day (clearGiftHistory forgets the sends).
		object Gifts(PlayerState p, Dictionary<string, object> d)
		{
			long type = L(Get(d, "giftType")), qty = L(Get(d, "qty"));
			var friends = A(Get(d, "friendIds")).Select(S).ToList();
			string me = p.FbId ?? p.Uid, gateId = S(Get(d, "gateId"));
			if (S(Get(d, "action")) == "send")
			{
				var sent = new List<object>();
				foreach (string f in friends.Where(f => !p.GiftsSent.Any(g => g.To == f && g.Type == type && Now - g.Time < Day)))
				{
					var gift = new Gift { From = me, To = f, Type = type, Qty = qty, GateId = gateId, Time = Now };
					p.GiftsSent.Add(gift);
					(Find(f) ?? NewPlayer(f, 0)).GiftsReceived.Add(gift);
					sent.Add(f);
				}
				return Ok(p, "sent", sent);
			}
			string from = friends.FirstOrDefault();
			Gift got = p.GiftsReceived.FirstOrDefault(g => !g.Claimed && g.From == from && g.Type == type);
			if (got != null) { got.Claimed = true; qty = got.Qty; gateId = got.GateId; }
			if (type == 1) Add(p, "HEARTS", qty);
			else if (type == 4) Add(p, "COINS", qty);
			else if (type == 2) AddSpins(p, 1, qty);
			else if (type == 5 || S(Get(d, "itemCategory")) == "UNLOCK")
				p.Unlocks.Add(new Dictionary<string, object> { { "id", nextId++ }, { "itemType", Math.Max(1, L(Get(d, "itemType"))) }, { "gateId", gateId },
					{ "attributes", new Dictionary<string, object> { { "sender", from } } } });
			return Ok(p, "claimed", got != null, "giftType", type, "qty", qty);
		}

		object DevCheats(PlayerState p, Dictionary<string, object> d)
		{
			string[] sets = { "setCoins", "COINS", "setHearts", "HEARTS", "setPremiumGold", "PREMIUM_GOLD", "setRingos", "RINGOS" };
			for (int i = 0; i < sets.Length; i += 2) if (d.ContainsKey(sets[i])) p.Currency[sets[i + 1]] = L(d[sets[i]]);
			if (d.ContainsKey("setLevel"))
			{
				int end = nodes.IndexOf(S(d["setLevel"]));
				if (end < 0) return Refused("no node " + S(d["setLevel"]));
				for (int i = 0; i <= end; i++)
				{
					OpenNode(p, nodes[i]);
					if (i == end) break;
					LevelState l;
					if (p.Levels.TryGetValue(nodes[i], out l)) { l.MaxStars = Math.Max(l.MaxStars, L(Get(d, "ringos"))); l.PlayCount = Math.Max(l.PlayCount, 1); }
					else if (p.Gates[nodes[i]].Locked) { p.Gates[nodes[i]].Locked = false; p.Gates[nodes[i]].UnlockDate = Now; }
					Passed(p, nodes[i]);
				}
			}
			if (d.ContainsKey("clearGiftHistory")) { p.GiftsSent.Clear(); p.GiftsReceived.Clear(); }
			if (d.ContainsKey("consecutiveDays")) p.Stats["cd.cdp"] = (S(d["consecutiveDays"]) == "RESET" ? 1 : L(Stat(p, "cd.cdp")) + 1).ToString();
			if (d.ContainsKey("startPromotion"))
				p.Promotions.Add(new Dictionary<string, object> { { "type", S(d["startPromotion"]) }, { "startTime", Now }, { "endTime", Now + (L(Get(d, "durationMs")) > 0 ? L(d["durationMs"]) : 3600000) } });
			if (d.ContainsKey("endPromotion")) p.Promotions.RemoveAll(x => S(Get(D(x), "type")) == S(d["endPromotion"]));
			if (S(Get(d, "deletePlayer")) == "delete")
			{
				var fresh = NewPlayer(p.Uid, p.Id);
				fresh.FbId = p.FbId;
				fresh.Session = p.Session;
				sessions[p.Session] = p = fresh;
			}
			return Ok(p);
		}

		PlayerState Find(string id)
		{
			PlayerState p;
			if (id == null) return null;
			return players.TryGetValue(id, out p) ? p : players.Values.FirstOrDefault(x => x.FbId == id || x.Id.ToString() == id);
		}

		// A new player: currency, max hearts, power-ups and stats of "newPlayer" in serverdata.json, hearts full, L1 open.
		PlayerState NewPlayer(string uid, long id)
		{
			var np = D(data["newPlayer"]);
			var p = new PlayerState { Id = id != 0 ? id : nextId++, Uid = uid, Name = S(Get(np, "name")), MaxHearts = (int)L(Get(np, "maxHearts")), NextHeartTime = Now + HeartMs };
			foreach (string c in CurrencyNames) p.Currency[c] = L(Get(D(Get(np, "currency")), c));
			foreach (var kv in D(Get(np, "powerUps"))) Add(p, kv.Key, L(kv.Value));
			foreach (var kv in D(Get(np, "stats"))) p.Stats[kv.Key] = S(kv.Value);
			OpenNode(p, nodes[0]);
			p.LastPlayedLevel = nodes[0];
			players[uid] = p;
			return p;
		}

		// One heart comes back every heartFillIntervalMs while below max hearts.
		void Refresh(PlayerState p)
		{
			long now = Now;
			while (p.Currency["HEARTS"] < p.MaxHearts && p.NextHeartTime <= now) { p.Currency["HEARTS"]++; p.NextHeartTime += HeartMs; }
			if (p.Currency["HEARTS"] >= p.MaxHearts) p.NextHeartTime = now + HeartMs;
		}

		void OpenNode(PlayerState p, string node)
		{
			string map = nodeMap[node];
			if (node[0] == 'G') { if (!p.Gates.ContainsKey(node)) p.Gates[node] = new GateState { Id = node, MapId = map, Reached = Now }; Passed(p, node); }
			else if (!p.Levels.ContainsKey(node)) p.Levels[node] = new LevelState { Id = node, MapId = map };
			if (p.CurrentLevel == null || nodes.IndexOf(p.CurrentLevel) < nodes.IndexOf(node)) p.CurrentLevel = node;
		}

		// maxMapLevels: per map, the furthest level won or gate reached (none for a new player, who goes from the title into L1).
		void Passed(PlayerState p, string node)
		{
			string map = nodeMap[node], max;
			if (!p.MaxMapLevels.TryGetValue(map, out max) || nodes.IndexOf(max) < nodes.IndexOf(node)) p.MaxMapLevels[map] = node;
		}

		string Next(string node)
		{
			int i = nodes.IndexOf(node);
			return i >= 0 && i + 1 < nodes.Count ? nodes[i + 1] : null;
		}

		bool Debit(PlayerState p, Dictionary<string, object> cost)
		{
			if (cost.Any(kv => L(kv.Value) > 0 && (!p.Currency.ContainsKey(kv.Key) || p.Currency[kv.Key] < L(kv.Value)))) return false;
			foreach (var kv in cost) Add(p, kv.Key, -L(kv.Value));
			return true;
		}

		// Currency names go to currency, PowerupType names (PUP_...) to the POWER_UP inventory.
		static void Add(PlayerState p, string key, long n)
		{
			if (key == null) return;
			if (p.Currency.ContainsKey(key)) p.Currency[key] += n;
			else if (key.StartsWith("PUP_", StringComparison.Ordinal)) p.PowerUps[key] = Math.Max(0, Has(p.PowerUps, key) + n);
		}

		static void AddSpins(PlayerState p, long type, long n) { p.ExtraSpins[type] = Math.Max(0, Has(p.ExtraSpins, type) + n); }
		static long Has<K>(Dictionary<K, long> d, K k) { long v; return k != null && d.TryGetValue(k, out v) ? v : 0; }
		static string Stat(PlayerState p, string k) { string v; return p.Stats.TryGetValue(k, out v) ? v : null; }

		static void Earn(PlayerState p, Dictionary<string, object> earned, string token)
		{
			if (token != null) p.TokenCoins.Remove(token);
			foreach (var kv in earned) Add(p, kv.Key, L(kv.Value));
		}

		// A non-premium store item: takes cost in costCurrencyType, gives currency{} or type+baseAmount (+bonusAmount)
		// and inventory{POWER_UP:[{itemType, amount}], EXTRA_SPIN:[{itemType, amount}]}. Hearts are a refill: up to max hearts.
		string Buy(PlayerState p, string storeId, long itemId)
		{
			var item = A(data["nonPremiumStores"]).Select(D).Where(s => storeId == null || S(Get(s, "id")) == storeId)
				.SelectMany(s => A(Get(s, "items")).Select(D)).FirstOrDefault(i => L(Get(i, "id")) == itemId);
			if (item == null || Get(item, "costCurrencyType") == null) return "no item " + itemId + " in store " + storeId;
			if (!Debit(p, new Dictionary<string, object> { { S(item["costCurrencyType"]), L(Get(item, "cost")) } })) return "not enough " + S(item["costCurrencyType"]);
			long bonus = L(Get(item, "bonusAmount"));
			if (item.ContainsKey("baseAmount"))
			{
				string type = (S(Get(item, "type")) ?? "").ToLowerInvariant();
				long amount = L(item["baseAmount"]) + bonus;
				if (type == "hearts") amount = Math.Min(amount, Math.Max(0, p.MaxHearts - p.Currency["HEARTS"]));
				Add(p, type == "premiumgold" ? "PREMIUM_GOLD" : type.ToUpperInvariant(), amount);
			}
			foreach (var kv in D(Get(item, "currency"))) Add(p, kv.Key, L(kv.Value) + bonus);
			var inv = D(Get(item, "inventory"));
			foreach (var e in A(Get(inv, "POWER_UP")).Select(D)) Add(p, S(Get(e, "itemType")) ?? S(Get(item, "description")), L(Get(e, "amount")));
			foreach (var e in A(Get(inv, "EXTRA_SPIN")).Select(D)) AddSpins(p, L(Get(e, "itemType")), L(Get(e, "amount")));
			// the free fireworks box is the daily reward (Player.AreDailyFireworksUnclaimed): it is claimed now
			if (S(Get(item, "description")) == "PUP_FIREWORKS_BOX" && L(Get(item, "cost")) == 0) p.Stats["drb.lct"] = Now.ToString();
			return null;
		}

		// Level config: the level's entry of "levels", in the game's level format (the levels the server changes).
		Dictionary<string, object> LevelConfig(string id)
		{
			var c = new Dictionary<string, object>(D(Get(D(data["levels"]), id)));
			c["id"] = id;
			return c;
		}

		// One chars challenge runs at a time; once its tally time is over the next one starts.
		Challenge CurrentChallenge()
		{
			var cd = D(data["challenge"]);
			Challenge c = challenges.LastOrDefault();
			if (c == null || Now > c.Tally)
			{
				// a running challenge: it began a minute ago, so a device clock a little behind the server sees it started
				long now = Now;
				c = new Challenge { Id = challenges.Count + 1, Start = now - 60000, End = now + L(cd["durationMs"]), Tally = now + L(cd["durationMs"]) + L(cd["tallyMs"]) };
				challenges.Add(c);
			}
			return c;
		}

		Dictionary<string, object> ChallengeJson(Challenge c)
		{
			var cd = D(data["challenge"]);
			return new Dictionary<string, object> { { "challengeType", "CHARS" }, { "id", c.Id }, { "startTime", c.Start }, { "endTime", c.End },
				{ "endOfTallyResults", c.Tally }, { "rewardType", cd["rewardType"] }, { "rewardAmount", cd["rewardAmount"] },
				{ "level", JsonSerializer.Serialize(cd["level"], JsonOptions) } };
		}

		List<object> Board(Challenge c, long limit)
		{
			return c.Scores.OrderByDescending(kv => kv.Value).Take((int)limit).Select(kv => (object)new Dictionary<string, object> {
				{ "playerId", kv.Key }, { "playerFBId", players.Values.First(x => x.Id == kv.Key).FbId ?? "" }, { "score", kv.Value } }).ToList();
		}

		Dictionary<string, object> Ok(PlayerState p, params object[] kv)
		{
			var a = new Dictionary<string, object> { { "success", true } };
			for (int i = 0; i + 1 < kv.Length; i += 2) a[(string)kv[i]] = kv[i + 1];
			if (p != null) a["player"] = PlayerJson(p);
			return a;
		}

		static Dictionary<string, object> Refused(string why) { return new Dictionary<string, object> { { "success", false }, { "error", why } }; }

		// The player-data shape read by PlayerData.ParseServerData, plus "mapState" in the ServerMapStateData shape.
		Dictionary<string, object> PlayerJson(PlayerState p)
		{
			return new Dictionary<string, object> {
				{ "id", p.Id.ToString() }, { "name", p.Name }, { "fbId", p.FbId ?? "" },
				{ "currency", p.Currency.ToDictionary(kv => kv.Key, kv => (object)kv.Value) },
				{ "accountData", new Dictionary<string, object> {
					{ "maxMapLevels", p.MaxMapLevels.ToDictionary(kv => kv.Key, kv => (object)kv.Value) },
					{ "currentMapLevel", p.CurrentLevel }, { "currentMap", L(nodeMap[p.CurrentLevel]) },
					{ "lastPlayedMapLevel", p.LastPlayedLevel }, { "lastPlayedMap", L(nodeMap[p.LastPlayedLevel]) },
					{ "maxHearts", p.MaxHearts }, { "serverTimeMS", Now },
					{ "eventTimes", new Dictionary<string, object> { { "NEXT_HEART_TIME", p.NextHeartTime } } } } },
				{ "stats", p.Stats.ToDictionary(kv => kv.Key, kv => (object)kv.Value) },
				{ "promotions", p.Promotions.ToList() },
				{ "inventory", new Dictionary<string, object> {
					{ "POWER_UP", p.PowerUps.Where(kv => kv.Value > 0).Select(kv => (object)new Dictionary<string, object> { { "itemType", kv.Key }, { "amount", kv.Value } }).ToList() },
					{ "EXTRA_SPIN", p.ExtraSpins.Where(kv => kv.Value > 0).Select(kv => (object)new Dictionary<string, object> { { "itemType", kv.Key }, { "amount", kv.Value } }).ToList() },
					{ "UNLOCK", p.Unlocks.Cast<object>().ToList() } } },
				{ "showInbox", p.GiftsReceived.Any(g => !g.Claimed) },
				{ "mapState", new Dictionary<string, object> {
					{ "currentLevel", p.CurrentLevel }, { "lastLevelPlayed", p.LastPlayedLevel },
					{ "levelData", p.Levels.Values.Select(LevelJson).ToList() },
					{ "levels", p.Levels.Values.GroupBy(l => l.MapId).ToDictionary(g => g.Key, g => (object)g.Select(LevelJson).ToList()) },
					{ "gateData", p.Gates.Values.Select(GateJson).ToList() } } } };
		}

		static object LevelJson(LevelState l)
		{
			return new Dictionary<string, object> { { "id", l.Id }, { "mapId", l.MapId }, { "locked", l.Locked }, { "maxStars", l.MaxStars },
				{ "maxScore", l.MaxScore }, { "playCount", l.PlayCount }, { "lastPlayed", l.LastPlayed } };
		}

		// GateResult's shape: mapId a string, unlockDate a double, metadata a JSON text of a list.
		static object GateJson(GateState g)
		{
			return new Dictionary<string, object> { { "id", g.Id }, { "mapId", g.MapId }, { "locked", g.Locked },
				{ "unlockDate", (double)g.UnlockDate }, { "metadata", JsonSerializer.Serialize(g.Metadata) } };
		}
	}
}
