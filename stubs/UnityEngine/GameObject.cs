// Stand-in for Unity's GameObject: a named, tagged, layered holder of components with a place in the
// transform hierarchy, that can be switched on and off.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform xf;
		bool selfActive = true;
		internal bool isAsset;           // a loaded prefab: not in the scene, gets no messages
		internal bool blank;             // a prefab or wired object with no data: GetComponent<T> adds a T
		internal bool dontDestroyOnLoad;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			xf = new Transform();
			xf.Attach(this);
			components.Add(xf);
			Engine.Register(this);
		}
		internal GameObject(string name, bool asset) : this(name) { isAsset = asset; }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return xf; } }

		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy
		{
			get
			{
				if (!selfActive || destroyed) return false;
				Transform p = xf.parent;
				return p == null ? !isAsset : p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (value == selfActive) return;
			bool was = activeInHierarchy;
			selfActive = value;
			Engine.ActiveChanged(this, was);
		}

		public Component AddComponent(Type type) { return Engine.AddComponent(this, type, 0, false); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		internal Component Find(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public Component GetComponent(Type type)
		{
			Component c = Find(type);
			if (c == null && blank && !destroyed) c = Engine.AddToBlank(this, type);
			return c;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>()
		{
			List<T> l = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T t) l.Add(t);
			return l.ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			Component c = FindInChildren(type);
			if (c == null && blank && !destroyed) c = Engine.AddToBlank(this, type);
			return c;
		}
		// Depth first over the active objects (a prefab's objects count as active).
		Component FindInChildren(Type type)
		{
			if (!activeInHierarchy && !(selfActive && xf.root.gameObject.isAsset)) return null;
			Component c = Find(type);
			if (c != null) return c;
			foreach (Transform ch in xf.children)
			{
				c = ch.gameObject.FindInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			if (!includeInactive) return GetComponentInChildren<T>();
			T[] all = GetComponentsInChildren<T>(true);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); Collect(includeInactive, l); return l.ToArray(); }
		void Collect<T>(bool includeInactive, List<T> results)
		{
			if (!includeInactive && !selfActive) return;
			foreach (Component c in components) if (!c.destroyed && c is T t) results.Add(t);
			foreach (Transform ch in xf.children) ch.gameObject.Collect(includeInactive, results);
		}
	}
}
