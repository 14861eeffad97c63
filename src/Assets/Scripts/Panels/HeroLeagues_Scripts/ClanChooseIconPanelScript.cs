/*
 * Fills a scrolling list with one ClanChooseIconListItem per clan icon, marking the current one.
 * Each click passes the chosen ID to the caller's action and then closes this panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ClanChooseIconPanelScript : PanelScript 
{
	public GameObject listItemPrefab;
	public RectTransform scrollListContent;
	public Canvas scrollListCanvas;
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;
	
	void Start()
	{	
		bigButtonTop.OnClick += BigCloseButtonHandler;
		bigButtonBottom.OnClick += BigCloseButtonHandler;
		
		scrollListCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
	public void Init(ClanIconID currentSelectedIconID, Action<ClanIconID> clanIconClickedAction)
	{
		SpawnListItems(currentSelectedIconID, clanIconClickedAction);
	}
	
	public virtual void SpawnListItems(ClanIconID currentSelectedIconID, Action<ClanIconID> clanIconClickedAction)
	{
		ClanIconID[] clanIconIDs = Enum.GetValues(typeof(ClanIconID)) as ClanIconID[];
		
		// Skip Test icon
		for (int i = 1; i < clanIconIDs.Length; i++)
		{
			GameObject instance = GameObject.Instantiate(listItemPrefab);
			
			// Passing false keeps the prefab's local layout under the list content; only z is then
			// forced to 0.
			instance.transform.SetParent(scrollListContent, false);
			Vector3 pos = instance.transform.localPosition;
			pos.z = 0;
			instance.transform.localPosition = pos;
			
			ClanIconID currentClanIconID = clanIconIDs[i];
			ClanChooseIconListItem chooseIconListItem = instance.GetComponent<ClanChooseIconListItem>();
			chooseIconListItem.Initialize(currentClanIconID, clanIconClickedAction, currentClanIconID == currentSelectedIconID);
			// Added after the item's own handler, so the chosen ID is reported before the panel
			// closes.
			chooseIconListItem.iconButton.OnClick += SmallCloseButtonHandler;
		}
	}
}
