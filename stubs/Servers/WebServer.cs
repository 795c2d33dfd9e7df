// Stand-in for the game's web API server (the PHP endpoints that WebProtocol.ToServer names): an
// HttpListener on 127.0.0.1 that reads the form field "request", decodes it with the game's Encoder,
// keeps one small in-memory state per user seeded from a JSON file, and answers the envelope
// {code, message, data} encoded the same way.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

/// <summary>
/// Answers POSTs by route path. The body's request field is decoded; a missing field or an unknown
/// path becomes InvalidParameter. Each handler runs under one lock on the shared JSON state. Apart
/// from authorized.php, user_restore.php and check_dlc.php, each route first finds its user from
/// the auth cookie that authorized.php issued. A Refused error puts its error code in the envelope,
/// with empty data. GET requests serve the listed content files. The state lives only in memory: it
/// is read once from the file and never written back, so issued sessions and all changes are lost
/// when the process ends.
/// </summary>
public class WebServer
{
	class Refused : Exception
	{
		public int Code;
		public Refused(WebProtocolErrorManager.ErrorCode code) : base(code.ToString()) { Code = (int)code; }
	}

	delegate JsonObject Handler(JsonObject user, JsonNode req);

	const string DateFormat = "yyyy-MM-dd HH:mm:ss";
	const int MaxHeart = 5;
	const int HeartSeconds = 30 * 60;

	readonly object _lock = new object();
	readonly Dictionary<string, Handler> _routes = new Dictionary<string, Handler>();
	readonly Dictionary<string, ulong> _sessions = new Dictionary<string, ulong>();
	readonly Random _random = new Random();
	JsonObject _state;
	readonly string _dlcDir;
	HttpListener _listener;
	Thread _thread;

	public int Port { get; private set; }
	public string BaseUrl { get { return "http://127.0.0.1:" + Port + "/"; } }

