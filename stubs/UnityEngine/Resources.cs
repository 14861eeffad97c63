// Stand-in for Unity's Resources and asset types (TextAsset, Texture2D, Sprite, Material, Shader, Font,
// AudioClip, Mesh, ScriptableObject) and AssetBundle/Caching. Resources.Load reads data files from the
// "Resources" folder next to the running program; art is a blank placeholder; a prefab is a blank GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this("") { }
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		internal TextAsset(byte[] bytes, string name) { data = bytes; this.name = name; }
		public byte[] bytes { get { return (byte[])data.Clone(); } }
		public string text
		{
			get
			{
				int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, skip, data.Length - skip);
			}
		}
		public override string ToString() { return text; }
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset { get { return loaded; } }
	}

	public static class Resources
	{
		static Dictionary<string, string> files;                     // path without extension -> file
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		static string FindFile(string path)
		{
			if (files == null)
			{
				files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				if (Directory.Exists(Root))
					foreach (string f in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
					{
						if (f.EndsWith(".meta")) continue;
						string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
						string key = Path.ChangeExtension(rel, null);
						if (!files.ContainsKey(key)) files[key] = f;
					}
			}
			string file;
			return path != null && files.TryGetValue(path.Replace('\\', '/').Trim('/'), out file) ? file : null;
		}

		static string LastPart(string path) { path = path ?? ""; int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

		// The blank prefab for a path: one per path, outside the scene until instantiated.
		static GameObject Prefab(string path)
		{
			GameObject go;
			if (!prefabs.TryGetValue(path, out go) || go == null)
			{
				go = new GameObject(LastPart(path), true);
				go.blank = true;
				prefabs[path] = go;
			}
			return go;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			if (path == null) return null;
			if (type == null) type = typeof(Object);
			string file = FindFile(path);
			if (type == typeof(GameObject)) return Prefab(path);
			if (typeof(Component).IsAssignableFrom(type)) return Prefab(path).GetComponent(type);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				if (file != null)
				{
					try { return new TextAsset(File.ReadAllBytes(file), LastPart(path)); }
					catch (IOException ex) { Debug.LogException(ex); return null; }
				}
				return type == typeof(Object) ? Prefab(path) : null;
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			// art and other assets: a blank placeholder of the asked type
			string key = type.FullName + ":" + path;
			Object a;
			if (!assets.TryGetValue(key, out a) || a == null)
			{
				a = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
				if (a != null) a.name = LastPart(path);
				assets[key] = a;
			}
			return a;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
		public static Object[] LoadAll(string path, Type type)
		{
			List<Object> l = new List<Object>();
			FindFile("");
			string prefix = (path ?? "").Trim('/');
			foreach (string key in new List<string>(files.Keys))
				if (prefix.Length == 0 || key.StartsWith(prefix + "/", StringComparison.OrdinalIgnoreCase))
				{
					Object o = Load(key, type);
					if (o != null) l.Add(o);
				}
			return l.ToArray();
		}

		public static ResourceRequest LoadAsync(string path) { return LoadAsync(path, typeof(Object)); }
		public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { loaded = Load(path, type) }; }

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void ResetCache() { files = null; prefabs.Clear(); assets.Clear(); }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, PVRTC_RGBA4 = 33 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	// A texture keeps its pixels (new textures are blank).
	public class Texture2D : Texture
	{
		Color32[] pixels;
		int w, h;
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { w = width; h = height; pixels = new Color32[Math.Max(0, width * height)]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
		public void SetPixels32(Color32[] colors) { if (colors != null && colors.Length == pixels.Length) colors.CopyTo(pixels, 0); }
		public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }
		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					if (x + i >= 0 && y + j >= 0 && x + i < w && y + j < h && j * blockWidth + i < colors.Length) pixels[(y + j) * w + x + i] = colors[j * blockWidth + i];
		}
		public Color[] GetPixels() { return Array.ConvertAll(pixels, c => (Color)c); }
		public void SetPixels(Color[] colors) { if (colors != null && colors.Length == pixels.Length) for (int i = 0; i < colors.Length; i++) pixels[i] = colors[i]; }
		public Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < w && y < h ? (Color)pixels[y * w + x] : Color.clear; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < w && y < h) pixels[y * w + x] = c; }
		public bool Resize(int width, int height) { w = width; h = height; pixels = new Color32[Math.Max(0, w * h)]; return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { this.format = format; return Resize(width, height); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100f;
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	// A material keeps the values set on it.
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public int renderQueue { get; set; } = 2000;
		public void SetFloat(string name, float value) { props[name] = value; }
		public float GetFloat(string name) { object v; return props.TryGetValue(name, out v) && v is float f ? f : 0f; }
		public void SetInt(string name, int value) { props[name] = (float)value; }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { object v; return props.TryGetValue(name, out v) && v is Color c ? c : Color.white; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { object v; return props.TryGetValue(name, out v) ? v as Texture : null; }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public bool HasProperty(string name) { return props.ContainsKey(name); }
		internal override Object CloneObject() { return new Material(this) { name = name }; }
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; }
		public void RecalculateBounds()
		{
			if (vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(vertices[0], Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
	}

	// Asset bundles hold nothing here: an asset asked from one is a blank placeholder, as from Resources.
	public class AssetBundle : Object
	{
		public Object mainAsset { get { return null; } }
		public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
		public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
		public Object LoadAsset(string name, Type type) { return Resources.Load(this.name + "/" + name, type); }
		public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
		public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { loaded = LoadAsset(name, type) }; }
		public bool Contains(string name) { return false; }
		public string[] GetAllAssetNames() { return new string[0]; }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
		public static AssetBundle LoadFromFile(string path) { return File.Exists(path) ? new AssetBundle { name = Path.GetFileNameWithoutExtension(path) } : null; }
		public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null ? null : new AssetBundle(); }
	}

	public class AssetBundleRequest : ResourceRequest
	{
		public Object[] allAssets { get { return loaded == null ? new Object[0] : new[] { loaded }; } }
	}

	// The bundle cache: versions that were downloaded in this run.
	public static class Caching
	{
		internal static readonly HashSet<string> cached = new HashSet<string>();
		public static bool IsVersionCached(string url, int version) { return cached.Contains(url + "#" + version); }
		public static bool IsVersionCached(string url, Hash128 hash) { return cached.Contains(url + "#" + hash); }
		public static bool CleanCache() { cached.Clear(); return true; }
		public static bool ClearCache() { return CleanCache(); }
		public static bool ready { get { return true; } }
	}

	public struct Hash128
	{
		readonly string value;
		Hash128(string v) { value = v; }
		public static Hash128 Parse(string s) { return new Hash128(s); }
		public bool isValid { get { return !string.IsNullOrEmpty(value); } }
		public override string ToString() { return value ?? ""; }
	}
}
