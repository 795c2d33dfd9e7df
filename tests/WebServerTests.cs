using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

// The web stand-in as a signed-in player meets it: the title's Facebook button signs in
// the Facebook stand-in's user (GAME_FB_USER_ID), then Authorized, and the loading scene's
// GetUserInfo and the rest bring the player to the map.
public class WebServerTests
{
	const string Goods = "UI Root/MainMenu/UI_Goods(Clone)";

	static Wallet Wallet()
	{
		return UserInformationManager.GetSharedInstance().GetWallet();
	}

	static WebProtocol.Response Send(WebProtocol.Request request)
	{
		WebProtocol.Response got = null;
		Assert.True(WebServerManagerInstance.Instance().AsyncProcess(() => request, r => got = r));
		Assert.True(Driver.RunUntil(() => got != null, 10));
		return got;
	}

	// A request in the signed-in member's session, as the game's requests are sent (the answer's
	// code 0 checked).
	static void Post(string url, string request)
	{
		using (var http = new HttpClient(new HttpClientHandler { UseCookies = false }))
		{
			var message = new HttpRequestMessage(HttpMethod.Post, GameRun.Web.BaseUrl + url)
			{
				Content = new FormUrlEncodedContent(new Dictionary<string, string> { { "request", Encoder.AES_encrypt(request) } }),
			};
			message.Headers.Add("Cookie", (string)Cookie.Instance().GetCookie["Cookie"]);
			Assert.Contains("\"code\":0,", Encoder.AES_decrypt(http.SendAsync(message).Result.Content.ReadAsStringAsync().Result));
		}
	}

	// Stage 1 from the map's button through its tutorial, as the README's session plays it.
	static void StartStageOne()
	{
		Assert.True(Driver.Click("GlobalMapViewController/AllMap/map_0/Stage1/StageButton(Clone)"));
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/Camera/UI_Ready(Clone)/TweenObject/Button_Start"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "StageScene", 20));
		Driver.RunSeconds(5);
		Assert.True(Driver.Click("UI Root/GameTutorialManager/PopUp/Button_Next"));
		Driver.RunSeconds(2);
		Assert.True(Driver.Click("UI Root/GameTutorialManager/PopUp/Button_Next"));
		Driver.RunSeconds(2);
	}

	[Fact]
	public void SigningInFillsTheWalletAndItemsFromTheServerAndTheCookieCarriesTheNextRequests()
	{
		GameRun.SignInToTheMap("test-user");
		UserInformationManager user = UserInformationManager.GetSharedInstance();
		Assert.False(user.GetIsGuestMode());
		Assert.Equal("1001", user.GetUserIndex());
		Assert.StartsWith("auth=1001-", (string)Cookie.Instance().GetCookie["Cookie"]);
		Assert.Equal(new[] { 50, 5, 5000 }, new[] { Wallet().GetGem(), Wallet().GetHeart(), Wallet().GetCoin() });
		Assert.Equal(new[] { 1, 3, 3, 3 }, new[] { user.GetItems()[1], user.GetItems()[4], user.GetItems()[5], user.GetItems()[7] });
		string goods = Driver.Tree(Goods);
		Assert.Contains("label=\"50\"", goods);
		Assert.Contains("label=\"5,000\"", goods);
		// The mail count came from GetMail, a request the server answers only with the cookie.
		Assert.Contains("label=\"1\"", Driver.Tree("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_BottomLeft/Button_Mail"));
	}

