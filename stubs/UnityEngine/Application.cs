// Stand-in for Unity's Application, Time, Debug, PlayerPrefs, QualitySettings, SceneManager and Analytics:
// plain values for the device (an Android phone, English), a log the host can read, and PlayerPrefs kept in a
// file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11 }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian,
		Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		/// <summary>Raised for every Debug line.</summary>
		public static event LogCallback logMessageReceived;
		internal static void RaiseLog(string condition, string stackTrace, LogType type) { logMessageReceived?.Invoke(condition, stackTrace, type); }

		/// <summary>~/.local/share/TapGame, or the folder named by GAME_DATA_PATH.</summary>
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
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;
		// The package this build runs under: a plain name of the stand-in's, not the game's own package, so the
		// game's package check (LoadingScene.CheckIdentifier) stays in force; only a test's own call sets it.
		public static string identifier { get; set; } = "com.tapgame";

		/// <summary>Recorded in Engine.openedUrls.</summary>
		public static void OpenURL(string url) { Engine.openedUrls.Add(url); }
		/// <summary>Sets Engine.quitRequested: the host stops.</summary>
		public static void Quit() { Engine.quitRequested = true; }
	}

	public sealed class Time
	{
		static float scale = 1f;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		public static float timeScale { get { return scale; } set { scale = value < 0 ? 0 : value; } }

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledTime += dt;
			realtimeSinceStartup += dt;
			deltaTime = dt * scale;
			time += deltaTime;
		}
		internal static void ResetTime() { scale = 1f; deltaTime = time = unscaledTime = realtimeSinceStartup = 0; frameCount = 0; }
	}

	// The log: every line is kept in Debug.logLines (and raised as Application.logMessageReceived); nothing is printed.
	public static class Debug
	{
		public static readonly List<string> logLines = new List<string>();
		public static bool isDebugBuild { get { return false; } }

		static void Add(LogType type, object message, string stack)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (logLines) logLines.Add((type == LogType.Log ? "" : type + ": ") + text);
			Application.RaiseLog(text, stack ?? "", type);
		}
		public static void Log(object message) { Add(LogType.Log, message, null); }
		public static void Log(object message, Object context) { Add(LogType.Log, message, null); }
		public static void LogWarning(object message) { Add(LogType.Warning, message, null); }
		public static void LogWarning(object message, Object context) { Add(LogType.Warning, message, null); }
		public static void LogError(object message) { Add(LogType.Error, message, null); }
		public static void LogError(object message, Object context) { Add(LogType.Error, message, null); }
		public static void LogException(Exception exception) { Add(LogType.Exception, exception == null ? null : exception.GetType().Name + ": " + exception.Message, exception?.StackTrace); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }
	}

	// Kept in memory and written to <persistentDataPath>/PlayerPrefs.json on every Set and on Save.
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, string>();
					try
					{
						if (File.Exists(FilePath)) values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? values;
					}
					catch (Exception ex) { Debug.LogException(ex); }
				}
				return values;
			}
		}

		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Values.TryGetValue(key, out v) ? v : defaultValue; }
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
	}
}

namespace UnityEngine.SceneManagement
{
	// The old scene's objects go at the end of the frame; Engine.sceneLoaded then lets the host build the new one.
	public static class SceneManager
	{
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
		public static void LoadScene(int sceneBuildIndex) { Engine.RequestScene(sceneBuildIndex >= 0 && sceneBuildIndex < Engine.sceneNames.Count ? Engine.sceneNames[sceneBuildIndex] : sceneBuildIndex.ToString()); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }
	}
}

namespace UnityEngine.Analytics
{
	// Unity Analytics: the events are kept in a list that can be read.
	public static class Analytics
	{
		public static readonly List<string> events = new List<string>();
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> data = new List<string>();
			if (eventData != null) foreach (var kv in eventData) data.Add(kv.Key + "=" + kv.Value);
			events.Add(customEventName + " " + string.Join(",", data));
		}
		public static void Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
		{
			events.Add("Transaction " + productId + " " + amount + " " + currency);
		}
	}
}
