// The start: plays the Unity player's part. Starts the web and socket server stand-ins on free
// loopback ports (unless both settings name servers already), points the game at them, loads the
// first scene and runs frames; then takes commands on standard input (see README).
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		// With both settings given (a second player's host), the game uses those servers and no stand-in starts.
		WebServer web = null;
		SocketServer socket = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_WEB_SERVER")) || string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SOCKET_SERVER")))
		{
			(web, socket) = WebServer.StartBoth();
			Console.WriteLine("servers GAME_WEB_SERVER=" + web.BaseUrl + " GAME_SOCKET_SERVER=127.0.0.1:" + socket.Port + " GAME_DLC_SERVER=" + web.BaseUrl);
		}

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
		if (socket != null) socket.Stop();
		if (web != null) web.Stop();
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
				string path = a.Length < 3 ? "" : string.Join(" ", a, 0, a.Length - 2);
				CardController card = BoardCard(path);
				if (a.Length < 3 || !(card != null ? Driver.Drag(card.gameObject, Number(a[a.Length - 2], 0), Number(a[a.Length - 1], 0)) : Driver.Drag(path, Number(a[a.Length - 2], 0), Number(a[a.Length - 1], 0))))
					Console.WriteLine("no draggable object at " + rest);
				break;
			}
		case "back":
			Driver.Back();
			break;
		case "tree":
			Console.Write(rest == "CardBoard" && GameCardManager.Instance != null ? Board() : Driver.Tree(rest.Length > 0 ? rest : null));
			break;
		case "quit":
			return false;
		default:
			Console.WriteLine("unknown command: " + w[0]);
			break;
		}
		return true;
	}

	// A card object keeps the name it got when made; CardBoard/CardX_Y means the card that stands at
	// cell (X,Y) now in the game's own card array.
	static CardController BoardCard(string path)
	{
		var m = System.Text.RegularExpressions.Regex.Match(path, @"^CardBoard/Card(\d+)_(\d+)$");
		var board = GameCardManager.Instance != null ? GameCardManager.Instance._cardArray : null;
		if (!m.Success || board == null) return null;
		int x = int.Parse(m.Groups[1].Value), y = int.Parse(m.Groups[2].Value);
		return x < board.GetLength(0) && y < board.GetLength(1) ? board[x, y] : null;
	}

	// Each cell of the game's card array: the card object there, its type and level.
	static string Board()
	{
		var board = GameCardManager.Instance._cardArray;
		var sb = new System.Text.StringBuilder("CardBoard\n");
		for (int y = 0; board != null && y < board.GetLength(1); y++)
			for (int x = 0; x < board.GetLength(0); x++)
				if (board[x, y] != null)
					sb.Append("  cell ").Append(x).Append(',').Append(y).Append(' ').Append(board[x, y].name).Append(' ').Append(board[x, y].GetCardType()).Append(" level ").Append(board[x, y].GetCardLevel()).Append(board[x, y].GetIsLive() ? "" : " [cleared]").Append('\n');
		return sb.ToString();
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
