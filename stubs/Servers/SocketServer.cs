// Stand-in for the game's PvP socket server: a TcpListener on 127.0.0.1 speaking the game's framing
// ([i16 length][packet], the packet ciphered with the game's Encoder, seeded with the socket_seed the
// web stand-in hands out): login against the auths the web stand-in issued, pairing of two clients,
// AI matches, friend rooms, a 7x7 board with moves, cascades, items, turns, emoticons and time-outs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using SocketProtocol;

public class SocketServer
{
	const int Side = 7;
	const int Cells = Side * Side;
	const int Suits = 5;
	const int DamagePerCard = 2;
	const int ItemDamage = 5;
	const int HpRecoverPercent = 40;
	/// <summary>A turn with no move passes to the other side (TurnOff) after this long.</summary>
	const float TurnSeconds = 30f;
	/// <summary>A client that does not answer ClientPrcComplete (or load) in this time is timed out.</summary>
	const float AliveSeconds = 20f;
	/// <summary>A logged-in client that is neither matched nor playing is disconnected after this long.</summary>
	const float WaitSeconds = 60f;

	class Session
	{
		public TcpClient Client;
		public NetworkStream Stream;
		public readonly object SendLock = new object();
		public ulong User;
		public bool Login;
		public bool Waiting;
		public DateTime WaitingSince;
		public Room Room;
		public int Slot;
	}

	class Room
	{
		public int Id;
		public ulong Owner;
		public Session[] Players = new Session[2];
		public byte[] Types = new byte[Cells];
		public byte[] Levels = new byte[Cells];
		/// <summary>Boards and refills are drawn from the state's seed, so that a battle can be replayed.</summary>
		public Random Random;
		public int[] Hp = new int[2];
		public int[] MaxHp = new int[2];
		public int[] MaxDamage = new int[2];
		public int[][] Sunche = { new int[Suits], new int[Suits] };
		public bool[] Loaded = new bool[2];
		public bool[] Acked = new bool[2];
		public bool Started;
		public bool AwaitingAck;
		public bool Over;
		public int Turn;
		public DateTime Deadline;
	}

	readonly WebServer _web;
	readonly object _lock = new object();
	readonly List<Session> _sessions = new List<Session>();
	readonly Dictionary<int, Room> _friendRooms = new Dictionary<int, Room>();
	int _nextRoom = 1;
	TcpListener _listener;
	Timer _timer;

	public int Port { get; private set; }

	public SocketServer(WebServer web)
	{
		_web = web;
	}

	#region - public API
	public void Start()
	{
		Encoder.SetPacketSeed(_web.SocketSeed);
		_listener = new TcpListener(IPAddress.Loopback, 0);
		_listener.Start();
		Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
		new Thread(AcceptLoop) { IsBackground = true, Name = "SocketServer" }.Start();
		_timer = new Timer(_ => Tick(), null, 100, 100);
	}

	public void Stop()
	{
		if (_listener == null) return;
		_timer.Dispose();
		_listener.Stop();
		_listener = null;
		lock (_lock) foreach (var s in _sessions.ToList()) s.Client.Close();
	}
	#endregion

	#region - connection and framing
	void AcceptLoop()
	{
		while (true)
		{
			TcpClient client;
			try { client = _listener.AcceptTcpClient(); }
			catch (Exception) { return; }
			var s = new Session { Client = client, Stream = client.GetStream() };
			lock (_lock) _sessions.Add(s);
			new Thread(() => ReadLoop(s)) { IsBackground = true }.Start();
		}
	}

	void ReadLoop(Session s)
	{
		try
		{
			while (true)
			{
				byte[] prefix = ReadExactly(s.Stream, 2);
				int index = 0;
				short length = Util.GetShortFromBuffer(prefix, ref index);
				if (length <= 0) throw new IOException("bad length");
				byte[] packet = ReadExactly(s.Stream, length);
				lock (typeof(Encoder)) Encoder.DecryptPacket(ref packet);
				lock (_lock) Dispatch(s, packet);
			}
		}
		catch (Exception) { }
		lock (_lock) Drop(s);
	}

