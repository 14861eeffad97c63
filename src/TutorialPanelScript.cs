/*
 * Panel whose two large buttons share one close handler. Its canvas renders through the HUD
 * camera, and a scroll indicator tracks the scroll position every frame.
 */
using UnityEngine;

public class TutorialPanelScript : PanelScript
{
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;
	public Canvas canvas;
	public UnityEngine.UI.ScrollRect scrollRect;
	public GameObject scrollIndicator;
	
	private Vector2 scrollBarPos = new Vector2(-8.72f, 6.99f);
	
	void Start()
	{
		canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
		
		bigButtonTop.OnClick += BigCloseButtonHandler;
		bigButtonBottom.OnClick += BigCloseButtonHandler;
	}
	
	void Update()
	{
		// Maps scroll position 0 (bottom) to y -8.72 and 1 (top) to y 6.99. For example, 0.5 gives
		// -8.72 + 0.5 × 15.71 ≈ -0.865.
		scrollIndicator.transform.localPosition = new Vector3(
			scrollIndicator.transform.localPosition.x,
			Mathf.Lerp(scrollBarPos.x, scrollBarPos.y, scrollRect.verticalNormalizedPosition),
			scrollIndicator.transform.localPosition.z);
	}
}
