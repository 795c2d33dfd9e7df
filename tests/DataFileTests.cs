using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The data files under src/Resources/StageData, read through the game's own loaders.
public class DataFileTests
{
	// The start (logo, prologue skipped, title), then the title's GamePlay button: a guest goes
	// through the loading scene to the map.
	static void PlayAsGuest()
	{
		Driver.LoadScene(Scenes.First);
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "3.Prologue_New", 10));
		Assert.True(Driver.Click("Canvas/Button_Skip"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "NewTitleScene", 20));
		Assert.True(Driver.Click("UI Root/Camera/GamePlay"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "NewMapScene", 20));
		Driver.Step();
	}

	// 20 map pieces of 8 and 7 stage slots: the guest's 150 stages (UserInformationManager.MaxStage).
	[Fact]
	public void TheMapBuildsAButtonForEachStageOfTheMapData()
	{
		GameRun.Fresh();
		PlayAsGuest();
		GlobalMapStageButton[] buttons = Driver.Roots().SelectMany(r => r.GetComponentsInChildren<GlobalMapStageButton>()).ToArray();
		Assert.Equal(Enumerable.Range(0, 150), buttons.Select(b => b._stageIndex).OrderBy(i => i));
		Assert.Equal(150, GlobalMapViewController.GetSharedInstance()._stageButtonList.Count);
	}

	// Stage 3's file (20 moves, 15 Diamonds and 15 Spades, 6x6) through the ready popup's Start.
	[Fact]
	public void AStageFileLoadsIntoTheMovesGoalsAndBoardOfThePlay()
	{
		GameRun.Fresh();
		PlayAsGuest();
		GlobalReadyController.Instance(UICamera.mainCamera.transform, 3);
		Driver.RunSeconds(1);
		Assert.True(Driver.Click("UI Root/Camera/UI_Ready(Clone)/TweenObject/Button_Start"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "StageScene" && GamePlayManager.Instance != null, 20));
		Driver.Step();
		GamePlayManager play = GamePlayManager.Instance;
		Assert.Equal(3, play._stage);
		Assert.Equal(20, play.GetMoveCount());
		Assert.Equal(new[] { "Diamond 15", "Spade 15" }, play._stageData.achieveList.Select(a => a.CardType + " " + a.AimCount));
		Assert.Equal(2, play._missionCount.Length);
		Assert.Equal(6, play.GetGameCardManager()._width);
		Assert.Equal(6, play.GetGameCardManager()._height);
	}

	// Back on the map after a guest's first clear of stage 15 (as GlobalGameClearController
	// records it), the gate opens and the picture stands on stage 16: the map data must hold the
	// stage past the gate.
	[Fact]
	public void AfterTheFirstGateTheMapHoldsTheNextStage()
	{
		GameRun.Fresh();
		PlayAsGuest();
		UserInformationManager user = UserInformationManager.GetSharedInstance();
		for (int stage = 1; stage <= 14; stage++)
		{
			user.SetGlobalStageClearInfoData(stage, 3, 100);
			UserSaveDataManager.Instance.SaveStageClear(stage - 1, 3, 100);
		}
		user.SetStagePlayResult(new StagePlayResult(15, 100, 3, 100));
		user.SetGlobalStageClearInfoData(15, 3, 100);
		UserSaveDataManager.Instance.SaveStageClear(14, 3, 100);
		Driver.LoadScene("NewMapScene");
		Driver.Step();

		GlobalMapViewController map = GlobalMapViewController.GetSharedInstance();
		Assert.True(user.GetGateInfomation()[0].GetIsGateWayOpen());
		Assert.True(map._stageButtonList.Count > 15);
		Assert.Same(map._stageButtonList[15].buttonObject.transform, map._userPicture.transform.parent);
	}

	// A guest's clear is saved in the file sealed with KeyData's key; new managers read it back
	// (as after the title's Delete of both), and the file holds no plain JSON.
	[Fact]
	public void TheGuestSaveIsReadBackWithTheKeyDataKey()
	{
		GameRun.Fresh();
		UserInformationManager.GetSharedInstance().SetIsGuestMode(true);
		UserSaveDataManager.Instance.SaveStageClear(0, 3, 1234);
		UserSaveDataManager.Instance.Delete();
		UserInformationManager.GetSharedInstance().Delete();
		Driver.Step();

		UserInformationManager.GetSharedInstance().SetIsGuestMode(true);
		Assert.True(UserSaveDataManager.Instance.IsExixtFile());
		StageClearInfo clear = UserInformationManager.GetSharedInstance().GetStageClearInfos()[0];
		Assert.True(clear.IsClearStage());
		Assert.Equal(3, clear.GetClearRate());
		Assert.Equal(1234, clear.GetClearScore());
		string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "puzzleSaveData.data"));
		Assert.DoesNotContain("bestScore", file);

		// A save file spoiled on the phone does not stop guest play: the guest starts over on the
		// map with a new save of five hearts and no stage cleared.
		File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "puzzleSaveData.data"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 });
		UserSaveDataManager.Instance.Delete();
		UserInformationManager.GetSharedInstance().Delete();
		Driver.Step();
		PlayAsGuest();
		Assert.Equal(5, UserInformationManager.GetSharedInstance().GetWallet().GetHeart());
		Assert.False(UserInformationManager.GetSharedInstance().GetStageClearInfos()[0].IsClearStage());
		Assert.Equal(5, UserSaveDataManager.Instance.GetWallet()["heart"].AsInt);
	}
}