	static byte[] ReadExactly(NetworkStream stream, int count)
	{
		byte[] buffer = new byte[count];
		int read = 0;
		while (read < count)
		{
			int n = stream.Read(buffer, read, count - read);
			if (n <= 0) throw new IOException("closed");
			read += n;
		}
		return buffer;
	}

	void Send(Session s, byte main, byte sub, List<byte> body = null)
	{
		if (s == null) return;
		var packet = new List<byte> { main, sub };
		if (body != null) packet.AddRange(body);
		byte[] data = packet.ToArray();
		lock (typeof(Encoder)) Encoder.EncryptPacket(ref data);
		byte[] frame = new byte[data.Length + 2];
		int index = 0;
		Util.SetBuffer(ref frame, (short)data.Length, ref index);
		data.CopyTo(frame, index);
		try { lock (s.SendLock) s.Stream.Write(frame, 0, frame.Length); }
		catch (Exception) { }
	}

	void SendBoth(Room room, byte main, byte sub, List<byte> body)
	{
		foreach (var p in room.Players) Send(p, main, sub, body);
	}

	/// <summary>The error packet: main 100, then the request's own header as sub and third, then a code.</summary>
	void Error(Session s, byte main, byte sub, byte code)
	{
		Send(s, 100, main, Bytes(sub, code));
	}

	static List<byte> Bytes(params object[] values)
	{
		var list = new List<byte>();
		foreach (object v in values)
		{
			if (v is byte b) list.Add(b);
			else if (v is int i) list.AddRange(BitConverter.GetBytes(i));
			else if (v is short h) list.AddRange(BitConverter.GetBytes(h));
			else if (v is ulong l) list.AddRange(BitConverter.GetBytes(l));
			else if (v is IEnumerable<byte> e) list.AddRange(e);
		}
		return list;
	}

	void Drop(Session s)
	{
		if (!_sessions.Remove(s)) return;
		s.Client.Close();
		var room = s.Room;
		if (room == null || room.Over) return;
		if (!room.Started)
		{
			_friendRooms.Remove(room.Id);
			return;
		}
		// The side that left loses; the other is told the room is out (1,1).
		var other = room.Players[1 - s.Slot];
		Finish(room, 1 - s.Slot);
		Send(other, 1, 1);
	}
	#endregion

	#region - requests
	void Dispatch(Session s, byte[] packet)
	{
		if (packet.Length < 2)
		{
			Error(s, 0, 0, 0);
			return;
		}
		byte main = packet[0], sub = packet[1];
		byte[] body = packet.Skip(2).ToArray();
		try
		{
			if (main == 1 && sub == 0) Login(s, body);
			else if (main == 1 && sub == 2) CreateFriendRoom(s, body);
			else if (main == 1 && sub == 3) JoinFriendRoom(s, body);
			else if (main == 1 && sub == 4) JoinAiPlay(s);
			else if (main == (byte)HeaderType.REQUEST && sub == (byte)RequestHeaderType.EMOTICON) Emoticon(s, body);
			else if (main == (byte)HeaderType.GAME && sub == (byte)GameHeaderType.GAMELOADINGCOMPLETE) LoadingComplete(s);
			else if (main == (byte)HeaderType.GAME && sub == (byte)GameHeaderType.MOVE) Move(s, body);
			else if (main == (byte)HeaderType.GAME && sub == (byte)GameHeaderType.USEITEM) UseItem(s, body);
			else if (main == (byte)HeaderType.GAME && sub == (byte)GameHeaderType.RESULT) ClientPrcComplete(s);
			else if (main == (byte)HeaderType.ENDPROC && sub == (byte)EndHeaderType.ENDDISCONNECT) LoseCancle(s);
			// The buffer test: a long packet under the same header, ten runs of the bytes 0 to 199.
			else if (main == (byte)HeaderType.ERRORTEST && sub == (byte)ErrorHeaderType.BUFFER_OVERFLOW) Send(s, main, sub, Enumerable.Range(0, 2000).Select(i => (byte)(i % 200)).ToList());
			else Error(s, main, sub, 0);
		}
		catch (Exception e) when (e is ArgumentException || e is IndexOutOfRangeException)
		{
			Error(s, main, sub, 0);
		}
	}

