// Stands in for Unity's engine: the built-in components (Camera, Animation, Animator, audio, colliders, particles, renderers), GUI and the attributes; they keep the state set and show nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Screen and world coordinates are the same here.
	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;

		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Vector3 WorldToScreenPoint(Vector3 position) { return position; }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }

		// The first enabled camera on an active object.
		public static Camera main
		{
			get
			{
				foreach (GameObject g in Driver.live)
				{
					if (g.destroyed || !g.activeInHierarchy) continue;
					foreach (Component c in g.components)
						if (c is Camera && ((Camera)c).enabled) return (Camera)c;
				}
				return null;
			}
		}
	}

	public class AnimationState
	{
		public float time { get; set; }

		public float length { get { return 0f; } }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		internal string playing;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
				return s;
			}
		}

		public void AddClip(AnimationClip clip, string newName) { AnimationState s = this[newName]; }

		public bool Play() { playing = ""; return true; }

		public bool Play(string animation) { playing = animation; this[animation].time = 0f; return true; }

		public void Stop(string name) { if (playing == name) playing = null; }
	}

	public class Animator : Behaviour
	{
		internal string state;

		public void Play(string stateName) { state = stateName; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float spatialBlend { get; set; }
		public float dopplerLevel { get; set; } = 1f;
		public float minDistance { get; set; } = 1f;
		public bool ignoreListenerPause { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }

		public void Pause() { isPlaying = false; }

		public void Stop() { isPlaying = false; }

		public void PlayOneShot(AudioClip clip) { }
	}

	public class Collider : Component
	{
		public bool isTrigger { get; set; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;
	}

	public class ParticleSystem : Component
	{
		internal bool playing;

		public void Play() { playing = true; }

		public void Stop() { playing = false; }
	}

	public class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";

		public int sortingOrder { get; set; }
	}

	// Nothing is drawn, so no button is ever pressed.
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public enum SystemLanguage
	{
		ChineseTraditional,
		English,
		French,
		German,
		Japanese,
		Korean,
		Portuguese,
		Russian,
		Spanish,
		Thai,
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type requiredType;

		public RequireComponent(Type requiredComponent) { requiredType = requiredComponent; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