	/// <summary>The state file: env GAME_SERVER_STATE, else default-state.json beside this assembly; the
	/// content files its "dlc" list names are in the folder "dlc" beside it.</summary>
	public WebServer()
	{
		string statePath = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
		if (string.IsNullOrEmpty(statePath))
			statePath = Path.Combine(Path.GetDirectoryName(typeof(WebServer).Assembly.Location), "default-state.json");
		_state = JsonNode.Parse(File.ReadAllText(statePath)).AsObject();
		_dlcDir = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(statePath)), "dlc");
		Routes();
	}

	#region - public API (host, tests, socket stand-in)
	/// <summary>Starts the web and socket stand-ins on free loopback ports and points the game's settings
	/// (GAME_WEB_SERVER, GAME_SOCKET_SERVER, GAME_DLC_SERVER) at them.</summary>
	public static (WebServer web, SocketServer socket) StartBoth()
	{
		var web = new WebServer();
		web.Start();
		var socket = new SocketServer(web);
		socket.Start();
		Environment.SetEnvironmentVariable("GAME_WEB_SERVER", web.BaseUrl);
		Environment.SetEnvironmentVariable("GAME_SOCKET_SERVER", "127.0.0.1:" + socket.Port);
		Environment.SetEnvironmentVariable("GAME_DLC_SERVER", web.BaseUrl);
		return (web, socket);
	}

	public void Start()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		Port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		_listener = new HttpListener();
		_listener.Prefixes.Add(BaseUrl);
		_listener.Start();
		_thread = new Thread(Loop) { IsBackground = true, Name = "WebServer" };
		_thread.Start();
	}

	public void Stop()
	{
		if (_listener == null) return;
		_listener.Close();
		_listener = null;
	}

	/// <summary>The packet seed GetUserInfo hands out; the socket stand-in seeds the Encoder with it.</summary>
	public byte SocketSeed { get { return (byte)Int(_state["socket_seed"]); } }

	/// <summary>The state's "socket_login": 0 answers a socket login by its auth; 2, 3 (maintenance) or 4 (data reset) is the answer to an issued auth.</summary>
	public int SocketLogin { get { return Int(_state["socket_login"]); } }

	/// <summary>True when authorized.php issued this auth (the cookie part after '-') to this user.</summary>
	public bool IsIssuedAuth(ulong userIndex, string auth)
	{
		lock (_lock) return _sessions.TryGetValue(auth, out ulong idx) && idx == userIndex;
	}

	/// <summary>The profile the socket stand-in sends in UserSearch / JoinAiPlay.</summary>
	public JsonObject GetProfile(ulong userIndex)
	{
		lock (_lock)
		{
			var user = FindUser(userIndex.ToString());
			return user == null ? null : Profile(user);
		}
	}

	/// <summary>The AI opponent's profile, seeded from the state's "ai" entry, graded like the player.</summary>
	public JsonObject GetAiProfile(ulong userIndex)
	{
		lock (_lock)
		{
			var ai = Profile(_state["ai"].AsObject());
			var user = FindUser(userIndex.ToString());
			if (user != null) ai["grade"] = Int(user["pvp"]["grade"]);
			return ai;
		}
	}

	/// <summary>A PvP match result (the socket stand-in reports the matches it ends).</summary>
	public void RecordPvPResult(ulong userIndex, bool win, int maxDamage)
	{
		lock (_lock)
		{
			var user = FindUser(userIndex.ToString());
			if (user != null) PvPResult(user, win, maxDamage);
		}
	}

	/// <summary>A match (or AI match) begins: the player's ticket, a heart, is spent.</summary>
	public void SpendTicket(ulong userIndex)
	{
		lock (_lock)
		{
			var user = FindUser(userIndex.ToString());
			if (user != null && Int(Wallet(user)["heart"]) > 0) Spend(user, "heart", 1);
		}
	}
	#endregion

	#region - HTTP
	void Loop()
	{
		while (true)
		{
			HttpListenerContext ctx;
			try { ctx = _listener.GetContext(); }
			catch (Exception) { return; }
			ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
		}
	}

	void Handle(HttpListenerContext ctx)
	{
		string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
		if (ctx.Request.HttpMethod == "GET")
		{
			ServeContent(ctx, path);
			return;
		}
		int code = 0;
		string message = "success";
		JsonObject data = new JsonObject();
		try
		{
			string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
			string field = HttpUtility.ParseQueryString(body)["request"];
			if (field == null || !_routes.ContainsKey(path))
				throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
			JsonNode req = JsonNode.Parse(Encoder.AES_decrypt(field)) ?? new JsonObject();
			lock (_lock)
			{
				if (path == "authorized/authorized.php")
					data = Authorized(req, ctx.Response);
				else if (path == "authorized/user_restore.php")
					data = UserRestore(req);
				else if (path == "authorized/check_dlc.php")
					data = _routes[path](null, req);
				else
					data = _routes[path](CookieUser(ctx.Request.Headers["Cookie"]), req) ?? new JsonObject();
			}
		}
		catch (Refused r)
		{
			code = r.Code;
			message = r.Message;
			data = new JsonObject();
		}
		catch (Exception e)
		{
			code = (int)WebProtocolErrorManager.ErrorCode.InvalidParameter;
			message = e.Message;
			data = new JsonObject();
		}
		var envelope = new JsonObject { ["code"] = code, ["message"] = message, ["data"] = data };
		byte[] bytes = Encoding.UTF8.GetBytes(Encoder.AES_encrypt(envelope.ToJsonString()));
		try
		{
			ctx.Response.ContentType = "text/plain; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
		catch (Exception) { }
	}

	/// <summary>GET VERSION/Android/FILE.unity3d: a content file of the state's list, from the dlc folder.</summary>
	void ServeContent(HttpListenerContext ctx, string path)
	{
		string prefix = Str(_state["dlc"]["version"]) + "/Android/";
		string name = path.StartsWith(prefix) && path.EndsWith(".unity3d") ? path.Substring(prefix.Length, path.Length - prefix.Length - ".unity3d".Length) : null;
		string file = name != null && _state["dlc"]["list"].AsArray().Any(n => Str(n) == name) ? Path.Combine(_dlcDir, name + ".unity3d") : null;
		try
		{
			if (file == null || !File.Exists(file)) ctx.Response.StatusCode = 404;
			else
			{
				byte[] bytes = File.ReadAllBytes(file);
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			ctx.Response.Close();
		}
		catch (Exception) { }
	}

	#endregion

	#region - users, sessions, values
	JsonObject Users { get { return _state["users"].AsObject(); } }

	/// <summary>Costumes: the game's bundled StageData/CostumeInfo.</summary>
	static JsonArray CostumeTable()
	{
		return ResourceJson("StageData/CostumeInfo") as JsonArray ?? new JsonArray();
	}

	JsonObject FindUser(string idxOrExternId)
	{
		if (string.IsNullOrEmpty(idxOrExternId)) return null;
		if (Users.ContainsKey(idxOrExternId)) return Users[idxOrExternId].AsObject();
		foreach (var pair in Users)
			if (Str(pair.Value["extern_id"]) == idxOrExternId) return pair.Value.AsObject();
		return null;
	}

	JsonObject Target(JsonNode id)
	{
		var user = FindUser(Str(id));
		if (user == null || Int(user["dropped"]) == 1) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
		return user;
	}

	/// <summary>Cookie "auth=USER-TOKEN": the token must be one authorized.php issued to USER.</summary>
	JsonObject CookieUser(string cookieHeader)
	{
		foreach (string part in (cookieHeader ?? "").Split(';'))
		{
			string p = part.Trim();
			if (!p.StartsWith("auth=")) continue;
			string[] v = p.Substring(5).Split('-');
			if (v.Length == 2 && ulong.TryParse(v[0], out ulong idx) && IsIssuedAuth(idx, v[1]))
			{
				var user = FindUser(v[0]);
				if (user != null && Int(user["dropped"]) == 0) return user;
			}
		}
		throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidCookie);
	}

	static int Int(JsonNode n)
	{
		var v = n as JsonValue;
		if (v == null) return 0;
		if (v.TryGetValue(out int i)) return i;
		if (v.TryGetValue(out long l)) return (int)l;
		if (v.TryGetValue(out double d)) return (int)d;
		if (v.TryGetValue(out bool b)) return b ? 1 : 0;
		if (v.TryGetValue(out string s))
		{
			if (int.TryParse(s, out i)) return i;
			if (string.Equals(s, "true", StringComparison.OrdinalIgnoreCase)) return 1;
		}
		return 0;
	}

	static string Str(JsonNode n)
	{
		if (n == null) return "";
		var v = n as JsonValue;
		if (v != null && v.TryGetValue(out string s)) return s;
		return n.ToJsonString();
	}

	static IEnumerable<JsonNode> Values(JsonNode n)
	{
		if (n is JsonArray a) return a;
		if (n is JsonObject o) return o.Select(p => p.Value);
		return new JsonNode[0];
	}

	static string Now() { return DateTime.Now.ToString(DateFormat); }
	static DateTime Date(JsonNode n) { return DateTime.Parse(Str(n)); }

	/// <summary>True while the time stored under key in the dictionary is less than a day old (a PvP ticket: 8 hours, as PvPRankListItem counts).</summary>
	static bool SentToday(JsonObject user, string kind, string target)
	{
		var sent = user["sent"][kind] as JsonObject;
		return sent != null && sent[target] != null && DateTime.Now - Date(sent[target]) < TimeSpan.FromHours(kind == "ticket" ? 8 : 24);
	}

	static void MarkSent(JsonObject user, string kind, string target)
	{
		if (user["sent"][kind] == null) user["sent"][kind] = new JsonObject();
		user["sent"][kind][target] = Now();
	}
	#endregion

	#region - wallet and items
	/// <summary>Hearts refill one per 30 minutes up to five; heart_timer is the seconds left to the next.</summary>
	JsonObject Wallet(JsonObject user)
	{
		var w = user["wallet"];
		int heart = Int(w["heart"]);
		double timer = 0;
		if (heart < MaxHeart)
		{
			double since = (DateTime.Now - Date(user["heart_time"])).TotalSeconds;
			int gained = (int)(since / HeartSeconds);
			heart = Math.Min(MaxHeart, heart + gained);
			w["heart"] = heart;
			user["heart_time"] = Date(user["heart_time"]).AddSeconds(gained * HeartSeconds).ToString(DateFormat);
			timer = heart < MaxHeart ? HeartSeconds - (since - gained * HeartSeconds) : 0;
		}
		return new JsonObject { ["star"] = Int(w["star"]), ["gem"] = Int(w["gem"]), ["heart"] = heart, ["heart_timer"] = (int)timer };
	}

	/// <summary>kind is a wallet key: "star" (coins), "gem" or "heart".</summary>
	void Spend(JsonObject user, string kind, int amount)
	{
		Wallet(user);
		var w = user["wallet"];
		if (Int(w[kind]) < amount)
			throw new Refused(kind == "gem" ? WebProtocolErrorManager.ErrorCode.NotEnoughGem
				: kind == "heart" ? WebProtocolErrorManager.ErrorCode.NotEnoughHeart : WebProtocolErrorManager.ErrorCode.NotEnoughCoin);
		if (kind == "heart" && Int(w["heart"]) >= MaxHeart) user["heart_time"] = Now();
		w[kind] = Int(w[kind]) - amount;
	}

	/// <summary>A price is {"gem": n} or {"star": n}.</summary>
	void Pay(JsonObject user, JsonNode price)
	{
		foreach (var p in price.AsObject()) Spend(user, p.Key, Int(p.Value));
	}

	/// <summary>Gives an UserItemType reward: coins, gems, hearts (tickets are hearts) or items (3xx: item 3xx-300).</summary>
	void Give(JsonObject user, int itemType, int count)
	{
		Wallet(user);
		var w = user["wallet"];
		if (itemType == (int)UserItemType.COIN) w["star"] = Int(w["star"]) + count;
		else if (itemType == (int)UserItemType.GEM) w["gem"] = Int(w["gem"]) + count;
		else if (itemType == (int)UserItemType.HEART || itemType == (int)UserItemType.TICKET || itemType == (int)UserItemType.GOLDTICKET)
			w["heart"] = Int(w["heart"]) + count;
		else if (itemType > (int)UserItemType.TOTALITEM && itemType < (int)UserItemType.COSTUME)
			AddItem(user, itemType - (int)UserItemType.TOTALITEM, count);
	}

	static void AddItem(JsonObject user, int itemIndex, int count)
	{
		string key = itemIndex.ToString();
		int now = Int(user["item"][key]) + count;
		if (now < 0) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTryItem);
		user["item"][key] = now;
	}

	static JsonArray Items(JsonObject user)
	{
		var list = new JsonArray();
		foreach (var p in user["item"].AsObject())
			list.Add(new JsonObject { ["item_idx"] = int.Parse(p.Key), ["count"] = Int(p.Value) });
		return list;
	}

	JsonObject WalletReply(JsonObject user) { return new JsonObject { ["wallet"] = Wallet(user) }; }

	/// <summary>A roulette board: the first entry is the prize, given at once unless give is false; the rest are the other slots.</summary>
	JsonArray Roulette(JsonObject user, bool give = true)
	{
		var table = _state["roulette_table"].AsArray();
		var list = new JsonArray();
		int prize = _random.Next(table.Count);
		list.Add(table[prize].DeepClone());
		for (int i = 0; i < table.Count; i++) if (i != prize) list.Add(table[i].DeepClone());
		if (give) Give(user, Int(table[prize]["type"]), Int(table[prize]["count"]));
		return list;
	}

	// A mail keeps a week: enable_date is its expiry, which the mail box counts down to.
	void Mail(JsonObject to, JsonObject from, string message, int itemType, int count)
	{
		int post = Int(_state["next_post_idx"]);
		_state["next_post_idx"] = post + 1;
		to["mail"].AsArray().Add(new JsonObject
		{
			["post_idx"] = post.ToString(), ["send_user_idx"] = Str(from["user_idx"]), ["message"] = message,
			["item_type"] = itemType, ["item_count"] = count, ["enable_date"] = DateTime.Now.AddDays(7).ToString(DateFormat),
		});
	}

	void Progress(JsonObject user, string kind)
	{
		foreach (var m in user["daily_mission"].AsArray())
		{
			var info = _state["daily_mission_info"][Str(m["daily_mission_idx"])];
			if (info != null && Str(info["kind"]) == kind && Int(m["progress"]) < Int(info["max"]))
				m["progress"] = Int(m["progress"]) + 1;
		}
	}
	#endregion

	#region - PvP
	/// <summary>A user with no costume owns and wears the first of the table (the one every player starts with).</summary>
	void FirstCostume(JsonObject user)
	{
		var first = CostumeTable().FirstOrDefault();
		if (first == null || user["costume"].AsArray().Count > 0) return;
		user["costume"].AsArray().Add(new JsonObject { ["costume_idx"] = Int(first["costume_idx"]), ["own_type"] = (int)Costume.OwnType.Own, ["hp_level"] = 0, ["skill1_level"] = 0, ["skill2_level"] = 0 });
		user["selected_costume"] = Int(first["costume_idx"]);
	}

	JsonObject Profile(JsonObject user)
	{
		FirstCostume(user);
		int costume = Int(user["selected_costume"]);
		var info = CostumeTable().FirstOrDefault(c => Int(c["costume_idx"]) == costume);
		var own = user["costume"].AsArray().FirstOrDefault(c => Int(c["costume_idx"]) == costume);
		int hpLevel = own == null ? 0 : Int(own["hp_level"]);
		var pvp = user["pvp"];
		return new JsonObject
		{
			["user_idx"] = ulong.Parse(Str(user["user_idx"])), ["costume"] = costume,
			["max_hp"] = (info == null ? 0 : Int(info["health"])) + hpLevel, ["name"] = Str(user["name"]),
			["grade"] = Int(pvp["grade"]), ["rank"] = Rank(user), ["pic"] = Str(user["pic"]), ["comment"] = Str(pvp["comment"]),
			["win_count"] = Int(pvp["win_count"]), ["hp_level"] = hpLevel, ["skill_level"] = own == null ? 0 : Int(own["skill1_level"]),
		};
	}

	/// <summary>Ladder order of a season's standings (a user's "pvp" now, "prev_season" last season): lower grade first (grade 1 is the top), then more stars.</summary>
	List<JsonObject> Ladder(IEnumerable<JsonObject> users, string season = "pvp")
	{
		return users.Where(u => Int(u["dropped"]) == 0 && u[season] != null)
			.OrderBy(u => Int(u[season]["grade"])).ThenByDescending(u => Int(u[season]["grade_star"])).ThenBy(u => Str(u["user_idx"])).ToList();
	}

	/// <summary>A user's result of last season at its rank on that season's ladder; a ranker's row also names the user.</summary>
	JsonObject PrevSeason(JsonObject u, int rank, bool ranker)
	{
		var row = new JsonObject { ["rank"] = rank, ["grade"] = Int(u["prev_season"]["grade"]), ["grade_star"] = Int(u["prev_season"]["grade_star"]), ["selected_costume"] = Int(u["selected_costume"]) };
		if (ranker) { row["extern_name"] = Str(u["name"]); row["extern_pic"] = Str(u["pic"]); }
		return row;
	}

	int Rank(JsonObject user)
	{
		return Ladder(Users.Select(p => p.Value.AsObject())).IndexOf(user) + 1;
	}

	JsonArray RankList(List<JsonObject> ladder)
	{
		var list = new JsonArray();
		for (int i = 0; i < ladder.Count; i++)
		{
			var u = ladder[i];
			list.Add(new JsonObject
			{
				["user_idx"] = Str(u["user_idx"]), ["rank"] = i + 1, ["extern_name"] = Str(u["name"]), ["extern_pic"] = Str(u["pic"]),
				["score"] = Int(u["pvp"]["grade_star"]), ["grade"] = Int(u["pvp"]["grade"]), ["grade_star"] = Int(u["pvp"]["grade_star"]),
				["selected_costume"] = Int(u["selected_costume"]), ["comment"] = Str(u["pvp"]["comment"]),
			});
		}
		return list;
	}

	/// <summary>A win adds a star (five stars raise the grade, 1 is the top); a loss takes one, which regain_star can buy back.</summary>
	void PvPResult(JsonObject user, bool win, int maxDamage)
	{
		var pvp = user["pvp"];
		pvp["play_count"] = Int(pvp["play_count"]) + 1;
		pvp["max_damage"] = Math.Max(Int(pvp["max_damage"]), maxDamage);
		Progress(user, "play");
		if (win)
		{
			pvp["win_count"] = Int(pvp["win_count"]) + 1;
			Progress(user, "win");
			pvp["continue_win"] = Int(pvp["continue_win"]) + 1;
			pvp["maximum_cwin"] = Math.Max(Int(pvp["maximum_cwin"]), Int(pvp["continue_win"]));
			pvp["grade_star"] = Int(pvp["grade_star"]) + 1;
			pvp["lost_star"] = 0;
			// The stars a grade needs, as the lobby shows them: 1 at grade 10, 2 at 8-9, 3 at 6-7, 4 at 4-5, else 5.
			int grade = Int(pvp["grade"]), need = grade >= 10 ? 1 : grade >= 8 ? 2 : grade >= 6 ? 3 : grade >= 4 ? 4 : 5;
			if (Int(pvp["grade_star"]) >= need && grade > 1)
			{
				pvp["grade"] = Int(pvp["grade"]) - 1;
				pvp["grade_star"] = 0;
			}
			Give(user, (int)UserItemType.COIN, 100);
		}
		else
		{
			pvp["continue_win"] = 0;
			pvp["lost_star"] = Int(pvp["grade_star"]) > 0 ? 1 : 0;
			pvp["grade_star"] = Math.Max(0, Int(pvp["grade_star"]) - 1);
			Give(user, (int)UserItemType.COIN, 20);
		}
	}

	JsonObject PvPInfo(JsonObject user)
	{
		var pvp = user["pvp"];
		// The state's pvp_season, else one that began this month and always has a week and half an hour left;
		// both bounds are "0" between seasons, as once its end has passed.
		var season = _state["pvp_season"] ?? new JsonObject();
		var now = DateTime.Now;
		var begin = new DateTime(now.Year, now.Month, 1);
		string seasonBegin = Str(season["season_begin"] ?? begin.ToString(DateFormat));
		string seasonEnd = Str(season["season_end"] ?? new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0).AddDays(7).AddMinutes(30).ToString(DateFormat));
		if (seasonEnd != "0" && Date(seasonEnd) < now) seasonBegin = seasonEnd = "0";
		return new JsonObject
		{
			["grade"] = Int(pvp["grade"]), ["grade_star"] = Int(pvp["grade_star"]), ["continue_win"] = Int(pvp["continue_win"]),
			["maximum_cwin"] = Int(pvp["maximum_cwin"]), ["attend_count"] = Int(pvp["attend_count"]), ["play_count"] = Int(pvp["play_count"]),
			["use_item_count"] = Int(pvp["use_item_count"]), ["win_count"] = Int(pvp["win_count"]), ["comment"] = Str(pvp["comment"]),
			["max_damage"] = Int(pvp["max_damage"]), ["show_pic"] = Int(pvp["show_pic"]), ["season_idx"] = season["season_idx"] != null ? Int(season["season_idx"]) : begin.Year * 100 + begin.Month,
			["season_begin"] = seasonBegin, ["season_end"] = seasonEnd,
			["alarm"] = new JsonArray(Values(season["alarm"]).Select(m => (JsonNode)new JsonObject { ["message"] = Str(m) }).ToArray()),
		};
	}
	#endregion

	#region - routes
	void Routes()
	{
		_routes["authorized/authorized.php"] = null;
		_routes["authorized/user_restore.php"] = null;
		// Asked before sign-in, so without a session: each listed file with the MD5 of its bytes.
		_routes["authorized/check_dlc.php"] = (u, r) => new JsonObject
		{
			["version"] = Str(_state["dlc"]["version"]),
			["dlc"] = new JsonArray(_state["dlc"]["list"].AsArray().Select(n => (JsonNode)new JsonObject
			{
				["filename"] = Str(n), ["hash"] = Encoder.EncodingMd5Bytes(File.ReadAllBytes(Path.Combine(_dlcDir, Str(n) + ".unity3d"))),
			}).ToArray()),
		};
		_routes["authorized/get_user_info.php"] = (u, r) => UserInfo(u);
		_routes["authorized/get_friends_info.php"] = FriendsInfo;
		_routes["authorized/get_stage_info.php"] = (u, r) => new JsonObject { ["stage_info"] = StageInfo() };
		_routes["authorized/set_review.php"] = (u, r) => { u["review"] = Int(r["review"]); return null; };
		_routes["authorized/set_tutorial.php"] = (u, r) => { u["tutorial"] = Int(r["tutorial"]); return null; };
		// Store purchases: the receipt cannot be verified here, so the purchase check refuses them.
		Handler unverified = (u, r) => throw new Refused(WebProtocolErrorManager.ErrorCode.PurchaseOrderIdError);
		_routes["consume/purchase3.php"] = unverified;
		_routes["consume/purchase_package.php"] = unverified;
		_routes["consume/exchange2.php"] = (u, r) =>
		{
			var product = _state["exchange"][Str(r["product_name"])] ?? throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
			// "fill_heart" tops the hearts up to that count, as the game's heart shop says; at it, the buy is refused.
			int fill = Int(product["fill_heart"]), heart = Int(Wallet(u)["heart"]);
			if (fill > 0 && heart >= fill) throw new Refused(WebProtocolErrorManager.ErrorCode.AlreadyMaxCount);
			Pay(u, product["price"]);
			if (fill > 0) Give(u, (int)UserItemType.HEART, fill - heart);
			foreach (var g in product["give"].AsObject()) Give(u, int.Parse(g.Key), Int(g.Value));
			return WalletReply(u);
		};
		_routes["consume/buy_item.php"] = (u, r) =>
		{
			var price = _state["item_price"][Str(r["item_idx"])] ?? throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
			Pay(u, price["price"]);
			AddItem(u, Int(r["item_idx"]), Int(price["count"]));
			return new JsonObject { ["item"] = Items(u), ["wallet"] = Wallet(u) };
		};
		_routes["consume/buy_costume.php"] = BuyCostume;
		_routes["consume/use_item.php"] = (u, r) =>
		{
			AddItem(u, Int(r["item_idx"]), -1);
			if (Int(r["pvp"]) != 0)
			{
				u["pvp"]["use_item_count"] = Int(u["pvp"]["use_item_count"]) + 1;
				Progress(u, "item");
			}
			return null;
		};
		_routes["consume/buy_ticket.php"] = (u, r) =>
		{
			int count = Math.Max(1, Int(r["count"]));
			Spend(u, "gem", count * Int(_state[Int(r["gold"]) == 1 ? "gold_ticket_price" : "ticket_price"]));
			Give(u, (int)UserItemType.TICKET, count);
			return WalletReply(u);
		};
		_routes["consume/levelup_costume.php"] = CostumeUpgrade;
		_routes["consume/use_extra_move.php"] = (u, r) => { Spend(u, "gem", Int(_state["extra_move_price"])); return WalletReply(u); };
		_routes["fts/account_publishing.php"] = Publishing;
		_routes["fts/get_ads_roulette.php"] = (u, r) =>
		{
			if (Str(u["ads_roulette_cool"]) != "0" && Date(u["ads_roulette_cool"]) > DateTime.Now)
				return new JsonObject { ["cool"] = (int)(Date(u["ads_roulette_cool"]) - DateTime.Now).TotalSeconds };
			// The ad board's prize is kept until the spin after the ad is accepted.
			var board = Roulette(u, false);
			u["ads_prize"] = board[0].DeepClone();
			return new JsonObject { ["roulette"] = board };
		};
		_routes["fts/accept_ads_roulette.php"] = (u, r) =>
		{
			if (Str(u["ads_roulette_cool"]) != "0" && Date(u["ads_roulette_cool"]) > DateTime.Now) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
			u["ads_roulette_cool"] = DateTime.Now.AddMinutes(30).ToString(DateFormat);
			if (u["ads_prize"] != null) Give(u, Int(u["ads_prize"]["type"]), Int(u["ads_prize"]["count"]));
			u.Remove("ads_prize");
			return new JsonObject { ["cool"] = 30 * 60 };
		};
		// Stage 0 is a versus match, whose 7x7 board the client deals itself: it has no stage file.
		_routes["maptool/get.php"] = (u, r) => new JsonObject { ["data"] = Int(r["stage_idx"]) == 0 ? new JsonObject { ["stage_idx"] = 0 } : StageFile(Int(r["stage_idx"])) };
		_routes["main/get_mail.php"] = (u, r) =>
			new JsonObject { ["mail"] = new JsonArray(u["mail"].AsArray().Where(m => Date(m["enable_date"]) > DateTime.Now).Select(m => m.DeepClone()).ToArray()) };
		_routes["main/accept_mail.php"] = AcceptMail;
		_routes["main/select_costume.php"] = (u, r) =>
		{
			var own = u["costume"].AsArray().FirstOrDefault(c => Int(c["costume_idx"]) == Int(r["costume_idx"]) && Int(c["own_type"]) == (int)Costume.OwnType.Own);
			if (own == null) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
			u["selected_costume"] = Int(r["costume_idx"]);
			return null;
		};
		_routes["main/get_stage_rank.php"] = StageRank;
		_routes["main/send_heart.php"] = (u, r) => SendGift(u, Target(r["target_idx"]), "heart", WebProtocolErrorManager.ErrorCode.DisabledSendHeartTime, "HEART-send-", UserItemType.HEART, 1);
		_routes["main/request_heart.php"] = (u, r) => SendGift(u, Target(r["target_idx"]), "request_heart", WebProtocolErrorManager.ErrorCode.DisabledRequestHeartTime, "HEART-request-", UserItemType.REQUEST_HEART, 1);
		_routes["pvp/send_ticket.php"] = (u, r) => SendGift(u, Target(r["target_idx"]), "ticket", WebProtocolErrorManager.ErrorCode.DisabledSendHeartTime, "", UserItemType.TICKET, 1);
		_routes["main/send_gateway_help.php"] = GatewayHelp;
		_routes["main/toggle_receive_heart.php"] = (u, r) => { u["receive_heart"] = 1 - Int(u["receive_heart"]); return null; };
		_routes["main/check_block_social.php"] = (u, r) =>
		{
			var list = new JsonArray();
			foreach (var id in Values(r["friends"]))
			{
				var f = FindUser(Str(id));
				if (f != null && Int(f["dropped"]) == 0) list.Add(new JsonObject { ["user_idx"] = Str(f["user_idx"]), ["receive_heart"] = Int(f["receive_heart"]) });
			}
			return new JsonObject { ["friends"] = list };
		};
		_routes["main/get_wallet.php"] = (u, r) => WalletReply(u);
		_routes["main/get_daily_mission_reward.php"] = (u, r) =>
		{
			var m = u["daily_mission"].AsArray().FirstOrDefault(x => Int(x["daily_mission_idx"]) == Int(r["mission_idx"]));
			var info = _state["daily_mission_info"][Str(r["mission_idx"])];
			if (m == null || info == null || Int(m["got_reward"]) != 0 || Int(m["progress"]) < Int(info["max"]))
				throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
			m["got_reward"] = 1;
			Give(u, Int(info["item_type"]), Int(info["count"]));
			return new JsonObject { ["wallet"] = Wallet(u), ["daily_mission"] = u["daily_mission"].DeepClone() };
		};
		_routes["main/get_gateway.php"] = (u, r) => new JsonObject { ["gateway"] = u["gateway"].DeepClone() };
		_routes["pvp/get_pvp_info.php"] = GetPvPInfo;
		_routes["pvp/change_pvp_comment.php"] = (u, r) =>
		{
			if (Str(r["comment"]).Length > 12) throw new Refused(WebProtocolErrorManager.ErrorCode.CommentLengthIsOver);
			u["pvp"]["comment"] = Str(r["comment"]);
			return null;
		};
		_routes["pvp/get_rank.php"] = (u, r) => new JsonObject { ["rank"] = RankList(Ladder(Users.Select(p => p.Value.AsObject()))) };
		_routes["pvp/get_pvp_friends_rank.php"] = (u, r) =>
		{
			var members = Values(r["friends"]).Select(id => FindUser(Str(id))).Where(f => f != null).ToList();
			members.Add(u);
			return new JsonObject { ["rank"] = RankList(Ladder(members.Distinct())) };
		};
		_routes["pvp/pvp_gacha.php"] = Gacha;
		_routes["pvp/set_show_pic.php"] = (u, r) => { u["pvp"]["show_pic"] = Int(r["show"]); return new JsonObject { ["show_pic"] = Int(r["show"]) }; };
		_routes["pvp/end_pvp_play.php"] = (u, r) => { PvPResult(u, Int(r["outcome"]) == 1, Int(r["max_damage"])); return null; };
		_routes["pvp/regain_star.php"] = (u, r) =>
		{
			var pvp = u["pvp"];
			if (Int(pvp["lost_star"]) == 0) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
			int grade = Int(pvp["grade"]);
			if (grade >= 8) Spend(u, "star", 1000);
			else Spend(u, "gem", grade == 1 ? 5 : grade <= 5 ? 3 : 1);
			pvp["grade_star"] = Int(pvp["grade_star"]) + 1;
			pvp["lost_star"] = 0;
			return WalletReply(u);
		};
		_routes["stage/begin_stage.php"] = BeginStage;
		_routes["stage/end_stage.php"] = EndStage;
	}

	JsonObject Authorized(JsonNode req, HttpListenerResponse response)
	{
		string externId = Str(req["extern_id"]);
		if (externId.Length == 0) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
		var user = FindUser(externId);
		if (user == null)
		{
			int idx = Int(_state["next_user_idx"]);
			_state["next_user_idx"] = idx + 1;
			user = _state["new_user"].DeepClone().AsObject();
			user["user_idx"] = idx.ToString();
			user["extern_id"] = externId;
			user["name"] = Str(req["extern_nick"]).Length > 0 ? Str(req["extern_nick"]) : Str(req["nortator_name"]);
			user["pic"] = Str(req["extern_pic"]);
			user["heart_time"] = Now();
			Users[idx.ToString()] = user;
		}
		if (Int(user["dropped"]) == 1) throw new Refused(WebProtocolErrorManager.ErrorCode.ReRegistProhibition);
		FirstCostume(user);
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		int newAttend = Str(user["last_login"]) == today ? 0 : 1;
		if (newAttend == 1)
		{
			user["last_login"] = today;
			user["attend"] = Int(user["attend"]) + 1;
			foreach (var m in user["daily_mission"].AsArray()) { m["progress"] = 0; m["got_reward"] = 0; }
		}
		string token = Guid.NewGuid().ToString("N").Substring(0, 16);
		_sessions[token] = ulong.Parse(Str(user["user_idx"]));
		response.Headers.Add("Set-Cookie", "auth=" + Str(user["user_idx"]) + "-" + token + "; path=/");
		return new JsonObject { ["userID"] = Str(user["user_idx"]), ["attend"] = Int(user["attend"]), ["afk_attend"] = 0, ["new_attend"] = newAttend };
	}

	JsonObject UserRestore(JsonNode req)
	{
		var user = FindUser(Str(req["extern_id"])) ?? throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
		user["dropped"] = 0;
		return null;
	}

	JsonObject UserInfo(JsonObject u)
	{
		var clears = new JsonArray();
		foreach (var c in u["stage_clear"].AsArray().OrderBy(c => Int(c["stage_idx"])))
			clears.Add(new JsonObject { ["stage_idx"] = Int(c["stage_idx"]), ["clear_rate"] = Int(c["clear_rate"]), ["score"] = Int(c["score"]) });
		var requests = new JsonArray(u["gateway_request"].AsArray().Where(g => DateTime.Now - Date(g["reg_date"]) < TimeSpan.FromDays(1)).Select(g => g.DeepClone()).ToArray());
		return new JsonObject
		{
			["wallet"] = Wallet(u), ["gacha_time"] = Str(u["gacha_time"]), ["mail_count"] = u["mail"].AsArray().Count,
			["stage_clear"] = clears, ["item"] = Items(u),
			["general"] = new JsonObject
			{
				["receive_heart"] = Int(u["receive_heart"]), ["comment"] = Str(u["comment"]), ["selected_costume"] = Int(u["selected_costume"]),
				["tutorial"] = Int(u["tutorial"]), ["review"] = Int(u["review"]),
			},
			["costume_info"] = CostumeTable().DeepClone(), ["costume"] = u["costume"].DeepClone(),
			["socket_seed"] = SocketSeed, ["local"] = Int(u["local"]), ["gateway"] = u["gateway"].DeepClone(), ["gateway_request"] = requests,
			["invite"] = 0, ["setting"] = _state["setting"].DeepClone(), ["ads_roulette_cool"] = Str(u["ads_roulette_cool"]),
		};
	}

	JsonObject FriendsInfo(JsonObject u, JsonNode r)
	{
		var list = new JsonArray();
		foreach (var id in Values(r["friends"]))
		{
			var f = FindUser(Str(id));
			if (f == null || f == u || Int(f["dropped"]) == 1) continue;
			string fid = Str(f["user_idx"]);
			var entry = new JsonObject
			{
				["extern_id"] = Str(f["extern_id"]), ["user_idx"] = fid, ["max_stage"] = f["stage_clear"].AsArray().Select(c => Int(c["stage_idx"])).DefaultIfEmpty(0).Max(),
				["local_idx"] = Str(f["local"]),
				["pvp"] = new JsonObject { ["score"] = Int(f["pvp"]["grade_star"]), ["rewardwin"] = Int(f["pvp"]["win_count"]), ["continuouswin"] = Int(f["pvp"]["continue_win"]) },
				["general"] = new JsonObject { ["comment"] = Str(f["comment"]), ["selected_costume"] = Int(f["selected_costume"]), ["receive_heart"] = Int(f["receive_heart"]) },
			};
			if (SentToday(u, "heart", fid)) entry["heart_time"] = Str(u["sent"]["heart"][fid]);
			if (SentToday(u, "ticket", fid)) entry["ticket_time"] = Str(u["sent"]["ticket"][fid]);
			if (SentToday(u, "request_heart", fid)) entry["request_heart_time"] = Str(u["sent"]["request_heart"][fid]);
			list.Add(entry);
		}
		return new JsonObject { ["friends"] = list, ["invite"] = new JsonArray() };
	}

	JsonObject SendGift(JsonObject u, JsonObject target, string kind, WebProtocolErrorManager.ErrorCode tooSoon, string message, UserItemType itemType, int count)
	{
		string tid = Str(target["user_idx"]);
		if (SentToday(u, kind, tid)) throw new Refused(tooSoon);
		if (kind == "heart" && Int(target["receive_heart"]) == 0) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
		MarkSent(u, kind, tid);
		Mail(target, u, message + Str(u["name"]), (int)itemType, count);
		return null;
	}

	/// <summary>type 2: open the current gate with gems; otherwise ask each target friend for a key.</summary>
	JsonObject GatewayHelp(JsonObject u, JsonNode r)
	{
		var gates = u["gateway"].AsArray();
		if (gates.Count == 0) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
		var gate = gates[gates.Count - 1];
		int gateIndex = Int(gate["gateway_idx"]);
		if (Int(r["type"]) == 2)
		{
			Spend(u, "gem", Int(_state["gate_gem_price"]));
			gate["lock1"] = 1; gate["lock2"] = 1; gate["lock3"] = 1;
			return null;
		}
		var targets = Values(r["targets"]).Select(t => Target(t)).ToList();
		if (targets.Any(t => SentToday(u, "gate", Str(t["user_idx"])))) throw new Refused(WebProtocolErrorManager.ErrorCode.AlreadySendRequest);
		foreach (var t in targets)
		{
			MarkSent(u, "gate", Str(t["user_idx"]));
			u["gateway_request"].AsArray().Add(new JsonObject { ["extra"] = gateIndex, ["target_idx"] = Str(t["extern_id"]), ["reg_date"] = Now() });
			Mail(t, u, "GATE-request-" + Str(u["name"]), (int)UserItemType.GATE, gateIndex);
		}
		return null;
	}

	/// <summary>
	/// Heart, coin, gem, item and ticket mails go to the wallet. A heart request or a gate request
	/// answers the sender with a heart or a key. A key fills a lock of the gate its count names:
	/// error 1 for a gate that is gone, 2 for a gate already open.
	/// </summary>
	JsonObject AcceptMail(JsonObject u, JsonNode r)
	{
		var mails = u["mail"].AsArray();
		var mail = mails.FirstOrDefault(m => Str(m["post_idx"]) == Str(r["post_idx"])) ?? throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
		mails.Remove(mail);
		int type = Int(mail["item_type"]), count = Int(mail["item_count"]);
		var reply = new JsonObject();
		var sender = FindUser(Str(mail["send_user_idx"]));
		if (type == (int)UserItemType.REQUEST_HEART && sender != null)
			Mail(sender, u, "HEART-send-" + Str(u["name"]), (int)UserItemType.HEART, 1);
		else if (type == (int)UserItemType.GATE && sender != null)
			Mail(sender, u, "GATE-send-" + Str(u["name"]), (int)UserItemType.KEY, count);
		else if (type == (int)UserItemType.KEY)
		{
			var gate = u["gateway"].AsArray().FirstOrDefault(g => Int(g["gateway_idx"]) == count);
			string free = gate == null ? null : new[] { "lock1", "lock2", "lock3" }.FirstOrDefault(k => Int(gate[k]) == 0);
			if (gate == null) reply["error"] = 1;
			else if (free == null) reply["error"] = 2;
			else gate[free] = 1;
		}
		else Give(u, type, count);
		reply["wallet"] = Wallet(u);
		return reply;
	}

	JsonObject BuyCostume(JsonObject u, JsonNode r)
	{
		int idx = Int(r["costume_idx"]);
		var info = CostumeTable().FirstOrDefault(c => Int(c["costume_idx"]) == idx) ?? throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
		var own = u["costume"].AsArray().FirstOrDefault(c => Int(c["costume_idx"]) == idx);
		if (own != null && Int(own["own_type"]) == (int)Costume.OwnType.Own) throw new Refused(WebProtocolErrorManager.ErrorCode.AlreadyOwnCostume);
		Spend(u, Int(info["unlock_price_type"]) == (int)CostumeInfo.CostumePriceType.Coin ? "star" : "gem", Int(info["unlock_price"]));
		if (own == null)
			u["costume"].AsArray().Add(new JsonObject { ["costume_idx"] = idx, ["own_type"] = (int)Costume.OwnType.Own, ["hp_level"] = 0, ["skill1_level"] = 0, ["skill2_level"] = 0 });
		else own["own_type"] = (int)Costume.OwnType.Own;
		return WalletReply(u);
	}

	/// <summary>option 1 raises the HP level, 2 the skill level, priced by the game's own PvPScript table: in coins up to level 7, in gems from 8 (as CostumeUpgradeBarItem shows).</summary>
	JsonObject CostumeUpgrade(JsonObject u, JsonNode r)
	{
		int idx = Int(r["costume_idx"]);
		var own = u["costume"].AsArray().FirstOrDefault(c => Int(c["costume_idx"]) == idx && Int(c["own_type"]) == (int)Costume.OwnType.Own)
			?? throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidParameter);
		string level = Int(r["option"]) == 1 ? "hp_level" : "skill1_level";
		var table = ResourceJson("StageData/PvPScript");
		var price = table?["CostumeUpgrade"]?[idx.ToString()]?[level == "hp_level" ? "hp" : "skill"]?[(Int(own[level]) + 1).ToString()];
		if (price == null) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
		Spend(u, Int(own[level]) + 1 < 8 ? "star" : "gem", Int(price));
		own[level] = Int(own[level]) + 1;
		return new JsonObject { ["costume"] = u["costume"].DeepClone(), ["wallet"] = Wallet(u), ["pvp_info"] = PvPInfo(u) };
	}

	/// <summary>
	/// A guest's local save moves into this account: wallet ("coin" is coins), items (the save keeps
	/// them one index lower), stage clears (by position, stage = position + 1), owned costumes and the
	/// selected one.
	/// </summary>
	JsonObject Publishing(JsonObject u, JsonNode r)
	{
		var w = r["wallet"];
		u["wallet"] = new JsonObject { ["star"] = Int(w["coin"]), ["gem"] = Int(w["gem"]), ["heart"] = Int(w["heart"]) };
		foreach (var item in Values(r["item"]))
			u["item"][(Int(item["item_idx"]) + 1).ToString()] = Int(item["count"]);
		int position = 0;
		foreach (var clear in Values(r["stageData"]))
		{
			position++;
			if (Int(clear["clear"]) == 1) SetClear(u, position, Int(clear["star"]), Int(clear["bestScore"]));
		}
		foreach (var c in Values(r["costume"]))
			if (Int(c["own_type"]) == (int)Costume.OwnType.Own && !u["costume"].AsArray().Any(o => Int(o["costume_idx"]) == Int(c["costume_idx"])))
				u["costume"].AsArray().Add(new JsonObject
				{
					["costume_idx"] = Int(c["costume_idx"]), ["own_type"] = (int)Costume.OwnType.Own,
					["hp_level"] = Int(c["hp_level"]), ["skill1_level"] = Int(c["skill1_level"]), ["skill2_level"] = Int(c["skill2_level"]),
				});
		u["selected_costume"] = Int(r["costumeSelect"]);
		return null;
	}

	JsonObject StageRank(JsonObject u, JsonNode r)
	{
		int stage = Int(r["stage_idx"]);
		var members = Values(r["friends"]).Select(id => FindUser(Str(id))).Where(f => f != null).ToList();
		members.Add(u);
		var rank = new JsonArray();
		foreach (var m in members.Distinct()
			.Select(m => new { m, c = m["stage_clear"].AsArray().FirstOrDefault(c => Int(c["stage_idx"]) == stage) })
			.Where(x => x.c != null).OrderByDescending(x => Int(x.c["score"])))
			rank.Add(new JsonObject { ["user_idx"] = Str(m.m["user_idx"]), ["extern_name"] = Str(m.m["name"]), ["score"] = Int(m.c["score"]), ["extern_pic"] = Str(m.m["pic"]) });
		return new JsonObject { ["stage_idx"] = stage, ["rank"] = rank };
	}

	JsonObject GetPvPInfo(JsonObject u, JsonNode r)
	{
		string today = DateTime.Now.ToString("yyyy-MM-dd");
		if (Str(u["pvp"]["attend_day"]) != today)
		{
			u["pvp"]["attend_day"] = today;
			u["pvp"]["attend_count"] = Int(u["pvp"]["attend_count"]) + 1;
			Progress(u, "attend");
		}
		var ladder = Ladder(Users.Select(p => p.Value.AsObject()));
		var first = ladder[0];
		int rank = ladder.IndexOf(u) + 1;
		var prev = Ladder(Users.Select(p => p.Value.AsObject()), "prev_season");
		var reply = new JsonObject
		{
			["pvp_info"] = PvPInfo(u), ["wallet"] = Wallet(u), ["daily_mission"] = u["daily_mission"].DeepClone(),
			["ladder_rank"] = rank, ["percent"] = (float)rank * 100f / ladder.Count, ["coin_buff_event"] = 0,
			["1st"] = new JsonObject
			{
				["extern_name"] = Str(first["name"]), ["extern_pic"] = Str(first["pic"]), ["selected_costume"] = Int(first["selected_costume"]), ["keys"] = Int(first["pvp"]["grade_star"]),
			},
			["ranker_prev_season"] = new JsonArray(prev.Select((p, i) => (JsonNode)PrevSeason(p, i + 1, true)).ToArray()),
		};
		if (prev.Contains(u)) reply["my_prev_season"] = PrevSeason(u, prev.IndexOf(u) + 1, false);
		return reply;
	}

	/// <summary>Free once every four hours (gacha_time), otherwise priced in coins; the reward is drawn by weight.</summary>
	JsonObject Gacha(JsonObject u, JsonNode r)
	{
		if (Str(u["gacha_time"]) != "0" && DateTime.Now < Date(u["gacha_time"]).AddHours(4))
			Spend(u, "star", Int(_state["gacha_price"]));
		else
			u["gacha_time"] = Now();
		Progress(u, "gacha");
		var table = _state["gacha_table"].AsArray();
		int roll = _random.Next(table.Sum(t => Int(t["weight"])));
		var pick = table.First(t => (roll -= Int(t["weight"])) < 0);
		Give(u, Int(pick["item_type"]), Int(pick["item_count"]));
		return new JsonObject
		{
			["wallet"] = Wallet(u), ["daily_mission"] = u["daily_mission"].DeepClone(), ["item_type"] = Int(pick["item_type"]), ["item_count"] = Int(pick["item_count"]),
		};
	}

	// The item each tutorial hands out while its stage is not cleared (GlobalReadyController.AddItem, GameTutorialManager.Init).
	static readonly Dictionary<int, int> TutorialItems = new Dictionary<int, int> { [5] = 3, [8] = 4, [11] = 5, [22] = 1, [27] = 6, [35] = 2 };

	/// <summary>A stage is open up to one past the highest clear; it takes a heart and the items the player took in.</summary>
	JsonObject BeginStage(JsonObject u, JsonNode r)
	{
		int stage = Int(r["stage_idx"]);
		int open = u["stage_clear"].AsArray().Select(c => Int(c["stage_idx"])).DefaultIfEmpty(0).Max() + 1;
		if (stage < 1 || stage > open) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
		// As the game does, a tutorial's item is topped up to 3 on an uncleared stage.
		if (TutorialItems.TryGetValue(stage, out int given) && !u["stage_clear"].AsArray().Any(c => Int(c["stage_idx"]) == stage))
			AddItem(u, given, Math.Max(0, 3 - Int(u["item"][given.ToString()])));
		foreach (var item in Values(r["use_items"]))
			if (Int(u["item"][Str(item)]) <= 0) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTryItem);
		Spend(u, "heart", 1);
		foreach (var item in Values(r["use_items"])) AddItem(u, Int(item), -1);
		u["playing"] = stage;
		return null;
	}

	JsonObject EndStage(JsonObject u, JsonNode r)
	{
		int stage = Int(r["stage_idx"]);
		// The same play reported again gets the same answer, with nothing given twice.
		if (Int(u["playing"]) != stage && u["last_end"] != null && Int(u["last_end"]["stage_idx"]) == stage)
			return u["last_end"].DeepClone().AsObject();
		if (Int(u["playing"]) != stage) throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidTry);
		u["playing"] = 0;
		bool clear = Int(r["clear"]) == 1;
		int rate = Int(r["clear_rate"]), score = Int(r["clear_score"]);
		var old = u["stage_clear"].AsArray().FirstOrDefault(c => Int(c["stage_idx"]) == stage);
		var reply = new JsonObject
		{
			["stage_idx"] = stage, ["clear"] = clear ? 1 : 0, ["new_clear"] = clear && old == null ? 1 : 0,
			["update_rate"] = clear && old != null && rate > Int(old["clear_rate"]) ? 1 : 0, ["score"] = score, ["coin"] = 0, ["roulette"] = new JsonArray(),
		};
		if (clear)
		{
			// The clear popup's reward (GlobalGameClearController): a first clear pays coins and a heart, a replay coins.
			int coin = Int(_state["clear_coin"][Int(reply["new_clear"])]);
			Give(u, (int)UserItemType.COIN, coin);
			if (Int(reply["new_clear"]) == 1) Give(u, (int)UserItemType.HEART, 1);
			reply["coin"] = coin;
			// The roulette is the boss's reward, as the guest's every 15th stage (GlobalGameClearController).
			if (stage % 15 == 0) reply["roulette"] = Roulette(u);
			SetClear(u, stage, rate, score);
			// Past every 15th stage stands a gate: reaching it starts the gate's clock (reg_date) with three open locks.
			var gates = u["gateway"].AsArray();
			if (stage % 15 == 0 && !gates.Any(g => Int(g["gateway_idx"]) == stage / 15))
				gates.Add(new JsonObject { ["gateway_idx"] = stage / 15, ["lock1"] = 0, ["lock2"] = 0, ["lock3"] = 0, ["reg_date"] = Now() });
		}
		u["last_end"] = reply.DeepClone();
		return reply;
	}

	static void SetClear(JsonObject u, int stage, int rate, int score)
	{
		var old = u["stage_clear"].AsArray().FirstOrDefault(c => Int(c["stage_idx"]) == stage);
		if (old == null) u["stage_clear"].AsArray().Add(new JsonObject { ["stage_idx"] = stage, ["clear_rate"] = rate, ["score"] = score });
		else
		{
			old["clear_rate"] = Math.Max(rate, Int(old["clear_rate"]));
			old["score"] = Math.Max(score, Int(old["score"]));
		}
	}

	/// <summary>The game's own bundled data (GAME_RESOURCES_DIR, else Resources beside the game assembly), by Resources path.</summary>
	static JsonNode ResourceJson(string path)
	{
		string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR");
		if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetDirectoryName(typeof(Encoder).Assembly.Location), "Resources");
		string folder = Path.Combine(dir, Path.GetDirectoryName(path));
		if (!Directory.Exists(folder)) return null;
		string file = Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault();
		return file == null ? null : JsonNode.Parse(File.ReadAllText(file));
	}

	/// <summary>Stage number, mode and missions of the game's bundled stage files.</summary>
	static JsonArray StageInfo()
	{
		var list = new JsonArray();
		for (int stage = 1; ResourceJson("StageData/Local/stage_" + stage.ToString("0000")) is JsonNode file; stage++)
			list.Add(new JsonObject { ["stage_idx"] = stage, ["mode"] = Int(file["mode"]), ["mission"] = file["mission"]?.DeepClone() ?? new JsonArray() });
		return list;
	}

	static JsonNode StageFile(int stage)
	{
		return ResourceJson("StageData/Local/stage_" + stage.ToString("0000")) ?? throw new Refused(WebProtocolErrorManager.ErrorCode.InvalidGameData);
	}
	#endregion
}
