/*
 * Drives the bottom tab bar, which slides one shared scroll canvas in and out and shows one of six
 * scroll lists in it, and keeps a notification badge for each tab. Tab buttons call SwitchTab,
 * which swaps the list and the ScrollRect content, moves the canvas through GHTool.MoveUI, updates
 * tab icons and the highlight, then raises both delegates. Each tab maps to array index (int)tab -
 * 1 in notificationCircles, tabButtonSprites and tabButtonIcons, so those arrays must follow enum
 * order. Equipment-model events recompute the equipment badge, and the game-loaded event resets
 * the badges and closes the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

/// <summary>
/// Values after Closed run 1 to 6, and code subtracts one to index the per-tab arrays; TabEquipment
/// (3), for example, uses element 2.
/// </summary>
public enum Tab
{
	/// <summary>
	/// Every tab-indexed method treats values at or below this one as "no tab" and skips the
	/// lookup.
	/// </summary>
	Closed = 0,
	TabPlayer,
	TabHelper,
	TabEquipment,
	TabPet,
	TabArtifact,
	TabPerk
}

public class MenuBar : Singleton<MenuBar> 
{
	public GameObject blackBarBG;
	public GameObject scrollCanvas;
	public ScrollRect scrollRect;
	public tk2dUIItem closeScrollListButton;
	public tk2dSlicedSprite scrollBG;
	public GameObject maskTop, maskBottom;
	public tk2dUIItem tab1TabButton, tab2TabButton, tab3TabButton, tab4TabButton;
	public tk2dUIItem tab5TabButton, tab6TabButton;

	public GameObject scrollList1, scrollList2, scrollList3, scrollList4, scrollList5;
	public GameObject scrollList6;
	public RectTransform content1, content2, content3, content4, content5;
	public RectTransform content6;

	/// <summary>
	/// Badge per tab in enum order, with element 0 for TabPlayer.
	/// </summary>
	public CircleCountScript[] notificationCircles;
	
	/// <summary>
	/// Only SwitchTab assigns this, through the private setter.
	/// </summary>
	Tab _activeTab;
	public Tab activeTab {
		get {
			return _activeTab;
		}
		private set {
			_activeTab = value;
		}
	}
	
	/// <summary>
	/// Looping code reads tabButtonIcons with the same index as this array, so both arrays need at
	/// least as many elements.
	/// </summary>
	public tk2dSlicedSprite[] tabButtonSprites;
	public tk2dSprite[] tabButtonIcons;
	public tk2dSlicedSprite tabHighlight;

	public System.Action<Tab> tabSwitchedDelegate;
	/// <summary>
	/// Raised after every SwitchTab that reaches the end, open or closed, with the resulting tab.
	/// </summary>
	public System.Action<Tab> ClosedScrollListDelegate;

	void Awake()
	{
		Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
		
		closeScrollListButton.OnRelease 	+= () => { SwitchTab(Tab.Closed); };
		tab1TabButton.OnRelease 	+= () => { SwitchTab(Tab.TabPlayer); };
		tab2TabButton.OnRelease 	+= () => { SwitchTab(Tab.TabHelper); };
		tab3TabButton.OnRelease 	+= () => { SwitchTab(Tab.TabEquipment); };
		tab4TabButton.OnRelease 	+= () => { SwitchTab(Tab.TabPet); };
		tab5TabButton.OnRelease 	+= () => { SwitchTab(Tab.TabArtifact); };
		tab6TabButton.OnRelease 	+= () => { SwitchTab(Tab.TabPerk); };

		
		// Clearing all six badges hides each circle until a count arrives.
		ClearNotificationCount(Tab.TabArtifact);
		ClearNotificationCount(Tab.TabEquipment);
		ClearNotificationCount(Tab.TabHelper);
		ClearNotificationCount(Tab.TabPerk);
		ClearNotificationCount(Tab.TabPet);
		ClearNotificationCount(Tab.TabPlayer);

		// All lists start active; the first close hides them again in the MoveUI completion
		// callback.
		ActivateAllScrollLists(true, false);
	}
	
	void Start()
	{
		// Needs HUD.instance, so it runs in Start rather than Awake.
		SetScrollCanvasInPos();

		Singleton<EquipmentModel>.instance.UpdateNewIcons += EquipmentCountUpdate;
		Singleton<EquipmentModel>.instance.UpdatedBackpack += EquipmentAddedUpdate;
	}

	void OnDestroy()
	{
		Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
		closeScrollListButton.OnRelease 	-= () => { SwitchTab(Tab.Closed); };
		tab1TabButton.OnRelease 	-= () => { SwitchTab(Tab.TabPlayer); };
		tab2TabButton.OnRelease 	-= () => { SwitchTab(Tab.TabHelper); };
		tab3TabButton.OnRelease 	-= () => { SwitchTab(Tab.TabEquipment); };
		tab4TabButton.OnRelease 	-= () => { SwitchTab(Tab.TabPet); };
		tab5TabButton.OnRelease 	-= () => { SwitchTab(Tab.TabArtifact); };
		tab6TabButton.OnRelease 	-= () => { SwitchTab(Tab.TabPerk); };
		
		Singleton<EquipmentModel>.instance.UpdateNewIcons -= EquipmentCountUpdate;
		Singleton<EquipmentModel>.instance.UpdatedBackpack -= EquipmentAddedUpdate;
	}

	void GameLoadedHandler()
	{
		ClearNotificationCount(Tab.TabHelper);
		ClearNotificationCount(Tab.TabPlayer);
		// Without animation the menu closes silently, because the sound branch in SwitchTab needs
		// useAnimation.
		SwitchTab(Tab.Closed, false);
	}

	void ActivateAllScrollLists(bool isActive, bool activateContent = true)
	{
		scrollList1.gameObject.SetActive(isActive);
		scrollList2.gameObject.SetActive(isActive);
		scrollList3.gameObject.SetActive(isActive);
		scrollList4.gameObject.SetActive(isActive);
		scrollList5.gameObject.SetActive(isActive);
		scrollList6.gameObject.SetActive(isActive);
	}
	
	/// <summary>
	/// Choosing the tab that is already open closes the bar instead of reopening it.
	/// </summary>
	public void SwitchTab(Tab newTab, bool useAnimation = true)
	{
		// Closing plays the Unavailable sound at full volume; opening or switching plays
		// TapButton2 at 0.8.
		if(useAnimation && newTab != activeTab)
		{
			if(newTab == Tab.Closed)
				Singleton<AudioController>.instance.PlaySound(SoundEnum.Unavailable, AudioGroupEnum.SoundEffects, 1f);
			else
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton2, AudioGroupEnum.SoundEffects, 0.8f);
		}

		if(newTab == Tab.Closed)
		{
			// activeTab becomes Closed at once, but lists and masks are hidden only when the move
			// finishes.
			GHTool.MoveUI(
				scrollCanvas, 
				false,
				useAnimation,
				null,
				() => { 
					ActivateAllScrollLists(false);
					maskTop.SetActive(false); 
					maskBottom.SetActive(false);
				});
			activeTab = Tab.Closed;
		}
		else
		{
			maskTop.SetActive(true);
			maskBottom.SetActive(true);

			scrollBG.color = new Color(32f/255f, 32f/255f, 41f/255f);
			
			// TabPerk has no branch of its own, so it uses these defaults, list 6 and content 6.
			RectTransform activeContent = content6;
			GameObject activeList = scrollList6;
			if(newTab == Tab.TabPlayer)
			{
				activeList = scrollList1;
				activeContent = content1;
			}
			else if(newTab == Tab.TabHelper)
			{
				activeList = scrollList2;
				activeContent = content2;
			}
			else if(newTab == Tab.TabEquipment) 
			{
				activeList = scrollList3;
				activeContent = content3;
			}	
			else if(newTab == Tab.TabPet) 
			{
				activeList = scrollList4;
				activeContent = content4;
			}
			else if(newTab == Tab.TabArtifact) 
			{
				activeList = scrollList5;
				activeContent = content5;
			}
			
			// Switching hides every list first so only the chosen one remains active under the
			// ScrollRect.
			if(activeTab != newTab)
			{
				ActivateAllScrollLists(false);
				
				activeList.SetActive(true);
				scrollRect.content = activeContent;
				activeContent.gameObject.SetActive(true);
				
				GHTool.MoveUI(
					scrollCanvas, 
					true,
					useAnimation,
					null, 
					null);

				activeTab = newTab;
			}
			else
			{
				// The recursive call does the close, plays the close sound, resizes the tabs and
				// raises the delegates, so returning here keeps them from running twice.
				SwitchTab(Tab.Closed, true);
				return;
			}
		}
		// Reached only when the tab changed or the bar was closed.
		ResizeTabButtons2(activeTab);

		if(tabSwitchedDelegate != null)
			tabSwitchedDelegate(activeTab);


		if(ClosedScrollListDelegate != null)
			ClosedScrollListDelegate(activeTab);
	}

	#region Tab Respize

	/// <summary>
	/// Resets every icon to its dimmed sprite at scale 1 and parks the highlight at x = -1000,
	/// then, for an open tab, moves the highlight under that button and grows its icon.
	/// </summary>
	void ResizeTabButtons2(Tab targetTab)
	{
		for(int i = 0; i < tabButtonSprites.Length; i++)
		{
			// Button i belongs to tab i + 1, so i = 0 gives TabPlayer and the sprite name "<enum
			// string>IconDimmed".
			Tab thisTab = (Tab)(i + 1);

			tabButtonIcons[i].SetSprite(thisTab.GetEnumString() + "IconDimmed");
			tabButtonIcons[i].scale = new Vector3(1f, 1f, 1f);
			tabHighlight.transform.position = new Vector3(-1000f, tabHighlight.transform.position.y, tabHighlight.transform.position.z);
		}
		
		if(targetTab != Tab.Closed)
		{
			// Built from activeTab, which SwitchTab has already set to targetTab before this call.
			int tabButtonIndex = ((int)activeTab) - 1;
			
			Vector3 tPos = tabHighlight.transform.position;
			tPos.x = tabButtonSprites[tabButtonIndex].transform.position.x;
			tabHighlight.transform.position = tPos;

			Vector2 bigTabSize = new Vector2(1.2f, 1.2f);
			// Grows from the scale of 1 set above to 1.2 over 0.06 seconds, tagged "TabButtonAnim"
			// so the group can be stopped by tag.
			Timing.RunCoroutine(_ResizeTabIcon(tabButtonIcons[tabButtonIndex], bigTabSize, 0.06f), "TabButtonAnim");

			tabButtonIcons[tabButtonIndex].SetSprite(targetTab.GetEnumString() + "Icon");
		}
	}
	/// <summary>
	/// Lays the buttons out across 10.8 world units, either evenly or with the target tab wider,
	/// and tweens every button and icon toward its slot.
	/// </summary>
	void ResizeTabButtons(Tab targetTab)
	{
		// Stops tweens still running from an earlier layout so two sets of coroutines don't move
		// the same sprites.
		Timing.KillCoroutines ("TabButtonAnim");
		
		float totalTabsWidth = 10.8f;
		
		Vector2 normalTabSize = new Vector2(174f, 75f);
		Vector3 normalTabIconSize = Vector3.one;
		
		Vector2 bigTabSize = new Vector2(174f, 100f);
		Vector3 bigTabIconSize = Vector3.one * 1.3f;

		float animTime = 0.1f;

		if(targetTab == Tab.Closed)
		{
			// With 6 buttons each slot is 1.8 wide; the first centre is (1.8 - 10.8) / 2 = -4.5,
			// followed by -2.7, -0.9, 0.9, 2.7 and 4.5.
			float equalWidth = totalTabsWidth / tabButtonSprites.Length;
			

			Vector3 nextPos = tabButtonSprites[0].transform.position;
			nextPos.x = (equalWidth - totalTabsWidth)/2f;
			
			for(int i = 0; i < tabButtonSprites.Length; i++)
			{
				Vector2 newSize = normalTabSize;
				Vector3 newIconSize = normalTabIconSize;

				Timing.RunCoroutine(_ResizeTabButton(tabButtonSprites[i], newSize, nextPos, animTime), "TabButtonAnim");
				Timing.RunCoroutine(_ResizeTabIcon(tabButtonIcons[i], newIconSize, animTime), "TabButtonAnim");
				
				nextPos.x += equalWidth;
			}
		}
		else
		{
			int tabButtonIndex = ((int)targetTab) - 1;
			
			// Sizes are divided by 100 to turn sprite dimensions into world units.
			float activeTabWidth = bigTabSize.x / 100f;
			float normalTabWidth = (totalTabsWidth - activeTabWidth) / (tabButtonSprites.Length - 1) - 90f;
			
			Vector3 nextPos = tabButtonSprites[0].transform.position;
			nextPos.x = -totalTabsWidth/2f;

			normalTabSize.x = normalTabSize.x;
			
			for(int i = 0; i < tabButtonSprites.Length; i++)
			{
				Vector2 newSize = (i == tabButtonIndex) ? bigTabSize : normalTabSize;
				Vector3 newIconSize = (i == tabButtonIndex) ? bigTabIconSize : normalTabIconSize;

				// Half the width plus 0.05 is added before and after each button, which gives 0.1
				// of spacing per button; a normal 174-wide button moves the cursor 0.92, so the
				// first centre from -5.4 is -4.48.
				float tWidth = ((newSize.x / 100f)/2f) + 0.05f;
				nextPos.x += tWidth;

				Timing.RunCoroutine(_ResizeTabButton(tabButtonSprites[i], newSize, nextPos, animTime), "TabButtonAnim");
				Timing.RunCoroutine(_ResizeTabIcon(tabButtonIcons[i], newIconSize, animTime), "TabButtonAnim");

				nextPos.x += tWidth;

			}
		}
	}
	
	/// <summary>
	/// Tweens size and position linearly from their values at the start; when both already match
	/// the target it returns at once.
	/// </summary>
	IEnumerator<float> _ResizeTabButton(tk2dSlicedSprite buttonSprite, Vector2 newSize, Vector3 newPos, float animTime)
	{
		if(buttonSprite.dimensions == newSize && buttonSprite.transform.position == newPos)
			yield break;
		
		float startTime = Time.time;
		float progress = 0f;
		
		Vector2 startSize = buttonSprite.dimensions;
		Vector3 startPos = buttonSprite.transform.position;
		
		while(true)
		{
			// Progress goes past 1 on the last frame, and Lerp clamps it, so the final step lands
			// exactly on the target before the loop ends.
			progress = (Time.time - startTime)/animTime;
			buttonSprite.dimensions = Vector2.Lerp(startSize, newSize, progress);
			buttonSprite.transform.position = Vector3.Lerp(startPos, newPos, progress);

			if(progress >= 1f)
				break;
			else
				yield return 0f;
		}
	}
	
	/// <summary>
	/// Same time-based tween as the button one, applied only to the icon scale.
	/// </summary>
	IEnumerator<float> _ResizeTabIcon(tk2dSprite iconSprite, Vector3 newSize, float animTime)
	{
		if(iconSprite.scale == newSize)
			yield break;
		
		float startTime = Time.time;
		float progress = 0f;
		
		Vector2 startSize = iconSprite.scale;

		while(true)
		{
			progress = (Time.time - startTime)/animTime;
			iconSprite.scale = Vector3.Lerp(startSize, newSize, progress);
			if(progress >= 1f)
				break;
			else
				yield return 0f;
		}
	}
#endregion
	/// <summary>
	/// Sets the scroll canvas height from the HUD camera and sets bottom padding on each list by
	/// screen aspect.
	/// </summary>
	void SetScrollCanvasInPos()
	{
		float screenSize  = HUD.instance.HUDCamera.orthographicSize;
		// orthographicSize is half the view height; at size 10 this is 0.4619 * 20 = 9.238, so
		// diff becomes 10 - 9.238 - 6.711416 = -5.949416 before the anchor offset.
		float diff = 0.4619f * (2f * screenSize);
		float blackBarBGHeight = 6.711416f;
		diff = screenSize - diff - blackBarBGHeight;
		
		// Adds the distance of the bottom anchor from its parent, whatever its sign.
		diff += UnityEngine.Mathf.Abs(HUD.instance.bottomAnchor.transform.localPosition.y);
		
		Vector3 position = this.scrollCanvas.transform.localPosition;
		position.y = diff;
		
		this.scrollCanvas.GetComponent<UILocationInfo>().BakePositionSpecial(position, true);
		
		
		// At aspect 0.5625 this is ceil(9 - 8) = 1; at 0.75 it is ceil(12 - 8) = 4.
		int extraPadding = (int)System.Math.Ceiling((16f * HUD.instance.HUDCamera.aspect) - 8f); 		
		
		VerticalLayoutGroup layoutGroup = content1.GetComponent<VerticalLayoutGroup>();
		// Only bottom padding changes; left, right and top keep their current values.
		layoutGroup.padding = new RectOffset(layoutGroup.padding.left, layoutGroup.padding.right, layoutGroup.padding.top, extraPadding);
		
		layoutGroup = content2.GetComponent<VerticalLayoutGroup>();
		layoutGroup.padding = new RectOffset(layoutGroup.padding.left, layoutGroup.padding.right, layoutGroup.padding.top, extraPadding);
		
		layoutGroup = content3.GetComponent<VerticalLayoutGroup>();
		layoutGroup.padding = new RectOffset(layoutGroup.padding.left, layoutGroup.padding.right, layoutGroup.padding.top, extraPadding);
		
		layoutGroup = content4.GetComponent<VerticalLayoutGroup>();
		layoutGroup.padding = new RectOffset(layoutGroup.padding.left, layoutGroup.padding.right, layoutGroup.padding.top, extraPadding);
		
		layoutGroup = content5.GetComponent<VerticalLayoutGroup>();
		layoutGroup.padding = new RectOffset(layoutGroup.padding.left, layoutGroup.padding.right, layoutGroup.padding.top, extraPadding);

		layoutGroup = content6.GetComponent<VerticalLayoutGroup>();
		layoutGroup.padding = new RectOffset(layoutGroup.padding.left, layoutGroup.padding.right, layoutGroup.padding.top, extraPadding);

		
	}
	
	#region Notification Circles
	public void ClearNotificationCount(Tab tab)
	{
		if(tab <= 0)
			return;
		
		notificationCircles[((int)tab) - 1].ClearCount();
		notificationCircles[((int)tab) - 1].gameObject.SetActive(false);
	}

	public int GetNotificationCount(Tab tab)
	{
		// Returns -1 for Closed, so callers can tell "no tab" apart from a count of zero.
		if(tab <= 0)
			return -1;
		
		return notificationCircles[(int)tab - 1].CurrentCount;
	}

	public void IncreaseNotificationCount(Tab tab, int count = 1)
	{
		if(tab <= 0)
			return;

		notificationCircles[(int)tab - 1].Increase(count);
		CheckNotificationCount(tab);
	}

	public void DecreaseNotificationCount(Tab tab, int count = 1)
	{
		if(tab <= 0)
			return;
		
		notificationCircles[((int)tab) - 1].Decrease(count);
		CheckNotificationCount(tab);
	}

	/// <summary>
	/// Shows the badge when the count is positive, hides it at zero or below, then refreshes its
	/// text; it has no Closed guard, so callers must pass a real tab.
	/// </summary>
	void CheckNotificationCount(Tab tab)
	{
		int index = (int)tab - 1;
		if(notificationCircles[index].CurrentCount <= 0 && notificationCircles[index].gameObject.activeSelf)
		{
			notificationCircles[index].gameObject.SetActive(false);
		}
		if(notificationCircles[index].CurrentCount > 0 && !notificationCircles[index].gameObject.activeSelf)
		{
			notificationCircles[index].gameObject.SetActive(true);
		}
		notificationCircles[index].UpdateText();
	}
	
	void SetNotificationCount(Tab tab, int count)
	{
		if(tab <= 0)
			return;
		
		// Returns with an error log when the array or the tab's badge is missing.
		if(notificationCircles == null || notificationCircles[(int)tab - 1] == null)
		{
			Debug.LogError("Null occured for notifcation tabs");
			return;
		}
		
		// The badge is always shown here; the CheckNotificationCount call that follows hides it
		// again if the count is zero.
		if(!notificationCircles[(int)tab - 1].gameObject.activeSelf)
			notificationCircles[(int)tab - 1].gameObject.SetActive(true);
		
		notificationCircles[(int)tab - 1].Set(count);
		
	}
	
	/// <summary>
	/// Both equipment handlers ignore their arguments and read the full new-equipment count from
	/// the model.
	/// </summary>
	void EquipmentAddedUpdate(EquipmentAction iAction, EquipmentInfo iInfo)
	{
		SetNotificationCount(Tab.TabEquipment, Singleton<EquipmentModel>.instance.NumOfNewEquipment());
		CheckNotificationCount(Tab.TabEquipment);
	}
	
	void EquipmentCountUpdate(EquipmentCategory iCategory)
	{
		SetNotificationCount(Tab.TabEquipment, Singleton<EquipmentModel>.instance.NumOfNewEquipment());
		CheckNotificationCount(Tab.TabEquipment);
	}
	#endregion
}
