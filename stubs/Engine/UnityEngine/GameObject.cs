// Stands in for Unity's engine: UnityEngine.GameObject, its components and scene lookups (missing scene content becomes blank placeholders).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		readonly Transform _transform;
		bool _activeSelf = true;
		// placeholder: stands for scene or prefab content that is not here; asset: a prefab, outside the scene.
		internal bool placeholder, asset, dontDestroy;

		public int layer { get; set; }

		public GameObject() : this("New Game Object", false) { }

		public GameObject(string name) : this(name, false) { }

		internal GameObject(string name, bool asset)
		{
			this.name = name;
			this.asset = asset;
			_transform = new Transform();
			Attach(_transform);
			if (!asset) Driver.live.Add(this);
		}

		internal static GameObject Placeholder(string name, Transform parent, bool asset)
		{
			GameObject go = new GameObject(name, asset);
			go.placeholder = true;
			if (parent != null) go.transform.AttachQuiet(parent);
			Lifecycle.Refresh(go);
			return go;
		}

		public Transform transform { get { return _transform; } }

		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = _transform; t != null; t = t.parent)
					if (!t.gameObject._activeSelf) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value) return;
			_activeSelf = value;
			Lifecycle.Refresh(this);
		}

		internal void SetActiveQuiet(bool value) { _activeSelf = value; }

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
			if (!asset && c is MonoBehaviour) Driver.behaviours.Add((MonoBehaviour)c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return _transform;
			foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (r.requiredType != null && Find(r.requiredType) == null) AddComponent(r.requiredType);
			Component c;
			try { c = (Component)Activator.CreateInstance(componentType, true); }
			catch (System.Reflection.TargetInvocationException e) { throw e.InnerException; }
			Attach(c);
			Lifecycle.Update(c);
			return c;
		}

		Component Find(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}

		// The component of type T that the object has, or null; adds nothing.
		internal T Existing<T>()
		{
			foreach (Component c in components)
				if (c is T) return (T)(object)c;
			return default(T);
		}

		// On placeholders only, a missing concrete component is added, as the prefab would have held it.
		public T GetComponent<T>()
		{
			T found = Existing<T>();
			return found != null ? found : Missing<T>(this);
		}

		static T Missing<T>(GameObject owner)
		{
			Type t = typeof(T);
			if (owner.placeholder && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
				return (T)(object)owner.AddComponent(t);
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T[] found = GetComponentsInChildren<T>();
			return found.Length > 0 ? found[0] : Missing<T>(this);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			if (activeInHierarchy) Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject g, List<T> list)
		{
			foreach (Component c in g.components)
				if (c is T) list.Add((T)(object)c);
			foreach (Transform child in g.transform.children)
				if (child.gameObject._activeSelf) Collect(child.gameObject, list);
		}

		// A name with '/' is a path from a root; a plain name is any active object of that name.
		// A missing one is made as a blank placeholder (scenes are not here).
		public static GameObject Find(string name)
		{
			string[] parts = name.Split('/');
			if (parts.Length > 1)
			{
				GameObject root = null;
				foreach (GameObject g in Driver.Roots())
					if (g.name == parts[0] && g.activeInHierarchy) { root = g; break; }
				if (root == null) root = Placeholder(parts[0], null, false);
				return root.transform.Find(name.Substring(parts[0].Length + 1)).gameObject;
			}
			foreach (GameObject g in Driver.live)
				if (!g.destroyed && g.name == name && g.activeInHierarchy) return g;
			return Placeholder(name, null, false);
		}
	}
}
