// Stand-in for Unity UI (UnityEngine.UI), UnityEngine.EventSystems, Canvas and TouchScreenKeyboard:
// components that keep what is set on them.
using System;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The on-screen keyboard: Open gives an active keyboard holding the text; the host types into it
	// (sets text, then done or wasCanceled).
	public class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
		public static bool visible { get { return current != null && current.active; } }
		public static TouchScreenKeyboard current { get; private set; }
		internal static void Close() { current = null; }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }

		TouchScreenKeyboard(string text) { this.text = text ?? ""; active = true; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return current = new TouchScreenKeyboard(text);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : MonoBehaviour
	{
		static EventSystem currentSystem;
		/// <summary>The event system; one is made on first use.</summary>
		public static EventSystem current
		{
			get
			{
				if (currentSystem == null) currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>();
				return currentSystem;
			}
		}
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}
}

namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform
		{
			get
			{
				if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
				return (RectTransform)transform;
			}
		}
	}

	// Text keeps its string and style; its preferred height is measured with a plain metric: a character is
	// half the font size wide, a line is the font size high, lines wrap at the rect's width.
	public class Text : Graphic
	{
		string value = "";
		public string text { get { return value; } set { this.value = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;

		internal float preferredHeight
		{
			get
			{
				if (value.Length == 0) return 0;
				float width = rectTransform.sizeDelta.x, cw = fontSize * 0.5f;
				int lines = 0;
				foreach (string line in value.Split('\n'))
					lines += width > 0 ? Math.Max(1, (int)Math.Ceiling(line.Length * cw / width)) : 1;
				return lines * fontSize;
			}
		}
	}

	public class Image : Graphic
	{
		float fill = 1f;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class InputField : MonoBehaviour
	{
		public string text { get; set; } = "";
		public bool interactable { get; set; } = true;
		public bool isFocused { get; private set; }
		public void ActivateInputField() { isFocused = true; }
		public void Select() { EventSystems.EventSystem.current.SetSelectedGameObject(gameObject); }
	}

	// A scroll view: content, velocity and the vertical position (1 = top) are kept.
	public class ScrollRect : MonoBehaviour
	{
		public RectTransform content { get; set; }
		public Vector2 velocity { get; set; }
		public float verticalNormalizedPosition { get; set; } = 1f;
	}

	public class LayoutElement : MonoBehaviour
	{
		public float minHeight { get; set; } = -1;
		public float preferredHeight { get; set; } = -1;
	}

	public class VerticalLayoutGroup : MonoBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
	}

	// Preferred height: the largest of a Text's measured height and a LayoutElement's min and preferred heights;
	// a vertical group adds up its active children and its padding; with none of these, the rect's height.
	public static class LayoutUtility
	{
		public static float GetPreferredHeight(RectTransform rect)
		{
			if (rect == null) return 0;
			float best = -1;
			Text text = rect.GetComponent<Text>();
			if (text != null && text.enabled) best = text.preferredHeight;
			LayoutElement le = rect.GetComponent<LayoutElement>();
			if (le != null && le.enabled) best = Math.Max(best, Math.Max(le.minHeight, le.preferredHeight));
			VerticalLayoutGroup vg = rect.GetComponent<VerticalLayoutGroup>();
			if (vg != null && vg.enabled)
			{
				float sum = vg.padding.vertical;
				foreach (Transform ch in rect)
					if (ch.gameObject.activeSelf && ch is RectTransform rt) sum += GetPreferredHeight(rt);
				best = Math.Max(best, sum);
			}
			return best >= 0 ? best : rect.sizeDelta.y;
		}
	}
}