	/// <summary>Login (1,0): u64 user, u8 length, auth, u8 ticket type, i32 rank. Answer (2,0): 1 ok, 0 refused, or the state's socket_login.</summary>
	void Login(Session s, byte[] body)
	{
		int index = 0;
		ulong user = Util.GetULongFromBuffer(body, ref index);
		byte length = Util.GetByteFromBuffer(body, ref index);
		string auth = Util.GetStringFromBuffer(body, ref index, length);
		Util.GetByteFromBuffer(body, ref index);
		Util.GetIntFromBuffer(body, ref index);
		int answer = _web.IsIssuedAuth(user, auth) ? Math.Max(1, _web.SocketLogin) : 0;
		Send(s, 2, 0, Bytes((byte)answer));
		if (answer != 1 || s.Room != null) return;
		s.User = user;
		s.Login = true;
		s.Waiting = true;
		s.WaitingSince = DateTime.Now;
		var other = _sessions.FirstOrDefault(o => o != s && o.Waiting && o.Room == null && o.User != user);
		if (other != null) StartMatch(other, s, new Room());
	}

	/// <summary>JoinAiPlay (1,4): the player's profile and the AI's; the client plays the AI itself.</summary>
	void JoinAiPlay(Session s)
	{
		if (!s.Login || s.Room != null)
		{
			Error(s, 1, 4, 0);
			return;
		}
		s.Waiting = false;
		_web.SpendTicket(s.User);
		// GamePlayManager reads the entry with turn 0 as the player's.
		Send(s, 1, 4, Bytes(Profile(_web.GetProfile(s.User), 0), Profile(_web.GetAiProfile(s.User), 1)));
	}

	/// <summary>CreateFriendRoom (1,2) u64 user: answer (1,2) 1 and the room index, or 0.</summary>
	void CreateFriendRoom(Session s, byte[] body)
	{
		int index = 0;
		ulong user = Util.GetULongFromBuffer(body, ref index);
		if (_web.GetProfile(user) == null || s.Room != null)
		{
			Send(s, 1, 2, Bytes((byte)0));
			return;
		}
		s.User = user;
		var room = new Room { Id = _nextRoom++, Owner = user };
		room.Players[0] = s;
		s.Room = room;
		_friendRooms[room.Id] = room;
		Send(s, 1, 2, Bytes((byte)1, room.Id));
	}

	/// <summary>JoinFriendRoom (1,3) u64 user, u64 target, i32 room: a match (UserSearch to both), or (1,3) 0.</summary>
	void JoinFriendRoom(Session s, byte[] body)
	{
		int index = 0;
		ulong user = Util.GetULongFromBuffer(body, ref index);
		ulong target = Util.GetULongFromBuffer(body, ref index);
		int roomIndex = Util.GetIntFromBuffer(body, ref index);
		if (!_friendRooms.TryGetValue(roomIndex, out Room room) || room.Owner != target || _web.GetProfile(user) == null || s.Room != null)
		{
			Send(s, 1, 3, Bytes((byte)0));
			return;
		}
		_friendRooms.Remove(roomIndex);
		s.User = user;
		StartMatch(room.Players[0], s, room);
	}

