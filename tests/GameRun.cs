using System;
using System.IO;
using UnityEngine;
using Xunit;

// Starts the game as the host does: both server stand-ins once a run (ServerConfig reads its
// settings once), a data folder of the test run's own, and the host's scene table.
public static class GameRun
{
	public static readonly WebServer Web;
	public static readonly SocketServer Socket;
	public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	static GameRun()
	{
		(Web, Socket) = WebServer.StartBoth();
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
	}

	// A new start: nothing left of the last test's objects, saves or settings; the first scene's
	// plug-in bridges are up, as after the logo.
	public static void Fresh()
	{
		Driver.Reset();
		if (Directory.Exists(DataDir)) Directory.Delete(DataDir, true);
		Directory.CreateDirectory(DataDir);
		Scenes.Register();
		Scenes.PlugIns();
		DefineManager.Instance().Init(); // its defaults, as on a process's first use
		// The sound table of a new start: Reset took the AudioManager whose music list it filled.
		typeof(UISoundManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
	}

	// A player signed in through the title's Facebook button as externId: Authorized, then the
	// loading scene's GetUserInfo and the rest, on to the map.
	public static void SignInToTheMap(string externId)
	{
		Fresh();
		Driver.LoadScene(Scenes.First);
		Driver.RunSeconds(0.1f);
		Driver.LoadScene("NewTitleScene");
		Driver.RunSeconds(0.5f);
		SignInFromTheTitle(externId);
		Driver.RunSeconds(0.2f);
	}

	// On the title, the Facebook button signs externId in and the map loads.
	public static void SignInFromTheTitle(string externId)
	{
		Environment.SetEnvironmentVariable("GAME_FB_USER_ID", externId);
		try
		{
			Assert.True(Driver.Click("UI Root/Camera/FaceBook"));
			Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "NewMapScene", 20));
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_FB_USER_ID", null);
		}
	}

	// The first scene makes the phone's bridges; then a guest plays from the title to the map.
	public static void GuestOnTheMap(Action inFirstScene = null)
	{
		Fresh();
		Driver.LoadScene(Scenes.First);
		if (inFirstScene != null) inFirstScene();
		Driver.Step();
		Driver.Step();
		Driver.Step();
		Driver.LoadScene("NewTitleScene");
		Driver.Step();
		Assert.True(Driver.Click("UI Root/Camera/GamePlay"));
		Assert.True(Driver.RunUntil(() => Application.loadedLevelName == "NewMapScene", 20));
		Driver.Step();
	}
}
