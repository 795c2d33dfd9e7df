/*
 * Each test hands a built reply to the client's own reader and checks the objects it yields.
 * PlayEnd seeds the user manager's play result before each JSON body, so every call starts from
 * the same state. Socket packets are nested lists of typed fields that Write flattens through
 * Util.SetBuffer, with Player, Cells and Ints supplying repeated records. The move and item test
 * loads StageScene first and waits for a 7-high board, because the flat card indices it expects
 * are worked out on that board.
 */
using System;
using System.Collections.Generic;
using Common;
using SocketProtocol;
using SocketProtocol.ToClient;
using UnityEngine;
using Xunit;

// Server replies as the client reads them: a web reply's "data" through its ToClient class, and
// socket packets through Response.SwitchResponse as SocketServerManagerInstance hands them on.
public class ProtocolReplyTests
{
	/// <summary>
	/// Seeds a stage-3 result with an empty list, runs the reader, then returns whatever result the
	/// manager holds afterwards rather than the seeded object, so the checks see exactly what the
	/// reader stored.
	/// </summary>
	static StagePlayResult PlayEnd(string data)
	{
		var user = UserInformationManager.GetSharedInstance();
		user.SetStagePlayResult(new StagePlayResult(3, new List<int>()));
		new WebProtocol.ToClient.StagePlayEnd().ReceiveResponse(data);
		return user.GetStagePlayResult();
	}

	[Fact]
	public void StagePlayEndTakesTheHighestStateAndAddsTheBuffs()
	{
		// The states rank upward: clear 0 alone gives Fail, clear 1 gives Clear, update_rate 1
		// gives UpdateClear even with clear 0, and new_clear with all flags set gives NewClear.
		Assert.Equal(StagePlayResult.ResultState.Fail, PlayEnd("{\"clear\":0,\"score\":10,\"coin\":1}").GetResultState());
		Assert.Equal(StagePlayResult.ResultState.Clear, PlayEnd("{\"clear\":1}").GetResultState());
		Assert.Equal(StagePlayResult.ResultState.UpdateClear, PlayEnd("{\"clear\":0,\"update_rate\":1}").GetResultState());
		StagePlayResult result = PlayEnd("{\"clear\":1,\"update_rate\":1,\"new_clear\":1,\"score\":1234,\"coin\":50,"
			+ "\"score_buff\":10,\"coin_buff\":20,\"roulette_buff\":2,\"roulette\":[{\"type\":1,\"count\":3}]}");
		Assert.Equal(StagePlayResult.ResultState.NewClear, result.GetResultState());
		// The buffs are percentages of the base: 1234 plus 10% is 1357.4, which comes back as
		// 1357, and 50 plus 20% is 60.
		Assert.Equal(1357, result.GetScore());
		Assert.Equal(60, result.GetCoin());
		// roulette_buff becomes the event multiple, and each roulette entry adds its count to the
		// reward amounts, so one entry of count 3 gives the list {3}.
		Assert.Equal(2, UserInformationManager.GetSharedInstance().GetRouletteEventMultiple());
		Assert.Equal(new List<int> { 3 }, UserInformationManager.GetSharedInstance().GetRouletteRewardAmount());
	}

	[Fact]
	public void StagePlayEndWithMissingOrMalformedFieldsFallsBackToTheDefaults()
	{
		// A string where clear should be a number reads as not cleared, so the state is Fail, but
		// score and coin still arrive; with no roulette_buff the multiple falls back to 1, and
		// with no roulette list the rewards come back empty.
		StagePlayResult result = PlayEnd("{\"clear\":\"yes\",\"score\":200,\"coin\":30}");
		Assert.Equal(StagePlayResult.ResultState.Fail, result.GetResultState());
		Assert.Equal(200, result.GetScore());
		Assert.Equal(30, result.GetCoin());
		Assert.Equal(1, UserInformationManager.GetSharedInstance().GetRouletteEventMultiple());
		Assert.Empty(UserInformationManager.GetSharedInstance().GetRouletteRewardAmount());
	}

