// Stands in for Unity's engine: Application (scene loading through the Driver's scene table), Time, Input, Screen, SystemInfo, Debug, Handheld.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static void LoadLevel(string name) { Driver.RequestLoad(name); }

		public static void LoadLevel(int index) { Driver.RequestLoad(Driver.SceneName(index)); }

		public static void LoadLevelAsync(string levelName) { Driver.RequestLoad(levelName); }

		/// <summary>
		/// Only logged here, while Unity opens the URL.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit()
		{
			Driver.QuitRequested = true;
			foreach (MonoBehaviour mb in Driver.behaviours.ToArray())
				if (!mb.destroyed && mb.awoken) Lifecycle.Call(mb, Lifecycle.For(mb.GetType()).OnApplicationQuit);
		}

		public static int loadedLevel { get; internal set; }

		public static string loadedLevelName { get; internal set; } = "";

		// GAME_DATA_DIR, default ./userdata.
		public static string persistentDataPath
		{
			get
			{
				// Unlike Unity's platform-chosen folder, this path is resolved against the working
				// directory and created on every read.
				string dir = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "userdata");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		/// <summary>
		/// Ignored here, unlike Unity, because frames always advance by Driver.FrameStep.
		/// </summary>
		public static int targetFrameRate { get; set; }
	}

	// A fixed step per frame; deltaTime and time follow timeScale.
	public static class Time
	{
		internal static double t, real;
		internal static int frames;
		static float _timeScale = 1f;

		public static float deltaTime { get { return Driver.FrameStep * _timeScale; } }

		public static float time { get { return (float)t; } }

		public static float timeScale { get { return _timeScale; } set { _timeScale = value; } }

		/// <summary>
		/// Unity reports wall-clock time, but here it grows by FrameStep per frame, even when
		/// Driver.RealTime paces frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)real; } }

		internal static void Advance()
		{
			frames++;
			t += Driver.FrameStep * _timeScale;
			real += Driver.FrameStep;
		}

		internal static void Reset()
		{
			t = real = 0;
			frames = 0;
			_timeScale = 1f;
		}
	}

	public enum KeyCode
	{
		Escape = 27,
	}

	// Set by the Driver for one frame.
	public static class Input
	{
		internal static Vector3 pointer;
		internal static bool down, up;
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return pointer; } }

		/// <summary>
		/// Only button 0 is ever down here, while Unity also reports other buttons.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return button == 0 && down; }

		public static bool GetMouseButtonUp(int button) { return button == 0 && up; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		public static bool anyKeyDown { get { return keysDown.Count > 0 || down; } }

		internal static void EndFrame()
		{
			down = up = false;
			keysDown.Clear();
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed size here, while Unity reports the real screen.
		/// </summary>
		public static int width { get { return 640; } }

		public static int height { get { return 1136; } }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}

		public static string deviceModel { get { return "Engine stand-in"; } }

		public static string deviceName { get { return Environment.MachineName; } }

		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}

	// Prints to the console so that runs can be read.
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(Text(message)); }

		public static void LogWarning(object message) { Console.WriteLine("Warning: " + Text(message)); }

		public static void LogError(object message) { Console.WriteLine("Error: " + Text(message)); }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}

	public enum FullScreenMovieControlMode
	{
		Hidden,
	}

	// No movie is shown here.
	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("Handheld.PlayFullScreenMovie: " + path);
			return false;
		}
	}
}