	void StartMatch(Session a, Session b, Room room)
	{
		room.Players[0] = a;
		room.Players[1] = b;
		room.Started = true;
		room.Deadline = DateTime.Now.AddSeconds(AliveSeconds * 3);
		var profiles = new JsonObject[2];
		for (int i = 0; i < 2; i++)
		{
			var p = room.Players[i];
			p.Room = room;
			p.Slot = i;
			p.Waiting = false;
			profiles[i] = _web.GetProfile(p.User);
			_web.SpendTicket(p.User);
			room.MaxHp[i] = room.Hp[i] = Int(profiles[i]["max_hp"]);
		}
		room.Random = new Random(_web.SocketSeed);
		NewBoard(room);
		var body = Bytes(Profile(profiles[0], 0), Profile(profiles[1], 1), room.Types);
		SendBoth(room, 2, 1, body);
	}

	/// <summary>Both sides loaded: (3,0) to both and the first turn's clock starts.</summary>
	void LoadingComplete(Session s)
	{
		var room = s.Room;
		if (room == null || !room.Started) throw new ArgumentException("no room");
		room.Loaded[s.Slot] = true;
		if (room.Loaded[0] && room.Loaded[1])
		{
			SendBoth(room, (byte)HeaderType.GAME, (byte)GameHeaderType.GAMELOADINGCOMPLETE, null);
			room.Deadline = DateTime.Now.AddSeconds(TurnSeconds);
		}
	}

	bool MayAct(Session s)
	{
		var room = s.Room;
		return room != null && room.Started && !room.Over && room.Loaded[0] && room.Loaded[1] && !room.AwaitingAck && room.Turn == s.Slot;
	}

	/// <summary>
	/// MoveCardSet i32 pick, i32 target (flat index y*7+x): the swap must be of neighbours. No line
	/// through the two answers "no match"; otherwise the cascade runs as the client replays it, with
	/// no bonus card (MAX, on no cell), and the next turn waits for both sides' ClientPrcComplete.
	/// Either way the turn passes.
	/// </summary>
	void Move(Session s, byte[] body)
	{
		if (!MayAct(s))
		{
			Error(s, (byte)HeaderType.GAME, (byte)GameHeaderType.MOVE, 1);
			return;
		}
		var room = s.Room;
		int index = 0;
		int pick = Util.GetIntFromBuffer(body, ref index);
		int target = Util.GetIntFromBuffer(body, ref index);
		if (pick < 0 || pick >= Cells || target < 0 || target >= Cells
			|| Math.Abs(pick % Side - target % Side) + Math.Abs(pick / Side - target / Side) != 1)
		{
			Error(s, (byte)HeaderType.GAME, (byte)GameHeaderType.MOVE, 1);
			return;
		}
		Swap(room, pick, target);
		var reply = Bytes(pick, target, (byte)s.Slot);
		var groups = Groups(room, new[] { target, pick });
		room.Turn = 1 - room.Turn;
		if (groups.Count == 0)
		{
			// No match: the cards go back and the other side's clock starts at once.
			Swap(room, pick, target);
			reply.Add(0);
			room.Deadline = DateTime.Now.AddSeconds(TurnSeconds);
		}
		else
		{
			reply.AddRange(Bytes((byte)1, (byte)Common.BonusCardType.MAX, (byte)0, (byte)0, -1));
			reply.AddRange(Cascade(room, s.Slot, groups));
			AwaitAck(room);
		}
		SendBoth(room, (byte)HeaderType.GAME, (byte)GameHeaderType.MOVE, reply);
		if (room.Over) EndRoom(room);
	}

