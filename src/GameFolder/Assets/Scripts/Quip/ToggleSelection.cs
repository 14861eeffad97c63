/*
 * Moves a highlight across equal-width slots by setting its anchors, optionally tweened, and
 * raises onSelectionChanged. Toggle steps to the next slot and wraps around.
 */
using UnityEngine;

public class ToggleSelection : MonoBehaviour 
{
	public int selectedIndex { get; set; }
	public delegate void SelectionChangedEvent(int selectionIndex);
	public event SelectionChangedEvent onSelectionChanged;
	public RectTransform highlight;
	
	public int selectionCount;
	public float highlightAnimTime;
	
	private float xWidth;
	
	void Awake()
	{
		// Example: a selectionCount of 3 gives a width of 1/3, so slot 2 spans anchors 0.667 to 1.
		xWidth = 1f / selectionCount;		
		SetSelection(0, false);
	}
	
	public void SetSelection(int i, bool animate = true)
	{
		selectedIndex = i;
		
		if (animate && highlightAnimTime > 0)
		{
			// Tweens from the current anchor. The event below fires immediately, not when the
			// tween ends.
			LeanTween.value(this.gameObject, MoveHighlight, highlight.anchorMin.x, i * xWidth, highlightAnimTime);
		}
		else 
		{
			MoveHighlight(i * xWidth);			
		}
		if (onSelectionChanged != null)
		{
			onSelectionChanged(selectedIndex);
		}
	}
	
	private void MoveHighlight(float anchorMinX)
	{
		highlight.anchorMin = new Vector2(anchorMinX, 0);
		highlight.anchorMax = new Vector2(anchorMinX + xWidth, 1);
	}
	
	public void Toggle()
	{
		// Wraps around. With 3 slots, index 2 goes to 0.
		SetSelection((selectedIndex + 1) % selectionCount);
	}
}
