// Stands in for Unity's engine: Resources.Load over the data files in the Resources folder, and the asset types (missing art is a blank placeholder; a prefab's own children come from its layout file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		// <output>/Resources, or GAME_RESOURCES_DIR.
		static string Dir
		{
			get { return Environment.GetEnvironmentVariable("GAME_RESOURCES_DIR") ?? Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}

		// A data file (any extension but .prefab) gives a TextAsset; a sound path an AudioClip; an animation clip
		// path an AnimationClip; anything else a blank prefab named after the path's last part, with the
		// children that its layout file (<path>.prefab, one child path a line, "PATH:Component" with a game
		// component on it) lists.
		public static Object Load(string path)
		{
			Object o;
			if (cache.TryGetValue(path, out o) && o != null) return o;
			string last = path.Substring(path.LastIndexOf('/') + 1);
			string file = FindFile(path);
			bool layout = file != null && file.EndsWith(".prefab");
			if (path.StartsWith("Sounds/")) o = new AudioClip();
			else if (file != null && !layout) o = new TextAsset(File.ReadAllBytes(file));
			else if (last.StartsWith("Anim_")) o = new AnimationClip();
			else
			{
				GameObject prefab = GameObject.Placeholder(last, null, true);
				if (layout) foreach (string line in File.ReadAllLines(file))
				{
					string[] row = line.Split(':');
					Transform child = prefab.transform.Find(row[0]);
					if (row.Length > 1) child.gameObject.AddComponent(Type.GetType(row[1] + ", Game", true));
				}
				o = prefab;
			}
			o.name = last;
			cache[path] = o;
			return o;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(Dir, path);
			string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (!f.EndsWith(".meta") && (Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name)) return f;
			return null;
		}

		internal static void Clear() { cache.Clear(); }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		internal TextAsset(byte[] bytes) { _bytes = bytes; }

		public string text
		{
			get
			{
				using (StreamReader r = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true))
					return r.ReadToEnd();
			}
		}

		public override string ToString() { return text; }
	}

	public class AudioClip : Object
	{
	}

	public class AnimationClip : Object
	{
	}

	public class Texture : Object
	{
	}

	public enum TextureFormat
	{
		RGB24,
	}

	// Blank: no pixels are kept.
	public class Texture2D : Texture
	{
		internal Texture2D() { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		public void Apply() { }
	}

	public class Material : Object
	{
		public void SetTexture(string name, Texture value) { }
	}

	// No bundles are built here: a named asset is a blank prefab.
	public class AssetBundle : Object
	{
		public Object LoadAsset(string name) { return GameObject.Placeholder(name, null, true); }

		public Object[] LoadAllAssets() { return new Object[0]; }

		public void Unload(bool unloadAllLoadedObjects) { }
	}
}
