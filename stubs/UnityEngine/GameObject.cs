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
		public bool isStatic { get; set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			xf = new Transform();
			xf.Attach(this);
			components.Add(xf);
			Engine.Register(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool asset) : this(name) { isAsset = asset; }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return xf; } }

		public bool activeSelf { get { return selfActive; } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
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

		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			go.AddComponent<BoxCollider>();
			return go;
		}

		// ---- components ----
		public Component AddComponent(Type type) { return Engine.AddComponent(this, type, 0, false); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = asm.GetType(className);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return AddComponent(t);
			}
			return null;
		}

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
		public Component GetComponent(string type)
		{
			foreach (Component c in components) if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> l = new List<Component>();
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) l.Add(c);
			return l.ToArray();
		}
		public T[] GetComponents<T>() { List<T> l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in components) if (!c.destroyed && c is T t) results.Add(t);
		}

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component c = FindInChildren(type, includeInactive);
			if (c == null && blank && !destroyed) c = Engine.AddToBlank(this, type);
			return c;
		}
		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !isAssetTree) return null;
			Component c = Find(type);
			if (c != null) return c;
			foreach (Transform ch in xf.children)
			{
				if (!includeInactive && !ch.gameObject.activeSelf) continue;
				c = ch.gameObject.FindInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		bool isAssetTree { get { return xf.root.gameObject.isAsset && selfActive; } }
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { List<T> l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			if (!includeInactive && !selfActive) return;
			foreach (Component c in components) if (!c.destroyed && c is T t) results.Add(t);
			foreach (Transform ch in xf.children) ch.gameObject.GetComponentsInChildren(includeInactive, results);
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> l = new List<Component>();
			GetComponentsInChildren(includeInactive, l);
			return l.FindAll(c => type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = xf; t != null; t = t.parent)
			{
				Component c = t.gameObject.Find(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> l = new List<T>();
			for (Transform t = xf; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeSelf)
					foreach (Component c in t.gameObject.components) if (!c.destroyed && c is T x) l.Add(x);
			return l.ToArray();
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && Engine.CallMessage(mb, methodName, value == null ? null : new object[] { value }, true)) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = xf; t != null; t = t.parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform ch in xf.children.ToArray()) ch.gameObject.BroadcastMessage(methodName, parameter, options);
		}
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

		// ---- finding ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Engine.LiveObjects())
					if (go.xf.parent == null && go.activeInHierarchy && go.name == parts[0])
					{
						Transform t = go.xf.Find(parts[1]);
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			foreach (GameObject go in Engine.LiveObjects())
				if (go.activeInHierarchy && go.name == name) return go;
			return null;
		}
		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.LiveObjects()) if (go.activeInHierarchy && go.tag == tag) return go;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject go in Engine.LiveObjects()) if (go.activeInHierarchy && go.tag == tag) l.Add(go);
			return l.ToArray();
		}
	}
}