	[Fact]
	public void SocketRepliesGoToTheClassOfTheirHeaders()
	{
		// Each case is a packet whose first two bytes are the main and sub header, followed by
		// just enough body for the chosen class to read. Unsuffixed numbers are ints and write
		// four bytes. The checks after the loop pick cases by position (1, 3, 8, 10, 15), so the
		// list's order matters.
		const byte game = (byte)HeaderType.GAME, request = (byte)HeaderType.REQUEST;
		// The opponent's record: its turn byte 1 reads back as Phase.Player2 in JoinAiPlay.
		object[] player = Player("ai", 1);
		var cases = new List<Tuple<byte[], Type>>
		{
			Case(typeof(RoomOut), request, (byte)1),
			Case(typeof(CreateFriendRoom), request, (byte)2, (byte)1, 42),
			Case(typeof(JoinFriendRoom), request, (byte)3, (byte)1),
			Case(typeof(JoinAiPlay), request, (byte)4, Player("me", 0), player),
			Case(typeof(Emoticon), request, (byte)RequestHeaderType.EMOTICON, (byte)1, (byte)2),
			Case(typeof(AliveTimeOut), request, (byte)7, (byte)1),
			Case(typeof(AliveDisconnect), request, (byte)8),
			Case(typeof(Login), (byte)2, (byte)0, (byte)1),
			Case(typeof(UserSearch), (byte)2, (byte)1, Player("me", 0), player, Cells(false)),
			Case(typeof(GameLoadingComplete), game, (byte)GameHeaderType.GAMELOADINGCOMPLETE),
			Case(typeof(UseItemHPRecoverComplete), game, (byte)GameHeaderType.USEITEM, (byte)0, (ulong)ItemIndex.HP40, (byte)1, 80, 90),
			Case(typeof(UseItemComplete), game, (byte)GameHeaderType.USEITEM, (byte)0, 9UL),
			Case(typeof(ClientPrcComplete), game, (byte)GameHeaderType.RESULT, (byte)1),
			Case(typeof(TurnOff), game, (byte)6, (byte)0),
			Case(typeof(LoseCancle), (byte)HeaderType.ENDPROC, (byte)EndHeaderType.ENDDISCONNECT, 1),
			Case(typeof(SocketErrorPacket), (byte)HeaderType.ERRORTEST, game, (byte)GameHeaderType.MOVE, (byte)5),
		};
		foreach (var c in cases)
		{
			// Every matched class must report the packet's first two bytes as its headers.
			Response response = Response.SwitchResponse(c.Item1);
			Assert.IsType(c.Item2, response);
			Assert.Equal(c.Item1[0], response.GetMainHeader());
			Assert.Equal(c.Item1[1], response.GetSubHeader());
		}

		// Parsing the same bytes again: 42 is the int that follows the room byte.
		Assert.Equal(42, ((CreateFriendRoom)Response.SwitchResponse(cases[1].Item1))._room_idx);
		var ai = (JoinAiPlay)Response.SwitchResponse(cases[3].Item1);
		Assert.Equal("ai", ai.userid[1]);
		Assert.Equal(Phase.Player2, ai.turnflag[1]);
		// Cells(false) gives cell i the suit i % 5, so cell 48 holds 3, which reads as Diamond.
		Assert.Equal(CardType.Diamond, ((UserSearch)Response.SwitchResponse(cases[8].Item1))._cardMap[48]);
		// Of the two trailing ints 80 and 90, the second becomes user2Hp.
		Assert.Equal(90, ((UseItemHPRecoverComplete)Response.SwitchResponse(cases[10].Item1)).user2Hp);
		var error = (SocketErrorPacket)Response.SwitchResponse(cases[15].Item1);
		// For ERRORTEST, the sub header is the main header of the failed packet; the third byte
		// names its sub header, and the error code follows.
		Assert.Equal((byte)GameHeaderType.MOVE, error.GetThirdHeader());
		Assert.Equal(5, error.errorCode);

		// Too short for a header, or a pair the client does not know: no reply.
		Assert.Null(Response.SwitchResponse(null));
		// ERRORTEST needs that third byte, so two bytes give null just as one byte does; game sub
		// 3 and main 9 are pairs no class takes.
		Assert.Null(Response.SwitchResponse(new byte[] { game }));
		Assert.Null(Response.SwitchResponse(new byte[] { (byte)HeaderType.ERRORTEST, game }));
		Assert.Null(Response.SwitchResponse(new byte[] { game, 3, 0 }));
		Assert.Null(Response.SwitchResponse(new byte[] { 9, 0 }));
	}

