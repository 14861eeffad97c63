// Stand-in for Unity's web requests: WWW, WWWForm, UnityWebRequest, DownloadHandler(AssetBundle).
// A file:// address is read from disk and an address on 127.0.0.1/localhost is fetched with HttpClient;
// any other address finishes with an error, as a device without that network would.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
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

		internal Fetch(string url, string method, byte[] body, Dictionary<string, string> requestHeaders)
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
					HttpRequestMessage msg = new HttpRequestMessage(new HttpMethod(method), uri);
					if (body != null) msg.Content = new ByteArrayContent(body);
					if (requestHeaders != null)
						foreach (var kv in requestHeaders)
							if (!msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value) && msg.Content != null) msg.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
					HttpResponseMessage resp = await client.SendAsync(msg);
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

	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public byte[] data
		{
			get
			{
				List<string> parts = new List<string>();
				foreach (var kv in fields) parts.Add(Uri.EscapeDataString(kv.Key) + "=" + Uri.EscapeDataString(kv.Value));
				return Encoding.UTF8.GetBytes(string.Join("&", parts));
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly Fetch fetch;
		readonly int cacheVersion = -1;
		Texture2D tex;
		public string url { get; private set; }

		public WWW(string url) : this(url, null, null) { }
		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data, form == null ? null : form.headers) { }
		public WWW(string url, byte[] postData) : this(url, postData, null) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			fetch = new Fetch(url, postData == null ? "GET" : "POST", postData, headers);
		}
		WWW(string url, int version) : this(url) { cacheVersion = version; }

		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, version); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, version); }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }

		public override bool keepWaiting { get { return !isDone; } }
		public bool isDone { get { return fetch.isDone; } }
		public float progress { get { return isDone ? 1f : 0.5f; } }
		public float uploadProgress { get { return isDone ? 1f : 0.5f; } }
		public string error { get { return isDone ? fetch.error : null; } }
		public byte[] bytes { get { return isDone ? (byte[])fetch.data.Clone() : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(fetch.data) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return new Dictionary<string, string>(fetch.headers); } }
		public Texture2D texture
		{
			get
			{
				if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); tex.name = Path.GetFileNameWithoutExtension(url ?? ""); }
				return tex;
			}
		}
		public Texture2D textureNonReadable { get { return texture; } }
		public void LoadImageIntoTexture(Texture2D t) { t.LoadImage(bytes); }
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
	public class DownloadHandler : IDisposable
	{
		internal UnityWebRequest request;
		public byte[] data { get { return request == null || request.fetch == null ? null : request.fetch.data; } }
		public string text { get { byte[] d = data; return d == null ? null : Encoding.UTF8.GetString(d); } }
		public bool isDone { get { return request != null && request.isDone; } }
		public void Dispose() { }
	}
	public class DownloadHandlerBuffer : DownloadHandler { }

	public class DownloadHandlerAssetBundle : DownloadHandler
	{
		internal readonly uint version;
		public DownloadHandlerAssetBundle(string url, uint crc) { }
		public DownloadHandlerAssetBundle(string url, uint version, uint crc) { this.version = version; }
		public AssetBundle assetBundle
		{
			get
			{
				if (request == null || !request.isDone || request.error != null) return null;
				Caching.cached.Add(request.url + "#" + version);
				return new AssetBundle { name = Path.GetFileNameWithoutExtension(new Uri(request.url).AbsolutePath) };
			}
		}
		public static AssetBundle GetContent(UnityWebRequest www) { return www.downloadHandler is DownloadHandlerAssetBundle d ? d.assetBundle : null; }
	}

	public class UploadHandler : IDisposable { internal byte[] bytes; public byte[] data { get { return bytes; } } public void Dispose() { } }
	public class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { bytes = data; } }

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";
		internal Fetch fetch;
		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
		DownloadHandler download;

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public int timeout { get; set; }
		public bool chunkedTransfer { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public DownloadHandler downloadHandler { get { return download; } set { download = value; if (value != null) value.request = this; } }

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method) { this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
		public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
		public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
		public static UnityWebRequest Post(string uri, string postData)
		{
			return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
		}
		public static UnityWebRequest Post(string uri, WWWForm form)
		{
			UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(form.data));
			r.SetRequestHeader("Content-Type", "application/x-www-form-urlencoded");
			return r;
		}
		public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
		public static UnityWebRequest GetAssetBundle(string uri) { return GetAssetBundle(uri, 0u, 0u); }
		public static UnityWebRequest GetAssetBundle(string uri, uint crc) { return GetAssetBundle(uri, 0u, crc); }
		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, version, crc), null); }

		public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }
		public string GetRequestHeader(string name) { string v; return requestHeaders.TryGetValue(name, out v) ? v : null; }

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (fetch == null) fetch = new Fetch(url, method, uploadHandler == null ? null : uploadHandler.data, requestHeaders);
			Fetch f = fetch;
			return new UnityWebRequestAsyncOperation { webRequest = this, doneWhen = () => f.isDone };
		}
		public AsyncOperation Send() { return SendWebRequest(); }

		public bool isDone { get { return fetch != null && fetch.isDone; } }
		public string error { get { return isDone ? fetch.error : null; } }
		public bool isNetworkError { get { return isDone && fetch.error != null && fetch.status == 0; } }
		public bool isHttpError { get { return isDone && fetch.status >= 400; } }
		public long responseCode { get { return isDone ? fetch.status : 0; } }
		public float downloadProgress { get { return fetch == null ? 0f : isDone ? 1f : 0.5f; } }
		public float uploadProgress { get { return fetch == null ? 0f : isDone ? 1f : 0.5f; } }
		public ulong downloadedBytes { get { return isDone ? (ulong)fetch.data.Length : 0; } }
		public string GetResponseHeader(string name) { string v; return isDone && fetch.headers.TryGetValue(name, out v) ? v : null; }
		public Dictionary<string, string> GetResponseHeaders() { return isDone ? new Dictionary<string, string>(fetch.headers) : null; }
		public void Abort() { }
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
		public static string UnEscapeURL(string s) { return Uri.UnescapeDataString(s ?? ""); }
	}
}
