using System;
using System.IO;
using UnityEngine;

// Starts the game as the host does: both server stand-ins once a run (ServerConfig reads its
// settings once), a data folder of the test run's own, and the host's scene table.
public static class GameRun
{
	public static readonly WebServer Web;
	public static readonly SocketServer Socket;
	public static readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

	static GameRun()
	{
		Web = new WebServer();
		Web.Start();
		Socket = new SocketServer(Web);
		Socket.Start();
		Environment.SetEnvironmentVariable("GAME_WEB_SERVER", "http://127.0.0.1:" + Web.Port + "/");
		Environment.SetEnvironmentVariable("GAME_SOCKET_SERVER", "127.0.0.1:" + Socket.Port);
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
}