	/// <summary>
	/// Items by index: 7 (HP40) heals 40% of max HP; 4 (one card) removes the target card; 5 (one
	/// line) removes the target's row (widthheight 0, as GameItemManager sends and replays it) or
	/// column. The removed cards drop and refill before the answer's first board, which the client's
	/// drop reads; the events are the chain after it. Answered in the UseItemComplete formats to both.
	/// </summary>
	void UseItem(Session s, byte[] body)
	{
		const byte game = (byte)HeaderType.GAME, useItem = (byte)GameHeaderType.USEITEM;
		if (!MayAct(s))
		{
			Error(s, game, useItem, 1);
			return;
		}
		var room = s.Room;
		int index = 0;
		ulong item = Util.GetULongFromBuffer(body, ref index);
		byte slot = (byte)s.Slot;
		if (item == (ulong)Common.ItemIndex.HP40 && body.Length == 8)
		{
			room.Hp[slot] = Math.Min(room.MaxHp[slot], room.Hp[slot] + room.MaxHp[slot] * HpRecoverPercent / 100);
			AwaitAck(room);
			SendBoth(room, game, useItem, Bytes(slot, item, (byte)1, room.Hp[0], room.Hp[1]));
			return;
		}
		bool line = item == (ulong)Common.ItemIndex.Single && body.Length == 13;
		if (!line && !(item == (ulong)Common.ItemIndex.Card && body.Length == 12))
		{
			Error(s, game, useItem, 1);
			return;
		}
		byte widthHeight = line ? Util.GetByteFromBuffer(body, ref index) : (byte)0;
		int target = Util.GetIntFromBuffer(body, ref index);
		if (target < 0 || target >= Cells)
		{
			Error(s, game, useItem, 1);
			return;
		}
		bool[] removed = new bool[Cells];
		for (int i = 0; i < Cells; i++)
			removed[i] = i == target || (line && (widthHeight == 0 ? i / Side == target / Side : i % Side == target % Side));
		room.Hp[1 - slot] = Math.Max(0, room.Hp[1 - slot] - ItemDamage);
		room.MaxDamage[slot] = Math.Max(room.MaxDamage[slot], ItemDamage);
		var reply = Bytes(slot, item);
		if (line) reply.Add(widthHeight);
		reply.AddRange(Bytes(target, (byte)1, ItemDamage));
		Remove(room, slot, removed);
		for (int p = 0; p < 2; p++)
			reply.AddRange(Bytes(room.Sunche[p].Sum(), room.Sunche[p][0], room.Sunche[p][1], room.Sunche[p][2], room.Sunche[p][3], room.Sunche[p][4]));
		reply.AddRange(Snapshot(room));
		reply.AddRange(Cascade(room, slot, Groups(room, ChainOrder)));
		AwaitAck(room);
		SendBoth(room, game, useItem, reply);
		if (room.Over) EndRoom(room);
	}

	/// <summary>Once both sides finish showing a result: (3,4) ready 1 to both; the first to finish gets ready 0 and waits.</summary>
	void ClientPrcComplete(Session s)
	{
		const byte game = (byte)HeaderType.GAME, result = (byte)GameHeaderType.RESULT;
		var room = s.Room;
		if (room == null || !room.AwaitingAck)
		{
			Send(s, game, result, Bytes((byte)1));
			return;
		}
		room.Acked[s.Slot] = true;
		if (!(room.Acked[0] && room.Acked[1]))
		{
			Send(s, game, result, Bytes((byte)0, (byte)s.Slot));
			return;
		}
		room.AwaitingAck = false;
		room.Deadline = DateTime.Now.AddSeconds(TurnSeconds);
		SendBoth(room, game, result, Bytes((byte)1));
	}

	/// <summary>Emoticon u8 type: (1,6) with the sender's side and the type, to both sides.</summary>
	void Emoticon(Session s, byte[] body)
	{
		int index = 0;
		byte type = Util.GetByteFromBuffer(body, ref index);
		var reply = Bytes((byte)s.Slot, type);
		if (s.Room != null && s.Room.Started) SendBoth(s.Room, 1, 6, reply);
		else Send(s, 1, 6, reply);
	}

	/// <summary>Giving up (6,0): the sender loses, the other side gets RoomOut (1,1).</summary>
	void LoseCancle(Session s)
	{
		var room = s.Room;
		bool playing = room != null && room.Started && !room.Over;
		Send(s, 6, 0, Bytes(playing ? 1 : 0));
		if (!playing) return;
		Finish(room, 1 - s.Slot);
		Send(room.Players[1 - s.Slot], 1, 1);
	}
	#endregion