	// A new player (10 gems, 5 hearts) spends a heart on stage 1, leaves it for the map and buys
	// hearts in the heart shop: the server takes 10 gems and tops the hearts up to five.
	[Fact]
	public void TheHeartShopTopsTheHeartsUpToFiveForTenGemsOnTheServer()
	{
		GameRun.SignInToTheMap("t5-hearts-" + Guid.NewGuid().ToString("N"));
		Assert.True(Driver.Click("GlobalMapViewController/AllMap/map_0/Stage1/StageButton(Clone)"));
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/Camera/UI_Ready(Clone)/TweenObject/Button_Start"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "StageScene" && GamePlayManager.Instance != null, 20));
		// The pause popup's Main button, confirmed.
		GamePlayManager.Instance.GameOut(SceneType.Main);
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "NewMapScene", 20));
		Driver.Step();
		Assert.Equal(new[] { 10, 4 }, new[] { Wallet().GetGem(), Wallet().GetHeart() });

		Assert.True(Driver.Click(Goods + "/Sprite_HeartBg/Button_Plus"));
		Driver.RunSeconds(0.5f);
		Assert.True(Driver.Click("UI Root/MainMenu/UI_HeartShop(Clone)/TweenObject/Button_BuyHeart"));
		Driver.RunSeconds(0.5f);
		Assert.Equal(new[] { 0, 5 }, new[] { Wallet().GetGem(), Wallet().GetHeart() });
		Assert.Contains("label=\"5\"", Driver.Tree(Goods + "/Sprite_HeartBg/Sprite_Heart"));
		Assert.Contains("label=\"0\"", Driver.Tree(Goods + "/Sprite_CrystalBg"));
	}

	// The goods shop's first coin row (a row of the shop prefab) exchanges a new player's 10 gems
	// for 5,000 coins on the server.
	[Fact]
	public void AGoodsShopCoinRowExchangesGemsForCoinsOnTheServer()
	{
		GameRun.SignInToTheMap("t16-coins-" + Guid.NewGuid().ToString("N"));
		Assert.True(Driver.Click(Goods + "/Sprite_GoldBg/Button_Plus"));
		Driver.RunSeconds(0.5f);
		Assert.True(Driver.Click("UI Root/MainMenu/UI_GoodsShop(Clone)/TweenObject/UI_GoodsShop_Gold/Sprite_Gold_01/Button_Buy"));
		Driver.RunSeconds(0.5f);
		Assert.Equal(new[] { 0, 6000 }, new[] { Wallet().GetGem(), Wallet().GetCoin() });
		Assert.Contains("label=\"6,000\"", Driver.Tree(Goods + "/Sprite_GoldBg"));

		// The coins pay for the rabbit's first HP upgrade (500) in the character shop: a double tap
		// on the confirm popup's OK during its closing slide upgrades and pays once.
		Assert.True(Driver.Click("UI Root/MainMenu/UI_GoodsShop(Clone)/TweenObject/Button_Close"));
		Driver.RunSeconds(0.5f);
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_TopLeft/Button_Character"));
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/Camera/UI_Character_Shop(Clone)/TweenObject/Scroll View/Costume_0/Button_Upgrade"));
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/Camera/UI_Character_Upgrade(Clone)/TweenObject/Scroll View/Item_Character_Upgrade(Clone)/Button_Upgrade"));
		Driver.RunSeconds(0.5f);
		Assert.True(Driver.Click("UI Root/Camera/UI_Popup_Default(Clone)/TweenObject/Button_Ok"));
		Driver.Step();
		Assert.True(Driver.Click("UI Root/Camera/UI_Popup_Default(Clone)/TweenObject/Button_Ok"));
		Driver.RunSeconds(1);
		Assert.Equal(5500, Wallet().GetCoin());
		Assert.Equal(1, UserInformationManager.GetSharedInstance().GetCostumesDictionary()[0].HPLevel);
	}

	// A new player spins the ad roulette and takes its prize; a second accept inside the cooldown
	// is refused with InvalidTry, and the server's wallet stays as it was.
	[Fact]
	public void ASecondAdRouletteAcceptInsideTheCooldownIsRefusedAndPaysNothing()
	{
		GameRun.SignInToTheMap("t15-roulette-" + Guid.NewGuid().ToString("N"));
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_TopLeft/Button_Roulette"));
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Roulette(Clone)/TweenObject/Sprite_RouletteCenter_02"));
		Driver.RunSeconds(7);
		Assert.True(Driver.Click("UI Root/Camera/UI_Popup_Default(Clone)/TweenObject/Button_Ok"));
		Assert.Equal(0, Send(new WebProtocol.ToServer.GetWallet()).code);
		int[] paid = { Wallet().GetCoin(), Wallet().GetGem(), Wallet().GetHeart() };

		Assert.Equal((int)WebProtocolErrorManager.ErrorCode.InvalidTry, Send(new WebProtocol.ToServer.AcceptAdsRoulette()).code);
		Send(new WebProtocol.ToServer.GetWallet());
		Assert.Equal(paid, new[] { Wallet().GetCoin(), Wallet().GetGem(), Wallet().GetHeart() });
	}

	// A member with 10 gems spends the last move of stage 1 and buys the "+5 moves" offer: the
	// price is checked and taken once, by the server, and play goes on with five moves.
	[Fact]
	public void TheExtraMovesOfferAfterTheLastMoveIsPaidOnceOnTheServer()
	{
		GameRun.SignInToTheMap("t19-moves-" + Guid.NewGuid().ToString("N"));
		StartStageOne();
		// The README's swipe is the last move.
		GamePlayManager.Instance.PlusMoveCount(1 - GamePlayManager.Instance.GetMoveCount());
		Assert.True(Driver.Drag("CardBoard/Card2_2", 0, 80));
		const string offer = "UI Root/UI_Popup_ItemBuy(Clone)";
		Assert.True(Driver.RunUntil(() => Driver.FindPath(offer) != null, 20));
		Driver.RunSeconds(0.5f);

		Assert.True(Driver.Click(offer + "/TweenObject/Button_Buy"));
		Driver.RunSeconds(1);
		Assert.Equal(5, GamePlayManager.Instance.GetMoveCount());
		Assert.Equal(0, Wallet().GetGem());
		// The offer's back key handler went with it: a back press in play does not decline it.
		Driver.Back();
		Driver.RunSeconds(1);
		Assert.Null(Driver.FindPath("UI Root/UI_Fail(Clone)"));
	}

	// pvp-rival last visited the lobby a season ago (the index its visit stored) and comes back: the
	// first visit of the new season shows its own result of last season (rank 3, grade 7: bronze)
	// and that season's rankers once each, after the two PvP info replies of the way in.
	[Fact]
	public void TheFirstLobbyVisitOfANewSeasonShowsLastSeasonsResultsOnce()
	{
		GameRun.SignInToTheMap("pvp-rival");
		DefineManager.Instance().SetDefine(DefineType.PVPCURRENTSEASONINDEX, UserInformationManager.GetSharedInstance().GetPvpInfo().SeasonIndex - 1);
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_BottomRight/Button_PVP"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "4.battle", 20));
		Driver.RunSeconds(0.5f);
		const string result = "UI Root/Camera/UI_PVP_SeasonResult(Clone)/TweenObject/";
		string mine = Driver.Tree(result + "MyRank");
		Assert.Contains("Sprite_RankTrophy sprite=img_rank_pvp_3", mine);
		Assert.Contains("Sprite_Badge sprite=img_badge_bronze", mine);
		Assert.Equal(new[] { "Tester", "Fighter", "Rival" }, System.Text.RegularExpressions.Regex.Matches(Driver.Tree(result + "RankScrollView"), "Label_UserName label=\"(.*)\"").Select(m => m.Groups[1].Value));
	}

	// A new member clears stage 1's fixed board in seven swaps: the clear popup shows the first
	// clear's reward, 100 coins and a heart, as the server pays it.
	[Fact]
	public void AMembersFirstClearOfStageOneShowsTheFirstClearReward()
	{
		GameRun.SignInToTheMap("t22-clear-" + Guid.NewGuid().ToString("N"));
		StartStageOne();
		foreach (int[] swap in new[] { new[] { 2, 2, 80, 0 }, new[] { 1, 0, 0, -80 }, new[] { 1, 1, 80, 0 }, new[] { 4, 2, 0, -80 }, new[] { 3, 2, 80, 0 }, new[] { 3, 2, 0, -80 }, new[] { 4, 3, 0, -80 } })
		{
			Assert.True(Driver.Drag(GameCardManager.Instance._cardArray[swap[0], swap[1]].gameObject, swap[2], swap[3]));
			Driver.RunSeconds(5);
		}
		const string reward = "UI Root/UI_Clear(Clone)/TweenObject/Popup/Sprite_RewardBg";
		Assert.True(Driver.RunUntil(() => Driver.FindPath(reward) != null, 30));
		Driver.RunSeconds(1);
		Assert.Contains("Sprite_Reward_02 label=\"x100\"", Driver.Tree(reward));
		Assert.True(Driver.FindPath(reward + "/Sprite_Reward_01").activeSelf);
	}

	// A member whose stages 1-21 are cleared on the server (posted in its session as its plays are, stage 5's
	// three Move+3 used on stages 6-8, the gate after 15 opened with gems) gets stage 22's three bats on its Ready popup and buys Move+3 there:
	// the Move+3 button counts the 3 bought on its own key, the bats stay 3.
	[Fact]
	public void AMembersPurchaseOnTheReadyPopupCountsOnTheItemBought()
	{
		string member = "t22-buy-" + Guid.NewGuid().ToString("N");
		GameRun.SignInToTheMap(member);
		for (int stage = 1; stage <= 21; stage++)
		{
			Post("stage/begin_stage.php", "{\"stage_idx\":" + stage + (stage >= 6 && stage <= 8 ? ",\"use_items\":{\"0\":3}" : "") + "}");
			Post("stage/end_stage.php", "{\"stage_idx\":" + stage + ",\"clear\":1,\"clear_rate\":1,\"clear_score\":0}");
			if (stage == 15) Post("main/send_gateway_help.php", "{\"type\":2}");
		}
		GameRun.SignInToTheMap(member);
		// Stage 15's roulette prize may be a Move+3: it is spent on stage 21, so Ready offers the purchase.
		if (UserInformationManager.GetSharedInstance().GetItems()[3] == 1)
		{
			Post("stage/begin_stage.php", "{\"stage_idx\":21,\"use_items\":{\"0\":3}}");
			GameRun.SignInToTheMap(member);
		}
		Assert.True(Driver.Click("GlobalMapViewController/AllMap/map_2/Stage22/StageButton(Clone)"));
		Driver.RunSeconds(1);
		for (int page = 0; page < 2; page++)
		{
			Assert.True(Driver.Click("UI Root/Camera/Tutorial_Popup(Clone)/PopUp/Button_Next"));
			Driver.RunSeconds(0.5f);
		}
		const string items = "UI Root/Camera/UI_Ready(Clone)/TweenObject/Item/";
		Assert.True(Driver.Click(items + "Button_Item_01"));
		Driver.RunSeconds(0.5f);
		Assert.True(Driver.Click("UI Root/Camera/UI_Popup_ItemBuy(Clone)/TweenObject/Button_Buy"));
		Driver.RunSeconds(0.5f);
		Assert.Contains("label=\"3\"", Driver.Tree(items + "Button_Item_01"));
		Assert.Contains("label=\"3\"", Driver.Tree(items + "Button_Item_02"));
	}

	// Stage 5's tutorial: a member with no Move+3 is given three on the phone, picks one
	// and starts, which spends one of them on the phone; the server tops the item up as the game
	// does, so the stage starts with 22 + 3 moves and the loading scene's GetUserInfo brings back
	// the server's two.
	[Fact]
	public void AMemberFollowingStageFivesTutorialStartsWithMovePlusThree()
	{
		string member = "t27-move3-" + Guid.NewGuid().ToString("N");
		GameRun.SignInToTheMap(member);
		for (int stage = 1; stage <= 4; stage++)
		{
			Post("stage/begin_stage.php", "{\"stage_idx\":" + stage + "}");
			Post("stage/end_stage.php", "{\"stage_idx\":" + stage + ",\"clear\":1,\"clear_rate\":1,\"clear_score\":0}");
		}
		GameRun.SignInToTheMap(member);
		Assert.True(Driver.Click("GlobalMapViewController/AllMap/map_0/Stage5/StageButton(Clone)"));
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/Camera/Tutorial_Popup(Clone)/PopUp/Button_Next"));
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/Camera/UI_Ready(Clone)/TweenObject/Item/Button_Item_01"));
		Assert.True(Driver.Click("UI Root/Camera/UI_Ready(Clone)/TweenObject/Button_Start"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName != "NewMapScene", 20));
		Assert.Equal(new[] { 0, 2 }, new[] { UserInformationManager.GetSharedInstance().GetItems()[1], UserInformationManager.GetSharedInstance().GetItems()[3] });
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "StageScene", 20));
		Driver.RunSeconds(5);
		Assert.Equal(25, GamePlayManager.Instance.GetMoveCount());
		Assert.Equal(2, UserInformationManager.GetSharedInstance().GetItems()[3]);
	}

	// A session the server did not issue: the mail box's request is refused with InvalidCookie and
	// WebProtocolErrorManager's restart popup takes the player back to the title.
	[Fact]
	public void ARequestWithASessionTheServerDidNotIssueEndsInTheRestartPopupAndTheTitle()
	{
		GameRun.SignInToTheMap("test-user");
		Cookie.Instance().SetCookie("auth=1001-forged");
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_BottomLeft/Button_Mail"));
		Driver.RunSeconds(0.5f);
		const string popup = "UI Root/UI_Popup_Default(Clone)";
		Assert.Contains("label=\"" + TextManager.Instance.GetText("ERR_POP_TITLE_RESTART_GAME") + "\"", Driver.Tree(popup));

		Assert.True(Driver.Click(popup + "/TweenObject/Button_Ok"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "NewTitleScene", 20));
		Assert.Equal(new[] { 0, 0 }, new[] { Wallet().GetGem(), Wallet().GetCoin() });

		// Signing in again over a spoiled guest save on the phone brings the server's wallet back.
		System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, "puzzleSaveData.data"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 });
		Driver.RunSeconds(0.5f);
		GameRun.SignInFromTheTitle("test-user");
		Assert.Equal(new[] { 50, 5000 }, new[] { Wallet().GetGem(), Wallet().GetCoin() });
	}
}
