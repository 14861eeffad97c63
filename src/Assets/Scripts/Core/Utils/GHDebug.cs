using UnityEngine;

/// <summary>
/// Game Hive logging, written through UnityEngine.Debug
/// </summary>
public class GHDebug
{
	public static void Log(object message, Object context = null)
	{
		Debug.Log(message, context);
	}

	public static void LogWarning(object message, Object context = null)
	{
		Debug.LogWarning(message, context);
	}

	public static void LogError(object message, Object context = null)
	{
		Debug.LogError(message, context);
	}
}
