/*
 * Displays one ClanMember as a row in a member list. Init stores the member and two flags,
 * optionally switches the four backgrounds to alternate colours, sets fonts for the current
 * language and fills rank, role, weekly quests, stage, flag and the local-player border.
 * InitNameAndAvatar fills name and avatar and runs again whenever AccountModel reports a profile
 * edit for the same player ID. The info button opens a member info panel with the flags stored by
 * Init, so Init must run before a click. Start subscribes to both events and OnDestroy removes
 * both.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

public class ClanMemberListItemScript : MonoBehaviour {
	public TextMeshPro rankText;
	public Text nameText;
	public TextMeshPro roleText;
	public TextMeshPro weeklyQuestText;
	public TextMeshPro stageText;
	public tk2dSprite flagImage;
	public tk2dSprite avatarSprite;
	public tk2dSprite rankBG;
	public tk2dSprite nameBG;
	public tk2dSprite weeklyQuestBG;
	public tk2dSprite stageBG;
	public Color rankAltColor;
	public Color nameAltColor;
	public Color weeklyQuestAltColor;
	public Color stageAltColor;
	public tk2dUIItem infoButton;

	public GameObject playerBorder;
	
	/// <summary>
	/// Null until Init runs, which InitNameAndAvatar and the edit handler both check.
	/// </summary>
	private ClanMember member;
	/// <summary>
	/// Stored only to be passed unchanged to CreateMemberInfoPanel, as is the next flag.
	/// </summary>
	private bool showKickPromoteDemoteButtons;
	private bool disableProfileClanButton;
	
	
	private void Start() {
		Singleton<AccountModel>.instance.playerProfileDataEditedDelegate += PlayerProfileDataEditedHandler;
		infoButton.OnClick += InfoButtonHandler;
	}
	
	
	private void OnDestroy() {
		Singleton<AccountModel>.instance.playerProfileDataEditedDelegate -= PlayerProfileDataEditedHandler;
		infoButton.OnClick -= InfoButtonHandler;
	}
	
	
	/// <summary>
	/// Inits the item.
	/// </summary>
	/// <param name='member'>Clan member.</param>
	/// <param name='changeBG'>Determines whether or to use alt colors for the BGs</param>
	/// <param name='showKickPromoteDemoteButtons'>If this is the Member menu, the player is leader or aide, and the player is not themselves, pass in TRUE to show the expanded menu</param>
	public void Init(ClanMember member, bool changeBG, bool showKickPromoteDemoteButtons, bool disableProfileClanButton = false) {
		this.member = member;
		this.showKickPromoteDemoteButtons = showKickPromoteDemoteButtons;
		this.disableProfileClanButton = disableProfileClanButton;
		// Only the alternate colours are ever assigned here; false leaves the prefab's colours in
		// place.
		if (changeBG) {
			rankBG.color = rankAltColor;
			nameBG.color = nameAltColor;
			weeklyQuestBG.color = weeklyQuestAltColor;
			stageBG.color = stageAltColor;
		}
		
		Language currentLanguage = LocalizationModel.currentLanguage;
		Singleton<LocalizationModel>.instance.SetFont(this.rankText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(this.roleText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(this.weeklyQuestText, currentLanguage);
		Singleton<LocalizationModel>.instance.SetFont(this.stageText, currentLanguage);
		
		this.InitNameAndAvatar();
		rankText.text = member.rank.ToString();
		// Builds the localization key "CLAN_ROLE_" plus the enum's string and appends the role
		// sprite string from ClanModel.
		roleText.text = LocalizationModel.GetLocalizedString("CLAN_ROLE_" + GHTool.GetEnumString(member.clanRole)) + ClanModel.GetClanRoleSprite(member.clanRole);
		weeklyQuestText.text = member.weeklyQuestCount.ToString();
		stageText.text = member.stageCount.ToString();
		// The sprite name is "CountryFlag_" followed by the raw country code.
		flagImage.SetSprite("CountryFlag_" + member.countryCode);
		
		// The border marks the row whose ID matches ClanModel's player. It is switched off
		// explicitly in the other case, so its state never depends on the prefab.
		if(Singleton<ClanModel>.instance.player != null && member.playerID == Singleton<ClanModel>.instance.player.playerID) {
			playerBorder.SetActive(true);
		} else {
			playerBorder.SetActive(false);
		}
	}
	
	
	//------------------------------//
	//	  INIT NAME AND AVATAR      //
	//------------------------------//
	private void InitNameAndAvatar() 
	{
		if(member == null)
		{
			GHDebug.LogError("ClanMemberListItemScript in InitNameAndAvatar member was null");
			return;
		}
		// For the local account, name and avatar come from AccountModel's profile data and are
		// written into the ClanMember itself, so every other holder of that object sees the edited
		// values.
		if( member.playerID == Singleton<AccountModel>.instance.supportCode )
		{
			member.playerName = Singleton<AccountModel>.instance.playerProfileData.playerName;
			member.avatarID = Singleton<AccountModel>.instance.playerProfileData.avatarID;
		}
		nameText.text = member.playerName;
		// Names over 14 characters get size 21 and names of 12 to 14 get 24, so a 13-character
		// name gets 24. Shorter names leave the current size unchanged, including on a rerun.
		if ( nameText.text.Length > 14 ) {
			nameText.fontSize = 21;
		}
		else if ( nameText.text.Length > 11 ) {
			nameText.fontSize = 24;
		}
		avatarSprite.SetSprite(AvatarModel.GetAvatarSpriteString(member.avatarID));
	}
	
	
	//------------------------------//
	//		  EVENT HANDLERS		//
	//------------------------------//
	private void PlayerProfileDataEditedHandler(ClanMember newPlayerData) {
		// Ignores edits for any player other than the one this row shows.
		if (this.member != null && newPlayerData != null && this.member.playerID == newPlayerData.playerID) {
			this.InitNameAndAvatar();
		}
	}
	
	
	/// <summary>
	/// Handles the info button. Opens up the popup with player profile info.
	/// </summary>
	private void InfoButtonHandler() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		// Passes along the flags stored by Init.
		Singleton<PanelModel>.instance.CreateMemberInfoPanel(this.member, this.showKickPromoteDemoteButtons, this.disableProfileClanButton);
	}
}
