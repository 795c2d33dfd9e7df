// Stands in for the Unity player's frame loop: the Driver that the host and the tests use (frame step, scene table, input, lookups).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Driver
	{
		public const float FrameStep = 1f / 30f;

		public static bool QuitRequested;

		// Every scene object (not prefabs), in creation order; destroyed ones are pruned after each frame.
		internal static readonly List<GameObject> live = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Object> destroyQueue = new List<Object>();

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly List<string> sceneOrder = new List<string>();
		static string pendingLoad;

		#region scenes

		public static void RegisterScene(string name, Action build)
		{
			if (!scenes.ContainsKey(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : "#" + index;
		}

		// Application.LoadLevel: done at the end of the frame.
		internal static void RequestLoad(string name) { pendingLoad = name; }

		// Destroys every object not kept by DontDestroyOnLoad, then builds the scene from the table.
		public static void LoadScene(string name)
		{
			Action build;
			if (name == null || !scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered.");
				return;
			}
			foreach (GameObject g in live.ToArray())
				if (!g.destroyed && g.transform.parent == null && !g.dontDestroy) Lifecycle.DestroyNow(g);
			Application.loadedLevelName = name;
			Application.loadedLevel = sceneOrder.IndexOf(name);
			build();
		}

		#endregion

		#region frames

		// One frame: Start of new components, FixedUpdate, Update, coroutines, LateUpdate, OnGUI,
		// end-of-frame coroutines, then deferred Destroy and a pending scene load.
		// Frames at the pace of the clock on the wall, as a player's device runs them (the host: the
		// socket server answers in real time).
		public static bool RealTime;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		public static void Step()
		{
			WWW.WaitPending();
			if (RealTime)
			{
				int left = (int)(FrameStep * 1000 - clock.ElapsedMilliseconds);
				if (left > 0) System.Threading.Thread.Sleep(left);
				clock.Restart();
			}
			Time.Advance();
			MonoBehaviour[] all = behaviours.ToArray();
			foreach (MonoBehaviour mb in all)
				if (mb.live && !mb.started && !mb.destroyed)
				{
					mb.started = true;
					Lifecycle.Call(mb, Lifecycle.For(mb.GetType()).Start);
				}
			Send(all, m => m.FixedUpdate);
			Send(all, m => m.Update);
			Coroutine.Run(false);
			Send(all, m => m.LateUpdate);
			Send(all, m => m.OnGUI);
			Coroutine.Run(true);
			while (destroyQueue.Count > 0)
			{
				Object[] queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) Lifecycle.DestroyNow(o);
			}
			if (pendingLoad != null)
			{
				string name = pendingLoad;
				pendingLoad = null;
				LoadScene(name);
			}
			Input.EndFrame();
			live.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
		}

		static void Send(MonoBehaviour[] all, Func<Lifecycle.Messages, System.Reflection.MethodInfo> pick)
		{
			foreach (MonoBehaviour mb in all)
				if (mb.live && mb.started && !mb.destroyed) Lifecycle.Call(mb, pick(Lifecycle.For(mb.GetType())));
		}

		public static void RunSeconds(float s) { RunUntil(() => false, s); }

		// Steps until done() holds or maxSeconds of frame time have passed; tells whether it held.
		public static bool RunUntil(Func<bool> done, float maxSeconds)
		{
			int frames = (int)Math.Ceiling(maxSeconds / FrameStep - 1e-3);
			for (int i = 0; i < frames && !QuitRequested; i++)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		// For tests: destroys everything, clears the scene table, time, input, Random and loaded resources.
		public static void Reset()
		{
			foreach (GameObject g in live.ToArray())
				if (!g.destroyed && g.transform.parent == null) Lifecycle.DestroyNow(g);
			live.Clear();
			behaviours.Clear();
			destroyQueue.Clear();
			Coroutine.running.Clear();
			scenes.Clear();
			sceneOrder.Clear();
			pendingLoad = null;
			Time.Reset();
			Input.EndFrame();
			Input.pointer = Vector3.zero;
			Random.seed = 0;
			Resources.Clear();
			PlayerPrefs.Unload();
			QuitRequested = false;
			RealTime = false;
			Application.loadedLevelName = "";
			Application.loadedLevel = 0;
		}

		#endregion

		#region lookups and input

		public static List<GameObject> Roots()
		{
			return live.FindAll(g => !g.destroyed && g.transform.parent == null);
		}

		// The existing object at a '/' path from a root, or null; creates nothing.
		public static GameObject FindPath(string path)
		{
			string[] parts = path.Split('/');
			Transform t = null;
			foreach (GameObject g in Roots())
				if (g.name == parts[0]) { t = g.transform; break; }
			for (int i = 1; i < parts.Length && t != null; i++)
				if (parts[i].Length > 0) t = t.Child(parts[i]);
			return t != null ? t.gameObject : null;
		}

		// Input for the next frame only (the position stays).
		public static void SetPointer(Vector3 pos, bool down, bool up)
		{
			Input.pointer = pos;
			Input.down = down;
			Input.up = up;
		}

		public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }

		#endregion
	}
}
