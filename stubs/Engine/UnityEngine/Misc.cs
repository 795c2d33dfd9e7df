// Stands in for Unity's engine: the built-in components (Camera, Animation, Animator, audio, colliders, particles, renderers), GUI and the attributes; they keep the state set and show nothing.
using System;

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

		/// <summary>
		/// Always 0 here, whereas Unity gives the clip's length in seconds.
		/// </summary>
		public float length { get { return 0f; } }
	}

	public class Animation : Behaviour
	{
		public AnimationState this[string name] { get { return new AnimationState(); } }

		public void AddClip(AnimationClip clip, string newName) { }

		/// <summary>
		/// Both overloads report success with no clip present, while Unity returns false when there
		/// is nothing to play.
		/// </summary>
		public bool Play() { return true; }

		public bool Play(string animation) { return true; }

		public void Stop(string name) { }
	}

	public class Animator : Behaviour
	{
		public void Play(string stateName) { }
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

		/// <summary>
		/// isPlaying stays true until Pause or Stop, even for a clip that does not loop, whereas in
		/// Unity it turns false once the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }

		public void Pause() { isPlaying = false; }

		public void Stop() { isPlaying = false; }

		public void PlayOneShot(AudioClip clip) { }
	}

	public class BoxCollider : Component
	{
		public bool isTrigger { get; set; }

		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;
	}

	public class ParticleSystem : Component
	{
		public void Play() { }

		public void Stop() { }
	}

	public class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";

		public int sortingOrder { get; set; }
	}

	// Nothing is drawn: a button is pressed only by the host (Driver.Click("GUI:title")), for one OnGUI pass.
	public static class GUI
	{
		internal static string pressed;
		internal static bool answered;

		public static bool Button(Rect position, string text)
		{
			if (pressed == null || text != pressed) return false;
			answered = true;
			return true;
		}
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