	#region - turns and time-outs
	void AwaitAck(Room room)
	{
		room.AwaitingAck = true;
		room.Acked[0] = room.Acked[1] = false;
		room.Deadline = DateTime.Now.AddSeconds(AliveSeconds);
	}

	void Tick()
	{
		lock (_lock)
		{
			var now = DateTime.Now;
			foreach (var s in _sessions.ToList())
			{
				// Logged in, never matched: AliveDisconnect (1,8) and close.
				if (s.Waiting && s.Room == null && (now - s.WaitingSince).TotalSeconds > WaitSeconds)
				{
					Send(s, 1, 8);
					Drop(s);
				}
			}
			foreach (var room in _sessions.Select(s => s.Room).Where(r => r != null && r.Started && !r.Over).Distinct().ToList())
			{
				if (now < room.Deadline) continue;
				bool loading = !(room.Loaded[0] && room.Loaded[1]);
				if (loading || room.AwaitingAck)
				{
					// The side that did not answer in time: AliveTimeOut (1,7) with its flag, to both.
					bool[] done = loading ? room.Loaded : room.Acked;
					int silent = done[0] ? 1 : 0;
					SendBoth(room, 1, 7, Bytes((byte)silent));
					Finish(room, 1 - silent);
					EndRoom(room);
				}
				else
				{
					// The player to move let the clock run out: TurnOff (3,6) names the side that moves next.
					room.Turn = 1 - room.Turn;
					AwaitAck(room);
					SendBoth(room, (byte)HeaderType.GAME, 6, Bytes((byte)room.Turn));
				}
			}
		}
	}

	/// <summary>The match result goes to the web stand-in's PvP records.</summary>
	void Finish(Room room, int winner)
	{
		if (room.Over) return;
		room.Over = true;
		for (int i = 0; i < 2; i++)
			if (room.Players[i] != null) _web.RecordPvPResult(room.Players[i].User, i == winner, room.MaxDamage[i]);
	}

	void EndRoom(Room room)
	{
		foreach (var p in room.Players)
			if (p != null) p.Room = null;
	}
	#endregion

	#region - board
	void NewBoard(Room room)
	{
		do
		{
			for (int i = 0; i < Cells; i++)
			{
				room.Levels[i] = 1;
				do room.Types[i] = (byte)room.Random.Next(Suits);
				while (Runs(room)[i]);
			}
		}
		while (!HasMove(room));
	}

	static void Swap(Room room, int a, int b)
	{
		byte t = room.Types[a]; room.Types[a] = room.Types[b]; room.Types[b] = t;
	}

	/// <summary>Cells in a row or column run of three or more cards of one suit.</summary>
	static bool[] Runs(Room room)
	{
		bool[] marks = new bool[Cells];
		for (int y = 0; y < Side; y++)
			for (int x = 0; x < Side; x++)
			{
				byte t = room.Types[y * Side + x];
				if (t >= Suits) continue;
				if (x + 2 < Side && room.Types[y * Side + x + 1] == t && room.Types[y * Side + x + 2] == t)
					marks[y * Side + x] = marks[y * Side + x + 1] = marks[y * Side + x + 2] = true;
				if (y + 2 < Side && room.Types[(y + 1) * Side + x] == t && room.Types[(y + 2) * Side + x] == t)
					marks[y * Side + x] = marks[(y + 1) * Side + x] = marks[(y + 2) * Side + x] = true;
			}
		return marks;
	}

	static bool HasMove(Room room)
	{
		for (int i = 0; i < Cells; i++)
			foreach (int j in new[] { i % Side + 1 < Side ? i + 1 : -1, i + Side < Cells ? i + Side : -1 })
			{
				if (j < 0) continue;
				Swap(room, i, j);
				bool run = Runs(room).Contains(true);
				Swap(room, i, j);
				if (run) return true;
			}
		return false;
	}

