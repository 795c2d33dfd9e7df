using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using SocketProtocol;
using UnityEngine;
using Xunit;

// PvP over the socket stand-in: a player signed in through the title's Facebook button
// as pvp-user (15 stages cleared) opens the PvP lobby and presses Ready, then Start.
public class SocketServerTests
{
	const string Lobby = "UI Root/UI_PVP_Lobby(Clone)/Anchor_BottomRight/Button_Ready";
	const string Start = "UI Root/UI_PVP_Ready(Clone)/TweenObject/Button_Start";

	static void InThePvPLobby()
	{
		GameRun.SignInToTheMap("pvp-user");
		Driver.Step();
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_BottomRight/Button_PVP"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "4.battle", 20));
		Assert.True(Driver.Click(Lobby));
		Driver.RunSeconds(0.5f);
	}

	// Frames with short waits until done: socket replies come in real time, frames run at once.
	static bool Pump(Func<bool> done, float wallSeconds = 3)
	{
		var clock = System.Diagnostics.Stopwatch.StartNew();
		while (!done())
		{
			if (clock.Elapsed.TotalSeconds > wallSeconds) return false;
			Driver.Step();
			Thread.Sleep(2);
		}
		return true;
	}

	[Fact]
	public void WithNoHumanToPairTheSearchFallsBackToAnAIMatchOnTheStageScene()
	{
		InThePvPLobby();
		Assert.True(Driver.Click(Start));
		Assert.True(Pump(() => PvPPlayManager.Instance.GetIsLogIn()));
		Driver.RunSeconds(9.5f);
		Assert.Equal("4.battle", Application.loadedLevelName);

		Driver.RunSeconds(0.5f);
		// Once matched (Cancel gone, ticket spent), a back press for each screen below (Ready, the
		// rank list, the lobby) still lets the battle load.
		Assert.True(Pump(() => !Driver.FindPath("UI Root/UI_PVP_Loading(Clone)/Button_Cancel").activeSelf));
		for (int i = 0; i < 3; i++) Driver.Back();
		Assert.True(Pump(() => Application.loadedLevelName == "StageScene" && GamePlayManager.Instance != null, 5));
		Assert.Equal(VersusMode.AI, UserInformationManager.GetSharedInstance().GetVersusInfo().GetMode());
		Assert.Equal(Common.GameType.PVE, GamePlayManager.Instance.GetGameType());
		Assert.True(GamePlayManager.Instance._isPlayerAI);
		Assert.Equal(new ulong[] { 1003, 900000001 }, PvPPlayManager.Instance.userinfo.info.Select(i => i._idx).OrderBy(i => i));
	}

	// The player's costume has an HP level the AI's lacks: the AI match gives the player its own
	// costume's HP (30 + 1), whichever side moves first.
	[Fact]
	public void InAnAIBattleThePlayerHasItsOwnCostumesHP()
	{
		InThePvPLobby();
		bool upgraded = false;
		WebServerManagerInstance.Instance().AsyncProcess(() => new WebProtocol.ToServer.CostumeUpgrade { costumeindex = 0, upgradeType = 1 }, r => upgraded = r.code == 0);
		Assert.True(Pump(() => upgraded));
		Assert.True(Driver.Click(Start));
		Assert.True(Pump(() => PvPPlayManager.Instance.GetIsLogIn()));
		Driver.RunSeconds(10);
		Assert.True(Pump(() => Application.loadedLevelName == "StageScene" && GamePlayManager.Instance != null, 5));
		Assert.True(GamePlayManager.Instance._isPlayerAI);
		Assert.Equal(31, GamePlayManager.Instance.MyGameInfor._maxhp);
		Assert.Equal(30, GamePlayManager.Instance.EnemyGameInfor._maxhp);
	}

	[Fact]
	public void ALoginWithAnAuthTheWebServerDidNotIssueIsRefusedAndTheSearchIsCancelled()
	{
		InThePvPLobby();
		Cookie.Instance().SetCookie("auth=1003-forged");
		Assert.True(Driver.Click(Start));
		Assert.True(Pump(() => Driver.FindPath("UI Root/Camera/UI_Popup_Default(Clone)") != null));
		Assert.False(PvPPlayManager.Instance.GetIsLogIn());
		Assert.Contains("label=\"" + TextManager.Instance.GetText("PVPNOTICE_TITLE") + "\"", Driver.Tree("UI Root/Camera/UI_Popup_Default(Clone)"));

		Assert.True(Driver.Click("UI Root/Camera/UI_Popup_Default(Clone)/TweenObject/Button_Ok"));
		Driver.RunSeconds(11);
		Assert.True(PvPGameLoadingContoller.GetSharedInstance() == null);
		Assert.False(GlobalPvPItemReadyController.GetInstance()._isReady);
		Assert.Equal("4.battle", Application.loadedLevelName);
	}