	[Fact]
	public void MoveAndItemRepliesSplitFlatIndicesByTheBoardHeight()
	{
		// A PvP round as the match search leaves it: stage 0, no AI versus info, both players known.
		GameRun.Fresh();
		UserInformationManager.GetSharedInstance().ClearVersusInfo();
		UserInformationManager.GetSharedInstance().SetUserIndex("1");
		var players = new PvPUserInfomations();
		for (int i = 1; i <= 2; i++)
			players.info.Add(new PvPUserInfo { _idx = (ulong)i, turn = i == 1 ? Phase.MyTurn : Phase.EnemyTurn, _maxHP = 100, _nickname = "p" + i });
		PvPPlayManager.Instance.userinfo = players;
		DefineManager.Instance().SetDefine(DefineType.CURRENT_STAGE, 0);
		Driver.LoadScene("StageScene");
		// The positions expected below follow x = index % 7 and y = index / 7 on this 7-high
		// board: 23 is (2,3), 24 is (3,3), and 30 is (2,4).
		Assert.True(Driver.RunUntil(() => GamePlayManager.Instance.GetGameCardManager()._height == 7, 5));

		const byte game = (byte)HeaderType.GAME, move = (byte)GameHeaderType.MOVE, item = (byte)GameHeaderType.USEITEM;
		var matched = (MoveCardSet)Response.SwitchResponse(Packet(game, move, 23, 24, (byte)1, (byte)1,
			(byte)BonusCardType.MAX, (byte)0, (byte)CardType.Heart, 30, (byte)1,
			(byte)1, (byte)3, 9, (byte)0, 16, (byte)0, 23, (byte)1, (byte)1, 48, (byte)2, Ints(11), Cells(),
			(byte)0, 100, 80, (byte)1, (byte)1));
		// The bonus index 30 gives (2,4).
		Assert.Equal("2,3 3,3 2,4", At(matched.pickCard) + " " + At(matched.targetCard) + " " + At(matched.BonusCardIndex));
		// The first chain's indices 9, 16 and 23 make a vertical line in column 2.
		Assert.Equal(new[] { "2,1", "2,2", "2,3" }, matched.CardInfor[0][0].ConvertAll(c => At(c.index)));
		// Spray index 48 is the last cell, (6,6).
		Assert.Equal("6,6", At(matched.SprayCardInfor[0][0][0].index));
		Assert.Equal(CardType.Diamond, matched.CardTypeSetDic[0][48].type);
		// Of the HP pair 100 and 80 near the end, player1HP takes 80; the next two bytes set
		// isGameEnd and userflag.
		Assert.Equal(80, matched.player1HP);
		Assert.True(matched.isGameEnd);
		Assert.Equal(1, matched.userflag);

		// With both match flags 0, no cascade fields follow: pick 0 is (0,0), target 7 is (0,1),
		// and the lists stay empty.
		var missed = (MoveCardSet)Response.SwitchResponse(Packet(game, move, 0, 7, (byte)0, (byte)0));
		Assert.Equal("0,0 0,1", At(missed.pickCard) + " " + At(missed.targetCard));
		Assert.Empty(missed.CardInfor);
		Assert.False(missed.isGameEnd);

		var card = Assert.IsType<UseItemOnCardRemoveComplete>(Response.SwitchResponse(Packet(game, item, (byte)0, (ulong)ItemIndex.Card,
			17, (byte)1, 25, Ints(12), Cells(), (byte)0, (byte)1, Cells(), 100, 75, (byte)0)));
		Assert.Equal("3,2", At(card.pickCard));
		// Ints(12) gives values 0 to 11, so shuffle entry 10 holds index 10, which is (3,1).
		Assert.Equal("3,1", At(card.shuffleCardList[10].index));
		Assert.Equal(75, card.player1HP);

		var line = Assert.IsType<UseItemOneLineRemoveComplete>(Response.SwitchResponse(Packet(game, item, (byte)0, (ulong)ItemIndex.Single,
			(byte)1, 17, (byte)1, 25, Ints(12), Cells(), (byte)0, (byte)0, 100, 75, (byte)0)));
		// In both item replies, pick 17 is (3,2).
		Assert.Equal("3,2", At(line.pickCard));
		Assert.Equal(75, line.player1HP);
	}

	static string At(CardPosition p)
	{
		return p.x + "," + p.y;
	}

	static Tuple<byte[], Type> Case(Type type, params object[] fields)
	{
		return Tuple.Create(Packet(fields), type);
	}

	// A player record of the match replies (JoinAiPlay, UserSearch).
	static object[] Player(string id, byte turn)
	{
		// The fields follow the order the reader expects; the byte before the id carries its
		// length, so the id must fit in a byte.
		return new object[] { 7UL, turn, 2UL, 150, (byte)id.Length, id, 3, 10, (short)3, "url", (byte)2, "hi", 4, 1, 1 };
	}

	// The 49 cells of a board, the suits in turn: type and level, or (the match's map) type alone.
	static object[] Cells(bool level = true)
	{
		// 49 cells make a 7x7 board; with levels, each cell takes two bytes.
		var cells = new List<object>();
		for (int i = 0; i < 49; i++)
		{
			cells.Add((byte)(i % 5));
			if (level) cells.Add((byte)0);
		}
		return cells.ToArray();
	}

	static object[] Ints(int count)
	{
		var ints = new object[count];
		for (int i = 0; i < count; i++) ints[i] = i;
		return ints;
	}

	// A packet as the server sends it: the header bytes, then the body fields in order.
	static byte[] Packet(params object[] fields)
	{
		// The buffer is cut to the written length, so SwitchResponse sees only the written bytes;
		// any field past 2048 bytes would not fit.
		byte[] buffer = new byte[2048];
		int index = 0;
		Write(ref buffer, ref index, fields);
		Array.Resize(ref buffer, index);
		return buffer;
	}

	static void Write(ref byte[] buffer, ref int index, object[] fields)
	{
		foreach (object f in fields)
		{
			// Any other field must be an object[] and is flattened recursively, so nested records
			// keep their order. Anything else, such as a bool, throws InvalidCastException at the
			// cast.
			if (f is byte b) Util.SetBuffer(ref buffer, b, ref index);
			else if (f is short s) Util.SetBuffer(ref buffer, s, ref index);
			else if (f is int i) Util.SetBuffer(ref buffer, i, ref index);
			else if (f is ulong l) Util.SetBuffer(ref buffer, l, ref index);
			else if (f is string t) Util.SetBuffer(ref buffer, t, ref index);
			else Write(ref buffer, ref index, (object[])f);
		}
	}
}
