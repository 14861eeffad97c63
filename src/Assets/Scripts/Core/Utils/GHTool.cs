using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Game Hive tools: conversions, text formatting, animations, coroutines
/// </summary>
public static class GHTool
{
	#region Conversion

	/// <summary>
	/// Converts a value as read from JSON or a save (string, long, double, bool, or the type itself) to T
	/// </summary>
	public static bool TryConvert<T>(this object value, out T result)
	{
		result = default(T);

		if (value == null)
		{
			return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;
		}

		if (value is T)
		{
			result = (T)value;
			return true;
		}

		Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
		try
		{
			object converted = null;
			if (type.IsEnum)
			{
				string enumString = value as string;
				if (enumString != null)
				{
					converted = Enum.Parse(type, enumString.Trim(), true);
				}
				else
				{
					converted = Enum.ToObject(type, Convert.ToInt64(value, CultureInfo.InvariantCulture));
				}
			}
			else if (type == typeof(DateTime))
			{
				string dateString = value as string;
				if (dateString != null)
				{
					double seconds;
					if (double.TryParse(dateString, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
					{
						converted = UNIX_EPOCH.AddSeconds(seconds);
					}
					else
					{
						converted = DateTime.Parse(dateString, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
					}
				}
				else
				{
					converted = UNIX_EPOCH.AddSeconds(Convert.ToDouble(value, CultureInfo.InvariantCulture));
				}
			}
			else if (type == typeof(TimeSpan))
			{
				string timeSpanString = value as string;
				if (timeSpanString != null)
				{
					converted = TimeSpan.Parse(timeSpanString, CultureInfo.InvariantCulture);
				}
				else
				{
					converted = TimeSpan.FromSeconds(Convert.ToDouble(value, CultureInfo.InvariantCulture));
				}
			}
			else if (type == typeof(string))
			{
				converted = Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			else if (type == typeof(bool) && value is string)
			{
				string boolString = ((string)value).Trim();
				converted = boolString == "1" || boolString.Equals("true", StringComparison.OrdinalIgnoreCase);
			}
			else if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(type))
			{
				converted = Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
			}
			else
			{
				return false;
			}

			result = (T)converted;
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	public static T GetValueOrDefault<T>(string key, Dictionary<string, object> dict, T valueIfNotFound = default(T))
	{
		object value;
		T result;
		if (dict != null && dict.TryGetValue(key, out value) && TryConvert(value, out result))
		{
			return result;
		}
		return valueIfNotFound;
	}

	public static string GetValueOrDefault(string key, Dictionary<string, object> dict, string valueIfNotFound)
	{
		return GetValueOrDefault<string>(key, dict, valueIfNotFound);
	}

	/// <summary>
	/// The value at the key, or a new T when there is none
	/// </summary>
	public static T GetValueOrEmpty<T>(string key, Dictionary<string, object> dict) where T : new()
	{
		object value;
		T result;
		if (dict != null && dict.TryGetValue(key, out value) && value != null && TryConvert(value, out result))
		{
			return result;
		}
		return new T();
	}

	/// <summary>
	/// The value at the key as a string, empty when there is none
	/// </summary>
	public static string GetStringFromDict(string key, Dictionary<string, object> dict)
	{
		object value;
		if (dict != null && dict.TryGetValue(key, out value) && value != null)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
		return string.Empty;
	}

	private static Dictionary<object, string> enumStrings = new Dictionary<object, string>();

	/// <summary>
	/// The name of the enum value (cached)
	/// </summary>
	public static string GetEnumString(this object value)
	{
		if (value == null)
		{
			return string.Empty;
		}

		string enumString;
		if (!enumStrings.TryGetValue(value, out enumString))
		{
			enumString = value.ToString();
			enumStrings[value] = enumString;
		}
		return enumString;
	}

	/// <summary>
	/// The enum value with this name (or number); default(T) when there is none
	/// </summary>
	public static T GetEnum<T>(this string value)
	{
		T result;
		if (TryConvert(value, out result))
		{
			return result;
		}
		LogErrorInTestMode("Can't convert " + value + " to " + typeof(T));
		return default(T);
	}

	public static List<int> ParseStringToListInt(string listString)
	{
		List<int> list = new List<int>();
		if (string.IsNullOrEmpty(listString))
		{
			return list;
		}

		string[] values = listString.Split(',');
		for (int i = 0; i < values.Length; i++)
		{
			int intValue;
			if (int.TryParse(values[i].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
			{
				list.Add(intValue);
			}
		}
		return list;
	}

	public static List<int> ConvertToIntList(List<object> list)
	{
		List<int> intList = new List<int>();
		if (list == null)
		{
			return intList;
		}

		for (int i = 0; i < list.Count; i++)
		{
			int intValue;
			if (TryConvert(list[i], out intValue))
			{
				intList.Add(intValue);
			}
		}
		return intList;
	}

	/// <summary>
	/// Splits a comma separated row; a field in double quotes may hold commas and doubled quotes
	/// </summary>
	public static string[] ParseRow(string row)
	{
		List<string> fields = new List<string>();
		StringBuilder field = new StringBuilder();
		bool inQuotes = false;

		row = row.TrimEnd('\r', '\n');
		for (int i = 0; i < row.Length; i++)
		{
			char c = row[i];
			if (inQuotes)
			{
				if (c == '"')
				{
					if (i + 1 < row.Length && row[i + 1] == '"')
					{
						field.Append('"');
						i++;
					}
					else
					{
						inQuotes = false;
					}
				}
				else
				{
					field.Append(c);
				}
			}
			else if (c == '"')
			{
				inQuotes = true;
			}
			else if (c == ',')
			{
				fields.Add(field.ToString());
				field.Length = 0;
			}
			else
			{
				field.Append(c);
			}
		}
		fields.Add(field.ToString());

		return fields.ToArray();
	}

	#endregion

	#region Text

	/// <summary>
	/// string.Format that gives back the text unchanged when it has no arguments or does not fit them
	/// </summary>
	public static string Format(this string format, params object[] args)
	{
		if (string.IsNullOrEmpty(format) || args == null || args.Length == 0)
		{
			return format;
		}

		try
		{
			return string.Format(format, args);
		}
		catch (FormatException e)
		{
			LogErrorInTestMode("Format failed for <" + format + ">: " + e.Message);
			return format;
		}
	}

	public static string ReplaceStringInString(this string text, string oldString, string newString)
	{
		if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(oldString))
		{
			return text;
		}
		return text.Replace(oldString, newString ?? string.Empty);
	}

	private static readonly string[] SHORT_SUFFIXES = { string.Empty, "K", "M", "B", "T" };

	/// <summary>
	/// A number in short form: 1.23K, 4.5M, 6B, 7.89T, then 1.2aa, 3.4ab ... (or 1.2e15 when the player chose scientific notation).
	/// Below 1000 the number shows with up to two decimals, or without decimals when showDecimals is false.
	/// </summary>
	public static string ShowDoubleInShortString(double value, bool showDecimals = true)
	{
		if (double.IsNaN(value) || double.IsInfinity(value))
		{
			return value.ToString(CultureInfo.InvariantCulture);
		}

		string sign = value < 0 ? "-" : string.Empty;
		double absValue = Math.Abs(value);

		if (absValue < 1000)
		{
			if (showDecimals)
			{
				return sign + TruncateDecimals(absValue).ToString("0.##", CultureInfo.InvariantCulture);
			}
			return sign + Math.Floor(absValue).ToString("0", CultureInfo.InvariantCulture);
		}

		int exponent = (int)Math.Floor(Math.Log10(absValue));
		double scientificValue = absValue / Math.Pow(10, exponent);
		if (scientificValue >= 10)
		{
			scientificValue /= 10;
			exponent++;
		}
		else if (scientificValue < 1)
		{
			scientificValue *= 10;
			exponent--;
		}

		int group = exponent / 3;
		if (group >= SHORT_SUFFIXES.Length && Singleton<OptionsController>.instance.showScientific)
		{
			return sign + TruncateDecimals(scientificValue).ToString("0.##", CultureInfo.InvariantCulture) + "e" + exponent;
		}

		double groupValue = scientificValue * Math.Pow(10, exponent - group * 3);
		return sign + TruncateDecimals(groupValue).ToString("0.##", CultureInfo.InvariantCulture) + GetShortSuffix(group);
	}

	private static double TruncateDecimals(double value)
	{
		return Math.Floor(value * 100 + 1e-6) / 100;
	}

	private static string GetShortSuffix(int group)
	{
		if (group < SHORT_SUFFIXES.Length)
		{
			return SHORT_SUFFIXES[group];
		}

		// aa, ab, ... az, ba, ...
		int letterIndex = group - SHORT_SUFFIXES.Length;
		return string.Empty + (char)('a' + letterIndex / 26 % 26) + (char)('a' + letterIndex % 26);
	}

	/// <summary>
	/// 2d 03:04:05, or 03:04:05 under a day
	/// </summary>
	public static string ShowTimeSpan(TimeSpan timeSpan)
	{
		if (timeSpan < TimeSpan.Zero)
		{
			timeSpan = TimeSpan.Zero;
		}

		if (timeSpan.Days > 0)
		{
			return string.Format("{0}d {1:00}:{2:00}:{3:00}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		}
		return ShowTimeSpanHoursMinutesSeconds(timeSpan);
	}

	/// <summary>
	/// 01:02:03 (hours counted past a day)
	/// </summary>
	public static string ShowTimeSpanHoursMinutesSeconds(TimeSpan timeSpan)
	{
		if (timeSpan < TimeSpan.Zero)
		{
			timeSpan = TimeSpan.Zero;
		}
		return string.Format("{0:00}:{1:00}:{2:00}", (int)timeSpan.TotalHours, timeSpan.Minutes, timeSpan.Seconds);
	}

	/// <summary>
	/// 1:02:03, or 2:03 under an hour
	/// </summary>
	public static string ShowTimeSpanHoursMinutesSecondsNoLeadingZero(TimeSpan timeSpan)
	{
		if (timeSpan < TimeSpan.Zero)
		{
			timeSpan = TimeSpan.Zero;
		}

		int hours = (int)timeSpan.TotalHours;
		if (hours > 0)
		{
			return string.Format("{0}:{1:00}:{2:00}", hours, timeSpan.Minutes, timeSpan.Seconds);
		}
		return string.Format("{0}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
	}

	/// <summary>
	/// How long ago the time was: 3d, 5h, 12m, 30s
	/// </summary>
	public static string GetTimePassedString(DateTime time)
	{
		if (time.Kind == DateTimeKind.Local)
		{
			time = time.ToUniversalTime();
		}

		TimeSpan passed = GHTime.currentTimeUTC - time;
		if (passed < TimeSpan.Zero)
		{
			passed = TimeSpan.Zero;
		}

		if (passed.TotalDays >= 1)
		{
			return (int)passed.TotalDays + "d";
		}
		if (passed.TotalHours >= 1)
		{
			return (int)passed.TotalHours + "h";
		}
		if (passed.TotalMinutes >= 1)
		{
			return (int)passed.TotalMinutes + "m";
		}
		return (int)passed.TotalSeconds + "s";
	}

	/// <summary>
	/// How long ago the time (as sent by the server: a date or unix seconds) was; empty when it can't be read
	/// </summary>
	public static string GetTimePassedString(string time)
	{
		DateTime dateTime;
		if (string.IsNullOrEmpty(time) || !TryConvert(time, out dateTime))
		{
			return string.Empty;
		}
		return GetTimePassedString(dateTime);
	}

	private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	#endregion

	#region App

	public static RuntimePlatform GetCurrentPlatform()
	{
		return Application.platform;
	}

	/// <summary>
	/// The major and minor parts of a version as a number: "1.4.0" is 1.4
	/// </summary>
	public static double GetMajorAppVersion(string appVersion)
	{
		string[] versionParts = appVersion.Split('.');
		string majorVersion = versionParts[0];
		if (versionParts.Length > 1)
		{
			majorVersion += "." + versionParts[1];
		}

		double result;
		double.TryParse(majorVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
		return result;
	}

	public static void LogErrorInTestMode(string message)
	{
		if (GameModel.isTestMode)
		{
			GHDebug.LogError(message);
		}
	}

	#endregion

	#region Screen

	// the game is laid out 10.8 units wide for a phone (9:16); an iPad is 3:4
	private const float SCREEN_WIDTH_UNITS = 10.8f;
	private const float PHONE_ASPECT = 9f / 16f;
	private const float IPAD_ASPECT = 3f / 4f;

	/// <summary>
	/// Sets every camera's size so that the screen is 10.8 units wide in portrait
	/// </summary>
	public static void ResizeAllCameras()
	{
		Camera[] cameras = UnityEngine.Object.FindObjectsOfType<Camera>();
		for (int i = 0; i < cameras.Length; i++)
		{
			Camera camera = cameras[i];
			if (camera.pixelHeight > camera.pixelWidth)
			{
				camera.orthographicSize = SCREEN_WIDTH_UNITS * ((float)camera.pixelHeight / (float)camera.pixelWidth) * 0.5f;
			}
			else
			{
				camera.orthographicSize = SCREEN_WIDTH_UNITS * 0.5f;
			}
		}
	}

	/// <summary>
	/// The phone value on a 9:16 screen, the iPad value on a 3:4 one, in between for screens in between
	/// </summary>
	public static float ConvertBaseOnAspect(float phoneValue, float iPadValue = 0.8f)
	{
		if (Screen.height <= 0)
		{
			return phoneValue;
		}

		float aspect = (float)Screen.width / (float)Screen.height;
		float t = Mathf.Clamp01((aspect - PHONE_ASPECT) / (IPAD_ASPECT - PHONE_ASPECT));
		return Mathf.Lerp(phoneValue, iPadValue, t);
	}

	public static Color getColorWithAlpha(Color color, float alpha)
	{
		return new Color(color.r, color.g, color.b, alpha);
	}

	#endregion

	#region Coroutines

	/// <summary>
	/// Runs coroutines and callbacks for code that is not a MonoBehaviour
	/// </summary>
	private class GHToolBehaviour : MonoBehaviour
	{
		public IEnumerator CallbackAfter(Action callback, float delay)
		{
			yield return new WaitForSeconds(delay);
			if (callback != null)
			{
				callback();
			}
		}
	}

	private static GHToolBehaviour _behaviour;
	private static GHToolBehaviour behaviour
	{
		get
		{
			if (_behaviour == null)
			{
				GameObject behaviourGO = new GameObject("GHTool");
				UnityEngine.Object.DontDestroyOnLoad(behaviourGO);
				_behaviour = behaviourGO.AddComponent<GHToolBehaviour>();
			}
			return _behaviour;
		}
	}

	public static Coroutine RunCoroutine(IEnumerator coroutine)
	{
		return behaviour.StartCoroutine(coroutine);
	}

	/// <summary>
	/// Calls the callback after delay seconds (game time)
	/// </summary>
	public static Coroutine ScheduleCallback(Action callback, float delay)
	{
		return behaviour.StartCoroutine(behaviour.CallbackAfter(callback, delay));
	}

	#endregion

	#region Animation

	private const float DEFAULT_ANIMATION_TIME = 1f;

	/// <summary>
	/// Waits delay seconds (as a tween on the object, so that StopAnimation cancels it too), then calls onStart and
	/// starts the animation; createTween gives null when it has set the end values at once (no time)
	/// </summary>
	private static void StartAnimation(GameObject go, float delay, Action onStart, Action onComplete, Func<LTDescr> createTween)
	{
		Action start = () => {
			if (onStart != null)
			{
				onStart();
			}

			LTDescr tween = createTween();
			if (tween != null)
			{
				tween.setOnComplete(onComplete);
			}
			else if (onComplete != null)
			{
				onComplete();
			}
		};

		if (delay > 0f)
		{
			LeanTween.value(go, (float v) => { }, 0f, 1f, delay).setOnComplete(start);
		}
		else
		{
			start();
		}
	}

	public static void Move(this GameObject go, Vector3 from, Vector3 to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, LeanTweenType easeType = LeanTweenType.linear, Action onStart = null, Action onComplete = null)
	{
		go.transform.position = from;
		MoveTo(go, to, time, delay, easeType, onStart, onComplete);
	}

	public static void MoveTo(this GameObject go, Vector3 to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, LeanTweenType easeType = LeanTweenType.linear, Action onStart = null, Action onComplete = null)
	{
		StartAnimation(go, delay, onStart, onComplete, () => {
			if (time <= 0f)
			{
				go.transform.position = to;
				return null;
			}
			return LeanTween.move(go, to, time).setEase(easeType);
		});
	}

	public static void MoveLocal(this GameObject go, Vector3 from, Vector3 to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, LeanTweenType easeType = LeanTweenType.linear, Action onStart = null, Action onComplete = null)
	{
		go.transform.localPosition = from;
		MoveToLocal(go, to, time, delay, easeType, onStart, onComplete);
	}

	public static void MoveToLocal(this GameObject go, Vector3 to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, LeanTweenType easeType = LeanTweenType.linear, Action onStart = null, Action onComplete = null)
	{
		StartAnimation(go, delay, onStart, onComplete, () => {
			if (time <= 0f)
			{
				go.transform.localPosition = to;
				return null;
			}
			return LeanTween.moveLocal(go, to, time).setEase(easeType);
		});
	}

	public static void Scale(this GameObject go, Vector3 from, Vector3 to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, LeanTweenType easeType = LeanTweenType.linear, Action onStart = null, Action onComplete = null)
	{
		go.transform.localScale = from;
		ScaleTo(go, to, time, delay, easeType, onStart, onComplete);
	}

	public static void ScaleTo(this GameObject go, Vector3 to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, LeanTweenType easeType = LeanTweenType.linear, Action onStart = null, Action onComplete = null)
	{
		StartAnimation(go, delay, onStart, onComplete, () => {
			if (time <= 0f)
			{
				go.transform.localScale = to;
				return null;
			}
			return LeanTween.scale(go, to, time).setEase(easeType);
		});
	}

	public static void Rotate(this GameObject go, Vector3 from, Vector3 to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, LeanTweenType easeType = LeanTweenType.linear, Action onStart = null, Action onComplete = null)
	{
		go.transform.eulerAngles = from;
		StartAnimation(go, delay, onStart, onComplete, () => {
			if (time <= 0f)
			{
				go.transform.eulerAngles = to;
				return null;
			}
			// through the angles between from and to (not the shortest way round)
			return LeanTween.value(go, (float t) => { go.transform.eulerAngles = Vector3.LerpUnclamped(from, to, t); }, 0f, 1f, time).setEase(easeType);
		});
	}

	public static void RotateToLocal(this GameObject go, Vector3 to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, LeanTweenType easeType = LeanTweenType.linear, Action onStart = null, Action onComplete = null)
	{
		StartAnimation(go, delay, onStart, onComplete, () => {
			if (time <= 0f)
			{
				go.transform.localEulerAngles = to;
				return null;
			}
			return LeanTween.rotateLocal(go, to, time).setEase(easeType);
		});
	}

	/// <summary>
	/// Fades the colour of the object (and of its children when recursive) from one colour to another
	/// </summary>
	public static void Fade(this GameObject go, Color from, Color to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, bool recursive = true, Action onStart = null, Action onComplete = null)
	{
		List<Component> coloured = GetColouredComponents(go, recursive);
		for (int i = 0; i < coloured.Count; i++)
		{
			SetColor(coloured[i], from);
		}
		FadeHelper(go, coloured, from, to, time, delay, onStart, onComplete);
	}

	/// <summary>
	/// Fades the colour of the object (and of its children when recursive) from its colour to another
	/// </summary>
	public static void FadeTo(this GameObject go, Color to, float time = DEFAULT_ANIMATION_TIME, float delay = 0f, bool recursive = true, Action onStart = null, Action onComplete = null)
	{
		FadeHelper(go, GetColouredComponents(go, recursive), null, to, time, delay, onStart, onComplete);
	}

	private static void FadeHelper(GameObject go, List<Component> coloured, Color? from, Color to, float time, float delay, Action onStart, Action onComplete)
	{
		Color[] startColors = new Color[coloured.Count];
		Action<float> setColors = (t) => {
			for (int i = 0; i < coloured.Count; i++)
			{
				if (coloured[i] != null)
				{
					SetColor(coloured[i], Color.Lerp(startColors[i], to, t));
				}
			}
		};

		StartAnimation(go, delay, onStart, onComplete, () => {
			for (int i = 0; i < coloured.Count; i++)
			{
				startColors[i] = from.HasValue ? from.Value : GetColor(coloured[i]);
			}

			if (time <= 0f)
			{
				setColors(1f);
				return null;
			}
			return LeanTween.value(go, setColors, 0f, 1f, time);
		});
	}

	private static List<Component> GetColouredComponents(GameObject go, bool recursive)
	{
		List<Component> coloured = new List<Component>();
		Component[] components = recursive ? go.GetComponentsInChildren<Component>(true) : go.GetComponents<Component>();
		for (int i = 0; i < components.Length; i++)
		{
			if (HasColor(components[i]))
			{
				coloured.Add(components[i]);
			}
		}
		return coloured;
	}

	private static bool HasColor(Component component)
	{
		return component is tk2dBaseSprite || component is tk2dTextMesh || component is TMPro.TMP_Text
			|| component is SpriteRenderer || component is TextMesh || component is UnityEngine.UI.Graphic;
	}

	private static Color GetColor(Component component)
	{
		if (component is tk2dBaseSprite) { return ((tk2dBaseSprite)component).color; }
		if (component is tk2dTextMesh) { return ((tk2dTextMesh)component).color; }
		if (component is TMPro.TMP_Text) { return ((TMPro.TMP_Text)component).color; }
		if (component is SpriteRenderer) { return ((SpriteRenderer)component).color; }
		if (component is TextMesh) { return ((TextMesh)component).color; }
		if (component is UnityEngine.UI.Graphic) { return ((UnityEngine.UI.Graphic)component).color; }
		return Color.white;
	}

	private static void SetColor(Component component, Color color)
	{
		if (component is tk2dBaseSprite) { ((tk2dBaseSprite)component).color = color; }
		else if (component is tk2dTextMesh) { ((tk2dTextMesh)component).color = color; }
		else if (component is TMPro.TMP_Text) { ((TMPro.TMP_Text)component).color = color; }
		else if (component is SpriteRenderer) { ((SpriteRenderer)component).color = color; }
		else if (component is TextMesh) { ((TextMesh)component).color = color; }
		else if (component is UnityEngine.UI.Graphic) { ((UnityEngine.UI.Graphic)component).color = color; }
	}

	/// <summary>
	/// Moves a UI element in (onto the screen) or out, to the places its UILocationInfo holds,
	/// with its ease, duration and delay when animated
	/// </summary>
	public static void MoveUI(this GameObject go, bool moveIn = true, bool animation = true, Action onStart = null, Action onComplete = null)
	{
		UILocationInfo uiInfo = go.GetComponent<UILocationInfo>();
		if (uiInfo == null)
		{
			GHDebug.LogError(go.name + " has no UILocationInfo to move it by", go);
			if (onStart != null)
			{
				onStart();
			}
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}

		uiInfo.SetIsIn(moveIn);
		Vector3 target = uiInfo.GetBakedPosition(moveIn);

		LeanTween.cancel(go);
		if (animation)
		{
			MoveTo(go, target, uiInfo.animDuration, uiInfo.delay, moveIn ? uiInfo.easeInAnimation : uiInfo.easeOutAnimation, onStart, onComplete);
		}
		else
		{
			MoveTo(go, target, 0f, 0f, LeanTweenType.linear, onStart, onComplete);
		}
	}

	/// <summary>
	/// Stops the animations of the object (and of its children when recursive) where they are
	/// </summary>
	public static void StopAnimation(this GameObject go, bool recursive = true)
	{
		if (recursive)
		{
			Transform[] children = go.GetComponentsInChildren<Transform>(true);
			for (int i = 0; i < children.Length; i++)
			{
				LeanTween.cancel(children[i].gameObject);
			}
		}
		else
		{
			LeanTween.cancel(go);
		}
	}

	#endregion
}
