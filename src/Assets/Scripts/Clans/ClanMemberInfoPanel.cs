/*
 * Profile panel for one clan member, showing avatar, pet, flag, clan info and stats, plus kick,
 * promote and demote buttons for a viewer with a higher role. Init chooses the data: for the local
 * player it uses AccountModel's own profile, hides the management buttons, and pulls server values
 * at the end. Awake subscribes to AccountModel and AvatarModel delegates that re-run parts of Init
 * when the own profile changes, and OnDestroy removes them. Management requests share one screen
 * blocker id and end in ReturnAction, which lifts it, alerts on failure and destroys the panel.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class ClanMemberInfoPanel : PanelScript
{
	[Header("TopBar")]
	public tk2dSprite flagSprite;

	[Header("Backgrounds")]
	public tk2dSlicedSprite background;

	[Header("Info Strip Stats")]
	public PlayerLWFSprite clanPlayer;
	public DungeonPlayerAnimationStateHandler clanPlayerStateHandler;
	public ClanMemberInfoPetLWF petLwf;
	public tk2dSprite avatarSprite;
	public TextMesh playerNameText;
	public TextMeshPro reportText;
	public tk2dUIItem reportPlayerButton;
	public GameObject newIcon;
    public tk2dUIItem storyButton;

	[Header("Clan Stats")]
	public tk2dUIItem clanInfoButton;
	public tk2dSprite clanIconSprite;
	public TextMesh clanNameText;
	public TextMeshPro clanRoleText;

	[Header("Bottom Stats")]
	public TextMeshPro stageText;
	public TextMeshPro artifactsText;
	public TextMeshPro totalClanQuestsText;
	public TextMeshPro clanCratesSharedText;
	public TextMeshPro lastPlayedText;
	public TextMeshPro tournamentsJoinedText;
	public TextMeshPro highestTournamentRankText;
	public TextMeshPro titanPointsHeader;
	public TextMeshPro titanPointsText;

	[Header("Buttons")]
	public tk2dUIItem kickButton;
	public tk2dUIItem demoteButton;
	public tk2dUIItem promoteButton;

    [Header("Damage Boost")]
    public GameObject damageBoost;
    public tk2dSlicedSprite baseBar;
    public tk2dSlicedSprite progressBar;
    public TextMeshPro progressText;

	/// <summary>
	/// Member being shown. For the own profile it is the local AccountModel profile, and the edit
	/// and server-value handlers replace it later.
	/// </summary>
	private ClanMember playerData;
	/// <summary>
	/// True when the member's playerID equals the local support code. It gates the story, damage
	/// boost, edit and new-icon UI and both profile-change handlers.
	/// </summary>
	private bool viewingOwnProfile;
	private ClanMemberListPanelScript parentPanelScript;
	/// <summary>
	/// One id is shared by the kick, promote and demote requests, and ReturnAction removes the
	/// blocker it holds.
	/// </summary>
	private int promoteDemoteKickScreenBlockerId;
	private int clanFindScreenBlockerId;
	private bool disableProfileClanButton;
	/// <summary>
	/// Instantiated pet prefab that only supplies a skin. It is destroyed before another loads and
	/// again in DestroyPanel.
	/// </summary>
	private GameObject currentPetPrefab;

    /// <summary>
    /// Each subscription here has a matching removal in OnDestroy, so the singleton models stop
    /// calling into this panel once it is destroyed.
    /// </summary>
    protected override void Awake()
    {
		base.Awake();
		Singleton<AccountModel>.instance.playerProfileDataEditedDelegate += PlayerProfileDataEditedHandler;
		Singleton<AccountModel>.instance.playerProfileDataServerValuesChangedDelegate += PlayerProfileDataServerValuesChangedHandler;
		Singleton<AvatarModel>.instance.AvatarUnlockedDelegate += AvatarUnlockedHandler;
		Singleton<AvatarModel>.instance.AvatarsSeenDelegate += AvatarsSeenHandler;
		clanInfoButton.OnClick += ClanInfoButtonHandler;
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Singleton<AccountModel>.instance.playerProfileDataEditedDelegate -= PlayerProfileDataEditedHandler;
		Singleton<AccountModel>.instance.playerProfileDataServerValuesChangedDelegate -= PlayerProfileDataServerValuesChangedHandler;
		Singleton<AvatarModel>.instance.AvatarUnlockedDelegate -= AvatarUnlockedHandler;
		Singleton<AvatarModel>.instance.AvatarsSeenDelegate -= AvatarsSeenHandler;
		clanInfoButton.OnClick -= ClanInfoButtonHandler;
	}

	/// <summary>
	/// A null member only shows an error alert and leaves the panel unfilled.
	/// disableProfileClanButton hides the clan icon, name and role even when the member has a clan.
	/// </summary>
	public void Init(ClanMember clanMember, bool showKickPromoteDemoteButtons, bool disableProfileClanButton = false)
	{
		if (clanMember == null)
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST", null, null);
			return;
		}

		viewingOwnProfile = clanMember.playerID == Singleton<AccountModel>.instance.supportCode;
		if (viewingOwnProfile)
		{
			showKickPromoteDemoteButtons = false;
			// The local profile is refreshed before it is read, so the panel shows current values
			// for the own profile.
			Singleton<AccountModel>.instance.UpdateLocalPlayerProfileData();
			playerData = Singleton<AccountModel>.instance.playerProfileData;
		}
		else
		{
			playerData = clanMember;
		}

		this.disableProfileClanButton = disableProfileClanButton;

		// Every Init step below reads playerData, so it must be chosen first.
		LoadProfileCustomizations();
		InitSprites();
		InitOwnProfileDependentFields();
		InitPlayerNameText();
		InitClanProfileInfo();
		InitTextFields();
		SetFonts();
		UpdateNewIcon();

		// ResizePanel needs this result, because the background shrinks only when no button row is
		// shown and the profile is not the viewer's own.
		bool hasButtons = InitKickDemotePromoteButtons(showKickPromoteDemoteButtons);
		ResizePanel(hasButtons);

		// The server pull runs after the panel is filled. When the server values change,
		// PlayerProfileDataServerValuesChangedHandler redraws the clan info and stat text.
		if (viewingOwnProfile)
		{
			Singleton<AccountModel>.instance.PullPlayerProfileDataServerValues();
		}
	}

	private void LoadProfileCustomizations()
	{
		Singleton<ClanController>.instance.LoadClanMemberCustomization(playerData, clanPlayer, clanPlayerStateHandler);
		// PetID.None means the member has no pet, so the pet view is hidden instead of loaded.
		if (playerData.highestPetID != PetID.None)
		{
			// The pet loads in a coroutine because LoadPetCustomization waits until the end of the
			// frame.
			StartCoroutine(LoadPetCustomization(playerData.highestPetID));
		}
		else
		{
			petLwf.gameObject.SetActive(false);
		}
	}

	private void InitOwnProfileDependentFields()
	{
		if (viewingOwnProfile)
		{
            storyButton.gameObject.SetActive(true);
            storyButton.OnClick += () =>
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
                Singleton<PanelModel>.instance.CreateLoreBookPanel("SWORDMASTER");
            };

            damageBoost.SetActive(true);
            // The bar width is the fraction toward the next improvement times the base bar width,
            // and the height is kept. For example, 0.25 with a base width of 400 gives 100.
            progressBar.dimensions = new Vector2(Singleton<PlayerModel>.instance.GetPercentageTilNextImprovement() * baseBar.dimensions.x, progressBar.dimensions.y);
            // The next level value is wrapped in a TextMeshPro color tag, so it stands out inside
            // the formatted string.
            progressText.text = GHTool.Format(LocalizationModel.GetLocalizedString("DAMAGE_BOOST_AT_LEVEL"), Singleton<PlayerModel>.instance.NextImprovementAmount(), "<#52B8F0>" + Singleton<PlayerModel>.instance.NextLevelImprovement() + "</color>");
            // On the own profile the report button is relabelled as an edit button.
            reportText.text = LocalizationModel.GetLocalizedString("EDIT");
		}
        else
        {
            storyButton.gameObject.SetActive(false);
            damageBoost.SetActive(false);
            // reportedPlayers is null-checked before Contains. A player already reported gets the
            // reported label and a disabled button.
            if (Singleton<PlayerModel>.instance.reportedPlayers != null && Singleton<PlayerModel>.instance.reportedPlayers.Contains(playerData.playerID))
            {
                reportText.text = LocalizationModel.GetLocalizedString("REPORTED");
                reportPlayerButton.enabled = false;
            }
            else
            {
                reportText.text = LocalizationModel.GetLocalizedString("REPORT_PLAYER");
            }
        }

        // One handler serves both modes and picks edit or report by viewingOwnProfile when the
        // button is clicked.
        reportPlayerButton.OnClick += () =>
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            if (viewingOwnProfile)
            {
                Singleton<PanelModel>.instance.CreateEditPlayerPanel(null, null, false);
            }
            else
            {
                ReportPlayer(playerData.playerID);
            }
        };
        
	}

	private void InitSprites()
	{
        // The flag sprite name is built from the member's country code.
        flagSprite.SetSprite("CountryFlag_" + playerData.countryCode);
		InitAvatarSprite();
	}

	private void InitAvatarSprite()
	{
		avatarSprite.SetSprite(AvatarModel.GetAvatarSpriteString(playerData.avatarID));
	}

	private void SetFonts()
	{
		Language currentLanguage = LocalizationModel.currentLanguage;
		Singleton<LocalizationModel>.instance.SetFont(reportText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(stageText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(artifactsText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(clanRoleText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(totalClanQuestsText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(clanCratesSharedText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(lastPlayedText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(tournamentsJoinedText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(highestTournamentRankText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(titanPointsHeader, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(titanPointsText, currentLanguage);
        Singleton<LocalizationModel>.instance.SetFont(progressText, currentLanguage);
	}

	private void InitPlayerNameText()
	{
		playerNameText.text = playerData.playerName;
		// Long names get a smaller font: more than 14 characters uses 29, 13 or 14 characters uses
		// 36, and shorter names keep the prefab size. For example, a 13-character name gets 36.
		if (playerNameText.text.Length > 14)
        {
			playerNameText.fontSize = 29;
        }
        else if (playerNameText.text.Length > 12)
        {
			playerNameText.fontSize = 36;
        }
	}

	private void InitClanNameText()
	{
		clanNameText.text = playerData.clanName;
		// Same rule as the player name with smaller sizes: more than 14 characters uses 23, 13 or
		// 14 uses 27.
		if (clanNameText.text.Length > 14)
        {
			clanNameText.fontSize = 23;
        }
		else if (clanNameText.text.Length > 12)
        {
			clanNameText.fontSize = 27;
        }
	}

	private void InitClanProfileInfo()
	{
		// Clan info shows only when the member has a clan name and the caller did not disable it.
		// Otherwise the icon, name and role objects are deactivated.
		if (!string.IsNullOrEmpty(playerData.clanName) && !disableProfileClanButton)
		{
			clanIconSprite.SetSprite(playerData.clanIconID.GetEnumString());
			InitClanNameText();
			// The role text is the localized role name followed by the role's sprite markup from
			// ClanModel.
			clanRoleText.text = LocalizationModel.GetLocalizedString("CLAN_ROLE_" + playerData.clanRole.GetEnumString()) + ClanModel.GetClanRoleSprite(playerData.clanRole);
		}
		else
		{
			clanIconSprite.gameObject.SetActive(false);
			clanNameText.gameObject.SetActive(false);
			clanRoleText.gameObject.SetActive(false);
		}
	}

	private void InitTextFields()
	{
		stageText.text = playerData.stageCount.ToString();
		artifactsText.text = playerData.artifactCount.ToString();
		totalClanQuestsText.text = playerData.totalQuestCount.ToString();
		clanCratesSharedText.text = playerData.clanCratesShared.ToString();
		// lastUsed is shown as a time-passed string rather than a raw value.
		lastPlayedText.text = GHTool.GetTimePassedString(playerData.lastUsed);
		tournamentsJoinedText.text = playerData.totalTournamentsCount.ToString();
		// A rank of 0 shows the not-applicable string. Any other rank gets a hash prefix, so 3
		// shows as "#3".
		highestTournamentRankText.text = playerData.highestTournamentRank == 0 ? LocalizationModel.GetLocalizedString("NOT_APPLICABLE") : "#" + playerData.highestTournamentRank.ToString();
		// The header carries an inline TextMeshPro sprite from the textSprites asset after the
		// localized label.
		titanPointsHeader.text = LocalizationModel.GetLocalizedString("TITAN_POINT") + "<sprite=\"textSprites\" index=25>";
		titanPointsText.text = playerData.titanPoints.ToString();
	}

	private bool InitKickDemotePromoteButtons(bool showKickPromoteDemoteButtons)
	{
		// All three buttons start hidden, and only the allowed ones are turned on below.
		kickButton.gameObject.SetActive(false);
		promoteButton.gameObject.SetActive(false);
		demoteButton.gameObject.SetActive(false);

		bool hasButtons = false;

		// Buttons appear only when requested, when the local clan and clan player are known, when
		// the member is someone else, and when the local role compares strictly greater than the
		// member's role.
		if (showKickPromoteDemoteButtons && Singleton<ClanModel>.instance.myClan != null && Singleton<ClanModel>.instance.player != null && playerData.playerID != Singleton<ClanModel>.instance.player.playerID 
			&& Singleton<ClanModel>.instance.player.clanRole > playerData.clanRole)
		{
			kickButton.gameObject.SetActive(true);
			kickButton.OnClick += () =>
			{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
				// The first callback starts the kick behind a screen blocker. The other two only
				// close the confirmation panel.
				Singleton<PanelModel>.instance.CreateConfirmationPanel("CLAN_KICK",
				LocalizationModel.GetLocalizedString("CLAN_KICK_CONFIRMATION"),
				(script) =>
				{
					promoteDemoteKickScreenBlockerId = ScreenBlocker.Add(15f, true);
					Singleton<ClanController>.instance.ClanKickMember(playerData.playerID, KickAction);
				},
				(iPanelScript) =>
				{
					iPanelScript.DestroyPanel();
				},
				(iPanelScript) =>
				{
					iPanelScript.DestroyPanel();
				});
			};

			promoteButton.gameObject.SetActive(true);
			promoteButton.OnClick += () =>
			{
				Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
				// A Leader promoting a CoLeaderAdmin must confirm first. Promoting a CoLeader
				// shows a confirmation that names the CoLeaderAdmin and Leader roles. Any other
				// role is promoted at once.
				if(Singleton<ClanModel>.instance.player.clanRole == ClanRole.Leader && playerData.clanRole == ClanRole.CoLeaderAdmin)
				{
					Singleton<PanelModel>.instance.CreateConfirmationPanel("CLAN_PROMOTE", "CLAN_LEADER_PROMOTE_CONFRIM", (a) =>
					{
						promoteDemoteKickScreenBlockerId = ScreenBlocker.Add(15f, true);
						Singleton<ClanController>.instance.ClanPromoteMember(playerData.playerID, PromoteAction);
					}, (a) =>
					{
						a.DestroyPanel();
					}, null); 
				}
				else if (playerData.clanRole == ClanRole.CoLeader)
				{
					Singleton<PanelModel>.instance.CreateConfirmationPanel("CLAN_PROMOTE", GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_CO_LEADER_ADMIN_PROMOTE_CONFRIM"), LocalizationModel.GetLocalizedString("CLAN_ROLE_" + ClanRole.CoLeaderAdmin.GetEnumString()), LocalizationModel.GetLocalizedString("CLAN_ROLE_" + ClanRole.Leader.GetEnumString())), (a) =>
					{
						promoteDemoteKickScreenBlockerId = ScreenBlocker.Add(15f, true);
						Singleton<ClanController>.instance.ClanPromoteMember(playerData.playerID, PromoteAction);
					}, (a) =>
					{
						a.DestroyPanel();
					}, null);
				}
				else
				{
					promoteDemoteKickScreenBlockerId = ScreenBlocker.Add(15f, true);
					Singleton<ClanController>.instance.ClanPromoteMember(playerData.playerID, PromoteAction);
				}
			};

			// A MemberRecruit gets no demote button, so kick and promote move to local x -1.8 and
			// 1.8 to fill the row.
			if (playerData.clanRole != ClanRole.MemberRecruit)
			{
				demoteButton.gameObject.SetActive(true);
				demoteButton.OnClick += () =>
				{
					Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
					promoteDemoteKickScreenBlockerId = ScreenBlocker.Add(15f, true);
					Singleton<ClanController>.instance.ClanDemoteMember(playerData.playerID, DemoteAction);
				};
			}
			else
			{
				kickButton.gameObject.transform.localPosition = new Vector3(-1.8f, kickButton.gameObject.transform.localPosition.y, kickButton.gameObject.transform.localPosition.z);
				promoteButton.gameObject.transform.localPosition = new Vector3(1.8f, promoteButton.gameObject.transform.localPosition.y, promoteButton.gameObject.transform.localPosition.z);
			}
			hasButtons = true;
		}

		return hasButtons;
	}

	private void ResizePanel(bool hasButtons)
	{
		// Without a button row, and only for another player's profile, the background moves up
		// 0.59 at zero duration and its height is set to 1050.
		if (!hasButtons && !viewingOwnProfile)
		{
			GHTool.MoveToLocal(background.gameObject, background.transform.localPosition + new Vector3(0f, .59f, 0), 0f, 0f, LeanTweenType.linear, null, null);
			background.dimensions = new Vector2(background.dimensions.x, 1050);
		}
	}
	private IEnumerator LoadPetCustomization(PetID petID)
	{
		// The load starts at the end of the frame, and any earlier pet prefab is destroyed, so
		// only one exists at a time.
		yield return new WaitForEndOfFrame();
		if (currentPetPrefab != null)
		{
			Destroy(currentPetPrefab);
		}

		// The resource path is the pets folder plus the pet's enum string.
		currentPetPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/PetPrefabs/Pets/" + petID.GetEnumString()));
		if (currentPetPrefab != null)
		{
			// The prefab only provides the skin. The pet view applies it and plays the idle
			// animation on loop.
			PetCustomizationPrefab petCustomization = currentPetPrefab.GetComponent<PetCustomizationPrefab>();
			if (petCustomization != null)
			{
				petLwf.PetInitSkin(petCustomization.petSkin);
				petLwf.petLwfSprite.PlayAnimation(PetAnimations.Idle, LWFAnimationClipType.Loop, 0, null, null);
			}
		}
	}

	/// <summary>
	/// Edits matter only for the own profile, and only the avatar and name are redrawn.
	/// </summary>
	private void PlayerProfileDataEditedHandler(ClanMember newPlayerData)
	{
		if (viewingOwnProfile)
		{
			playerData = newPlayerData;
			InitAvatarSprite();
			InitPlayerNameText();
		}
	}

	/// <summary>
	/// Fresh server values redraw the clan info and stat fields of the own profile.
	/// </summary>
	private void PlayerProfileDataServerValuesChangedHandler(ClanMember newPlayerData)
	{
		if (viewingOwnProfile)
		{
			playerData = newPlayerData;
			InitClanProfileInfo();
			InitTextFields();
		}
	}

	private void AvatarUnlockedHandler(AvatarID unlockedAvatarID)
	{
		UpdateNewIcon();
	}

	private void AvatarsSeenHandler(int numberOfAvatarsSeen)
	{
		UpdateNewIcon();
	}

	/// <summary>
	/// The new-avatar marker shows only on the own profile while AvatarModel reports new avatars.
	/// Both avatar handlers above re-evaluate it.
	/// </summary>
	private void UpdateNewIcon()
	{
		newIcon.SetActive(viewingOwnProfile && Singleton<AvatarModel>.instance.HasNewAvatars());
	}

	/// <summary>
	/// Looks up the member's clan by clanCode behind a screen blocker. ClanFindComplete removes the
	/// blocker, then opens the clan info panel or shows an error alert on null.
	/// </summary>
	private void ClanInfoButtonHandler()
	{
		clanFindScreenBlockerId = ScreenBlocker.Add(15f, true);
		Singleton<ClanController>.instance.ClanFind(playerData.clanCode, ClanFindComplete);
	}

	private void ClanFindComplete(Clan retClan)
	{
		ScreenBlocker.Remove(clanFindScreenBlockerId);
		if (retClan != null)
		{
			Singleton<PanelModel>.instance.CreateClanInfoPanel(retClan, true);
		}
		else
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST", null, null);
		}
	}

	public void SetClanMemberListPanel(ClanMemberListPanelScript panelScript)
	{
		parentPanelScript = panelScript;
	}

	/// <summary>
	/// Kick, promote and demote differ only in the error key they pass to ReturnAction.
	/// </summary>
	private void KickAction(bool success)
	{
		ReturnAction(success, "CLAN_KICK_ERROR");
	}

	private void PromoteAction(bool success)
	{
		ReturnAction(success, "CLAN_PROMOTE_ERROR");
	}

	private void DemoteAction(bool success)
	{
		ReturnAction(success, "CLAN_DEMOTE_ERROR");
	}

    private void ReportPlayer(string playerId)
    {
        // The report is sent only after confirmation. On success the id is stored and the button
        // shows as reported and disabled, and on failure it stays unchanged.
        Singleton<PanelModel>.instance.CreateSmallConfirmationPanel(LocalizationModel.GetLocalizedString("REPORT_PLAYER"), LocalizationModel.GetLocalizedString("REPORT_PLAYER_DESC"),
                (script) =>
                {
                    ServerAPI.ReportCheater(playerId, (response) =>
                    {
                        if (response.IsSuccess)
                        {
                            Singleton<PlayerModel>.instance.reportedPlayers.Add(playerId);
                            reportText.text = LocalizationModel.GetLocalizedString("REPORTED");
                            reportPlayerButton.enabled = false;
                        }
                    }, null);
                }, null, false);
    }

	/// <summary>
	/// The blocker is removed and the panel destroyed on both outcomes. A failure also alerts with
	/// the given key.
	/// </summary>
	private void ReturnAction(bool success, string message)
	{
		ScreenBlocker.Remove(promoteDemoteKickScreenBlockerId);
		if (!success)
		{
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", message, null, null);
		}
		DestroyPanel();
	}

	/// <summary>
	/// The member's pet prefab is discarded and the local player's current pet customization is
	/// reloaded before the base teardown.
	/// </summary>
	public override void DestroyPanel()
	{
		if (currentPetPrefab != null)
		{
			Destroy(currentPetPrefab);
		}
		Singleton<PetController>.instance.LoadPetCustomization(Singleton<PetModel>.instance.currentPet);
		base.DestroyPanel();
	}
}
