// Stand-in for the Unity player loop. Engine is the one stand-in-only class: the host and the tests use it
// to run frames, send taps and key presses, pause and quit. It also keeps the live objects, calls the
// messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy...), steps the coroutines and
// Invoke calls, instantiates, destroys, and wires serialized fields (DESIGN.md, "Scene and prefab data do
// not exist").
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		// ---- what the host and the tests use ----

		/// <summary>Set by Application.Quit(): the host should stop.</summary>
		public static bool quitRequested;
		/// <summary>Counts the resets: what was started before one (a request in flight) belongs to a program that has ended.</summary>
		public static int run { get; private set; }
		/// <summary>Every address passed to Application.OpenURL.</summary>
		public static readonly List<string> openedUrls = new List<string>();
		/// <summary>Scene names by build index, for SceneManager.LoadScene(int).</summary>
		public static List<string> sceneNames = new List<string> { "LoadingScene", "PlayScene" };
		/// <summary>Raised after SceneManager.LoadScene has cleared the old scene: the host creates the new scene's objects.</summary>
		public static event Action<string> sceneLoaded;
		/// <summary>Raised once a frame after the Update messages (for other stand-ins that run on frames).</summary>
		public static event Action frameUpdate;

		public static void Frames(int n, float deltaTime = 1f / 60f) { for (int i = 0; i < n; i++) Frame(deltaTime); }

		public static void Frame(float deltaTime = 1f / 60f)
		{
			// after Application.Quit the player runs no more frames
			if (quitRequested) return;
			Time.Advance(deltaTime);
			Input.BeginFrame();

			phase++;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (Runs(mb) && !mb.started)
				{
					mb.started = true;
					object r = Call(mb, "Start", null);
					if (r is IEnumerator e && Runs(mb)) StartCoroutine(mb, e, "Start");
				}

			Physics.Step();

			phase++;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Runs(mb)) Call(mb, "Update", null);

			try { frameUpdate?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }

			RunInvokes();
			RunCoroutines(false);

			phase++;
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.started && Runs(mb)) Call(mb, "LateUpdate", null);

			RunCoroutines(true);
			RunDestroys();
			if (pendingScene != null) LoadPendingScene();
		}

		/// <summary>A touch at a screen position: Began on the next frame, Ended the frame after (also mouse button 0).</summary>
		public static void Tap(Vector2 screenPos) { Input.QueueTap(screenPos); }
		/// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.QueueKey(key); }

		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.owner.activeInHierarchy) Call(mb, "OnApplicationPause", new object[] { paused });
		}

		public static void Quit()
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (!mb.destroyed && mb.owner.activeInHierarchy) Call(mb, "OnApplicationQuit", null);
		}

		/// <summary>Destroys every object and resets time, input, PlayerPrefs cache and the log (for tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.xf.parent == null) DestroyNow(go);
			// what an OnDestroy made meanwhile (a singleton asked for after it was gone) goes too, without messages
			foreach (GameObject go in objects.ToArray()) Drop(go);
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			pendingOp = null;
			phase = 0;
			quitRequested = false;
			run++;
			openedUrls.Clear();
			Time.ResetTime();
			Input.ResetInput();
			PlayerPrefs.ResetCache();
			Resources.ResetCache();
			Camera.ResetMain();
			Physics.ResetContacts();
			TouchScreenKeyboard.Close();
			Analytics.Analytics.events.Clear();
			Debug.logLines.Clear();
		}

		// ---- live objects ----
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static int phase;

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static List<GameObject> LiveObjects() { return objects.FindAll(o => !o.destroyed); }

		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.awoken && mb.owner.activeInHierarchy; }

		// ---- messages ----
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static MethodInfo[] Methods(Type type, string name)
		{
			MethodInfo[] found;
			if (methodCache.TryGetValue((type, name), out found)) return found;
			List<MethodInfo> l = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(AnyInstance))
					if (m.Name == name && !m.IsGenericMethodDefinition && !l.Exists(x => x.GetBaseDefinition() == m.GetBaseDefinition() && SameParams(x, m))) l.Add(m);
			found = l.ToArray();
			methodCache[(type, name)] = found;
			return found;
		}
		static bool SameParams(MethodInfo a, MethodInfo b)
		{
			ParameterInfo[] p = a.GetParameters(), q = b.GetParameters();
			if (p.Length != q.Length) return false;
			for (int i = 0; i < p.Length; i++) if (p[i].ParameterType != q[i].ParameterType) return false;
			return true;
		}

		// Calls the method named `name` on mb (private too); false when there is none. Exceptions are logged.
		internal static bool CallMessage(MonoBehaviour mb, string name, object[] args)
		{
			MethodInfo m = Pick(mb.GetType(), name, args);
			if (m == null) return false;
			Invoke(mb, m, args);
			return true;
		}
		static object Call(MonoBehaviour mb, string name, object[] args)
		{
			MethodInfo m = Pick(mb.GetType(), name, args);
			return m == null ? null : Invoke(mb, m, args);
		}
		internal static object CallMethod(MonoBehaviour mb, string name, object[] args)
		{
			MethodInfo m = Pick(mb.GetType(), name, args);
			if (m == null) { Debug.LogError("Trying to call method " + mb.GetType().Name + "." + name + " that does not exist"); return null; }
			return Invoke(mb, m, args);
		}
		static MethodInfo Pick(Type type, string name, object[] args)
		{
			int n = args == null ? 0 : args.Length;
			MethodInfo none = null;
			foreach (MethodInfo m in Methods(type, name))
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == n && (n == 0 || args[0] == null || p[0].ParameterType.IsInstanceOfType(args[0]))) return m;
				if (p.Length == 0) none = m;
			}
			return none;
		}
		static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(mb, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, mb); }
			catch (Exception ex) { Debug.LogException(ex, mb); }
			return null;
		}

		// ---- components, activation ----
		internal static Component AddComponent(GameObject go, Type type, int depth, bool wired)
		{
			if (go == null || go.destroyed || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go.xf is RectTransform)) ReplaceTransform(go, new RectTransform());
				return go.xf;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (t != null && go.Find(t) == null) AddComponent(go, t, depth, wired);
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (Exception ex) { Debug.LogException(ex is TargetInvocationException ? ex.InnerException : ex); return null; }
			c.wired = wired;
			c.Attach(go);
			go.components.Add(c);
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				Wire(mb, depth);
				if (go.activeInHierarchy) Wake(mb);
			}
			return c;
		}

		static void ReplaceTransform(GameObject go, Transform nt)
		{
			Transform old = go.xf;
			nt.Attach(go);
			nt.CopyLocal(old);
			nt.parentXf = old.parentXf;
			if (old.parentXf != null) old.parentXf.children[old.parentXf.children.IndexOf(old)] = nt;
			foreach (Transform ch in old.children) { ch.parentXf = nt; nt.children.Add(ch); }
			old.children.Clear();
			go.components[go.components.IndexOf(old)] = nt;
			go.xf = nt;
			old.destroyed = true;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.enableCalled && !mb.destroyed && mb.owner.activeInHierarchy)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable", null);
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.owner == null) return;
			if (mb.enabled && mb.awoken && !mb.enableCalled && mb.owner.activeInHierarchy)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable", null);
			}
			else if (!mb.enabled && mb.enableCalled)
			{
				mb.enableCalled = false;
				Call(mb, "OnDisable", null);
			}
		}

		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (now == was) return;
			if (now) Activate(go); else Deactivate(go);
		}

		static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Wake(mb);
			foreach (Transform ch in go.xf.children.ToArray())
				if (ch.gameObject.activeInHierarchy) Activate(ch.gameObject);
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					StopCoroutines(mb, x => true);
					if (mb.enableCalled)
					{
						mb.enableCalled = false;
						Call(mb, "OnDisable", null);
					}
				}
			foreach (Transform ch in go.xf.children.ToArray())
				if (ch.gameObject.activeSelf) Deactivate(ch.gameObject);
		}

		// ---- wiring of serialized fields ----
		const int WireDepth = 3;
		static readonly Assembly standIns = typeof(Engine).Assembly;

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static IEnumerable<FieldInfo> Fields(Type type, Type stop)
		{
			for (Type t = type; t != null && t != stop && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(AnyInstance)) yield return f;
		}

		// Serialized fields as the engine's loader leaves them: a missing component reference gets the object's own
		// component of that type, or else (like a GameObject reference) a blank child object, or blank prefab (up to WireDepth
		// levels); a null string is "", a null array or list is empty, a null serializable class of the game gets
		// a new instance.
		static void Wire(MonoBehaviour mb, int depth)
		{
			Type type = mb.GetType();
			if (type.Assembly == standIns) return;
			foreach (FieldInfo f in Fields(type, null))
			{
				if (!Serialized(f) || f.DeclaringType.Assembly == standIns) continue;
				object current = f.GetValue(mb);
				if (current is Object uo ? !Object.IsNull(uo) : current != null) continue;
				Type ft = f.FieldType;
				object value = null;
				if (ft == typeof(string)) value = "";
				else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
				else if (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters))
				{
					Component own = ft == typeof(GameObject) || ft.IsAssignableFrom(type) || typeof(Transform).IsAssignableFrom(ft) ? null : mb.owner.components.Find(c => ft.IsInstanceOfType(c) && !c.destroyed);
					if (own != null) { f.SetValue(mb, own); continue; }
					if (depth >= WireDepth) continue;
					if (ft != typeof(GameObject) && (ft.IsAssignableFrom(type) || (!typeof(Transform).IsAssignableFrom(ft) && OnChain(mb.owner, ft)))) continue;
					// a field named ...Prefab holds a prefab: an asset outside the scene, which Instantiate copies
					bool prefab = f.Name.EndsWith("Prefab", StringComparison.Ordinal);
					GameObject child = new GameObject(f.Name, prefab);
					if (!prefab) child.xf.SetParent(mb.owner.xf, false);
					child.blank = true;
					value = ft == typeof(GameObject) ? child : (object)AddComponent(child, ft, depth + 1, false);
				}
				else if (ft.IsClass && ft.Assembly == type.Assembly && !ft.IsAbstract && !typeof(Delegate).IsAssignableFrom(ft) && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
				{
					try { value = Activator.CreateInstance(ft); }
					catch (Exception ex) { Debug.LogException(ex is TargetInvocationException ? ex.InnerException : ex); }
				}
				if (value != null) f.SetValue(mb, value);
			}
		}

		// Is a component of this type already on the object or one of its parents (a type never wires into itself)?
		static bool OnChain(GameObject go, Type t)
		{
			for (Transform x = go.xf; x != null; x = x.parentXf)
				foreach (Component c in x.gameObject.components) if (c.GetType() == t) return true;
			return false;
		}

		// GetComponent on a blank object: add a wired T, or turn a wired base of T into a T.
		internal static Component AddToBlank(GameObject go, Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters) return null;
			if (typeof(Transform).IsAssignableFrom(type)) return AddComponent(go, type, 0, true);
			foreach (Component old in go.components)
			{
				if (!old.wired || old.destroyed || !old.GetType().IsAssignableFrom(type)) continue;
				Component c;
				try { c = (Component)Activator.CreateInstance(type, true); }
				catch (Exception ex) { Debug.LogException(ex is TargetInvocationException ? ex.InnerException : ex); return null; }
				for (Type t = old.GetType(); t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(AnyInstance)) if (!f.IsLiteral) f.SetValue(c, f.GetValue(old));
				go.components[go.components.IndexOf(old)] = c;
				if (c is MonoBehaviour mb)
				{
					MonoBehaviour was = (MonoBehaviour)old;
					behaviours[behaviours.IndexOf(was)] = mb;
					foreach (Coroutine co in coroutines) if (co.owner == old) co.owner = mb;
					foreach (InvokeEntry e in invokes) if (e.owner == old) e.owner = mb;
					Wire(mb, 0);
					// The object now holds a T from the start: what the base's Awake hooked up inside the object is
					// undone and T's own Awake and OnEnable run instead.
					if (was.awoken)
					{
						Unhook(go, was);
						mb.awoken = mb.enableCalled = false;
						if (go.activeInHierarchy) Wake(mb);
					}
				}
				return c;
			}
			return AddComponent(go, type, 0, true);
		}

		// Removes, from the delegate fields of every component in the tree, the calls bound to `target`.
		static void Unhook(GameObject go, object target)
		{
			foreach (Component c in go.components)
				for (Type t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(AnyInstance))
					{
						if (f.IsStatic || !typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
						Delegate d = f.GetValue(c) as Delegate;
						if (d == null) continue;
						Delegate kept = d;
						foreach (Delegate one in d.GetInvocationList())
							if (ReferenceEquals(one.Target, target)) kept = Delegate.Remove(kept, one);
						if (kept != d) f.SetValue(c, kept);
					}
			foreach (Transform ch in go.xf.children) Unhook(ch.gameObject, target);
		}

		// ---- coroutines ----
		static readonly List<Coroutine> coroutines = new List<Coroutine>();

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (Object.IsNull(owner) || !owner.owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (owner == null ? "" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, methodName = methodName };
			c.stack.Push(routine);
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.done && c.stack.Count > 0)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex, c.owner); c.done = true; return; }
				if (c.done) return;
				if (!more) { c.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.waitFor = y;
				c.yieldFrame = Time.frameCount;
				c.yieldPhase = phase;
				if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
				return;
			}
			c.done = true;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object w = c.waitFor;
			if (w is WaitForEndOfFrame) return endOfFrame && c.yieldPhase < phase;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= c.resumeTime && Time.frameCount > c.yieldFrame;
			if (w is Coroutine co) return co.done && c.yieldPhase < phase;
			if (w is AsyncOperation op) return op.isDone && c.yieldPhase < phase;
			return Time.frameCount > c.yieldFrame;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			phase++;
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.owner.activeInHierarchy) { c.done = true; continue; }
				if (Ready(c, endOfFrame)) Step(c);
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines) if (c.owner == (object)owner && !c.done && which(c)) c.done = true;
		}

		// ---- Invoke ----
		internal class InvokeEntry { internal MonoBehaviour owner; internal string method; internal float time, rate; internal bool cancelled; }
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float rate)
		{
			invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in invokes) if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
			invokes.RemoveAll(e => e.cancelled);
		}
		static void RunInvokes()
		{
			foreach (InvokeEntry e in invokes.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.destroyed) { e.cancelled = true; continue; }
				if (Time.time < e.time) continue;
				if (e.rate > 0) e.time += e.rate; else e.cancelled = true;
				CallMethod(e.owner, e.method, null);
			}
			invokes.RemoveAll(e => e.cancelled);
		}

		// ---- destroy ----
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();

		internal static void QueueDestroy(Object o, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + delay)); }

		static void RunDestroys()
		{
			foreach (var e in destroyQueue.ToArray())
				if (Time.time >= e.Value)
				{
					destroyQueue.Remove(e);
					if (!e.Key.destroyed) DestroyNow(e.Key);
				}
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) Deactivate(go);
				List<GameObject> tree = new List<GameObject>();
				Collect(go, tree);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Call(mb, "OnDestroy", null);
				if (go.xf.parentXf != null) go.xf.parentXf.children.Remove(go.xf);
				go.xf.parentXf = null;
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components) Forget(c);
					g.destroyed = true;
					objects.Remove(g);
				}
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.enableCalled) { mb.enableCalled = false; Call(mb, "OnDisable", null); }
					if (mb.awoken) Call(mb, "OnDestroy", null);
				}
				if (c.owner != null) c.owner.components.Remove(c);
				Forget(c);
			}
			else o.destroyed = true;
		}

		static void Collect(GameObject go, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform ch in go.xf.children) Collect(ch.gameObject, into);
		}

		// Gone without messages.
		static void Drop(GameObject go)
		{
			foreach (Component c in go.components) Forget(c);
			go.destroyed = true;
			objects.Remove(go);
		}

		static void Forget(Component c)
		{
			c.destroyed = true;
			if (c is MonoBehaviour mb)
			{
				behaviours.Remove(mb);
				StopCoroutines(mb, x => true);
				CancelInvoke(mb, null);
			}
		}

		// ---- scenes ----
		static string pendingScene;
		static AsyncOperation pendingOp;

		internal static AsyncOperation RequestScene(string name)
		{
			pendingScene = name;
			AsyncOperation op = new AsyncOperation { progressOf = () => 0.9f };
			op.doneWhen = () => !ReferenceEquals(pendingOp, op);
			pendingOp = op;
			return op;
		}

		// At the end of the frame: every object not kept with DontDestroyOnLoad goes, then the host builds the new scene.
		static void LoadPendingScene()
		{
			string name = pendingScene;
			pendingScene = null;
			List<GameObject> before = new List<GameObject>(objects);
			foreach (GameObject go in before)
				if (!go.destroyed && go.xf.parentXf == null && !go.dontDestroyOnLoad && !go.isAsset) DestroyNow(go);
			// what an OnDestroy made meanwhile (a singleton asked for after it was gone) goes with the old scene
			foreach (GameObject go in objects.FindAll(g => !before.Contains(g)))
				if (!go.dontDestroyOnLoad && !go.isAsset) Drop(go);
			pendingOp = null;
			try { sceneLoaded?.Invoke(name); } catch (Exception ex) { Debug.LogException(ex); }
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
		{
			if (Object.IsNull(original)) { Debug.LogError("The Object you want to instantiate is null."); return null; }
			GameObject src = original as GameObject ?? (original as Component)?.owner;
			if (src == null) return original.CloneObject();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject root = CloneTree(src, map);
			root.name = src.name + "(Clone)";
			foreach (var kv in map)
				if (kv.Key is Component sc && !(kv.Key is Transform && kv.Key.GetType() == typeof(Transform))) CopyFields(sc, (Component)kv.Value, map);

			Transform rx = root.xf;
			if (parent != null && !parent.destroyed) { rx.parentXf = parent; parent.children.Add(rx); }
			if (pos.HasValue) { rx.position = pos.Value; rx.rotation = rot.Value; }
			else if (parent == null || worldSpace) { rx.position = src.xf.position; rx.rotation = src.xf.rotation; }
			root.isAsset = false;
			ActiveChanged(root, false);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, true);
			go.tag = src.tag;
			go.layer = src.layer;
			go.blank = src.blank;
			if (!src.activeSelf) go.SetActive(false);
			if (src.xf is RectTransform) ReplaceTransform(go, (Transform)Activator.CreateInstance(src.xf.GetType(), true));
			go.xf.CopyLocal(src.xf);
			map[src] = go;
			map[src.xf] = go.xf;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n;
				try { n = (Component)Activator.CreateInstance(c.GetType(), true); }
				catch (Exception ex) { Debug.LogException(ex is TargetInvocationException ? ex.InnerException : ex); continue; }
				n.wired = c.wired;
				n.Attach(go);
				go.components.Add(n);
				if (n is Behaviour b) b.enabled = ((Behaviour)c).enabled;
				if (n is MonoBehaviour mb) behaviours.Add(mb);
				map[c] = n;
			}
			foreach (Transform ch in src.xf.children)
			{
				if (ch.destroyed) continue;
				GameObject cc = CloneTree(ch.gameObject, map);
				cc.isAsset = false;
				cc.xf.parentXf = go.xf;
				go.xf.children.Add(cc.xf);
			}
			return go;
		}

		static readonly object Skip = new object();

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool standIn = from.GetType().Assembly == standIns;
			foreach (FieldInfo f in Fields(from.GetType(), typeof(Transform)))
			{
				if (f.IsStatic || f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
				if (!standIn && !Serialized(f)) continue;
				object v = CopyValue(f.GetValue(from), map, 0);
				if (v != Skip) f.SetValue(to, v);
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (v is Delegate || depth > 6) return Skip;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { object x = CopyValue(a.GetValue(i), map, depth + 1); n.SetValue(x == Skip ? null : x, i); }
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) { object x = CopyValue(e, map, depth + 1); n.Add(x == Skip ? null : x); }
				return n;
			}
#pragma warning disable SYSLIB0050
			if (t.IsSerializable && !(v is IEnumerable))
#pragma warning restore SYSLIB0050
			{
				object n = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (FieldInfo f in bt.GetFields(AnyInstance))
					{
						if (f.IsStatic || f.IsLiteral) continue;
						object x = CopyValue(f.GetValue(v), map, depth + 1);
						if (x != Skip) f.SetValue(n, x);
					}
				return n;
			}
			return Skip;
		}
	}
}
