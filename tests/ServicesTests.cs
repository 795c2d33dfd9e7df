/*
 * Covers the client's handling of web replies, a guest's store and roulette, and popup stacking
 * through the scene driver. The envelope test puts its own HttpListener at main/ under the web
 * address and answers each request with the next queued body, ciphered with Encoder.AES_encrypt.
 * Its send helper queues one reply, issues a GetWallet request and steps frames until the callback
 * fires. The other tests start from GameRun.GuestOnTheMap and click through UI paths.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class ServicesTests
{
	static int Gems()
	{
		return UserInformationManager.GetSharedInstance().GetWallet().GetGem();
	}

	[Fact]
	public void TheReplyEnvelopeGivesDataOnCodeZeroInvalidWhenAFieldIsMissingAndTheErrorCodeElse()
	{
		GameRun.Fresh();
		// Our replies on main/, beside the web stand-in that keeps the rest of its address.
		var replies = new Queue<string>();
		using (var listener = new HttpListener())
		{
			listener.Prefixes.Add(ServerConfig.Instance().GetWebServerAddress() + "main/");
			listener.Start();
			var answering = new Thread(() =>
			{
				// Stop makes GetContext throw, which ends the loop through the empty catch; as a
				// background thread, it cannot keep the process alive.
				try
				{
					while (true)
					{
						HttpListenerContext ctx = listener.GetContext();
						byte[] body = Encoding.UTF8.GetBytes(Encoder.AES_encrypt(replies.Dequeue()));
						ctx.Response.OutputStream.Write(body, 0, body.Length);
						ctx.Response.Close();
					}
				}
				catch (Exception) { }
			}) { IsBackground = true };
			answering.Start();

			Func<string, WebProtocol.Response> send = reply =>
			{
				// The reply is queued before the request goes out, so the listener finds it when
				// the request arrives; requests and replies pair one to one.
				replies.Enqueue(reply);
				WebProtocol.Response got = null;
				Assert.True(WebServerManagerInstance.Instance().AsyncProcess(() => new WebProtocol.ToServer.GetWallet(), r => got = r));
				// The callback fires only as frames are stepped, so the wait allows 10 seconds of
				// frames.
				Assert.True(Driver.RunUntil(() => got != null, 10));
				return got;
			};

			// With code 0, message and data present, the wallet in data is applied: gems become
			// 12.
			WebProtocol.Response ok = send("{\"code\":0,\"message\":\"success\",\"data\":{\"wallet\":{\"star\":7,\"gem\":12,\"heart\":5,\"heart_timer\":0}}}");
			Assert.Equal(0, ok.code);
			Assert.Equal(12, Gems());

			// Each body lacks one of code, message or data; any missing field gives code -100 and
			// "invalid response".
			foreach (string missing in new[] { "{\"message\":\"m\",\"data\":{}}", "{\"code\":0,\"data\":{}}", "{\"code\":0,\"message\":\"m\"}" })
			{
				WebProtocol.Response invalid = send(missing);
				Assert.Equal(-100, invalid.code);
				Assert.Equal("invalid response", invalid.message);
			}

			// A nonzero code passes the server's code and message through, and its data is not
			// applied: gems stay 12 despite the 99 it carries.
			WebProtocol.Response refused = send("{\"code\":9,\"message\":\"NotEnoughGem\",\"data\":{\"wallet\":{\"gem\":99}}}");
			Assert.Equal((int)WebProtocolErrorManager.ErrorCode.NotEnoughGem, refused.code);
			Assert.Equal("NotEnoughGem", refused.message);
			Assert.Equal(12, Gems());
			listener.Stop();
		}
	}

	[Fact]
	public void AGuestGemPurchaseTheStoreRefusesLeavesTheWalletAsItWas()
	{
		GameRun.GuestOnTheMap();
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Goods(Clone)/Sprite_CrystalBg/Button_Plus"));
		Driver.Step();
		string buy = "UI Root/MainMenu/UI_GoodsShop(Clone)/TweenObject/UI_GoodsShop_Ruby/Sprite_Ruby_01/Button_Buy";
		int gems = Gems();

		// The first purchase is refused, so the gems stay the same; after TestPayNextPurchase, the
		// same button adds 10.
		Assert.True(Driver.Click(buy));
		Driver.RunSeconds(0.2f);
		Assert.Equal(gems, Gems());

		AndroidJavaObject.TestPayNextPurchase();
		Assert.True(Driver.Click(buy));
		Driver.RunSeconds(0.2f);
		Assert.Equal(gems + 10, Gems());
	}

	// A guest's roulette prize is a Bat (the first entry of its saved roll): the Ready popup counts
	// it on the Bat button, not on 3 Line.
	[Fact]
	public void AGuestsBatPrizeFromTheRouletteCountsOnTheBatButton()
	{
		GameRun.GuestOnTheMap();
		PlayerPrefs.SetString("GUSET_ROULETTE_LIST", "{\"\":{\"type\":\"301\",\"count\":\"1\"},\"\":{\"type\":\"101\",\"count\":\"30\"},\"\":{\"type\":\"303\",\"count\":\"1\"},\"\":{\"type\":\"201\",\"count\":\"2\"},"
			+ "\"\":{\"type\":\"101\",\"count\":\"350\"},\"\":{\"type\":\"201\",\"count\":\"1\"},\"\":{\"type\":\"303\",\"count\":\"1\"},\"\":{\"type\":\"301\",\"count\":\"1\"}}");
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_TopLeft/Button_Roulette"));
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Roulette(Clone)/TweenObject/Sprite_RouletteCenter_02"));
		// Seven seconds lets the spin finish before the prize popup's Ok is pressed.
		Driver.RunSeconds(7);
		Assert.True(Driver.Click("UI Root/Camera/UI_Popup_Default(Clone)/TweenObject/Button_Ok"));
		Driver.RunSeconds(0.5f);
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Roulette(Clone)/TweenObject/Button_Close"));
		Driver.RunSeconds(0.5f);

		Assert.True(Driver.Click("GlobalMapViewController/AllMap/map_0/Stage1/StageButton(Clone)"));
		Driver.RunSeconds(1);
		const string items = "UI Root/Camera/UI_Ready(Clone)/TweenObject/Item/";
		// The prize's count shows on Button_Item_02, and Button_Item_03 stays at 0.
		Assert.Contains("label=\"1\"", Driver.Tree(items + "Button_Item_02"));
		Assert.Contains("label=\"0\"", Driver.Tree(items + "Button_Item_03"));
	}

	[Fact]
	public void TheBackKeyClosesOnlyTheTopPopup()
	{
		GameRun.GuestOnTheMap();
		const string settings = "UI Root/Camera/UI_Setting(Clone)", language = "UI Root/Camera/UI_Setting_Language(Clone)";
		Assert.True(Driver.Click("UI Root/MainMenu/UI_Map_Menus(Clone)/Anchor_BottomLeft/Button_Option"));
		Driver.Step();
		Assert.True(Driver.Click(settings + "/TweenObject/Button_Language"));
		Driver.Step();

		// The first Back closes only the language popup on top, leaving settings open; the second
		// closes settings.
		Driver.Back();
		Driver.RunSeconds(0.5f);
		Assert.Null(Driver.FindPath(language));
		Assert.NotNull(Driver.FindPath(settings));

		Driver.Back();
		Driver.RunSeconds(0.5f);
		Assert.Null(Driver.FindPath(settings));
	}
}
