// Stand-in for the game's server: a small loopback HTTP server that answers the endpoints ServerAPI calls.
// State (players, clans, messages, tournaments, saves) lives in memory and in GameServer.json in the game's data
// folder (Application.persistentDataPath): read at Start, written after each request and at Stop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;

namespace GameServer
{
	/// <summary>
	/// An error answered with an HTTP status code, the way the game's ServerResponse.Parse reads it.
	/// </summary>
	public class ServerError : Exception
	{
		public int code;

		public ServerError(int iCode, string iMessage) : base(iMessage)
		{
			code = iCode;
		}
	}

	/// <summary>
	/// One request: its path, the JSON body sent by ServerRequest and the authorization token.
	/// </summary>
	public class Request
	{
		public string path;
		public Dictionary<string, object> data = new Dictionary<string, object>();
		public string token = string.Empty;

		public string GetString(string iKey, string iDefault = "")
		{
			object value;
			if (data.TryGetValue(iKey, out value) && value != null)
				return Convert.ToString(value, CultureInfo.InvariantCulture);
			return iDefault;
		}

		public long GetLong(string iKey, long iDefault = 0)
		{
			object value;
			long result;
			if (data.TryGetValue(iKey, out value) && value != null && long.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out result))
				return result;
			double d;
			if (value != null && double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Any, CultureInfo.InvariantCulture, out d))
				return (long)d;
			return iDefault;
		}

		public int GetInt(string iKey, int iDefault = 0)
		{
			return (int)GetLong(iKey, iDefault);
		}

		public bool GetBool(string iKey, bool iDefault = false)
		{
			object value;
			if (!data.TryGetValue(iKey, out value) || value == null)
				return iDefault;
			if (value is bool)
				return (bool)value;
			string s = Convert.ToString(value, CultureInfo.InvariantCulture);
			return s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase);
		}

		public bool Has(string iKey)
		{
			return data.ContainsKey(iKey);
		}
	}

	public partial class Server
	{
		private HttpListener listener;
		private Thread thread;
		private string statePath;
		private readonly object stateLock = new object();
		private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		private readonly Dictionary<string, Func<Request, Dictionary<string, object>>> routes = new Dictionary<string, Func<Request, Dictionary<string, object>>>();

		/// <summary>
		/// The base address to give the game (GAME_SERVER_URL), e.g. "http://127.0.0.1:5123".
		/// </summary>
		public string Url { get; private set; }

		public int Port { get; private set; }

		public Server()
		{
			AddPlayerRoutes();
			AddClanRoutes();
			AddEventRoutes();
			AddItemRoutes();
			AddRewardRoutes();
		}

		/// <summary>
		/// Starts listening on 127.0.0.1 at the given port (a free one when 0) and returns the base address.
		/// The game's data tables are read from infoDocs (by default Resources/InfoDocs next to the program).
		/// </summary>
		public string Start(int port = 0, string infoDocs = null)
		{
			infoDocsFolder = infoDocs ?? Path.Combine(AppContext.BaseDirectory, "Resources", "InfoDocs");
			tables.Clear();
			statePath = Path.Combine(UnityEngine.Application.persistentDataPath, "GameServer.json");
			if (File.Exists(statePath))
			{
				SavedState saved = Newtonsoft.Json.JsonConvert.DeserializeObject<SavedState>(File.ReadAllText(statePath));
				players = saved.players;
				crashReports = saved.crashReports;
				infoFiles = saved.infoFiles;
				clans = saved.clans;
				nextMessageId = saved.nextMessageId;
				tournaments = saved.tournaments;
				announcements = saved.announcements;
				globalEvent = saved.globalEvent;
				nextAnnouncementId = saved.nextAnnouncementId;
				clockShift = saved.clockShift;
			}
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			Url = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			thread = new Thread(Listen);
			thread.IsBackground = true;
			thread.Start();
			return Url;
		}

		public void Stop()
		{
			if (listener == null)
				return;
			HttpListener l = listener;
			listener = null;
			try { l.Stop(); l.Close(); } catch (Exception) { }
			thread = null;
			lock (stateLock)
			{
				SaveState();
				statePath = null;
			}
		}

		/// <summary>
		/// Writes the state to its file (under stateLock); a stopped server writes no more.
		/// </summary>
		private void SaveState()
		{
			if (statePath == null)
				return;
			SavedState state = new SavedState {
				players = players, crashReports = crashReports, infoFiles = infoFiles, clans = clans, nextMessageId = nextMessageId,
				tournaments = tournaments, announcements = announcements, globalEvent = globalEvent,
				nextAnnouncementId = nextAnnouncementId, clockShift = clockShift
			};
			File.WriteAllText(statePath + ".new", Newtonsoft.Json.JsonConvert.SerializeObject(state));
			File.Move(statePath + ".new", statePath, true);
		}

		private void Listen()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = l.GetContext();
				}
				catch (Exception)
				{
					break;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		private void Handle(HttpListenerContext iContext)
		{
			int status = 200;
			Dictionary<string, object> answer;
			try
			{
				Request request = new Request();
				request.path = iContext.Request.Url.AbsolutePath.TrimEnd('/');
				string auth = iContext.Request.Headers["Authorization"] ?? string.Empty;
				if (auth.StartsWith("token "))
					request.token = auth.Substring(6).Trim();
				string body;
				using (StreamReader reader = new StreamReader(iContext.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				if (!string.IsNullOrWhiteSpace(body))
				{
					using (JsonDocument doc = JsonDocument.Parse(body))
					{
						Dictionary<string, object> parsed = FromJson(doc.RootElement) as Dictionary<string, object>;
						if (parsed != null)
							request.data = parsed;
					}
				}

				string infoFile = null;
				lock (stateLock)
				{
					if (request.path.StartsWith("/info_files/"))
						infoFiles.TryGetValue(request.path.Substring("/info_files/".Length), out infoFile);
				}
				if (infoFile != null)
				{
					byte[] text = Encoding.UTF8.GetBytes(infoFile);
					iContext.Response.ContentType = "text/plain; charset=UTF-8";
					iContext.Response.ContentLength64 = text.Length;
					iContext.Response.OutputStream.Write(text, 0, text.Length);
					iContext.Response.OutputStream.Close();
					return;
				}

				Func<Request, Dictionary<string, object>> route;
				if (!routes.TryGetValue(request.path, out route))
					throw new ServerError(404, "Unknown endpoint " + request.path);
				lock (stateLock)
				{
					answer = route(request);
					SaveState();
				}
			}
			catch (ServerError e)
			{
				status = e.code;
				answer = ErrorAnswer(e.code, e.Message);
			}
			catch (JsonException e)
			{
				status = 400;
				answer = ErrorAnswer(400, e.Message);
			}
			catch (Exception e)
			{
				status = 500;
				answer = ErrorAnswer(500, e.Message);
			}

			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer, jsonOptions));
				iContext.Response.StatusCode = status;
				if (status != 200)
					iContext.Response.StatusDescription = ((Dictionary<string, object>)answer["_error"])["message"].ToString().Replace('\r', ' ').Replace('\n', ' ');
				iContext.Response.ContentType = "application/json; charset=UTF-8";
				iContext.Response.ContentLength64 = bytes.Length;
				iContext.Response.OutputStream.Write(bytes, 0, bytes.Length);
				iContext.Response.OutputStream.Close();
			}
			catch (Exception)
			{
			}
		}

		private static Dictionary<string, object> ErrorAnswer(int iCode, string iMessage)
		{
			return new Dictionary<string, object> {
				{ "_error", new Dictionary<string, object> { { "http_code", iCode }, { "message", iMessage } } }
			};
		}

		/// <summary>
		/// JSON to plain objects, as MiniJSON gives them: dictionaries, lists, strings, long, double, bool.
		/// </summary>
		public static object FromJson(JsonElement iElement)
		{
			switch (iElement.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty property in iElement.EnumerateObject())
						dict[property.Name] = FromJson(property.Value);
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in iElement.EnumerateArray())
						list.Add(FromJson(item));
					return list;
				case JsonValueKind.String:
					return iElement.GetString();
				case JsonValueKind.Number:
					long l;
					if (iElement.TryGetInt64(out l))
						return l;
					return iElement.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		/// <summary>
		/// Parses a value that the game sent as a JSON string (salvage lists, attributes, saves).
		/// </summary>
		public static object ParseJsonString(string iJson)
		{
			if (string.IsNullOrEmpty(iJson))
				return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(iJson))
					return FromJson(doc.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		/// <summary>
		/// Dates go out in ISO form, UTC, without a zone letter so that parsing keeps the UTC value.
		/// </summary>
		public static string FormatTime(DateTime iTime)
		{
			return iTime.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static DateTime ParseTime(string iTime, DateTime iDefault)
		{
			DateTime result;
			if (DateTime.TryParse(iTime, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result))
				return result;
			return iDefault;
		}

		/// <summary>
		/// How far the server's clock runs ahead of the real one: a test lets hours pass with it (pet eggs).
		/// </summary>
		public TimeSpan clockShift;

		private DateTime Now()
		{
			return DateTime.UtcNow + clockShift;
		}
	}
}
