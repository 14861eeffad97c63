/*
 * Builds a two-tab announcement list (news and clan), puts a divider line between new and
 * already-seen items, and lets clan leaders post clan announcements. InitPanel must run first: it
 * wires the tab and post buttons, creates list items, and counts the items whose image download is
 * awaited. Each item's download callback lowers that count, and the panel becomes ready at zero or
 * when a three-second fallback fires. Becoming ready records seen state and opens the saved tab.
 * Tab clicks are ignored until then. Posting opens the touch keyboard, Update polls it, and a
 * successful post adds a local item at the top of the clan tab.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnnouncementPanelScript : PanelScript
{
	[Header("Announcement Panel")]
	public Canvas canvas;
	public GameObject listItemPrefab;
	public GameObject lineItemPrefab;

	//tab stuffs
	public Color currentTabColor;
	public Color otherTabColor;
	public Color currentTabTextColor;
	public Color otherTabTextColor;

	[Header("Tab" )]
	public tk2dSlicedSprite[] tabBackground;
	public tk2dUIItem[] tabButton;
	public RectTransform[] scrollRect;
	public RectTransform[] contentParent;
	public TMPro.TextMeshPro[] newCounterText;
	public TextMesh[] tabTitleText;

	//post stuffs
	[Header("Post")]
	public UnityEngine.UI.Text preshowText;
	public tk2dUIItem postButton;
	public GameObject postBG;
	/// <summary>
	/// Kept across frames because Update polls it for the typed text; null whenever no keyboard is
	/// open.
	/// </summary>
	private TouchScreenKeyboard keyboard;

	/// <summary>
	/// Stays false until downloads finish or the fallback fires; it gates the tab handlers and
	/// makes the fallback run at most once.
	/// </summary>
	private bool panelReady;
	/// <summary>
	/// Starts as None so the first SwitchTab call always differs and applies the colours and scroll
	/// positions.
	/// </summary>
	private AnnouncementTab tab = AnnouncementTab.None;
	/// <summary>
	/// Local position an inactive tab's scroll rect is moved to, so it leaves view without being
	/// deactivated.
	/// </summary>
	private Vector3 outPos = Vector3.right * 20f;
	private int downloadCount;
	/// <summary>
	/// Highest clan announcement ID shown in this panel; written to the model when the clan tab is
	/// opened.
	/// </summary>
	private int newLastSeenID;
	/// <summary>
	/// Index 0 is news and 1 is clan; marks whether the divider has been placed (or deliberately
	/// skipped) for that tab.
	/// </summary>
	private bool[] madeNewAnnouncementLine = new bool[2];
	/// <summary>
	/// True until the tab gets its first item; a divider is only inserted if at least one newer
	/// item sits above it.
	/// </summary>
	private bool[] firstItem =  new bool[]{true, true};
	private AnnouncementModel aMod;

	public void InitPanel()
	{
		//set up delegates
		canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
		tabButton[0].OnClick += NewsTabButtonHandler;
		tabButton[1].OnClick += ClanTabButtonHandler;
		SetUpPostButton();

		aMod = Singleton<AnnouncementModel>.instance;
		//if not in a clan, set all clan announcements as seen
		if(Singleton<ClanModel>.instance.myClan == null)
		{
			// Runs before the counters are set, so a player with no clan gets no clan badge.
			aMod.CleanUpClanTab();
		}

		SetNewCounterText(AnnouncementTab.News);
		SetNewCounterText(AnnouncementTab.Clan);

		title.text = LocalizationModel.GetLocalizedString("ANNOUNCEMENTS");
		tabTitleText[0].text = LocalizationModel.GetLocalizedString("NEWS");
		tabTitleText[1].text = LocalizationModel.GetLocalizedString("CLAN_LABEL");


		//make list items here
		System.DateTime lastSeenTime = aMod.lastSeenTime;
		int lastSeenID = aMod.lastSeenID;
		//since we are dynamically changing this, store it in a variable and update it later
		newLastSeenID = lastSeenID;

		List<int> allNewsRemove = aMod.allNewsRemove;
		List<int> allClanRemove = aMod.allClanRemove;
		foreach(AnnouncementInfo info in aMod.allAnnoucements)
		{
			GameObject newAnnouncement = null;

			//News
			if(aMod.GetAnnouncementTab(info.category) == AnnouncementTab.News)
			{
				if(!allNewsRemove.Contains(info.announcementID))
				{
					// The divider goes before the first already-seen item, so with newest-first
					// order everything above it is new. Example: items at 10:00, 9:00 and 8:00
					// with lastSeenTime 9:00 give item 10:00, a line, then 9:00 and 8:00. If the
					// first item is already seen, no line is made but the flag is still set.
					if(!madeNewAnnouncementLine[0] && info.timeStamp <= lastSeenTime)
					{
						if(!firstItem[0])
						{
							Instantiate(lineItemPrefab, contentParent[0].position, Quaternion.identity, contentParent[0]);
						}
						madeNewAnnouncementLine[0] = true;
					}

					newAnnouncement = Instantiate(listItemPrefab, contentParent[0].position, Quaternion.identity, contentParent[0]);
					if(firstItem[0])
						firstItem[0] = false;
				}
			}
			//Clan
			else if(aMod.GetAnnouncementTab(info.category) == AnnouncementTab.Clan)
			{
				if(!allClanRemove.Contains(info.announcementID))
				{
					if(!madeNewAnnouncementLine[1] && info.announcementID <= lastSeenID)
					{
						if(!firstItem[1])
						{
							Instantiate(lineItemPrefab, contentParent[1].position, Quaternion.identity, contentParent[1]);
						}
						madeNewAnnouncementLine[1] = true;
					}

					newAnnouncement = Instantiate(listItemPrefab, contentParent[1].position, Quaternion.identity, contentParent[1]);

					// Tracks the largest clan ID actually listed, so opening the clan tab marks
					// all of them seen.
					if(info.announcementID > newLastSeenID)
					{
						newLastSeenID = info.announcementID;
					}

					if(firstItem[1])
						firstItem[1] = false;
				}
			}

			//if this announcement needs one of these, do them here
			if(newAnnouncement != null)
			{
				AnnouncementListItem item = newAnnouncement.GetComponent<AnnouncementListItem>();

				// Only items carrying an image are counted, because only they are waited for
				// before the panel becomes ready.
				if(info.imageID != string.Empty)
				{
					downloadCount ++;
				}

				item.InitListItem(info);
				// Every finished download reports back through SetUpScrollRectPos, which counts
				// down to readiness.
				item.DownloadCompleteDelegate += SetUpScrollRectPos;
			}
		}

		//if there are no image, run this method
		if(downloadCount == 0)
		{
			SetUpScrollRectPosSaftyNet();
		}

		// Fallback for downloads that never report back; it does nothing if the panel is already
		// ready.
		Invoke("SetUpScrollRectPosSaftyNet",3);

		if(Singleton<ClanModel>.instance.myClan != null)
		{
			if(aMod.GetClanAnnouncementCount() == 0)
			{
				preshowText.text = LocalizationModel.GetLocalizedString("ANNOUNCEMENT_LEADERS_CAN_POST");
			}
			else
			{
				preshowText.gameObject.SetActive(false);
			}
		}
		else
		{
			preshowText.text = LocalizationModel.GetLocalizedString("ANNOUNCEMENT_JOIN_CLAN");
		}
	}

	/// <summary>
	/// Indexes newCounterText by the enum value, as SwitchTab does, so the tab order in the arrays
	/// must match the enum.
	/// </summary>
	void SetNewCounterText(AnnouncementTab iTab)
	{
		int newAnnouncementCount = Singleton<AnnouncementModel>.instance.GetNewAnnouncementCount(iTab);
		if(newAnnouncementCount == 0)
		{
			newCounterText[(int)iTab].gameObject.SetActive(false);
		}
		else
		{
			newCounterText[(int)iTab].text = newAnnouncementCount.ToString();
		}
	}

	void SetUpScrollRectPos(string file)
	{
		// Once the count reaches zero or below, the panel records the seen time and opens the tab
		// saved from last time.
		downloadCount -- ;
		aMod.DoneSavingFile(file);
		if(downloadCount <= 0)
		{
			aMod.UpdateLastSeenTime();
			SwitchTab(Singleton<AnnouncementModel>.instance.savedTab);
			panelReady = true;
		}
	}

	void SetUpScrollRectPosSaftyNet()
	{
		if(!panelReady)
		{
			// Forces readiness even with downloads still pending, and drops the model's list of
			// URLs still being saved.
			downloadCount = 0;
			aMod.ClearSavingURLs();
			aMod.UpdateLastSeenTime();
			SwitchTab(Singleton<AnnouncementModel>.instance.savedTab);
			panelReady = true;
		}
	}

	void NewsTabButtonHandler()
	{
		if(panelReady)
		{
			// Opening news marks news seen by time before switching.
			aMod.UpdateLastSeenTime();
			SwitchTab(AnnouncementTab.News);
		}
	}

	void ClanTabButtonHandler()
	{
		if(panelReady)
		{
			// Opening the clan tab marks clan items seen up to the highest ID listed.
			aMod.UpdateLastSeenID(newLastSeenID);
			SwitchTab(AnnouncementTab.Clan);
		}
	}

	void SwitchTab(AnnouncementTab iTab)
	{
		// The tab is saved even when unchanged; colours and positions are only touched when it
		// differs from the current one.
		Singleton<AnnouncementModel>.instance.savedTab = iTab;
		if(tab != iTab)
		{
			tab = iTab;

			for(int i = 0; i < scrollRect.Length; i++)
			{
				if(i == (int)tab)
				{
					tabTitleText[i].color = currentTabTextColor;
					tabBackground[i].color = currentTabColor;

					if( i == 1 && postBG.activeSelf)
					{
						// Leaves room at the bottom of the clan list for the post bar, but only
						// while that bar is visible.
						scrollRect[i].offsetMin = new Vector2( 0f, 1.5f);
					}
					else
					{
						scrollRect[i].offsetMin = new Vector2( 0f, 0f);
					}
					scrollRect[i].offsetMax = new Vector2(0f, 0f);
				}
				else
				{
					tabTitleText[i].color = otherTabTextColor;
					tabBackground[i].color = otherTabColor;
					scrollRect[i].localPosition = outPos;
				}
			}
		}
	}

	//Slightly modified info panel delegates
	#region Clan Announcements
	void SetUpPostButton()
	{
		Clan myClan = Singleton<ClanModel>.instance.myClan;
		ClanMember player = Singleton<ClanModel>.instance.player;

		// Only a Leader or CoLeaderAdmin gets the post handler. Everyone else loses the button and
		// its background, which also stops SwitchTab reserving space for it.
		if(myClan != null && player != null)
		{		
			//they are the leader
			if(player.clanRole == ClanRole.Leader || player.clanRole == ClanRole.CoLeaderAdmin)
			{
				postButton.OnClick += PostButtonHandler;
			}
			else
			{
				postButton.gameObject.SetActive(false);
				postBG.SetActive(false);
			}
		}
		else
		{
			postButton.gameObject.SetActive(false);
			postBG.SetActive(false);
		}
	}

	void PostButtonHandler()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1.0f);
		// The text is read later in Update once the keyboard reports done.
		keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
	}
	void SendAnnouncement(string announcement)
	{
		ServerAPI.PostClanAnnouncement(announcement, (ServerResponse result) =>
		{
			if(result.IsSuccess)
			{
				// A successful post is shown locally without reloading the list; a failure only
				// shows an alert.
				AddNewClanItems(announcement);
			}
			else
			{
				Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_CHAT_FAILED_MESSAGE_SEND", null);
			}
		});
	}

	void Update()
	{
		// Trims while typing so the text never grows past 255 characters.
		if (keyboard != null && keyboard.active && keyboard.text.Length > 255)
		{
			keyboard.text = keyboard.text.Substring(0, 255);
		}

		if (keyboard != null && keyboard.done)
		{
			// Sends only non-empty, non-cancelled text. The keyboard is cleared whether or not
			// text was sent, so each keyboard session sends at most once.
			if (!string.IsNullOrEmpty(keyboard.text) && !keyboard.wasCanceled)
			{
				if (keyboard.text.Length > 255)
				{
					keyboard.text = keyboard.text.Substring(0, 255);
				}
				SendAnnouncement(keyboard.text);
			}
			keyboard.active = false;
			keyboard = null;
		}
	}

	void AddNewClanItems(string announcement)
	{
		// Built locally from the current UTC time and the player's title rather than read back
		// from the server.
		AnnouncementInfo announcementInfo = new AnnouncementInfo(-1, GHTime.currentTimeUTC, AnnouncementCategory.Clan, aMod.GetYourAnnouncementTitle(), announcement, string.Empty, RewardID.None, 0);

		GameObject newAnnouncement = null;
		newAnnouncement = Instantiate(listItemPrefab, contentParent[1].position, Quaternion.identity, contentParent[1]);

		//force at beginning of list
		newAnnouncement.GetComponent<RectTransform>().SetAsFirstSibling();

		AnnouncementListItem item = newAnnouncement.GetComponent<AnnouncementListItem>();
		item.InitListItem(announcementInfo);

		preshowText.gameObject.SetActive(false);

		// Advances lastSeenID by one so the player's own post is not counted as new.
		aMod.UpdateLastSeenID(aMod.lastSeenID + 1);
		aMod.PullOnNextOpen();
	}
	#endregion
}
