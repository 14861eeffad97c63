// Stand-in for Unity's web requests: WWW, UnityWebRequest, DownloadHandlerAssetBundle.
// A file:// address is read from disk and an address on 127.0.0.1/localhost is fetched with HttpClient;
// any other address finishes with an error, as a device without that network would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	// One fetch, running in the background; the game polls it from its frames.
	internal class Fetch
	{
		static readonly HttpClient client = new HttpClient();
		internal byte[] data = new byte[0];
		internal string error;
		internal long status;
		internal readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly Task task;

		internal Fetch(string url, string method)
		{
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { error = "Invalid URL"; return; }
			if (uri.IsFile)
			{
				try { data = File.ReadAllBytes(uri.LocalPath); status = 200; headers["Content-Length"] = data.Length.ToString(); }
				catch (Exception) { error = "Couldn't open file " + uri.LocalPath; }
				return;
			}
			if ((uri.Scheme != "http" && uri.Scheme != "https") || !uri.IsLoopback) { error = "Cannot resolve destination host"; return; }
			task = Task.Run(async () =>
			{
				try
				{
					HttpResponseMessage resp = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), uri));
					status = (long)resp.StatusCode;
					foreach (var h in resp.Headers) headers[h.Key] = string.Join(",", h.Value);
					foreach (var h in resp.Content.Headers) headers[h.Key] = string.Join(",", h.Value);
					data = await resp.Content.ReadAsByteArrayAsync();
					if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
				}
				catch (Exception ex) { error = ex.InnerException?.Message ?? ex.Message; }
			});
		}

		internal bool isDone { get { return task == null || task.IsCompleted; } }
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Fetch fetch;
		readonly string url;
		readonly int cacheVersion = -1;
		Texture2D tex;

		public WWW(string url) { this.url = url; fetch = new Fetch(url, "GET"); }
		WWW(string url, int version) : this(url) { cacheVersion = version; }

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, version); }

		public override bool keepWaiting { get { return !isDone; } }
		public bool isDone { get { return fetch.isDone; } }
		public float progress { get { return isDone ? 1f : 0.5f; } }
		public string error { get { return isDone ? fetch.error : null; } }
		public byte[] bytes { get { return isDone ? (byte[])fetch.data.Clone() : new byte[0]; } }
		// the picture itself is not decoded: a blank texture named after the file
		public Texture2D texture { get { if (tex == null) tex = new Texture2D { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) }; return tex; } }
		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || fetch.error != null) return null;
				if (cacheVersion >= 0) Caching.cached.Add(url + "#" + cacheVersion);
				return new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(url).AbsolutePath) };
			}
		}
		public void Dispose() { }
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandlerAssetBundle
	{
		readonly uint version;
		internal DownloadHandlerAssetBundle(uint version) { this.version = version; }
		public static AssetBundle GetContent(UnityWebRequest www)
		{
			if (!(www.downloadHandler is DownloadHandlerAssetBundle d) || !www.isDone || www.error != null) return null;
			Caching.cached.Add(www.url + "#" + d.version);
			return new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(www.url).AbsolutePath) };
		}
	}

	public class UnityWebRequest : IDisposable
	{
		Fetch fetch;
		readonly string method;
		internal readonly string url;
		internal DownloadHandlerAssetBundle downloadHandler;

		UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, "HEAD"); }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAssetBundle(version) }; }

		public AsyncOperation Send()
		{
			if (fetch == null) fetch = new Fetch(url, method);
			Fetch f = fetch;
			return new AsyncOperation { doneWhen = () => f.isDone };
		}

		public bool isDone { get { return fetch != null && fetch.isDone; } }
		public string error { get { return isDone ? fetch.error : null; } }
		public float downloadProgress { get { return fetch == null ? 0f : isDone ? 1f : 0.5f; } }
		public string GetResponseHeader(string name) { string v; return isDone && fetch.headers.TryGetValue(name, out v) ? v : null; }
		public void Dispose() { }
	}
}