	/// <summary>Each cell's type and level (a card starts at level 1, as CardController.SetCardType sets it).</summary>
	List<byte> Snapshot(Room room)
	{
		var list = new List<byte>();
		for (int i = 0; i < Cells; i++) { list.Add(room.Types[i]); list.Add(room.Levels[i]); }
		return list;
	}

	/// <summary>
	/// The match groups through the given cells, as GameCardManager.FindMatchingInfo makes them: a
	/// cell with a line both ways roots a plus group (first pass), other lines straight groups rooted
	/// at the first cell that finds them; a group that would share a cell with an earlier one is left.
	/// </summary>
	static List<MatchingInfo> Groups(Room room, IEnumerable<int> starts)
	{
		var list = new List<MatchingInfo>();
		bool[] used = new bool[Cells];
		for (int pass = 0; pass < 2; pass++)
			foreach (int start in starts)
			{
				List<int> width = Line(room, start, 1), height = Line(room, start, Side);
				bool plus = width.Count != 0 && height.Count != 0;
				if (used[start] || (pass == 0) != plus || (width.Count == 0 && height.Count == 0)) continue;
				var cells = new List<int>(width.Count != 0 ? width : height);
				if (plus) cells.AddRange(height.Skip(1));
				if (cells.Any(i => used[i])) continue;
				cells.ForEach(i => used[i] = true);
				list.Add(new MatchingInfo
				{
					_matchingPosition = cells.Select(i => new CardPosition(i % Side, i / Side)).ToList(),
					_rootCtrlPosition = new IntDimension2 { x = start % Side, y = start / Side },
					_IsplusMatching = plus, _IsWidth = !plus && width.Count != 0, _IsHeith = !plus && width.Count == 0,
				});
			}
		return list;
	}

	/// <summary>CheckWidth (step 1) or CheckHeight (step 7): the start and its run both ways, when three or more.</summary>
	static List<int> Line(Room room, int start, int step)
	{
		var list = new List<int> { start };
		foreach (int dir in new[] { step, -step })
			for (int i = start + dir; i >= 0 && i < Cells && (step == Side || i / Side == start / Side) && room.Types[i] == room.Types[start]; i += dir)
				list.Add(i);
		return list.Count >= 3 ? list : new List<int>();
	}

	/// <summary>
	/// The cards one chain step clears, as GameCardManager.ProcessMatching plays it: a group of four
	/// or more levels up the other cards of its root's row (width), column (height) or both (plus);
	/// a straight five (or a larger group that IsProcess5Match takes) clears every card of the root's
	/// type; then every group's cards.
	/// </summary>
	static bool[] Clear(Room room, List<MatchingInfo> groups)
	{
		bool[] cleared = new bool[Cells], matched = new bool[Cells];
		foreach (var g in groups) foreach (var p in g._matchingPosition) matched[p.y * Side + p.x] = true;
		foreach (var g in groups.Where(g => g._matchingPosition.Count >= 4))
		{
			var root = g._rootCtrlPosition;
			for (int i = 0; i < Cells; i++)
				if (!matched[i] && !cleared[i] && (((g._IsplusMatching || g._IsWidth) && i / Side == root.y) || ((g._IsplusMatching || g._IsHeith) && i % Side == root.x)))
					room.Levels[i]++;
			int count = g._matchingPosition.Count;
			bool five = count == 5 ? !g._IsplusMatching : count > 5 && GameCardManager.IsProcess5Match(g._matchingPosition, root);
			byte type = room.Types[root.y * Side + root.x];
			if (five && !cleared[root.y * Side + root.x])
				for (int i = 0; i < Cells; i++) cleared[i] |= room.Types[i] == type;
		}
		for (int i = 0; i < Cells; i++) cleared[i] |= matched[i];
		return cleared;
	}

	/// <summary>The order in which GameCardManager.ProcessDropCard looks for a chain: from the bottom row up.</summary>
	static readonly int[] ChainOrder = Enumerable.Range(0, Cells).OrderByDescending(i => i / Side).ToArray();