	[Fact]
	public void AnEmoticonSentByOneSideOfAPairedMatchReachesTheOther()
	{
		InThePvPLobby();
		Assert.True(Driver.Click(Start));
		Assert.True(Pump(() => PvPPlayManager.Instance.GetIsLogIn()));
		using (var friend = new RawClient("friend-user", 1002))
		{
			Assert.Equal(new byte[] { 2, 0, 1 }, friend.Read());
			Assert.Equal(new byte[] { 2, 1 }, friend.Read().Take(2));
			Assert.True(Pump(() => Application.loadedLevelName == "StageScene" && StageUIManager.GetSharedInstance() != null, 5));
			Assert.Equal(Common.GameType.PVP, GamePlayManager.Instance.GetGameType());

			friend.Send((byte)HeaderType.REQUEST, (byte)RequestHeaderType.EMOTICON, (byte)Common.PvPEmoticonType.SAD);
			Assert.True(Pump(() => StageUIManager.GetSharedInstance()._EnemyemoticonList.Count == 1));
			Assert.Equal(Common.Phase.EnemyTurn, StageUIManager.GetSharedInstance()._EnemyemoticonList[0].GetComponent<PvPEmoticon>().turn);

			PvPPlayManager.Instance.SendPvPEmoticon(Common.PvPEmoticonType.LIKE);
			byte[] packet;
			do packet = friend.Read();
			while (!(packet[0] == 1 && packet[1] == 6 && packet[2] == 0));
			Assert.Equal((byte)Common.PvPEmoticonType.LIKE, packet[3]);
			PvPPlayManager.Instance.PvPSocketDisconnect();
		}
	}

	// The game (slot 0, first to move) swipes the first swap that makes a line on its board; the
	// server's cascade (drawn from its seed) runs several steps, and PvPGameCardManager replays them
	// all to the server's last board snapshot and comes to the end of the play.
	[Fact]
	public void AMoveWithACascadeIsReplayedByTheGameToTheServersBoard()
	{
		using (var friend = PairedBattleOnMyTurn())
		{
			var board = GameCardManager.Instance._cardArray;
			var pick = Enumerable.Range(0, 49).Select(i => new CardPosition(i % 7, i / 7)).First(p => GameCardManager.Instance.GetSwapMatchingList(p, new CardPosition(p.x, p.y + 1)).Count != 0);
			Assert.True(Driver.Drag(board[pick.x, pick.y].gameObject, 0, -80));
			Driver.RunSeconds(0.3f);
			friend.ReadUntil((byte)HeaderType.GAME, (byte)GameHeaderType.MOVE);
			Assert.True(Pump(() => GamePlayManager.Instance.GetPvPTurn() == Common.Phase.Wait && GameCardManager.Instance.GetGameCardMoveState() == Common.GameCardMoveState.NONE, 20));

			Assert.True(PvPPlayManager.Instance._CardSet._EventCount >= 2);
			AssertTheBoardIsSnapshot(PvPPlayManager.Instance._CardSet._EventCount - 1);
			PvPPlayManager.Instance.PvPSocketDisconnect();
		}
	}

	// The game (on its turn) takes the one-line item, taps the card at (3,3) and uses it: the
	// server removes that row, drops and refills it (the answer's first board, which the game's
	// drop reads), and the line that this makes chains; the game replays it to the last snapshot.
	[Fact]
	public void AnItemsCascadeIsReplayedByTheGameToTheServersBoard()
	{
		using (var friend = PairedBattleOnMyTurn())
		{
			var board = GameCardManager.Instance._cardArray;
			Assert.True(Driver.Click("UI Root/AnchorCenter/UI_InGame_PVE(Clone)/Anchor_BottomRight/Bottom_Item/Button_Item_02"));
			Assert.True(Driver.Drag(board[3, 3].gameObject, 0, 0));
			Assert.True(Driver.Click("UI Root/Item_UseBottomBar(Clone)/Button_Use"));
			friend.ReadUntil((byte)HeaderType.GAME, (byte)GameHeaderType.USEITEM);
			Assert.True(Pump(() => GamePlayManager.Instance.GetPvPTurn() == Common.Phase.Wait && GameCardManager.Instance.GetGameCardMoveState() == Common.GameCardMoveState.NONE, 20));

			Assert.True(PvPPlayManager.Instance._CardSet._EventCount >= 1);
			AssertTheBoardIsSnapshot(PvPPlayManager.Instance._CardSet._EventCount);
			PvPPlayManager.Instance.PvPSocketDisconnect();
		}
	}

