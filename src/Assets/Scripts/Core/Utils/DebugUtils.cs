namespace Debuggers
{
	/// <summary>
	/// Debug output for the LWF code (imported there as DebugUtil)
	/// </summary>
	public static class DebugUtils
	{
		public static void LogError(object message)
		{
			GHDebug.LogError(message);
		}
	}
}
