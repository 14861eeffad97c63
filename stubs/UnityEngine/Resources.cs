// Stand-in for Unity's Resources and asset types (TextAsset, Texture2D, Sprite, Material, Shader, Font,
// ScriptableObject) and AssetBundle/Caching. Resources.Load reads data files from the "Resources" folder next
// to the running program; art is a blank placeholder; a prefab is a blank GameObject.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] data;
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

		static string FindFile(string path)
		{
			if (files == null)
			{
				files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				string root = Path.Combine(AppContext.BaseDirectory, "Resources");
				if (Directory.Exists(root))
					foreach (string f in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
					{
						string key = Path.ChangeExtension(Path.GetRelativePath(root, f).Replace('\\', '/'), null);
						if (!f.EndsWith(".meta") && !files.ContainsKey(key)) files[key] = f;
					}
			}
			string file;
			return files.TryGetValue(path.Replace('\\', '/').Trim('/'), out file) ? file : null;
		}

		static string LastPart(string path) { int i = path.LastIndexOf('/'); return i < 0 ? path : path.Substring(i + 1); }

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

		// A data file gives a TextAsset; a GameObject, or nothing else found, gives the blank prefab; a component
		// type gives that component of the prefab; any other asset type a blank placeholder of that type.
		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			if (type == typeof(GameObject)) return Prefab(path);
			if (typeof(Component).IsAssignableFrom(type)) return Prefab(path).GetComponent(type);
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = FindFile(path);
				if (file != null) return new TextAsset(File.ReadAllBytes(file), LastPart(path));
				return type == typeof(Object) ? Prefab(path) : null;
			}
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			string key = type.FullName + ":" + path;
			Object a;
			if (!assets.TryGetValue(key, out a) || a == null)
			{
				a = (Object)Activator.CreateInstance(type, true);
				a.name = LastPart(path);
				assets[key] = a;
			}
			return a;
		}

		public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest { loaded = Load(path, type) }; }

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		internal static void ResetCache() { files = null; prefabs.Clear(); assets.Clear(); }
	}

	public class ScriptableObject : Object { }

	public class Texture : Object { }

	// A texture keeps its pixels (a new one is blank).
	public class Texture2D : Texture
	{
		Color32[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) { Resize(width, height); }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { if (colors != null && colors.Length == pixels.Length) colors.CopyTo(pixels, 0); }
		public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					if (x + i >= 0 && y + j >= 0 && x + i < width && y + j < height && j * blockWidth + i < colors.Length) pixels[(y + j) * width + x + i] = colors[j * blockWidth + i];
		}
		public bool Resize(int width, int height) { this.width = width; this.height = height; pixels = new Color32[Math.Max(0, width * height)]; return true; }
		public void Apply() { }
	}

	public class Sprite : Object { }
	public class Shader : Object { }
	public class Font : Object { }

	// A material keeps the values set on it.
	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Color color { get { object v; return props.TryGetValue("_Color", out v) ? (Color)v : Color.white; } set { props["_Color"] = value; } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetFloat(string name, float value) { props[name] = value; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		Texture GetTexture(string name) { object v; return props.TryGetValue(name, out v) ? v as Texture : null; }
	}

	// Asset bundles hold nothing here: an asset asked from one comes from Resources under the bundle's name.
	public class AssetBundle : Object
	{
		public Object LoadAsset(string name, Type type) { return Resources.Load(this.name + "/" + name, type); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type) { return new AssetBundleRequest { loaded = LoadAsset(name, type) }; }
		public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
	}

	public class AssetBundleRequest : ResourceRequest { }

	// The bundle cache: the versions downloaded in this run.
	public static class Caching
	{
		internal static readonly HashSet<string> cached = new HashSet<string>();
		public static bool IsVersionCached(string url, int version) { return cached.Contains(url + "#" + version); }
	}
}
