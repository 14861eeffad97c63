// Stand-in for Unity's Input, Screen and the device enums: key presses and taps come from the host through
// Engine.PressKey / Engine.Tap and are seen for one frame, as the engine reports them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static readonly List<KeyCode> queuedKeys = new List<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		static readonly List<Vector2> queuedTaps = new List<Vector2>();
		static Touch[] current = new Touch[0];
		static int nextFinger;

		public static bool mousePresent { get { return false; } }
		public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.Portrait; } }
		public static Vector3 mousePosition { get; private set; }

		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKey(KeyCode key) { return keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }

		public static int touchCount { get { return current.Length; } }
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static Touch GetTouch(int index) { return current[index]; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && System.Array.Exists(current, t => t.phase == TouchPhase.Began); }
		public static bool GetMouseButtonUp(int button) { return button == 0 && System.Array.Exists(current, t => t.phase == TouchPhase.Ended); }
		public static bool GetMouseButton(int button) { return button == 0 && current.Length > 0; }

		internal static void QueueKey(KeyCode key) { queuedKeys.Add(key); }
		internal static void QueueTap(Vector2 pos) { queuedTaps.Add(pos); }

		// Called at the start of each frame: last frame's taps end, queued ones begin, queued keys go down.
		internal static void BeginFrame()
		{
			keysUp.Clear();
			keysUp.UnionWith(keysDown);
			keysDown.Clear();
			keysDown.UnionWith(queuedKeys);
			keysUp.ExceptWith(keysDown);
			queuedKeys.Clear();

			List<Touch> now = new List<Touch>();
			foreach (Touch t in current)
				if (t.phase == TouchPhase.Began)
				{
					Touch e = t;
					e.phase = TouchPhase.Ended;
					now.Add(e);
				}
			foreach (Vector2 p in queuedTaps)
			{
				now.Add(new Touch { fingerId = nextFinger++ % 10, position = p, phase = TouchPhase.Began });
			}
			queuedTaps.Clear();
			current = now.ToArray();
			if (current.Length > 0) mousePosition = new Vector3(current[current.Length - 1].position.x, current[current.Length - 1].position.y, 0);
		}

		internal static void ResetInput()
		{
			queuedKeys.Clear(); keysDown.Clear(); keysUp.Clear(); queuedTaps.Clear();
			current = new Touch[0];
			nextFinger = 0;
			mousePosition = Vector3.zero;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
	}
}
