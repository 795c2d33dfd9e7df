// The start: plays the Unity player's part. Starts the web and socket server stand-ins on free
// loopback ports, points the game at them, loads the first scene and runs frames; then takes
// commands on standard input (see README).
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		var web = new WebServer();
		web.Start();
		var socket = new SocketServer(web);
		socket.Start();
		Environment.SetEnvironmentVariable("GAME_WEB_SERVER", "http://127.0.0.1:" + web.Port + "/");
		Environment.SetEnvironmentVariable("GAME_SOCKET_SERVER", "127.0.0.1:" + socket.Port);
		Environment.SetEnvironmentVariable("GAME_DLC_SERVER", web.BaseUrl);

		Scenes.Register();
		Driver.RealTime = true;
		Driver.LoadScene(Scenes.First);

		string line = Console.In.ReadLine();
		if (line == null)
		{
			// No commands: up to the title, or on a first run the prologue, which waits for the player.
			Driver.RunUntil(() => Application.loadedLevelName == "NewTitleScene" || Application.loadedLevelName == "3.Prologue_New", 30);
			Console.WriteLine("scene " + Application.loadedLevelName);
		}
		for (; line != null && !Driver.QuitRequested; line = Console.In.ReadLine())
		{
			if (!Run(line.Trim())) break;
		}
		socket.Stop();
		web.Stop();
		return 0;
	}

	static bool Run(string line)
	{
		if (line.Length == 0 || line.StartsWith("#")) return true;
		Console.WriteLine("> " + line);
		string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string rest = w.Length > 1 ? w[1].Trim() : "";
		switch (w[0])
		{
		case "wait":
			Driver.RunSeconds(Number(rest, 1));
			break;
		case "until":
			{
				int space = rest.LastIndexOf(' ');
				float max = space < 0 ? -1 : Number(rest.Substring(space + 1), -1);
				Until(max < 0 ? rest : rest.Substring(0, space), max < 0 ? 30 : max);
				break;
			}
		case "load":
			Driver.LoadScene(rest);
			Driver.Step(); // the scene's first frame: its Start runs
			Console.WriteLine("scene " + Application.loadedLevelName);
			break;
		case "click":
			if (!Driver.Click(rest)) Console.WriteLine("no clickable object at " + rest);
			Driver.Step();
			break;
		case "drag":
			{
				string[] a = rest.Split(' ');
				if (a.Length < 3 || !Driver.Drag(string.Join(" ", a, 0, a.Length - 2), Number(a[a.Length - 2], 0), Number(a[a.Length - 1], 0)))
					Console.WriteLine("no draggable object at " + rest);
				break;
			}
		case "back":
			Driver.Back();
			break;
		case "tree":
			Console.Write(Driver.Tree(rest.Length > 0 ? rest : null));
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine("unknown command: " + w[0]);
			break;
		}
		return true;
	}

	static void Until(string scene, float max)
	{
		bool reached = Driver.RunUntil(() => Application.loadedLevelName == scene, max);
		if (reached) Driver.Step(); // the scene's first frame: its Start runs
		Console.WriteLine(reached ? "scene " + scene : "scene " + scene + " not reached; now " + Application.loadedLevelName);
	}

	static float Number(string s, float fallback)
	{
		float f;
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : fallback;
	}
}
