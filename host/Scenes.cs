// The scene table: what each Unity scene of the game holds (its root objects and the controllers
// on them). Scenes are not written; their other content is made of placeholders on lookup.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public const string First = "Logo";

	public static void Register()
	{
		Driver.RegisterScene(First, () =>
		{
			PlugIns();
			Build<GlobalLogoSceneController>("UI Root");
			// The Android build's Google logo: starts billing and asks the product prices the shops show.
			Add<GoogleLogoMovieContolller>("GoogleLogo");
		});
		Driver.RegisterScene("3.Prologue_New", Prologue);
		Driver.RegisterScene("3.Prologue", () => Build<PrologueSceneManager>("UI Root"));
		Driver.RegisterScene("NewTitleScene", () => Build<GlobalTitleSceneController>("UI Root"));
		Driver.RegisterScene("0. Loading", () => Build<LoadingSceneController>("UI Root"));
		Driver.RegisterScene("NewMapScene", () => Build<GlobalMainMenuManager>("UI Root/MainMenu"));
		Driver.RegisterScene("StageScene", () =>
		{
			Build<StageUIManager>("UI Root");
			Add<GamePlayManager>("GamePlayManager");
		});
		Driver.RegisterScene("4.battle", () => Build<PvpMainSceneController>("PvpMainScene"));
		Driver.RegisterScene("5.ingametutorialload", () => Build<PvPInGameLoadingTutorialController>("PvPInGameTutorial"));
		Driver.RegisterScene("4.Cdn", () => Build<SceneBehaviour>(null));
		Driver.RegisterScene("StageSelectScene", () =>
		{
			Build<SceneManager>("SceneManager");
			Add<StageSelectManager>("UI Root/StageSelect");
		});
		Driver.RegisterScene("StageLoadingScene", () => Build<SceneManager>("SceneManager"));
		// Scenes no code loads, opened by the host's load command as a developer opens them in Unity.
		Driver.RegisterScene("TitleScene", LegacyTitle);
		Driver.RegisterScene("StageTestScene", StageTest);
		Driver.RegisterScene("SocketTestScene", () => Build<TestSocketServer>("TestSocketServer"));
	}

	// The legacy title (logo, content download, device-id sign-in); the content server is
	// GAME_DLC_SERVER where it is set.
	static void LegacyTitle()
	{
		string dlc = Environment.GetEnvironmentVariable("GAME_DLC_SERVER");
		if (!string.IsNullOrEmpty(dlc))
			DownloadContentsManager.GetSharedInstance().SetDLCServerAddress(new Dictionary<string, string> { { "DLC_DNS", dlc.TrimEnd('/') } });
		Build<TitleSceneController>("UI Root");
	}

	// The stage test tool: its Start, Up and Down buttons and the stage number label, set as its
	// scene sets them in the inspector (before its Start).
	static void StageTest()
	{
		Build<Component>(null);
		CreateStageTestScript tool = Add<CreateStageTestScript>("UI Root/StageTest");
		tool.start = Add<UISprite>("UI Root/StageTest/Button_Start");
		tool.Up = Add<UISprite>("UI Root/StageTest/Button_Up");
		tool.Down = Add<UISprite>("UI Root/StageTest/Button_Down");
		tool.StageNumLabel = Add<UILabel>("UI Root/StageTest/Label_StageNum");
	}

	// The phone's plug-in bridges live in the first scene and stay (DontDestroyOnLoad).
	public static void PlugIns()
	{
		Add<PlugInManager>("PlugInManager");
		Add<DrarolioPluginController>("DrarolioPluginController");
		NativeAndroidHandler.Instance.Init();
	}

	// The uGUI prologue: its controller's fields are the scene's buttons, page texts and book,
	// set before its Awake as the scene file would; Prev and Next also turn the book.
	static void Prologue()
	{
		Build<Component>(null);
		Button[] buttons = { Add<Button>("Canvas/Button_Prev"), Add<Button>("Canvas/Button_Next"), Add<Button>("Canvas/Button_Start"), Add<Button>("Canvas/Button_Skip") };
		Text[] pages = new Text[6];
		for (int i = 0; i < pages.Length; i++)
			pages[i] = Add<Text>("Canvas/Book/Page" + (i + 1) + "/Text");
		Book book = Add<Book>("Canvas/Book");
		buttons[0].onClick.AddListener(() => book.Turn(-2));
		buttons[1].onClick.AddListener(() => book.Turn(2));
		GameObject canvas = GameObject.Find("Canvas");
		canvas.SetActive(false);
		GlobalPrologueSceneManager prologue = canvas.AddComponent<GlobalPrologueSceneManager>();
		prologue._prevButton = buttons[0];
		prologue._nextButton = buttons[1];
		prologue._startButton = buttons[2];
		prologue._skipButton = buttons[3];
		prologue._pageTexts = pages;
		prologue._bookController = book;
		canvas.SetActive(true);
	}

	// Every scene of the game has the NGUI root with its camera, the tk2d camera, the effect
	// camera and the tk2d input manager; then the scene's controller.
	static void Build<T>(string path) where T : Component
	{
		Add<UIRoot>("UI Root");
		Add<UIPanel>("UI Root");
		Add<Camera>("UI Root/Camera");
		Add<UICamera>("UI Root/Camera");
		Add<Camera>("tk2dCamera");
		Add<tk2dCamera>("tk2dCamera");
		Add<Camera>("EffectCamera");
		Add<tk2dUIManager>("tk2dUIManager");
		if (path != null) Add<T>(path);
	}

	static T Add<T>(string path) where T : Component
	{
		int slash = path.IndexOf('/');
		GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
		Transform t = slash < 0 ? root.transform : root.transform.Find(path.Substring(slash + 1));
		T existing = t.gameObject.GetComponent<T>();
		return existing != null ? existing : t.gameObject.AddComponent<T>();
	}
}
