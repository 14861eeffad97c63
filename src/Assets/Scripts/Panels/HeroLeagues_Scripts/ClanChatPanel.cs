/*
 * Runs the clan hall chat screen. Start fills the header from ClanModel, renders the cached
 * messages and subscribes to model, controller, HUD and dungeon-panel events, and OnDestroy
 * removes those subscriptions again. Incoming message lists are appended as prefab rows, with a
 * single divider placed before the unread ones. A frame later the view snaps to the bottom if the
 * reader was already near it or has just posted. Text is entered on the touch keyboard, which
 * Update polls each frame, and while it is open the message area shifts up by an amount picked
 * from the summed row heights. Each side button holds a screen blocker until its server requests
 * answer, then opens the next panel or fades in a no-connection icon.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClanChatPanel : PanelScript 
{	
	public UnityEngine.UI.ScrollRect scrollRect;
	public Canvas canvas;
	public GameObject messageContainer;
	public GameObject messageListItemPrefab;
	public GameObject newMessagesDividerPrefab;
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;
	public GameObject maskTop;
	public GameObject maskBottom;
	
	public tk2dSprite clanIcon;
	public TextMesh clanNameText;
	public TMPro.TextMeshPro clanQuestText;
	public TMPro.TextMeshPro clanMemberCountText;
	public TMPro.TextMeshPro noMessageText;
	
	public tk2dUIItem clanSearchButton;
	public tk2dUIItem clanMemberButton;
	public tk2dUIItem clanSettingsButton;
	public tk2dUIItem clanLeaderboardButton;
	public tk2dUIItem clanChatButton;
	public tk2dUIItem clanShipAttackButton;
	
	public GameObject clanQuestCanPlayFreeGO;
	public GameObject clanQuestCanPlayDiamondsGO;
	public GameObject clanQuestNoPlayGO;
	
	private bool canPlay;
	private Time lastTime;
	private Time nextStartTime;
	public Color canPlayDiamondsColor;
	public tk2dSprite canPlayDiamondsRightPie;
	public tk2dSprite canPlayDiamondsLeftPie;
	public Color noPlayColor;
	public tk2dSprite noPlayRightPie;
	public tk2dSprite noPlayLeftPie;
	
	/// <summary>
	/// Set by MoveMessagesUp and read back by MoveMessagesDown, so the downward shift exactly
	/// reverses the upward one.
	/// </summary>
	private float amountToShiftMessagesWhenKeyboardIsOpen = 7.4f; // Hack! Use absolute measurements instead of relative.
	private TouchScreenKeyboard keyboard;
	private bool newMessagesDividerShown;
	/// <summary>
	/// Set after a successful post so the next batch of messages scrolls to the bottom whatever the
	/// reader's position; cleared once used.
	/// </summary>
	private bool scrollToTheBottomOnChatReceived;
	
	/// <summary>
	/// Sum of row heights plus 1 per divider; it only grows, and MoveMessagesUp uses it to pick how
	/// far to shift the list.
	/// </summary>
	private float totalMessageHeight;
	private bool messagesMovedUp;
	
	public GameObject scrollIndicator;
	/// <summary>
	/// Not a point: x is the indicator's local y at scroll position 0 (bottom) and y is its local y
	/// at 1 (top).
	/// </summary>
	private Vector2 scrollBarPos = new Vector2(-7.2f, 4.948f);
	
	[Header("No Internet Check")]
	public tk2dSprite noConnectionIconAttackButton;
	public tk2dSprite noConnectionIconSearchButton;
	public tk2dSprite noConnectionIconLeaderButton;
	public tk2dSprite noConnectionIconMemberButton;
	public tk2dSprite noConnectionIconSettingButton;
	public tk2dSprite noConnectionIconChatButton;
	
	/// <summary>
	/// Counts the server answers still awaited before the member list or clan ship panel may open.
	/// </summary>
	private int clanMemberCallBacksNeeded;
	private int clanShipCallBacksNeeded;
	private ServerResponse clanShipResponse;
	/// <summary>
	/// Blocker ID held while a leaderboard request is out, or -1 when none is held.
	/// </summary>
	private int currentLeaderboardBlocker = -1;

	void Start()
	{
		// Sets everything up only while the player has a clan; otherwise the panel closes at once.
		if (Singleton<ClanModel>.instance.myClan != null)
		{
			TouchScreenKeyboard.hideInput = false;
			
            canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
            clanSearchButton.OnClick += ClanSearchButtonPressed;
            clanMemberButton.OnClick += ClanMemberButtonPressed;
            clanSettingsButton.OnClick += ClanSettingsButtonPressed;
            clanLeaderboardButton.OnClick += ClanLeaderboardButtonPressed;
            clanChatButton.OnClick += ClanChatButtonPressed;
            clanShipAttackButton.OnClick += ClanShipAttackButtonPressed;
			bigButtonTop.OnClick += BigCloseButtonHandler;
            bigButtonBottom.OnClick += BigCloseButtonHandler;
			
			// Each subscription here is removed in OnDestroy, so add any new one in both places.
			Singleton<ClanModel>.instance.ClanChangedDelegate += ClanChangeHandler;
			Singleton<ClanModel>.instance.CurrClanMemberNumberChanged += CurrClanMemberNumberChangedHandler;
			Singleton<ClanController>.instance.newMessagesReceivedDelegate += ClanGetMessages_Callback;
			ClanDungeonPanel.UpdateNextFreePlay += InitClanQuestNotification;
			Singleton<HUD>.instance.clanButtonScript.ClanQuestAvailableStatusChangedDelegate += new Action<bool>(ClanQuestAvailableStatusChangedHandler);
			
			// Renders the cached history through the same path as live messages, which also clears
			// the unread count.
			ClanGetMessages_Callback(Singleton<ClanModel>.instance.cachedClanMessages);
			
			// localizations
            Language lLanguage = LocalizationModel.currentLanguage;
            Singleton<LocalizationModel>.instance.SetFont(clanQuestText, lLanguage);
            Singleton<LocalizationModel>.instance.SetFont(clanMemberCountText, lLanguage);

			clanNameText.text = Singleton<ClanModel>.instance.myClan.name;
			// Shrinks long names: more than 13 characters use size 20, 11 to 13 use size 24, and
			// shorter names keep the prefab size.
			if ( clanNameText.text.Length>13 )
				clanNameText.fontSize = 20;
			else if ( clanNameText.text.Length>10 )
				clanNameText.fontSize = 24;
			clanQuestText.text = "" + LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": " + Singleton<ClanModel>.instance.myClan.score;
			clanMemberCountText.text = "" + Singleton<ClanModel>.instance.myClan.MemberCount + " " + LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");
			clanIcon.SetSprite(Singleton<ClanModel>.instance.myClan.clanIconID.GetEnumString());
			
			ClanQuestAvailableStatusChangedHandler(Singleton<HUD>.instance.clanButtonScript.ClanQuestFreePlayAvailable());

			// Settings are offered only to Leader and CoLeaderAdmin; a null player hides them.
			if ( Singleton<ClanModel>.instance.player!=null && (Singleton<ClanModel>.instance.player.clanRole == ClanRole.Leader || Singleton<ClanModel>.instance.player.clanRole == ClanRole.CoLeaderAdmin) )
			{
				clanSettingsButton.gameObject.SetActive(true);
			}
			else
			{
				clanSettingsButton.gameObject.SetActive(false);
			}
			
			// Paired with SetClanChatPanelOpen(false) in OnDestroy.
			Singleton<ClanModel>.instance.SetClanChatPanelOpen(true);
			
			// Shows the promotion notice once, then clears both flags so it does not appear again.
			if (!Singleton<ClanModel>.instance.hasSeenCoLeaderAdminPromotedPanel 
				&& Singleton<ClanModel>.instance.shouldShowCoLeaderAdminPromotedPanel)
			{
				PanelModel.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("CLAN_ROLE_" + ClanRole.CoLeaderAdmin.GetEnumString()),
					GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_CO_LEADER_ADMIN_PROMOTED_DESCRIPTION"), LocalizationModel.GetLocalizedString("CLAN_ROLE_" + ClanRole.CoLeaderAdmin.GetEnumString())));
					
				Singleton<ClanModel>.instance.hasSeenCoLeaderAdminPromotedPanel = true;
				Singleton<ClanModel>.instance.shouldShowCoLeaderAdminPromotedPanel = false;
			}

			// Waits a frame so the freshly added rows are laid out, then shows the newest
			// messages.
			this.StartCoroutine("UpdateScrollPosToBottomAtStart");
		}
		else // Back
		{	
			DestroyPanel();
		}
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		Singleton<ClanModel>.instance.ClanChangedDelegate -= ClanChangeHandler;
		Singleton<ClanModel>.instance.CurrClanMemberNumberChanged -= CurrClanMemberNumberChangedHandler;
		Singleton<ClanController>.instance.newMessagesReceivedDelegate -= ClanGetMessages_Callback;
		Singleton<HUD>.instance.clanButtonScript.ClanQuestAvailableStatusChangedDelegate -= ClanQuestAvailableStatusChangedHandler;
		ClanDungeonPanel.UpdateNextFreePlay -= InitClanQuestNotification;
		Singleton<ClanModel>.instance.SetClanChatPanelOpen(false);
		// Lets the HUD clan button decide whether to resume its free-play time checks, but only
		// while that button is active.
		if(HUD.instance.clanButtonScript.gameObject.activeInHierarchy)
		{
			HUD.instance.clanButtonScript.DetermineIfCheckNextFreePlayTimeShouldRun();
		}
	}
	
	void Update()
	{
		// If the clan is lost while the panel is open, drops the keyboard reference and closes;
		// the rest of this frame still runs.
		if ( Singleton<ClanModel>.instance.myClan==null )
		{
			if ( keyboard!=null )
				keyboard = null;
			DestroyPanel();
		}
		// Caps text to 255 characters while typing; the done branch applies the same cap again on
		// submit.
		if ( keyboard!=null && keyboard.active==true && keyboard.text.Length > 255 )
		{
			keyboard.text = keyboard.text.Substring(0, 255);
		}
		// Once the keyboard reports done, sends any text that is non-empty and not cancelled,
		// closes the keyboard and undoes the upward shift.
		if ( keyboard!=null && keyboard.done==true )
		{
			if ( (!string.IsNullOrEmpty(keyboard.text)) && (!keyboard.wasCanceled) )
			{
				if ( keyboard.text.Length > 255 )
				{
					// If user loads more than limit stated, truncates to 255 just like iPhone
					keyboard.text = keyboard.text.Substring(0, 255);
				}
				ClanSendMessage(keyboard.text);
			}
			keyboard.active = false;
			keyboard = null;
			
			MoveMessagesDown();				
		}
		// Maps the scroll position to the indicator's height: 0 gives -7.2, 1 gives 4.948 and 0.5
		// gives -1.126.
		scrollIndicator.transform.localPosition = new Vector3(scrollIndicator.transform.localPosition.x, Mathf.Lerp(scrollBarPos.x, scrollBarPos.y, scrollRect.verticalNormalizedPosition), scrollIndicator.transform.localPosition.z);
	}
	
	/// <summary>
	/// Appends each message in the list as a new row after the existing children; nothing is
	/// removed here.
	/// </summary>
	private void ClanGetMessages_Callback(List<ClanMessage> clanMessages)
	{
		if (messageContainer!=null)
		{
			// Read before rows are added, so UpdateScrollPos can tell whether the reader was at
			// the bottom.
			float position = scrollRect.verticalNormalizedPosition;
			
			for (int i = 0; i < clanMessages.Count; ++i)
			{
				// Puts the divider before the first unread row: with 10 messages and 3 new, 3 ==
				// 10 - i holds at i = 7, so rows 7 to 9 follow it. Only one divider is made per
				// panel.
				if (!newMessagesDividerShown && Singleton<ClanModel>.instance.numberOfNewMessages != 0 && Singleton<ClanModel>.instance.numberOfNewMessages == clanMessages.Count - i)
				{
					CreateNewMessagesDivider();
					newMessagesDividerShown = true;
				}
				
				CreateMessage(clanMessages[i]);
			}
			
			// The placeholder text is hidden once any row or divider exists, and nothing here
			// shows it again.
			if (messageContainer.transform.childCount > 0)
			{
				noMessageText.gameObject.SetActive(false);
			}
			
			if (clanMessages.Count > 0)
			{
				this.StartCoroutine("UpdateScrollPos", position);	
			}
		}
		
		if (clanIcon != null && Singleton<ClanModel>.instance.myClan != null)
		{
			clanIcon.SetSprite(Singleton<ClanModel>.instance.myClan.clanIconID.GetEnumString());	
		}
		
		// Everything shown counts as read, so the count and the HUD badge are cleared even for an
		// empty list.
		Singleton<ClanModel>.instance.numberOfNewMessages = 0;
		Singleton<HUD>.instance.clanButtonScript.HideClanMessagesNumber();
	}
	
	/// <summary>
	/// Jumps to the newest message only if the reader was within 0.075 of the bottom or has just
	/// posted; otherwise the reader keeps their place.
	/// </summary>
	private IEnumerator UpdateScrollPos(float oldVerticalNormalizedPosition)
	{
		// Waits until the frame ends so the new rows are laid out before the position is set.
		yield return new WaitForEndOfFrame();
		
		if (scrollRect != null)
		{
			if (oldVerticalNormalizedPosition <= .075f || scrollToTheBottomOnChatReceived)
			{
				scrollRect.verticalNormalizedPosition = 0;
				if (scrollToTheBottomOnChatReceived)
				{
					scrollToTheBottomOnChatReceived = false;
				}
				
			}
		}
	}
	
	private IEnumerator UpdateScrollPosToBottomAtStart()
	{
		yield return new WaitForEndOfFrame();
		scrollRect.verticalNormalizedPosition = 0;
	}
	
	private void CreateMessage(ClanMessage clanMessage)
	{
		// Instantiate places the row in world space and SetParent keeps that world transform, so
		// scale and local position are reset afterwards to put the row at z -1.2.
		GameObject obj = GameObject.Instantiate(messageListItemPrefab, Vector3.forward*-1.2f, Quaternion.identity);
		obj.transform.SetParent(messageContainer.transform);
		ClanMessageListItem msgListItem = obj.GetComponent<ClanMessageListItem>();
		msgListItem.Init(clanMessage.clanMessageType, clanMessage.message, clanMessage.memberPlayerId, 
			clanMessage.memberName, clanMessage.role, clanMessage.avatarID, clanMessage.globalEventsMessageIsPartOf, 
			clanMessage.timeStamp, clanMessage.isMe, clanMessage.perkID, clanMessage.perkDuration);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.forward * -1.2f;
		// Accumulates the height that MoveMessagesUp checks against its thresholds.
		totalMessageHeight += msgListItem.GetMessageHeight();
	}
	
	private void CreateNewMessagesDivider()
	{
		GameObject obj = GameObject.Instantiate(newMessagesDividerPrefab, Vector3.forward*-1.2f, Quaternion.identity);
		obj.transform.SetParent(messageContainer.transform);
		obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.forward * -1.2f;
		// A divider counts as one height unit.
		totalMessageHeight += 1;
	}
	
	private void ClanSearchButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		
		// The blocker ID is passed along and removed in the callback whether or not the search
		// panel could open.
		int screenBlocker = ScreenBlocker.Add(15);
		Singleton<PanelModel>.instance.CreateClanSearchPanel(screenBlocker, ClanSearchButtonPressedCallBack);
	}
	
	private void ClanSearchButtonPressedCallBack(bool iIsSuccessful, int iScreenBlocker)
	{
		ScreenBlocker.Remove(iScreenBlocker);
		// On failure the no-connection icon fades from white to clear over one second.
		if (!iIsSuccessful)
		{
			GHTool.Fade(noConnectionIconSearchButton.gameObject, Color.white, Color.clear, 1f, 0, false, null, null);
		}
	}
	
	private void ClanMemberButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		
		int screenBlockerID = ScreenBlocker.Add(15);
		
		// Both requests below run at once; each successful answer decrements this count, and the
		// list opens only when it reaches zero.
		clanMemberCallBacksNeeded = 2;	// Member list & Member info
		
		Singleton<ClanController>.instance.ClanGetMyMembers(delegate(Dictionary<string, ClanMember> clanMembers)
		{
			ClanMemberButtonPressedCallBack(clanMembers != null, screenBlockerID);
		}, Singleton<ClanModel>.instance.clanMemberCacheInvalid);
		
		Singleton<ClanController>.instance.ClanFindMyClanInfo(delegate(Clan clan)
		{
			ClanMemberButtonPressedCallBack(clan != null, screenBlockerID);
		});
	}
	
	private void ClanMemberButtonPressedCallBack(bool iIsSuccessful, int iScreenBlocker)
	{
		if (iIsSuccessful)
		{
			clanMemberCallBacksNeeded--;
			
			if (clanMemberCallBacksNeeded <= 0)
			{
				// Remove blocking (N/A: if we don't remove now, all calls after to Get clan members will be blocked)
				ScreenBlocker.Remove(iScreenBlocker);
				// Open screen (use false to open "Recruit Close", call this when you are opening the member panel from outside clan hall)
				Singleton<PanelModel>.instance.CreateClanMemberListPanel(null, false, true);
			}
		}
		else
		{
			// A failed answer removes the blocker and shows no connection at once, without waiting
			// for the other request.
			ScreenBlocker.Remove(iScreenBlocker);
			GHTool.Fade(noConnectionIconMemberButton.gameObject, Color.white, Color.clear, 1f, 0, false, null, null);
		}
	}
	
	private void ClanShipAttackButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		
		int screenBlockerID = ScreenBlocker.Add(15);
		
		clanShipCallBacksNeeded = 2;	// anything you need blocked here
		// Cleared so a response from an earlier press cannot satisfy this one.
		clanShipResponse = null;
		
		Singleton<ClanController>.instance.ClanGetMyMembers(delegate(Dictionary<string, ClanMember> clanMembers)
		{
			ClanShipAttackButtonPressedCallBack(clanMembers != null, screenBlockerID);
		}, Singleton<ClanModel>.instance.clanMemberCacheInvalid);
		
		ServerAPI.DungeonContributions(delegate(ServerResponse response)
		{
			// Stored before the callback runs, so whichever answer arrives second finds the
			// response already set.
			clanShipResponse = response;
			ClanShipAttackButtonPressedCallBack(response.IsSuccess, screenBlockerID);
		}, null);
	}
	
	private void ClanShipAttackButtonPressedCallBack(bool iIsSuccessful, int iScreenBlocker)
	{
		if (iIsSuccessful)
		{
			clanShipCallBacksNeeded--;
			
			// Opens the dungeon panel only after both answers have succeeded and the contributions
			// response is in hand.
			if (clanShipCallBacksNeeded <= 0 && clanShipResponse != null)
			{
				// Remove blocking (N/A: if we don't remove now, all calls after to Get the clan ship will be blocked)
				ScreenBlocker.Remove(iScreenBlocker);
                // Attach the ServerResponse to the clan dungeon panel
                Singleton<PanelModel>.instance.CreateClanDungeonPanel(clanShipResponse);
			}
		}
		else
		{
			ScreenBlocker.Remove(iScreenBlocker);
			GHTool.Fade(noConnectionIconAttackButton.gameObject, Color.white, Color.clear, 1f, 0, false, null, null);
		}
	}
	
	private void ClanLeaderboardButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		// Kept in a field because the leaderboard callback carries no blocker ID.
		currentLeaderboardBlocker = ScreenBlocker.Add(15);
		Singleton<ClanController>.instance.ClanLeaderboard(ClanLeaderboardButtonPressedCallBack, Singleton<ClanModel>.instance.clanLeaderboardCacheInvalid);
	}
	
	private void ClanLeaderboardButtonPressedCallBack(Clan aboveClan, Clan playersClanInfo, Clan belowClan, List<Clan> leaderboardClans)
	{
		// Removes the blocker only once; -1 marks it as already released.
		if (currentLeaderboardBlocker != -1)
		{
			ScreenBlocker.Remove(currentLeaderboardBlocker);
			currentLeaderboardBlocker = -1;
		}
		// Missing info on the player's own clan is treated as a failed request.
		if (playersClanInfo != null)
		{
			PanelModel.instance.CreateClanLeaderboardPanel(aboveClan, playersClanInfo, belowClan, leaderboardClans);
		}
		else
		{
			GHTool.Fade(noConnectionIconLeaderButton.gameObject, Color.white, Color.clear, 1f, 0, false, null, null);
		}
	}
	
	private void ClanChatButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		int blocker = ScreenBlocker.Add(15);
		// Syncs server time first as a connection check. On success the keyboard opens and the
		// messages shift up; on failure the chat icon shows no connection.
		GHTime.instance.SyncServerTime(true, delegate(DateTime time1)
		{
			ScreenBlocker.Remove(blocker);		
			// Update polls this keyboard each frame until it reports done.
			keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
			MoveMessagesUp();
		}, delegate()
		{
			ScreenBlocker.Remove(blocker);
			GHTool.Fade(noConnectionIconChatButton.gameObject, Color.white, Color.clear, 1f, 0, false, null, null);
		});
	}
	
	private void ClanSettingsButtonPressed()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
		int blocker = ScreenBlocker.Add(15);
		// Runs the same server-time check as the chat button before opening the clan create panel
		// with true.
		GHTime.instance.SyncServerTime(true, delegate(DateTime time1)
		{
			ScreenBlocker.Remove(blocker);
			Singleton<PanelModel>.instance.CreateClanCreatePanel(true);
		}, delegate()
		{
			ScreenBlocker.Remove(blocker);
			GHTool.Fade(noConnectionIconSettingButton.gameObject, Color.white, Color.clear, 1f, 0, false, null, null);
		});
	}
	
	public void InitClanQuestNotification(bool iCanPlay, DateTime iLastContribute, DateTime iStartTime)
	{
        // Chooses one of three quest badges: free play, play for diamonds during the cooldown, or
        // no play until the start time.
        if (iCanPlay)
        {
            // Play is free when there has been no contribution yet (MinValue) or the cooldown
            // since the last one has passed.
            if (iLastContribute == DateTime.MinValue || iLastContribute.AddMinutes(ServerVarsModel.clanDungoenBetweenFreePlayTime) <= GHTime.currentTimeUTC)
            {
                clanQuestCanPlayFreeGO.SetActive(true);
                clanQuestCanPlayDiamondsGO.SetActive(false);
                clanQuestNoPlayGO.SetActive(false);
            }
            else
            {
				clanQuestCanPlayFreeGO.SetActive(false);
                clanQuestCanPlayDiamondsGO.SetActive(true);
                clanQuestNoPlayGO.SetActive(false);
                
                // Fraction of the cooldown already elapsed: with a 60-minute cooldown and 15
                // minutes left, 1 - 15/60 = 0.75.
                float pieValue = 1f-(float)((iLastContribute.AddMinutes(ServerVarsModel.clanDungoenBetweenFreePlayTime) - GHTime.currentTimeUTC).TotalMinutes / ServerVarsModel.clanDungoenBetweenFreePlayTime);
                // Two half-disc sprites draw the pie. Below half, the right one turns by
                // pieValue*360 but at least 10 degrees (0.25 gives -90) and is black. From half
                // up, the right one stays at 0 in the badge color and the left one turns, so 0.75
                // gives 180 - 90 = 90.
                if (pieValue < 0.5f)
                {
                    canPlayDiamondsRightPie.transform.rotation = Quaternion.Euler(0,0, Math.Min(-(pieValue * 360), -10f));
                    canPlayDiamondsRightPie.color = Color.black;
                    canPlayDiamondsLeftPie.transform.rotation = Quaternion.Euler(0,0, 180);
                }
                else
                {
                    canPlayDiamondsRightPie.transform.rotation = Quaternion.Euler(0, 0, 0);
                    canPlayDiamondsRightPie.color = canPlayDiamondsColor;
                    canPlayDiamondsLeftPie.transform.rotation = Quaternion.Euler(0, 0, 180 - ((pieValue-0.5f) * 360));
                }
            }
        }
        else
        {
			clanQuestCanPlayFreeGO.SetActive(false);
            clanQuestCanPlayDiamondsGO.SetActive(false);
            clanQuestNoPlayGO.SetActive(true);
            
            // The no-play countdown is measured against a fixed six-hour window ending at
            // iStartTime.
            TimeSpan duration = new TimeSpan(6, 0, 0);
            // Elapsed share of that window: a start 4.5 hours away gives (360 - 270) / 360 = 0.25.
            float pieValue = (float)((duration.TotalMinutes - (iStartTime - GHTime.currentTimeUTC).TotalMinutes) / duration.TotalMinutes);
            if (pieValue < 0.5f)
            {
                noPlayRightPie.transform.rotation = Quaternion.Euler(0, 0, Math.Min(-(pieValue * 360), -10f));
                noPlayRightPie.color = Color.black;
                noPlayLeftPie.transform.rotation = Quaternion.Euler(0, 0, 180);
            }
            else
            {
                noPlayRightPie.transform.rotation = Quaternion.Euler(0, 0, 0);
                noPlayRightPie.color = noPlayColor;
                noPlayLeftPie.transform.rotation = Quaternion.Euler(0, 0, 180 - ((pieValue-0.5f) * 360));
            }
        }
    }
    
    /// <summary>
    /// Each cycle requests the member list, waits one second, refreshes the quest score and member
    /// count text, then waits 30 seconds; it loops until stopped.
    /// </summary>
    private IEnumerator RefreshMembers()
    {
        var waitTime = new WaitForSeconds(1);
        var waitTime30 = new WaitForSeconds(30);
        while (true)
        {
            Singleton<ClanController>.instance.ClanGetMyMembers(ClanRefresh_Callback, Singleton<ClanModel>.instance.clanMemberCacheInvalid);
            yield return waitTime;
            clanQuestText.text = "" + LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": " + Singleton<ClanModel>.instance.myClan.score;
			clanMemberCountText.text = "" + Singleton<ClanModel>.instance.myClan.MemberCount + " " + LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");
			
			yield return waitTime30;
        }
	}
	
	private void ClanRefresh_Callback(Dictionary<string, ClanMember> clanMembers)
	{
		
	}
	
	private void ClanSendMessage(string message)
	{
		// On success the next message batch scrolls to the bottom; on failure an alert is shown.
		Singleton<ClanController>.instance.ClanPostMessage(message, delegate(bool success) {
			if(success)
			{
				scrollToTheBottomOnChatReceived = true;
			}
			else
			{
				PanelModel.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_CHAT_FAILED_MESSAGE_SEND");
			}
		});
	}
	
	private void ClanChangeHandler(Clan clan)
	{
		// Reads the icon from the model rather than from the clan passed in.
		clanIcon.SetSprite(Singleton<ClanModel>.instance.myClan.clanIconID.GetEnumString());	
	}
	
	private void CurrClanMemberNumberChangedHandler(int num)
	{
		// Uses the model's member count rather than the number passed in.
		clanMemberCountText.text = "" + Singleton<ClanModel>.instance.myClan.MemberCount + " " + LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL");
	}
	
	private void ClanQuestAvailableStatusChangedHandler(bool isAvailable)
	{
	}
	
	/// <summary>
	/// Scales the clan ship button to 1.1 and back three times, half a second each way.
	/// </summary>
	private IEnumerator PulsateClanQuestIcon()
	{
		var waitTime = new WaitForSeconds(0.5f);
		int numberOfTimes = 3;
		for (int i = 1; i <= numberOfTimes; ++i)
		{
			GHTool.ScaleTo(clanShipAttackButton.gameObject, new Vector3(1.1f, 1.1f, 1), 0.5f, 0, LeanTweenType.linear);
			yield return waitTime;
			GHTool.ScaleTo(clanShipAttackButton.gameObject, new Vector3(1f, 1f, 1), 0.5f, 0, LeanTweenType.linear);
			yield return waitTime;
		}
	}
	
	public override void DestroyPanel()
	{ 
		// Closes an open keyboard so it does not outlive the panel.
		if (keyboard != null)
		{
			keyboard.active = false;
		}
		keyboard = null;
		base.DestroyPanel();
	}
	
	private void MoveMessagesUp()
	{
		// At 8.1 height units or more the shift is 22.08 * 0.3351 ≈ 7.40; from 5.4 up it is 2.5;
		// shorter lists are not moved, and MoveMessagesDown then does nothing. maskTop moves by
		// the opposite amount.
		if (totalMessageHeight >= 8.1f)
		{
			amountToShiftMessagesWhenKeyboardIsOpen = 22.08f * GetKeyboardToScreenHeightRatio();
			scrollRect.transform.localPosition += new Vector3(0, amountToShiftMessagesWhenKeyboardIsOpen, 0);
			maskTop.transform.localPosition += new Vector3(0, -amountToShiftMessagesWhenKeyboardIsOpen, 0);
			messagesMovedUp = true;
		}		
		else if (totalMessageHeight >= 5.4f)
		{
			amountToShiftMessagesWhenKeyboardIsOpen = 2.5f;
			scrollRect.transform.localPosition += new Vector3(0, amountToShiftMessagesWhenKeyboardIsOpen, 0);
			maskTop.transform.localPosition += new Vector3(0, -amountToShiftMessagesWhenKeyboardIsOpen, 0);
			messagesMovedUp = true;
		}
	}
	
	private void MoveMessagesDown()
	{
		// Undoes MoveMessagesUp with the stored amount, once per shift.
		if (messagesMovedUp)
		{
			scrollRect.transform.localPosition += new Vector3(0, -amountToShiftMessagesWhenKeyboardIsOpen, 0);
			maskTop.transform.localPosition += new Vector3(0, amountToShiftMessagesWhenKeyboardIsOpen, 0);
			messagesMovedUp = false;			
		}
	}
	
	// This number should always be 0.3351
	public float GetKeyboardToScreenHeightRatio()
	{
		float normalizedHeight = 0.3351f;
		float screenHeight = Screen.height;
		// Prevents the magic number from breaking if the screen.height wasn't initialized in time
		if (screenHeight == 0)
		{
			return normalizedHeight;
		}
		
		return normalizedHeight;
	}
}