	// The socket test screen: a Connect after a failed attempt (a port nothing listens on) and a
	// Connect while connected each connect the one manager again, whose Update hands on the result;
	// then Test gets its reply.
	[Fact]
	public void TheSocketTestScreenConnectsAgainAfterAFailedAttemptAndWhileConnected()
	{
		GameRun.Fresh();
		Driver.LoadScene("SocketTestScene");
		Driver.Step();
		var manager = SocketServerManagerInstance.Instance();
		var connects = new List<bool>();
		SocketProtocol.Response reply = null;
		manager._connectingDelegate += connects.Add;
		var unused = new TcpListener(System.Net.IPAddress.Loopback, 0);
		unused.Start();
		int port = ((System.Net.IPEndPoint)unused.LocalEndpoint).Port;
		unused.Stop();
		manager.Connect(new AddressPort("127.0.0.1", port), r => reply = r);
		Assert.True(Pump(() => connects.Count == 1));
		Assert.False(connects[0]);

		for (int i = 2; i <= 3; i++)
		{
			Assert.True(Driver.Click("GUI:Connect"));
			Assert.True(Pump(() => connects.Count == i));
			Assert.True(connects[i - 1]);
			Assert.Same(manager, SocketServerManagerInstance.Instance());
		}
		Assert.True(Driver.Click("GUI:Test"));
		Assert.True(Pump(() => reply != null));
		manager.Close();
	}

	// The game logs in and is paired with a plain socket client; both have loaded, and the game
	// (slot 0) is to move.
	static RawClient PairedBattleOnMyTurn()
	{
		InThePvPLobby();
		Assert.True(Driver.Click(Start));
		Assert.True(Pump(() => PvPPlayManager.Instance.GetIsLogIn()));
		var friend = new RawClient("friend-user", 1002);
		friend.ReadUntil(2, 1);
		Assert.True(Pump(() => GameCardManager.Instance != null && GameCardManager.Instance._cardArray != null, 5));
		friend.Send((byte)HeaderType.GAME, (byte)GameHeaderType.GAMELOADINGCOMPLETE);
		Assert.True(Pump(() => GamePlayManager.Instance.GetPvPTurn() == Common.Phase.MyTurn, 10));
		return friend;
	}

	// The game's board is the server's board snapshot of that event.
	static void AssertTheBoardIsSnapshot(int snapshot)
	{
		var board = GameCardManager.Instance._cardArray;
		Assert.Equal(PvPPlayManager.Instance._CardSet.CardTypeMapDictionary[snapshot].Select(c => c.type), Enumerable.Range(0, 49).Select(i => board[i % 7, i / 7].GetCardType()));
	}

	// A second player's device: signed in on the web stand-in, then the socket framing as the game
	// client speaks it ([i16 length][packet], the packet ciphered with the game's Encoder).
	sealed class RawClient : IDisposable
	{
		readonly TcpClient _tcp = new TcpClient();
		readonly NetworkStream _stream;

		public RawClient(string externId, ulong userIndex)
		{
			string auth;
			using (var http = new HttpClient(new HttpClientHandler { UseCookies = false }))
			{
				var form = new FormUrlEncodedContent(new Dictionary<string, string>
				{
					{ "request", Encoder.AES_encrypt("{\"extern_id\":\"" + externId + "\",\"game_version\":\"1\"}") },
				});
				HttpResponseMessage reply = http.PostAsync(GameRun.Web.BaseUrl + "authorized/authorized.php", form).Result;
				auth = reply.Headers.GetValues("Set-Cookie").First().Split(';')[0].Split('-')[1];
			}
			_tcp.Connect("127.0.0.1", GameRun.Socket.Port);
			_stream = _tcp.GetStream();
			_stream.ReadTimeout = 3000;
			var login = new List<byte>(BitConverter.GetBytes(userIndex)) { (byte)auth.Length };
			login.AddRange(System.Text.Encoding.ASCII.GetBytes(auth));
			login.Add(0);
			login.AddRange(BitConverter.GetBytes(0));
			Send(1, 0, login.ToArray());
		}

		public void Send(byte main, byte sub, params byte[] body)
		{
			byte[] packet = new[] { main, sub }.Concat(body).ToArray();
			Encoder.EncryptPacket(ref packet);
			_stream.Write(BitConverter.GetBytes((short)packet.Length).Concat(packet).ToArray());
		}

		public byte[] Read()
		{
			byte[] length = new byte[2];
			_stream.ReadExactly(length);
			byte[] packet = new byte[BitConverter.ToInt16(length)];
			_stream.ReadExactly(packet);
			Encoder.DecryptPacket(ref packet);
			return packet;
		}

		public byte[] ReadUntil(byte main, byte sub)
		{
			byte[] packet;
			do packet = Read();
			while (!(packet[0] == main && packet[1] == sub));
			return packet;
		}

		public void Dispose()
		{
			_tcp.Close();
		}
	}
}
