// Stands in for Unity's engine: Component, Behaviour, MonoBehaviour and the lifecycle messages Unity sends by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }

		public Transform transform { get { return go != null ? go.transform : null; } }

		public override string name
		{
			get { return go != null ? go.name : base.name; }
			set { if (go != null) go.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return go != null ? go.GetComponent<T>() : default(T); }

		public T GetComponentInChildren<T>() { return go != null ? go.GetComponentInChildren<T>() : default(T); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				Lifecycle.Update(this);
			}
		}

		internal void SetEnabledQuiet(bool value) { _enabled = value; }
	}

	public class MonoBehaviour : Behaviour
	{
		// awoken: Awake ran; live: enabled on an active object (gets Update); started: Start ran.
		internal bool awoken, live, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (go == null || !go.activeInHierarchy || destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine(this, routine);
			Coroutine.running.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Coroutine.running)
				if (c.owner == this && c.routine == routine) c.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Coroutine.running)
				if (c.owner == this) c.done = true;
		}

		public static void print(object message) { Debug.Log(message); }
	}

	// Finds the private message methods (Awake, Start, Update...) by reflection, base classes included.
	internal static class Lifecycle
	{
		internal sealed class Messages
		{
			public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnGUI, OnDestroy, OnApplicationQuit;
		}

		static readonly Dictionary<Type, Messages> cache = new Dictionary<Type, Messages>();

		internal static Messages For(Type type)
		{
			Messages m;
			if (cache.TryGetValue(type, out m)) return m;
			m = new Messages();
			foreach (FieldInfo f in typeof(Messages).GetFields())
				f.SetValue(m, Lookup(type, f.Name));
			cache[type] = m;
			return m;
		}

		static MethodInfo Lookup(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (mi != null) return mi;
			}
			return null;
		}

		// Runs a message as Unity does: an exception is logged and the frame goes on; an IEnumerator Start runs as a coroutine.
		internal static void Call(MonoBehaviour mb, MethodInfo m)
		{
			if (m == null) return;
			try
			{
				IEnumerator routine = m.Invoke(mb, null) as IEnumerator;
				if (routine != null) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException.ToString());
			}
		}

		// Brings one component's Awake and live flag up to date with its object's state.
		internal static void Update(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || mb.destroyed || mb.go == null || mb.go.asset) return;
			Messages m = For(mb.GetType());
			bool active = mb.go.activeInHierarchy;
			if (active && !mb.awoken)
			{
				mb.awoken = true;
				Call(mb, m.Awake);
				if (mb.destroyed || mb.go == null) return;
				active = mb.go.activeInHierarchy;
			}
			mb.live = active && mb.enabled && mb.awoken;
			if (!active) Coroutine.StopAll(mb);
		}

		internal static void Refresh(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Component c in g.components.ToArray()) Update(c);
			foreach (Transform child in g.transform.children.ToArray()) Refresh(child.gameObject);
		}

		// Destroys now (Unity does this at the end of the frame): OnDestroy, detached, == null.
		internal static void DestroyNow(Object o)
		{
			if (o == null) return;
			GameObject g = o as GameObject;
			if (g != null)
			{
				foreach (Transform child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyNow(c);
				g.transform.Detach();
				g.transform.destroyed = true;
				g.destroyed = true;
				return;
			}
			Component comp = o as Component;
			if (comp is Transform) return;
			MonoBehaviour mb = comp as MonoBehaviour;
			if (mb != null)
			{
				if (mb.awoken) Call(mb, For(mb.GetType()).OnDestroy);
				Coroutine.StopAll(mb);
			}
			if (comp != null && comp.go != null) comp.go.components.Remove(comp);
			o.destroyed = true;
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running routine and what it waits for; the Driver resumes it each frame.
	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly List<Coroutine> running = new List<Coroutine>();

		internal readonly MonoBehaviour owner;
		internal readonly IEnumerator routine;
		internal bool done, endOfFrame;
		object waitFor;
		int startFrame;
		double resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			this.routine = routine;
		}

		internal void Advance()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				more = false;
			}
			if (!more || done) { done = true; return; }
			object y = routine.Current;
			startFrame = Time.frames;
			endOfFrame = y is WaitForEndOfFrame;
			waitFor = y;
			if (y is WaitForSeconds) resumeAt = Time.t + ((WaitForSeconds)y).seconds;
			IEnumerator nested = y as IEnumerator;
			if (nested != null) waitFor = owner.StartCoroutine(nested);
		}

		internal bool Ready()
		{
			if (waitFor is Coroutine) return ((Coroutine)waitFor).done;
			if (waitFor is WWW) return ((WWW)waitFor).isDone;
			if (Time.frames <= startFrame) return false;
			if (waitFor is WaitForSeconds) return Time.t >= resumeAt;
			return true;
		}

		// Resumes every routine whose wait is over (the end-of-frame ones only in that phase); one that
		// waits for a nested routine goes on in the same frame as that routine ends.
		internal static void Run(bool endPhase)
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool resumed = false;
				foreach (Coroutine c in running.ToArray())
				{
					if (c.done || c.endOfFrame != endPhase) continue;
					if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { c.done = true; continue; }
					if (pass > 0 && !(c.waitFor is Coroutine)) continue;
					if (endPhase || c.Ready()) { c.Advance(); resumed = true; }
				}
				if (!resumed || endPhase) break;
			}
			running.RemoveAll(c => c.done);
		}

		internal static void StopAll(MonoBehaviour mb)
		{
			foreach (Coroutine c in running)
				if (c.owner == mb) c.done = true;
		}
	}
}
