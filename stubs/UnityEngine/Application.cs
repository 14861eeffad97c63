// Stand-in for Unity's Application, Time, Debug, PlayerPrefs, QualitySettings, SystemInfo, SceneManager and
// Analytics: plain values for the device (an Android phone, English), a log the host can read, and
// PlayerPrefs kept in a file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
		Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		/// <summary>Raised for every Debug line.</summary>
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p))
					p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TapGame");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string temporaryCachePath { get { string p = Path.Combine(persistentDataPath, "cache"); Directory.CreateDirectory(p); return p; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return true; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static string version { get; set; } = "1.0";
		public static string bundleIdentifier { get { return identifier; } }
		public static string identifier { get; set; } = "com.tapgame";
		public static string productName { get; set; } = "TapGame";
		public static string companyName { get; set; } = "";
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static void OpenURL(string url) { Engine.openedUrls.Add(url); }
		public static void Quit() { Engine.quitRequested = true; }
	}

	public sealed class Time
	{
		static float scale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelLoadTime; } }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return time; } }
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static int frameCount { get; private set; }
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }
		static float levelLoadTime;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			deltaTime = Math.Min(dt, maximumDeltaTime) * scale;
			time += deltaTime;
		}
		internal static void LevelLoaded() { levelLoadTime = time; }
		internal static void ResetTime()
		{
			scale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = levelLoadTime = 0; frameCount = 0;
		}
	}

	// The log: every line is kept in Debug.logLines (and raised as Application.logMessageReceived); nothing is printed.
	public static class Debug
	{
		public static readonly List<string> logLines = new List<string>();
		public static bool isDebugBuild { get { return false; } }
		public static bool developerConsoleVisible { get; set; }

		static void Add(LogType type, object message, string stack)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (logLines) logLines.Add((type == LogType.Log ? "" : type + ": ") + text);
			Application.RaiseLog(text, stack ?? "", type);
		}
		public static void Log(object message) { Add(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Add(LogType.Log, message, null); }
		public static void LogFormat(string format, params object[] args) { Add(LogType.Log, string.Format(format, args), null); }
		public static void LogWarning(object message) { Add(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Add(LogType.Warning, message, null); }
		public static void LogWarningFormat(string format, params object[] args) { Add(LogType.Warning, string.Format(format, args), null); }
		public static void LogError(object message) { Add(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Add(LogType.Error, message, null); }
		public static void LogErrorFormat(string format, params object[] args) { Add(LogType.Error, string.Format(format, args), null); }
		public static void LogException(Exception exception) { Add(LogType.Exception, exception == null ? null : exception.GetType().Name + ": " + exception.Message, exception?.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
		public static void Assert(bool condition) { if (!condition) Add(LogType.Assert, "Assertion failed", null); }
		public static void Assert(bool condition, object message) { if (!condition) Add(LogType.Assert, message, null); }
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
		public static void Break() { }
	}

	// Kept in memory and written to <persistentDataPath>/PlayerPrefs.json on every Set and on Save.
	public static class PlayerPrefs
	{
		static Dictionary<string, string[]> values;   // key -> [type, value]

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string[]> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string[]>();
					try
					{
						if (File.Exists(FilePath))
							values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) ?? values;
					}
					catch (Exception ex) { Debug.LogException(ex); }
				}
				return values;
			}
		}

		static void Set(string key, string type, string value) { Values[key] = new[] { type, value }; Save(); }
		static string Get(string key, string type)
		{
			string[] v;
			return Values.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
		}

		public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, "i", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { string v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { string v = Get(key, "f"); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void Save()
		{
			try { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
			catch (Exception ex) { Debug.LogException(ex); }
		}
		internal static void ResetCache() { values = null; }
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
		public static int antiAliasing { get; set; }
		public static int GetQualityLevel() { return 0; }
		public static void SetQualityLevel(int index) { }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get; set; } = Guid.NewGuid().ToString("N");
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "Stand-in Phone"; } }
		public static string operatingSystem { get { return "Android OS 7.0 / API-24"; } }
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class Handheld
	{
		public static void Vibrate() { }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get { return Engine.sceneNames.IndexOf(name); } }
		public bool isLoaded { get { return name != null; } }
		public bool IsValid() { return name != null; }
	}

	public static class SceneManager
	{
		static string active = "";
		internal static void SetActive(string name) { active = name; Time.LevelLoaded(); }
		public static Scene GetActiveScene() { return new Scene { name = active }; }
		public static int sceneCount { get { return 1; } }

		// The old scene's objects go at the end of the frame; Engine.sceneLoaded then lets the host build the new one.
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(NameOf(sceneBuildIndex)); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return Engine.RequestScene(NameOf(sceneBuildIndex)); }
		static string NameOf(int index) { return index >= 0 && index < Engine.sceneNames.Count ? Engine.sceneNames[index] : index.ToString(); }
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

	// Unity Analytics: events are kept in a list that can be read.
	public static class Analytics
	{
		public static readonly List<string> events = new List<string>();
		public static AnalyticsResult CustomEvent(string customEventName) { events.Add(customEventName); return AnalyticsResult.Ok; }
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			events.Add(customEventName + (eventData == null ? "" : " " + JsonSerializer.Serialize(eventData)));
			return AnalyticsResult.Ok;
		}
		public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			events.Add("Transaction " + productId + " " + amount + " " + currency);
			return AnalyticsResult.Ok;
		}
	}
}
