/*
 * Test panel that fills a scroll list with ten prefab instances and closes when either of two big
 * buttons is clicked. Start only wires the buttons and the canvas camera, so something else must
 * call SpawnListItems.
 */
using UnityEngine;

public class ScrollListTestPanelScript : PanelScript
{
	
	public GameObject listItemPrefab;
	
	public RectTransform scrollListContent;
	public Canvas scrollListCanvas;
	
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;
	
	// Use this for initialization
	void Start () {
		
		this.bigButtonTop.OnClick += this.BigCloseButtonHandler;
		this.bigButtonBottom.OnClick += this.BigCloseButtonHandler;
		
		this.scrollListCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
	}
	
	public virtual void SpawnListItems ()
	{
		for (int count = 0; count < 10; count++)
		{
			GameObject listItem = Object.Instantiate(this.listItemPrefab);
			
			// Passing false keeps the prefab's local layout under the content instead of
			// preserving its world position.
			listItem.transform.SetParent(this.scrollListContent, false);
			
			// sets the position so that it lines up with the other list items
			Vector3 listItemPosition = listItem.transform.localPosition;
			listItemPosition.z = 0;
			listItem.transform.localPosition = listItemPosition;
			
			ScrollListTestListItem listItemScript = listItem.GetComponent<ScrollListTestListItem>();
			// Each item gets its loop index, so labels run from "ItemTest 0" to "ItemTest 9".
			listItemScript.Initialize(count);
		}
	}
}