	/// <summary>
	/// Removes the cards: counts them to the mover's suit counters, deals their damage, drops the
	/// cards above toward higher y and fills the top. Answers the damage.
	/// </summary>
	int Remove(Room room, int mover, bool[] removed)
	{
		var cells = Enumerable.Range(0, Cells).Where(i => removed[i]).ToList();
		foreach (int i in cells)
			if (room.Types[i] < Suits) room.Sunche[mover][room.Types[i]]++;
		int damage = cells.Count * DamagePerCard;
		room.Hp[1 - mover] = Math.Max(0, room.Hp[1 - mover] - damage);
		room.MaxDamage[mover] = Math.Max(room.MaxDamage[mover], damage);
		for (int x = 0; x < Side; x++)
		{
			int write = Side - 1;
			for (int y = Side - 1; y >= 0; y--)
			{
				int from = y * Side + x;
				if (removed[from]) continue;
				room.Types[write * Side + x] = room.Types[from];
				room.Levels[write * Side + x] = room.Levels[from];
				write--;
			}
			for (; write >= 0; write--)
			{
				room.Types[write * Side + x] = (byte)room.Random.Next(Suits);
				room.Levels[write * Side + x] = 1;
			}
		}
		return damage;
	}

	/// <summary>
	/// The chain events of one play: each step clears its groups' cards (one match group, no spray)
	/// and removes them, and the next step's groups are found in ChainOrder. Then the shuffle flag
	/// (and board), both HPs, and the game end with the winner.
	/// </summary>
	List<byte> Cascade(Room room, int mover, List<MatchingInfo> groups)
	{
		var events = new List<byte>();
		int count = 0;
		// The client replays every line, so a move that ends the game still runs its cascade out.
		while (groups.Count != 0 && count < 20)
		{
			bool[] removed = Clear(room, groups);
			count++;
			var cells = Enumerable.Range(0, Cells).Where(i => removed[i]).ToList();
			events.Add(1);
			events.Add((byte)cells.Count);
			foreach (int i in cells) events.AddRange(Bytes(i, room.Levels[i]));
			events.Add(0);
			int damage = Remove(room, mover, removed);
			for (int p = 0; p < 2; p++)
				foreach (int v in room.Sunche[p]) events.AddRange(Bytes(v));
			events.AddRange(Bytes(damage));
			events.AddRange(Snapshot(room));
			groups = Groups(room, ChainOrder);
		}
		bool over = room.Hp[1 - mover] <= 0;
		var reply = Bytes((byte)count, events);
		bool shuffle = !over && !HasMove(room);
		if (shuffle) NewBoard(room);
		reply.Add((byte)(shuffle ? 1 : 0));
		if (shuffle) reply.AddRange(Snapshot(room));
		reply.AddRange(Bytes(room.Hp[0], room.Hp[1], (byte)(over ? 1 : 0)));
		if (over)
		{
			reply.Add((byte)mover);
			Finish(room, mover);
		}
		return reply;
	}
	#endregion

	#region - profiles
	/// <summary>u64 idx, u8 turn, u64 costume, i32 max HP, u8+id, i32 grade, i32 rank, i16+picture URL, u8+comment, i32 wins, i32 HP level, i32 skill level.</summary>
	static List<byte> Profile(JsonObject p, byte turn)
	{
		byte[] id = Encoding.UTF8.GetBytes((string)p["name"]);
		byte[] url = Encoding.UTF8.GetBytes((string)p["pic"]);
		byte[] comment = Encoding.UTF8.GetBytes((string)p["comment"]);
		return Bytes((ulong)p["user_idx"], turn, (ulong)Int(p["costume"]), Int(p["max_hp"]), (byte)id.Length, id,
			Int(p["grade"]), Int(p["rank"]), (short)url.Length, url, (byte)comment.Length, comment,
			Int(p["win_count"]), Int(p["hp_level"]), Int(p["skill_level"]));
	}

	static int Int(JsonNode n) { return n == null ? 0 : (int)n; }
	#endregion
}
