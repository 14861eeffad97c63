/*
 * Builds the game's UI panels from prefabs and keeps the open panels ordered in depth. Most Create
 * methods load a prefab (from Resources by path or from an assigned field) and pass it to the full
 * CreatePanel overload. That overload instantiates the prefab under the HUD, registers it with
 * AddPanel, wires the yes/no/close delegates, sets the title, description and default button
 * texts, and resizes it. The factory then fetches the panel's own script, runs its setup and
 * returns it, so any text it sets later overrides the defaults. AddPanel keeps one static list
 * shared by every caller, drops destroyed panels from it, and places each later panel 5 units
 * further along negative z.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// The factories are instance methods, but the depth list, AddPanel and GetCurrentPanelZ are
/// static, so panels from any source share one depth order.
/// </summary>
public class PanelModel : Singleton<PanelModel> {

	/// <summary>
	/// Not set in this code. CreateAlertPanel, CreateUnrecoverableErrorPanel and
	/// CreateConfirmationPanel use it, while most other factories load their prefab from Resources
	/// by path.
	/// </summary>
	public GameObject alertPanelPrefab;
	/// <summary>
	/// Used only by CreateLoadingPanel.
	/// </summary>
	public GameObject loadingPanelPrefab;

	private TestButtonPanelScript testButtonsPanelScript;

    /// <summary>
    /// Holds the one skill tree panel so that CreateSkillTreePanel can show it again instead of
    /// building a new one.
    /// </summary>
    public SkillTreePanelScript skillTreePanel;
	
	/// <summary>
	/// Holds the panels in the order they were added. AddPanel sets each panel's z from its
	/// position in this list, and GetCurrentPanelZ reads the list's count.
	/// </summary>
	protected static List<GameObject> allPanels = new List<GameObject>();

	private static Action<PanelScript> bid;
	/// <summary>
	/// Centres the panel on the HUD (or the world origin), with empty texts and no delegates.
	/// </summary>
	public GameObject CreatePanel (GameObject iPanelPrefab) {
		return CreatePanel(iPanelPrefab, Vector2.zero, string.Empty, string.Empty, null, null, null);
	}
	
	/// <summary>
	/// iPosition is an offset from the HUD when a HUD exists, and a world position when it does
	/// not. Its depth is always replaced by AddPanel.
	/// </summary>
	public GameObject CreatePanel (GameObject iPanelPrefab, Vector2 iPosition, string iTitle = "", string iDescription = "", 
	                               Action<PanelScript> iYesButtonDelegate = null, Action<PanelScript> iNoButtonDelegate = null, Action<PanelScript> iCloseButtonDelegate = null) {

		// The Vector2 widens to z = 0; the z found here is overwritten in AddPanel anyway.
		Vector3 position = iPosition;

		// Adds the HUD's world position so that the default zero offset puts the panel exactly on
		// the HUD.
		if(Singleton<HUD>.instance != null) position += Singleton<HUD>.instance.transform.position;

		GameObject panelObject = Instantiate(iPanelPrefab, position, Quaternion.identity);

        if (Singleton<HUD>.instance != null)
        {
            // SetParent with one argument keeps the world position, so the position passed to
            // Instantiate stays in effect after parenting.
            panelObject.transform.SetParent(Singleton<HUD>.instance.transform);
        }


		// Registration comes before any setup, so the panel already has its stacking z when its
		// script starts configuring it.
		AddPanel (panelObject);

		// Every prefab used here must carry a PanelScript or a subclass of it; otherwise the calls
		// below fail on a null reference.
		PanelScript panelScript = panelObject.GetComponent<PanelScript>();
		
		// Combining with a null delegate leaves the existing delegate unchanged. Passing null adds
		// nothing, and any handlers already on the script are kept.
		panelScript.yesButtonDelegate += iYesButtonDelegate;
		panelScript.closeButtonDelegate += iCloseButtonDelegate;
		panelScript.noButtonDelegate += iNoButtonDelegate;

		panelScript.SetTitle(iTitle);
		panelScript.SetDescription(iDescription);

		// These default labels are overridden by the factories that need other words, such as
		// YES/NO or QUIT.
		panelScript.SetYesButtonText("OKAY");
		panelScript.SetNoButtonText("CANCEL");

		// Runs after the title and description are set, so the size reflects those texts.
		panelScript.AutoResizePanel();

		return panelObject;
    }

    /// <summary>
    /// Appends the panel, then rebuilds the list without destroyed entries and renumbers the z of
    /// every survivor by its rank.
    /// </summary>
    public static void AddPanel(GameObject panel)
    {
        allPanels.Add(panel);

        // The survivors go into a new list, so the loop never removes entries from the list it is
        // walking.
        List<GameObject> temp = new List<GameObject>();

        for (int i = 0; i < allPanels.Count; i++)
        {
            // A Unity object that has been destroyed compares equal to null here, so closed panels
            // drop out of the stack at the next AddPanel.
            if (allPanels[i] != null)
            {
                Vector3 temppos = allPanels[i].transform.position;
                // Rank 0 gets -30, rank 1 gets -35, rank 2 gets -40. With entries A, destroyed B
                // and new C, A gets -30 and C gets -35.
                temppos.z = -30 - (5 * temp.Count);
                allPanels[i].transform.position = temppos;
                temp.Add(allPanels[i]);
            }
        }

        // Swapping in the compacted list keeps later counts, and GetCurrentPanelZ, in line with
        // the live panels.
        allPanels = temp;
    }

    /// <summary>
    /// Gives the z that the next added panel would get if no listed panel has been destroyed since
    /// the last AddPanel. With two entries it returns -40. Destroyed entries still count until
    /// AddPanel compacts the list.
    /// </summary>
    public static float GetCurrentPanelZ()
    {
        return -30 - (5 * allPanels.Count);
    }
	
	/// <summary>
	/// A one-button message: yes and close run the given delegates and the no button is hidden, so
	/// no no-delegate is passed.
	/// </summary>
	public AlertPanelScript CreateAlertPanel(string iTitle = "", string iDescription = "", Action<PanelScript> iYesButtonDelegate = null, Action<PanelScript> iCloseButtonDelegate = null) {
		GameObject panelObject = CreatePanel(alertPanelPrefab, default(Vector2), iTitle, iDescription, iYesButtonDelegate, null, iCloseButtonDelegate);
		
		AlertPanelScript panelScript = panelObject.GetComponent<AlertPanelScript>();
		
		panelScript.SetYesButtonText("OKAY");
		
		// Hidden after creation, so the CANCEL label set in CreatePanel is never seen.
		panelScript.HideNoButton();
		
		return panelScript;
	}

    /// <summary>
    /// The only action offered is to quit: the yes button calls Application.Quit and the panel
    /// cannot be closed.
    /// </summary>
    public AlertPanelScript CreateUnrecoverableErrorPanel(string iTitle = "", string iDescription = "") {
		// The lambda ignores its PanelScript argument. Quitting is the whole response to the yes
		// button.
		GameObject panelObject = CreatePanel(alertPanelPrefab, default(Vector2), iTitle, iDescription, p => { Application.Quit(); }, null, null);
		
		AlertPanelScript panelScript = panelObject.GetComponent<AlertPanelScript>();
		
		panelScript.SetYesButtonText("QUIT");
		
		panelScript.HideNoButton();
		
		// Together with the hidden no button, this leaves QUIT as the panel's only control.
		panelScript.MakePanelNotClosable();
		
		return panelScript;
    }

    /// <summary>
    /// The prefab must exist at this Resources path. A null load would make Instantiate throw.
    /// </summary>
    public ScrollTextPanelScript CreateScrollTextPanel(string iTitle = "", string iDescription = "", Action<PanelScript> iYesButtonDelegate = null, Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ScrollTextPanelPrefab"), default(Vector2), iTitle, iDescription, iYesButtonDelegate, null, iCloseButtonDelegate);

        ScrollTextPanelScript panelScript = panelObject.GetComponent<ScrollTextPanelScript>();

        panelScript.SetYesButtonText("OKAY");

        panelScript.HideNoButton();

        return panelScript;
    }

    /// <summary>
    /// Uses a smaller prefab and keeps the no button by default. The no button still shows CANCEL
    /// but gets no delegate from here, so hideNo removes it when only one choice makes sense.
    /// </summary>
    public AlertPanelScript CreateSmallConfirmationPanel(string iTitle = "", string iDescription = "", Action<PanelScript> iYesButtonDelegate = null, Action<PanelScript> iCloseButtonDelegate = null, bool hideNo = false)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/SmallConfirmationPanel"), default(Vector2), iTitle, iDescription, iYesButtonDelegate, null, iCloseButtonDelegate);

        AlertPanelScript panelScript = panelObject.GetComponent<AlertPanelScript>();

        if (hideNo) {
			panelScript.HideNoButton ();
		}

        return panelScript;
    }



    /// <summary>
    /// The only alert variant that wires all three delegates; it relabels the buttons YES and NO.
    /// </summary>
    public AlertPanelScript CreateConfirmationPanel(string iTitle = "", string iDescription = "", Action<PanelScript> iYesButtonDelegate = null, Action<PanelScript> iNoButtonDelegate = null, Action<PanelScript> iCloseButtonDelegate = null) {
		GameObject panelObject = CreatePanel(alertPanelPrefab, default(Vector2), iTitle, iDescription, iYesButtonDelegate, iNoButtonDelegate, iCloseButtonDelegate);
		
		AlertPanelScript panelScript = panelObject.GetComponent<AlertPanelScript>();
		
		panelScript.SetYesButtonText("YES");
		
		panelScript.SetNoButtonText("NO");

		return panelScript;
	}

    /// <summary>
    /// Builds the panel from the assigned loading prefab and hands the WWW request to Init, which
    /// receives the request once all delegates and texts are in place.
    /// </summary>
    public LoadingPanelScript CreateLoadingPanel(WWW request, string iTitle = "",
                                           string iDescription = "",
                                            Action<PanelScript> iYesButtonDelegate = null,
                                            Action<PanelScript> iNoButtonDelegate = null,
                                            Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel(loadingPanelPrefab, default(Vector2), iTitle, iDescription, iYesButtonDelegate, iNoButtonDelegate, iCloseButtonDelegate);
        
        LoadingPanelScript panelScript = panelObject.GetComponent<LoadingPanelScript>();

        panelScript.Init(request);
        
        return panelScript;
    }
	
	/// <summary>
	/// The title is passed to SetTitle as given; the description stays empty.
	/// </summary>
	public OptionsPanelScript CreateOptionsPanel()
	{
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/OptionsPanelPrefab") as GameObject, default(Vector2), "OPTIONS");
				
		return panelObject.GetComponent<OptionsPanelScript>();
	}

    public SupportPanelScript CreateSupportPanel()
    {
		GameObject panelObject = CreatePanel(Resources.Load("Prefabs/SupportPanelPrefab") as GameObject, default(Vector2), "SUPPORT", "SUPPORT_DESC");
		
		return panelObject.GetComponent<SupportPanelScript>();
	}


    /// <summary>
    /// closeAction is a plain Action handed to the bank script's Init, not to the PanelScript close
    /// delegate.
    /// </summary>
    public BankPanelScript CreateBankPanel(Action closeAction)
    {
		GameObject panelObject = CreatePanel(Resources.Load("Prefabs/BankPanelPrefab") as GameObject, default(Vector2), "BANK");
		
		BankPanelScript panelScript = panelObject.GetComponent<BankPanelScript>();

        panelScript.Init(closeAction);

		return panelScript;
	}

    public PromptAccountPanelScript CreatePromptAccountPanel()
    {
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/PromptAccountPanelPrefab") as GameObject, default(Vector2), "PROMPT_ACCOUNT_TITLE", "PROMPT_ACCOUNT_DESC");

        return panelObject.GetComponent<PromptAccountPanelScript>();
    }

    public MerchPanelScript CreateMerchPanel()
    {
        // The short CreatePanel overload gives this panel the default placement, empty texts and
        // no delegates. The same applies to every factory below that uses it.
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/MerchPanelPrefab") as GameObject);

        return panelObject.GetComponent<MerchPanelScript>();
    }
	
	public RequestSupportPanelScript CreateRequestSupportPanel()
	{
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/RequestSupportPanelPrefab") as GameObject, default(Vector2), "REQUEST_SUPPORT", "REQUEST_SUPPORT_DESC");
		
		return panelObject.GetComponent<RequestSupportPanelScript>();
	}
	
	public LanguageSelectPanelScript CreateLanguageSelectPanel()
	{
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/LanguageSelectPanelPrefab") as GameObject, default(Vector2), "LANGUAGE");
		
		return panelObject.GetComponent<LanguageSelectPanelScript>();
	}

    public RateGamePanelScript CreateRateGamePanel()
    {
		GameObject panelObject = CreatePanel(Resources.Load("Prefabs/RateGamePanelPrefab") as GameObject, default(Vector2), "RATE");
		
		return panelObject.GetComponent<RateGamePanelScript>();
	}
	
	public TutorialPanelScript CreateTutorialPanel()
	{
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/TutorialPanelPrefab") as GameObject, default(Vector2), "TUTORIAL");
		
		return panelObject.GetComponent<TutorialPanelScript>();
	}

    /// <summary>
    /// Returns nothing, so callers cannot reach the panel after it is created.
    /// </summary>
    public void CreateUpdateHistoryPanel()
    {
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/UpdateHistoryPanelPrefab") as GameObject);
        
        UpdateHistoryPanelScript panelScript = panelObject.GetComponent<UpdateHistoryPanelScript>();

		panelScript.Init();
    }

    public StatsPanelScript CreateStatsPanel()
    {
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/StatsPanelPrefab") as GameObject);

        StatsPanelScript panelScript = panelObject.GetComponent<StatsPanelScript>();

		// InitPanel runs after the generic setup, so it can replace anything CreatePanel set.
		panelScript.InitPanel ();

        return panelScript;
    }

    public StartupMessagePanelScript CreateStartupMessagePanel()
    {
        GameObject panelObject = CreatePanel(Resources.Load("Prefabs/StartupMessagePanelPrefab") as GameObject);

        return panelObject.GetComponent<StartupMessagePanelScript>();
    }

    /// <summary>
    /// The info panels for helpers, artifacts, pets and active skills share one pattern: empty
    /// texts, only the close delegate wired, and Initialize(ID) run last to fill in the content for
    /// that ID.
    /// </summary>
    public HelperInfoPanel CreateHelperInfoPanel(HelperID ID, Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/HelperInfoPanelPrefab"), default(Vector2), string.Empty, string.Empty, null, null, iCloseButtonDelegate);
        HelperInfoPanel panelScript = panelObject.GetComponent<HelperInfoPanel>();

        panelScript.Initialize(ID);

        return panelScript;
    }

    public ConfirmDiscoverArtifactPanelScript CreateConfirmDiscoverArtifactPanel(Action<PanelScript> iCloseButtonDelegate = null)
    {
        // Passes its title directly, unlike the ID-driven info panels, which leave the title
        // empty.
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ConfirmDiscoverArtifactPanelPrefab"), default(Vector2), "ARTIFACTS", string.Empty, null, null, iCloseButtonDelegate);
        return panelObject.GetComponent<ConfirmDiscoverArtifactPanelScript>();
    }

    public ArtifactInfoPanel CreateArtifactInfoPanel(ArtifactID ID, Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ArtifactInfoPanelPrefab"), default(Vector2), string.Empty, string.Empty,null, null, iCloseButtonDelegate);
		ArtifactInfoPanel panelScript = panelObject.GetComponent<ArtifactInfoPanel>();

        panelScript.Initialize(ID);

        return panelScript;
    }
	
	public EquipmentSalvagePanel CreateEquipmentSalvagePanel(Action<PanelScript> iCloseButtonDelegate = null)
	{
		GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/EquipmentSalvagePanel"), default(Vector2), string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		return panelObject.GetComponent<EquipmentSalvagePanel>();
	}

    public SalvageEquipmentPanelScript CreateSalvageEquipmentPanel(Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/SalvageEquipmentPanelPrefab"), default(Vector2), string.Empty, string.Empty, null, null, iCloseButtonDelegate);
        return panelObject.GetComponent<SalvageEquipmentPanelScript>();
    }

    /// <summary>
    /// The amount needed, the purchase type and the item name go to Initialize, with no delegates
    /// wired here.
    /// </summary>
    public FundingPanelScript CreateFundingPanel(int amountNeeded, PurchaseType purchaseType, string itemName)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/FundingPanelPrefab"), default(Vector2));
        FundingPanelScript panelScript = panelObject.GetComponent<FundingPanelScript>();

        panelScript.Initialize(amountNeeded, purchaseType, itemName);

        return panelScript;
    }

    /// <summary>
    /// The reward amount goes straight to Initialize, with no delegates wired here.
    /// </summary>
    public DiamondRewardedPanelScript CreateDiamondRewardedPanel(int rewardAmount)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/DiamondRewardedPanelPrefab"), default(Vector2));
        DiamondRewardedPanelScript panelScript = panelObject.GetComponent<DiamondRewardedPanelScript>();

        panelScript.Initialize(rewardAmount);

        return panelScript;
    }

    public ActiveSkillPanelScript CreateActiveSkillPanel(ActiveSkillID skillID, Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ActiveSkillPanelPrefab"), default(Vector2),string.Empty, string.Empty, null, null, iCloseButtonDelegate);
		ActiveSkillPanelScript panelScript = panelObject.GetComponent<ActiveSkillPanelScript>();

        panelScript.Initialize(skillID);

        return panelScript;
    }



	/// <summary>
	/// Accepts only the four video-ad rewards. Any other reward shows an alert instead of a panel.
	/// </summary>
	public FairyPanelScript CreateFairyPanel(FairyReward fairyReward, Action<PanelScript> yesButtonDelegate, Action<PanelScript> noButtonDelegate)
	{
		if(	   fairyReward == FairyReward.VideoAdsCoins 
		    || fairyReward == FairyReward.VideoAdsDiamonds
		    || fairyReward == FairyReward.VideoAdsManaRefill
		    || fairyReward == FairyReward.ActiveSkillHandMidas)
		{
			// The yes and no delegates are wired, but the close delegate is not.
			GameObject panelObj = CreatePanel((GameObject)Resources.Load("Prefabs/FairyPanelPrefab"), default(Vector2),string.Empty,string.Empty, yesButtonDelegate, noButtonDelegate);
			FairyPanelScript panelScript = panelObj.GetComponent<FairyPanelScript>();
			panelScript.InitFairyPanelScript(fairyReward);
			return panelScript;
		}
		else
		{
			// Returns null after the alert, so callers must check the result.
			CreateAlertPanel("Internal Error", "fairy reward is not a video reward but calling the Video Reward Panel");
			return null;
		}
	}

    /// <summary>
    /// Builds the panel once and then reuses it. A destroyed cached panel compares equal to null,
    /// which causes a fresh build.
    /// </summary>
    public SkillTreePanelScript CreateSkillTreePanel(int startingSkillIndex = 0, Action<PanelScript>iCloseButtonDelegate = null)
    {
		if(skillTreePanel == null)
		{
			// iCloseButtonDelegate is attached only on this first build. Later calls do not add
			// their close delegate.
			GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/SkillTreePanel"),default(Vector2),string.Empty,string.Empty, null, null, iCloseButtonDelegate);
			skillTreePanel = panelObject.GetComponent<SkillTreePanelScript>();
		}
		else
		{
			// The reuse path skips CreatePanel and AddPanel, so the panel keeps its earlier depth
			// and delegates and is just made visible again.
			skillTreePanel.mainContainer.SetActive(true);
		}

        // Runs on both paths, so each call can start the tree at a new skill index.
        skillTreePanel.Init(startingSkillIndex);
        return skillTreePanel;
    }

	public ClanMainPanelScript CreateClanMainPanel()
	{
		// Vector3.zero converts to a zero Vector2, giving the default HUD-centred placement.
		GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanMainPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
		return panelObject.GetComponent<ClanMainPanelScript>();
	}

	public ClanInfoPanel CreateClanInfoPanel(Clan clan, bool disableProfileClanButton = false)
	{
		GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanInfoPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanInfoPanel panelScript = panelObject.GetComponent<ClanInfoPanel>();
		
		panelScript.Init(clan, disableProfileClanButton);
		
		return panelScript;
	}

	public ClanMemberInfoPanel CreateMemberInfoPanel(ClanMember clanMember, bool showKickPromoteDemoteButtons = false, bool disableProfileClanButton = false)
	{
		GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanMemberInfoPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanMemberInfoPanel panelScript = panelObject.GetComponent<ClanMemberInfoPanel>();
		
		panelScript.Init(clanMember, showKickPromoteDemoteButtons, disableProfileClanButton);
		
		return panelScript;
	}

	public ClanMemberListPanelScript CreateClanMemberListPanel(string clanCode = null, bool forceHideLeaveClanButton = false, bool showKickPromoteDemoteButtons = false, bool disableProfileClanButton = false)
	{
		GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanMemberListPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
		ClanMemberListPanelScript panelScript = panelObject.GetComponent<ClanMemberListPanelScript>();
		
		panelScript.Init(clanCode, forceHideLeaveClanButton, showKickPromoteDemoteButtons, disableProfileClanButton);
		
		return panelScript;
	}

    /// <summary>
    /// Creates the panel only if the clan search returns at least one clan, and always reports the
    /// outcome through iCallback.
    /// </summary>
    public ClanSearchPanel CreateClanSearchPanel(int iScreenBlocker, Action<bool, int> iCallback)
    {
        // The lambda below captures this local. The method therefore returns null unless
        // ClanSearch has run the callback before it returns.
        ClanSearchPanel panelScript = null;
        Singleton<ClanController>.instance.ClanSearch(callback =>
												               {
            // A null or empty result builds no panel.
            if (callback != null && callback.Count > 0)
            {
                GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanSearchPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
                panelScript = panelObject.GetComponent<ClanSearchPanel>();

                panelScript.ShowJoinableClans(callback);
            }
			
			// Reports true only when a panel was shown. iScreenBlocker is echoed back unchanged so
			// the caller can match the reply to its blocker.
			iCallback(callback != null && callback.Count > 0, iScreenBlocker);
        });

        return panelScript;
    }

	public ClanDungeonPanel CreateClanDungeonPanel(ServerResponse iResponse)
	{
		GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanDungeonPanel"), Vector3.back * 50, string.Empty, string.Empty, null, null, null);
		ClanDungeonPanel panelScript = panelObject.GetComponent<ClanDungeonPanel>();

        // The server response goes to InitPanel to fill in the panel's content.
        panelScript.InitPanel(iResponse);

		return panelScript;
	}

    public ClanLeaderboardPanel CreateClanLeaderboardPanel(Clan aboveClan, Clan playersClanInfo, Clan belowClan, List<Clan> leaderboardClans)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanLeaderboardPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        ClanLeaderboardPanel panelScript = panelObject.GetComponent<ClanLeaderboardPanel>();

        // The clans above, at and below the player's clan, plus the full list, are passed through
        // unchanged to Init.
        panelScript.Init(aboveClan, playersClanInfo, belowClan, leaderboardClans);

        return panelScript;
    }



	public ClanFindPanel CreateClanFindPanel()
	{
		GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanFindPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
		return panelObject.GetComponent<ClanFindPanel>();
	}

    /// <summary>
    /// The defaults mean "no quest information". default(DateTime) equals DateTime.MinValue, which
    /// the test below relies on.
    /// </summary>
    public ClanChatPanel CreateClanChatPanel(bool iCanPlay = false, DateTime iLastContribute = default(DateTime), DateTime iStartTime = default(DateTime))
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanChatPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        ClanChatPanel panelScript = panelObject.GetComponent<ClanChatPanel>();

        // The quest notification is set up only when at least one argument differs from its
        // default, so a plain call shows just the chat.
        if (iCanPlay || iLastContribute != DateTime.MinValue || iStartTime != DateTime.MinValue)
        {
            panelScript.InitClanQuestNotification(iCanPlay, iLastContribute, iStartTime);
        }

        return panelScript;
    }

    public ClanCreatePanel CreateClanCreatePanel(bool isSetting)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanCreatePanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        ClanCreatePanel panelScript = panelObject.GetComponent<ClanCreatePanel>();

        // isSetting is passed straight to Init.
        panelScript.Init(isSetting);

        return panelScript;
    }
	
	public ClanChooseIconPanelScript CreateClanChooseIconPanel()
	{
		GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanChooseIconPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
		return panelObject.GetComponent<ClanChooseIconPanelScript>();
	}
	
    /// <summary>
    /// Returns the base PanelScript because these prefabs are driven only by the generic script.
    /// </summary>
    public PanelScript CreateClanMessagePanel()
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanMessagePanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        return panelObject.GetComponent<PanelScript>();
    }

    public PanelScript CreateClanPasswordPanel()
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ClanPrefabs/ClanPasswordPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        return panelObject.GetComponent<PanelScript>();
    }

    public TournamentJoinPanelScript CreateTournamentJoinPanel()
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/TournamentJoinPanelPrefab"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        return panelObject.GetComponent<TournamentJoinPanelScript>();
    }

    public TournamentLeaderboardPanelScript CreateTournamentLoaderboardPanel()
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/TournamentLeaderboardPanelPrefab"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        return panelObject.GetComponent<TournamentLeaderboardPanelScript>();
    }
	
	/// <summary>
	/// onPanelClose is attached after creation. This has the same effect as passing it as the close
	/// delegate, and null adds nothing.
	/// </summary>
	public TournamentAllRewardsPanelScript CreateTournamentAllRewardsPanel(Action<PanelScript> onPanelClose = null)
	{
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/TournamentAllRewardsPanelPrefab"), Vector3.zero, string.Empty, string.Empty, null, null, null);
		TournamentAllRewardsPanelScript panelScript = panelObject.GetComponent<TournamentAllRewardsPanelScript>();

		panelScript.closeButtonDelegate += onPanelClose;

		return panelScript;
	}
	
    public ShopPanelScript CreateShopPanel()
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/ShopPanelPrefab"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        ShopPanelScript panelScript = panelObject.GetComponent<ShopPanelScript>();

        panelScript.Init();

        return panelScript;
    }
	
	public HelperWeaponPanelScript CreateHelperWeaponPanel()
	{
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/HelperWeaponPanel"), Vector3.zero, string.Empty, string.Empty, null, null, null);
		HelperWeaponPanelScript panelScript = panelObject.GetComponent<HelperWeaponPanelScript>();

        panelScript.Init();

        return panelScript;
    }

    public DailyRewardPanelScript CreateDailyRewardPanel(Action onCollectAction = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/DailyRewardPanelPrefab"), Vector3.zero, string.Empty, string.Empty, null, null, null);
        DailyRewardPanelScript panelScript = panelObject.GetComponent<DailyRewardPanelScript>();

        // onCollectAction is a plain Action handed to Init, not to a PanelScript delegate.
        panelScript.Init(onCollectAction);

        return panelScript;
    }

    public PetInfoPanelScript CreatePetInfoPanel(PetID ID, Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/PetPrefabs/PetScrollList/PetInfoPanelPrefab"),
            default(Vector2), string.Empty, string.Empty, null, null, iCloseButtonDelegate);
        PetInfoPanelScript panelScript = panelObject.GetComponent<PetInfoPanelScript>();

        panelScript.Initialize(ID);

        return panelScript;
    }

    public PrestigePanelScript CreatePrestigePanel()
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/PrestigePanelPrefab"), default(Vector2));
        return panelObject.GetComponent<PrestigePanelScript>();
    }

    public PrestigeWarningPanelScript CreatePrestigeWarningPanel()
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/PrestigeWarningPanelPrefab"), default(Vector2));
        return panelObject.GetComponent<PrestigeWarningPanelScript>();
    }

    /// <summary>
    /// The title stays empty, and both the close and yes buttons run the same delegate.
    /// </summary>
    public AlertPanelScript CreateBossBattleFailedPanel(Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/BossBattleFailedPanel"), default(Vector2));
        AlertPanelScript panelScript = panelObject.GetComponent<AlertPanelScript>();

        // The delegate is added to both buttons, so it runs whichever way the player dismisses the
        // panel.
        panelScript.closeButtonDelegate += iCloseButtonDelegate;
        panelScript.yesButtonDelegate += iCloseButtonDelegate;

        // Builds a rich-text description from two localized strings, the title key sized larger
        // and tinted, then the body, replacing the empty description set by CreatePanel.
        string description = "<#ffa030><size=4>" + LocalizationModel.GetLocalizedString("BOSS_TUTORIAL_TITLE") 
							  + "\n</color><size=3.2>" + LocalizationModel.GetLocalizedString("BOSS_TUTORIAL_DESC");
        panelScript.SetDescription(description);

        return panelScript;
    }

    /// <summary>
    /// Wired like the boss panel: the same delegate on close and yes, with the prefab's own texts
    /// left as they are.
    /// </summary>
    public AlertPanelScript CreateInactiveGoldPanel(Action<PanelScript> iCloseButtonDelegate = null)
    {
        GameObject panelObject = CreatePanel((GameObject)Resources.Load("Prefabs/InactiveGoldPanelPrefab"), default(Vector2));
        AlertPanelScript panelScript = panelObject.GetComponent<AlertPanelScript>();

        panelScript.closeButtonDelegate += iCloseButtonDelegate;
        panelScript.yesButtonDelegate += iCloseButtonDelegate;

        return panelScript;
    }
	
	/// <summary>
	/// An empty id is passed on to InitPanel when no helper is chosen.
	/// </summary>
	public LoreBookScript CreateLoreBookPanel(string selectedHelperId = "")
	{
		GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/LoreBookPanelPrefab"));
		LoreBookScript script = panel.GetComponent<LoreBookScript>();
		
		script.InitPanel(selectedHelperId);
		
		return script;
	}
	
	public BundlePanelScript CreateBundlePanel()
	{
		GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/BundlePanelPrefab"));
		return panel.GetComponent<BundlePanelScript>();
	}

    public BundleEmailPanelScript CreateBundleEmailPanel()
    {
        GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/BundleEmailPanelPrefab"));
        return panel.GetComponent<BundleEmailPanelScript>();
    }

    /// <summary>
    /// Beyond the usual setup, this panel is moved up and scaled by amounts that depend on the
    /// screen aspect.
    /// </summary>
    public PlayerPanelScript CreatePlayerPanel(Action<PanelScript> iSaveSuccessButtonDelegate = null, Action<PanelScript> iCloseButtonDelegate = null, bool forceInput = false)
    {
        GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/PlayerPanel"), default(Vector2), string.Empty, string.Empty, null, null, iCloseButtonDelegate);
        PlayerPanelScript script = panel.GetComponent<PlayerPanelScript>();
        // iSaveSuccessButtonDelegate goes to the script's Init rather than to the yes button.
        // forceInput is passed along with it.
        script.Init(iSaveSuccessButtonDelegate, forceInput);

		// Because the panel is a child of the HUD, this raises it relative to the HUD by one of
		// the two values (3.5 or 2.84) that GHTool.ConvertBaseOnAspect selects.
		panel.transform.localPosition += new Vector3(0, GHTool.ConvertBaseOnAspect(3.5f, 2.84f), 0);
		// The same uniform scale is set on all three axes, so the panel keeps its proportions.
		float panelScale = GHTool.ConvertBaseOnAspect(1.0f, 0.7f);
		panel.transform.localScale = new Vector3(panelScale, panelScale, panelScale);

        return script;
    }
	
	public EditPlayerPanelScript CreateEditPlayerPanel(Action<PanelScript> iSaveSuccessButtonDelegate = null, Action<PanelScript> iCloseButtonDelegate = null, bool forceInput = false)
	{
		GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/EditPlayerPanel"), default(Vector2), string.Empty, string.Empty, null, null, iCloseButtonDelegate);
        EditPlayerPanelScript script = panel.GetComponent<EditPlayerPanelScript>();
		script.Init(iSaveSuccessButtonDelegate, forceInput);

		// Same layout step as the player panel, with the vertical offsets halved (1.75 or 1.42)
		// and the same scale choice.
		panel.transform.localPosition += new Vector3(0, GHTool.ConvertBaseOnAspect(1.75f, 1.42f), 0);
		float panelScale = GHTool.ConvertBaseOnAspect(1.0f, 0.7f);
		panel.transform.localScale = new Vector3(panelScale, panelScale, panelScale);

		return script;
	}
	
	public ShopItemInfoPanelScript CreateShopItemInfoPanel(ShopItemInfo shopItemInfo, tk2dSpriteCollectionData collection)
	{
        GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/ShopItemInfoPrefab"));
        ShopItemInfoPanelScript script = panel.GetComponent<ShopItemInfoPanelScript>();
		
		// The sprite collection is passed to Init along with the item info.
		script.Init(shopItemInfo, collection);
		
		return script;
	}
	
	public ShopChestInfoPanelScript CreateShopChestInfoPanel(int chestIndex, int cost, ShopChestInfo shopChestInfo)
	{
		GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/ShopChestInfoPanelPrefab"));
		ShopChestInfoPanelScript script = panel.GetComponent<ShopChestInfoPanelScript>();
		
		// The chest index, cost and chest info are passed unchanged to Init.
		script.Init(chestIndex, cost, shopChestInfo);
		
		return script;
	}

    /// <summary>
    /// Needs no setup after the generic CreatePanel steps.
    /// </summary>
    public CalculatorPanelScript CreateCalculatorPanel()
    {
        GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/CalculatorPanel"));
        CalculatorPanelScript script = panel.GetComponent<CalculatorPanelScript>();

        return script;
    }

    /// <summary>
    /// Needs no setup after the generic CreatePanel steps.
    /// </summary>
    public ValentinesPanelScript CreateValentinesPanel()
    {
        GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/ValentinesPanelPrefab"));
        ValentinesPanelScript script = panel.GetComponent<ValentinesPanelScript>();

        return script;
    }

    /// <summary>
    /// Builds a localized alert that the player cannot dismiss while maintenance lasts.
    /// </summary>
    public AlertPanelScript CreateServerMaintenancePanel()
    {
		string title = LocalizationModel.GetLocalizedString("SERVER_MAINTENANCE");
		string desc = LocalizationModel.GetLocalizedString("SERVER_MAINTENANCE_DESC");
		// Goes through the singleton instance rather than this, which gives the same behaviour
		// when this object is that instance.
		AlertPanelScript script = Singleton<PanelModel>.instance.CreateAlertPanel(title, desc);
		// CreateAlertPanel has already hidden the no button, so after this and the next line the
		// panel offers no control.
		script.MakePanelNotClosable();
		script.yesButton.gameObject.SetActive(false); //hide the okay button
		
		return script;
    }

    /// <summary>
    /// Needs no setup after the generic CreatePanel steps.
    /// </summary>
    public ValentinesEndedPanelScript CreateValentinesEndPanel()
    {
        GameObject panel = CreatePanel((GameObject)Resources.Load("Prefabs/ValentinesPanelConcludedPrefab"));
        ValentinesEndedPanelScript script = panel.GetComponent<ValentinesEndedPanelScript>();

        return script;
    }
}
