// Stand-in for Unity UI (UnityEngine.UI), UnityEngine.Events and UnityEngine.EventSystems, plus Canvas and
// TouchScreenKeyboard: components that keep what is set on them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEventBase { }

	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
	}
}

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public Camera worldCamera { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public float planeDistance { get; set; } = 100f;
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool overrideSorting { get; set; }
		public bool isRootCanvas { get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; } }
		public static void ForceUpdateCanvases() { }
	}

	public class CanvasGroup : Behaviour
	{
		public float alpha { get; set; } = 1f;
		public bool interactable { get; set; } = true;
		public bool blocksRaycasts { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
	}

	public class CanvasRenderer : Component
	{
		public void SetAlpha(float alpha) { this.alpha = alpha; }
		public float GetAlpha() { return alpha; }
		float alpha = 1f;
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// The on-screen keyboard: opening it gives an active keyboard holding the text; the host may type into it
	// (set text, then done or wasCanceled).
	public class TouchScreenKeyboard
	{
		public static bool hideInput { get; set; }
		public static bool isSupported { get { return true; } }
		public static bool visible { get { return current != null && current.active; } }
		public static TouchScreenKeyboard current { get; private set; }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; set; }
		public bool wasCanceled { get; set; }
		public TouchScreenKeyboardType type { get; private set; }

		TouchScreenKeyboard(string text, TouchScreenKeyboardType type) { this.text = text ?? ""; this.type = type; active = true; }

		public static TouchScreenKeyboard Open(string text) { return Open(text, TouchScreenKeyboardType.Default); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection = true, bool multiline = false, bool secure = false, bool alert = false, string textPlaceholder = "")
		{
			return current = new TouchScreenKeyboard(text, keyboardType);
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class BaseEventData { }
	public class PointerEventData : BaseEventData
	{
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public int pointerId { get; set; }
	}
	public interface IEventSystemHandler { }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

	public class EventSystem : UIBehaviour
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
			set { currentSystem = value; }
		}
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { currentSelectedGameObject = selected; }
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int pointerId) { return false; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public virtual Material material { get; set; }
		public bool raycastTarget { get; set; } = true;
		public RectTransform rectTransform
		{
			get
			{
				if (!(transform is RectTransform)) gameObject.AddComponent<RectTransform>();
				return (RectTransform)transform;
			}
		}
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { Color c = color; c.a = alpha; color = c; }
		public void CrossFadeColor(Color target, float duration, bool ignoreTimeScale, bool useAlpha) { color = target; }
		public virtual void SetAllDirty() { }
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
	}

	public class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	public interface ILayoutElement
	{
		float minWidth { get; }
		float preferredWidth { get; }
		float flexibleWidth { get; }
		float minHeight { get; }
		float preferredHeight { get; }
		float flexibleHeight { get; }
	}

	// Text keeps its string and style; its preferred size is measured with a plain per-character metric
	// (half the font size wide, line spacing times font size high, wrapped to the rect's width).
	public class Text : MaskableGraphic, ILayoutElement
	{
		string value = "";
		public virtual string text { get { return value; } set { this.value = value ?? ""; } }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public float lineSpacing { get; set; } = 1f;
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public int resizeTextMinSize { get; set; } = 10;
		public int resizeTextMaxSize { get; set; } = 40;
		public bool alignByGeometry { get; set; }
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }

		int Lines(float width)
		{
			float cw = fontSize * 0.5f;
			int lines = 0;
			foreach (string line in value.Split('\n'))
			{
				float w = line.Length * cw;
				lines += horizontalOverflow == HorizontalWrapMode.Wrap && width > 0 ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
			}
			return lines;
		}
		public float minWidth { get { return 0; } }
		public float preferredWidth { get { float m = 0; foreach (string l in value.Split('\n')) m = Math.Max(m, l.Length * fontSize * 0.5f); return m; } }
		public float flexibleWidth { get { return -1; } }
		public float minHeight { get { return 0; } }
		public float preferredHeight { get { return value.Length == 0 ? 0 : Lines(rectTransform.rect.width) * fontSize * lineSpacing; } }
		public float flexibleHeight { get { return -1; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get; set; }
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		float fill = 1f;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
		public bool fillClockwise { get; set; } = true;
		public int fillOrigin { get; set; }
		public bool preserveAspect { get; set; }
		public void SetNativeSize() { if (sprite != null) rectTransform.sizeDelta = sprite.rect.size; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
		public Graphic targetGraphic { get; set; }
		public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
	}

	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool> { }
		bool on;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public bool isOn { get { return on; } set { if (on != value) { on = value; onValueChanged.Invoke(value); } } }
	}

	public class Slider : Selectable
	{
		public class SliderEvent : UnityEvent<float> { }
		float v;
		public float minValue { get; set; }
		public float maxValue { get; set; } = 1f;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float value { get { return v; } set { float n = Mathf.Clamp(value, minValue, maxValue); if (n != v) { v = n; onValueChanged.Invoke(n); } } }
		public float normalizedValue { get { return maxValue == minValue ? 0 : (v - minValue) / (maxValue - minValue); } set { value = minValue + value * (maxValue - minValue); } }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		string value = "";
		public string text
		{
			get { return value; }
			set
			{
				string n = value ?? "";
				if (characterLimit > 0 && n.Length > characterLimit) n = n.Substring(0, characterLimit);
				if (n == this.value) return;
				this.value = n;
				if (textComponent != null) textComponent.text = n;
				onValueChanged.Invoke(n);
			}
		}
		public int characterLimit { get; set; }
		public ContentType contentType { get; set; }
		public LineType lineType { get; set; }
		public Text textComponent { get; set; }
		public Graphic placeholder { get; set; }
		public bool isFocused { get; private set; }
		public bool readOnly { get; set; }
		public bool shouldHideMobileInput { get; set; }
		public int caretPosition { get; set; }
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
		public void MoveTextEnd(bool shift) { caretPosition = value.Length; }
	}

	public class Mask : UIBehaviour { public bool showMaskGraphic { get; set; } = true; }
	public class RectMask2D : UIBehaviour { }
	public class Outline : UIBehaviour { public Color effectColor { get; set; } = Color.black; public Vector2 effectDistance { get; set; } = new Vector2(1, -1); }
	public class Shadow : UIBehaviour { public Color effectColor { get; set; } = Color.black; public Vector2 effectDistance { get; set; } = new Vector2(1, -1); }

	public class Scrollbar : Selectable
	{
		public float value { get; set; }
		public float size { get; set; } = 0.2f;
	}

	// A scroll view: content, velocity and a normalized position that are kept.
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		Vector2 normalized = new Vector2(0, 1);
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public bool inertia { get; set; } = true;
		public float decelerationRate { get; set; } = 0.135f;
		public float scrollSensitivity { get; set; } = 1f;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public Vector2 velocity { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
		public Scrollbar horizontalScrollbar { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition { get { return normalized; } set { if (normalized != value) { normalized = value; onValueChanged.Invoke(value); } } }
		public float verticalNormalizedPosition { get { return normalized.y; } set { normalizedPosition = new Vector2(normalized.x, value); } }
		public float horizontalNormalizedPosition { get { return normalized.x; } set { normalizedPosition = new Vector2(value, normalized.y); } }
		public void StopMovement() { velocity = Vector2.zero; }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		public bool ignoreLayout { get; set; }
		public float minWidth { get; set; } = -1;
		public float minHeight { get; set; } = -1;
		public float preferredWidth { get; set; } = -1;
		public float preferredHeight { get; set; } = -1;
		public float flexibleWidth { get; set; } = -1;
		public float flexibleHeight { get; set; } = -1;
		public int layoutPriority { get; set; } = 1;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		public RectOffset padding { get; set; } = new RectOffset();
		public TextAnchor childAlignment { get; set; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
		public bool childForceExpandWidth { get; set; } = true;
		public bool childForceExpandHeight { get; set; } = true;
		public bool childControlWidth { get; set; }
		public bool childControlHeight { get; set; }
	}
	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize { get; set; } = new Vector2(100, 100);
		public Vector2 spacing { get; set; }
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }
		public FitMode horizontalFit { get; set; }
		public FitMode verticalFit { get; set; }
		public void SetLayoutVertical() { }
		public void SetLayoutHorizontal() { }
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public ScaleMode uiScaleMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
		public float matchWidthOrHeight { get; set; }
	}

	public class GraphicRaycaster : UIBehaviour { }

	// Layout sizes: the largest asked value over the layout elements on the object (a vertical group adds its
	// children and padding); an element's value of -1 means "not set".
	public static class LayoutUtility
	{
		static float Get(RectTransform rect, Func<ILayoutElement, float> of, float fallback, bool vertical)
		{
			if (rect == null) return 0;
			float best = -1;
			foreach (Component c in rect.gameObject.components)
				if (c is ILayoutElement e && !(c is Behaviour b && !b.enabled)) best = Math.Max(best, of(e));
			VerticalLayoutGroup vg = rect.GetComponent<VerticalLayoutGroup>();
			if (vertical && vg != null && vg.enabled)
			{
				float sum = vg.padding.vertical;
				int n = 0;
				foreach (Transform ch in rect)
				{
					if (!ch.gameObject.activeSelf || !(ch is RectTransform rt)) continue;
					sum += Get(rt, of, rt.rect.height, true);
					n++;
				}
				sum += Math.Max(0, n - 1) * vg.spacing;
				best = Math.Max(best, sum);
			}
			return best >= 0 ? best : fallback;
		}
		public static float GetPreferredHeight(RectTransform rect) { return Math.Max(GetMinHeight(rect), Get(rect, e => e.preferredHeight, rect == null ? 0 : rect.rect.height, true)); }
		public static float GetMinHeight(RectTransform rect) { return Get(rect, e => e.minHeight, 0, true); }
		public static float GetFlexibleHeight(RectTransform rect) { return Get(rect, e => e.flexibleHeight, 0, true); }
		public static float GetPreferredWidth(RectTransform rect) { return Math.Max(GetMinWidth(rect), Get(rect, e => e.preferredWidth, rect == null ? 0 : rect.rect.width, false)); }
		public static float GetMinWidth(RectTransform rect) { return Get(rect, e => e.minWidth, 0, false); }
		public static float GetFlexibleWidth(RectTransform rect) { return Get(rect, e => e.flexibleWidth, 0, false); }
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
