/*
 * Shows a clan's header data and a scrolling list of its members, either for the player's own clan
 * (clanCode null) or for another clan looked up by code. Init blanks the labels, then for the own
 * clan copies members from ClanModel.myClan and fills everything at once. For a code, it hides the
 * leave button and sends two ClanController requests whose callbacks fill the header and the rows
 * separately. PopulateMemberData sorts members by score, destroys the old rows and instantiates
 * one ClanMemberListItemScript per member. In the own-clan view, ClanModel events trigger
 * rebuilds, Update closes the panel once myClan becomes null, and the leave button runs a
 * confirm-then-leave flow.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using TMPro;
using System.Linq;

public class ClanMemberListPanelScript : PanelScript {
	[Header("Top Text")]
	public TextMesh clanNameText;
	public Text clanDescriptionText;
	public TextMeshPro clanQuestText;
	public TextMeshPro memberCountNameText;
	public tk2dSprite clanIcon;
	[Header("Bottom Text")]
	public tk2dUIItem leaveClanButton;
	public TextMeshPro clanRegionText;
	public tk2dSprite flagIcon;
	public TextMeshPro clanCodeText;
	public TextMeshPro requiredStageText;
	[Header("Scroll List")]
	public Canvas canvas;
	public GameObject canvasContainer;
	public ScrollRect scrollRect;
	public RectTransform scrollListContent;
	public GameObject listItemPrefab;
	public ClanMemberListItemScript clanMemberListItemPrefab;
	public tk2dUIItem bigButtonTop;
	public tk2dUIItem bigButtonBottom;
	public TextMeshPro clanContributionsPerWeekText;
	public GameObject scrollIndicator;

	
	/// <summary>
	/// Set through SetParentPanel and closed along with this panel after a successful leave.
	/// </summary>
	private PanelScript parentPanel;
	/// <summary>
	/// Null selects the own-clan view; Init, Update, both ClanModel handlers and LeaveClan all
	/// branch on it.
	/// </summary>
	private string clanCode;
	private Clan clan;
	private List<ClanMember> members;
	private bool showKickPromoteDemoteButtons;
	private bool disableProfileClanButton;
	
	/// <summary>
	/// x is the local y at verticalNormalizedPosition 0 and y the local y at 1, so at 0.5 the
	/// indicator sits at -5.7 + 10.08 × 0.5 = -0.66.
	/// </summary>
	private Vector2 scrollBarPos = new Vector2(-5.7f, 4.38f); // these are the top and bottom points of the scroll bar
	
	
	private void Start() {
		// Points the canvas at the HUD camera, so the scroll list renders with it.
		canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
		
		bigButtonTop.OnClick += BigCloseButtonHandler;
		bigButtonBottom.OnClick += BigCloseButtonHandler;
		Singleton<ClanModel>.instance.ClanChangedDelegate += ClanChangeHandler;
		Singleton<ClanModel>.instance.CurrClanMemberNumberChanged += CurrClanMemberNumberChangedHandler;
		leaveClanButton.OnClick += LeaveClan;
		
		UpdateLanguage(LocalizationModel.currentLanguage);
	}
	
	
	protected override void OnDestroy() {
		Singleton<PetController>.instance.LoadPetCustomization(Singleton<PetModel>.instance.currentPet);
		base.OnDestroy();
		// These removals repeat the ones in DestroyPanel. Removing a delegate that is not
		// subscribed is a no-op, so running both is harmless.
		Singleton<ClanModel>.instance.ClanChangedDelegate -= ClanChangeHandler;
		Singleton<ClanModel>.instance.CurrClanMemberNumberChanged -= CurrClanMemberNumberChangedHandler;
	}
	

	/// <summary>
	/// Leaves the prefixes with no values and hides the flag, so a clan looked up by code shows
	/// empty fields until its callback arrives.
	/// </summary>
	private void SetBlank() {
		clanNameText.text = string.Empty;
		clanDescriptionText.text = string.Empty;
		memberCountNameText.text = string.Empty;
		clanQuestText.text = LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": ";
		clanCodeText.text = LocalizationModel.GetLocalizedString("CLAN_CODE") + ": ";
		requiredStageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_REQUIRED_STAGE"), string.Empty);
		flagIcon.gameObject.SetActive(false);
		clanRegionText.text = string.Empty;
	}
	
	
	private void Update() {
		// Only the own-clan view closes itself this way, on the first frame after myClan becomes
		// null, for example after leaving. A clan viewed by code is never closed here.
		if (this.clanCode == null && Singleton<ClanModel>.instance.myClan == null) {
			this.DestroyPanel();
		}

		scrollIndicator.transform.localPosition = new Vector3(scrollIndicator.transform.localPosition.x, 
		                                                      Mathf.Lerp(scrollBarPos.x, scrollBarPos.y, scrollRect.verticalNormalizedPosition), 
		                                                      scrollIndicator.transform.localPosition.z);
	}


	public override void UpdateLanguage(Language language)
	{
		base.UpdateLanguage(language);
		
		Singleton<LocalizationModel>.instance.SetFont(memberCountNameText, language);
		Singleton<LocalizationModel>.instance.SetFont(clanQuestText, language);
		Singleton<LocalizationModel>.instance.SetFont(clanCodeText, language);
		Singleton<LocalizationModel>.instance.SetFont(requiredStageText, language);
		Singleton<LocalizationModel>.instance.SetFont(clanRegionText, language);
		Singleton<LocalizationModel>.instance.SetFont(clanContributionsPerWeekText, language);
	}
	
	//------------------------------//
	//		  EVENT HANDLERS		//
	//------------------------------//
	private void ClanChangeHandler(Clan clan) {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		// The sound plays on every change, but only the own-clan view rebuilds. The rebuild reads
		// the clan and members fields, and the argument is only checked for null.
		if (this.clanCode == null && clan != null) {
			ClearMemberList();
			PopulateMemberList();
		}
	}
	
	
	/// <summary>
	/// Handles a change in the number of clan members. Changes clan data to reflect new changes.
	/// </summary>
	/// <param name='num'>UNUSED</param>
	private void CurrClanMemberNumberChangedHandler(int num) {
		// Refreshes members from myClan's dictionary, then rebuilds both header and rows; the
		// count argument is not read.
		if (string.IsNullOrEmpty(this.clanCode)) {
			if (Singleton<ClanModel>.instance.myClan != null && Singleton<ClanModel>.instance.myClan.clanMembers != null) {
				this.members = Singleton<ClanModel>.instance.myClan.clanMembers.Values.ToList<ClanMember>();
				this.PopulateMemberList();
			}
		}
	}
	
	
	/// <summary>
	/// Init the panel
	/// </summary>
	/// <param name="clanCode">
	/// IMPORTANT!!! If this is set, the Member List panel will populate with this clan's data. If this is NULL, it will show the player's clan's data and member list.
	/// </param>
	/// <param name="forceHideLeaveClanButton">
	/// If TRUE the button to leave the clan will be invisible. Useful for SignUp menu.
	/// </param>
	/// <param name="showKickPromoteDemoteButtons">
	/// If TRUE, the expanded player info menu will show ways to kick, promote and demote that player.
	/// </param>
	public void Init(string clanCode = null, bool forceHideLeaveClanButton = false, bool showKickPromoteDemoteButtons = false, bool disableProfileClanButton = false) {
		this.clanCode = clanCode;
		this.showKickPromoteDemoteButtons = showKickPromoteDemoteButtons;
		this.disableProfileClanButton = disableProfileClanButton;

		clanContributionsPerWeekText.text = "/" + LocalizationModel.GetLocalizedString("WEEK");

		this.SetBlank();
		// LeaveClan only acts when clanCode is null, so the button is hidden for a clan viewed by
		// code.
		if (this.clanCode != null) {
			
			leaveClanButton.gameObject.SetActive(false);
			
			this.GetAllInfo(clanCode);
		} else {
			// This path needs myClan and its clanMembers to be non-null; otherwise it throws
			// before any row is built.
			clan = Singleton<ClanModel>.instance.myClan;			
			this.members = Singleton<ClanModel>.instance.myClan.clanMembers.Values.ToList();
			this.PopulateMemberList();
		}
		
		// Checked after both paths, so it overrides the own-clan view too.
		if (forceHideLeaveClanButton) {
			leaveClanButton.gameObject.SetActive(false);
		}
	}
	
	
	private void GetAllInfo(string clanCode) {
		
		// The two requests are independent: the header callback calls PopulateClanData and the
		// member callback calls PopulateMemberData. Neither callback depends on which one arrives
		// first.
		Singleton<ClanController>.instance.ClanFind(clanCode, 
		                                            delegate(Clan retClan) 
		                                            {
															this.clan = retClan;
															this.PopulateClanData();
		                                            });
		
		Singleton<ClanController>.instance.ClanGetMembersByCode(clanCode, 
		                                                        delegate(Dictionary<string, ClanMember> clanMembers) 
		                                                        {
															        // PopulateMemberData later fills in this.clanCode
															        // for any member that arrives without one.
															        this.members = clanMembers.Values.ToList<ClanMember>();
															        this.PopulateMemberData();
		                                     });
		
	}
	
	
	private void ClearMemberList() {
		if (scrollListContent != null && scrollListContent.transform != null) {
			// Unity's Destroy takes effect at the end of the frame, so the children stay in the
			// transform while the loop runs over them.
			foreach (Transform t in scrollListContent.transform) {
				if (t != null) {
					GameObject.Destroy(t.gameObject);
				}
			}
		}
	}
	
	
	/// <summary>
	/// Descending by score: mem2 is compared with mem1, so 900 sorts before 500.
	/// </summary>
	private static int MemberSorter(ClanMember mem1, ClanMember mem2) {
		return mem2.score.CompareTo(mem1.score);
	}
	
	
	private void PopulateMemberList() {
		
		PopulateClanData();
		PopulateMemberData();
		
	}
	
	private void PopulateClanData() {
		
		if( clan != null )
		{
			clanIcon.SetSprite( clan.clanIconID.ToString() );
			clanNameText.text = clan.name;
			clanDescriptionText.text = clan.description;
			
			// Names over 13 characters get size 45 and names of 11 to 13 get 55; shorter names
			// keep the current size.
			if ( clanNameText.text.Length > 13 ) {
				clanNameText.fontSize = 45;
			}
			else if ( clanNameText.text.Length > 10 ) {
				clanNameText.fontSize = 55;
			}
			
			// Descriptions over 110 characters get size 24 and those of 82 to 110 get 26.
			if ( clanDescriptionText.text.Length > 110 ) {
				clanDescriptionText.fontSize = 24;
			}
			else if ( clanDescriptionText.text.Length > 81 ) {
				clanDescriptionText.fontSize = 26;
			}
			
			clanQuestText.text = LocalizationModel.GetLocalizedString("CLAN_QUEST") + ": " + clan.score;
			clanCodeText.text = LocalizationModel.GetLocalizedString("CLAN_CODE") + ": " + clan.clanID;
			requiredStageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_REQUIRED_STAGE"), clan.stageRequirement.ToString());
			flagIcon.gameObject.SetActive(true);
			// An empty country code means a global clan shown with the EARTH flag. Otherwise the
			// region text uses the "COUNTRY_NAME_" key for that code.
			if(string.IsNullOrEmpty(clan.countryCode)) {
				clanRegionText.text = LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_GLOBAL_CLAN");
				flagIcon.SetSprite("CountryFlag_EARTH");
			}else {
				clanRegionText.text = GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_LOCAL_CLAN"), LocalizationModel.GetLocalizedString("COUNTRY_NAME_" + clan.countryCode));
				flagIcon.SetSprite("CountryFlag_" + clan.countryCode);
			}
			
			// Runs after the region text is set, because the flag's x depends on that text's
			// length.
			RepositionFlagIcon();
		}
	}
	
	private void PopulateMemberData() {
		
		if (members != null) {
			// Sorts the shared members list in place.
			members.Sort(MemberSorter);
			ClearMemberList();
			for (int i = 0; i < members.Count; i++) {
				
				ClanMember m = members[i];
				
				// A member without a clan code gets the viewed clan's code or, in the own-clan
				// view, myClan's ID.
				if (string.IsNullOrEmpty(m.clanCode)) {
					if (!string.IsNullOrEmpty(this.clanCode)) {
						m.clanCode = this.clanCode;
					} else if (Singleton<ClanModel>.instance.myClan != null) {
						m.clanCode = Singleton<ClanModel>.instance.myClan.clanID;
					}
				}
				
				GameObject itemGo = GameObject.Instantiate(listItemPrefab);
				ClanMemberListItemScript item = itemGo.GetComponent<ClanMemberListItemScript>();
				
				// (i % 2) == 1 gives the second, fourth and later even-numbered rows the alternate
				// background colours.
				item.Init(m, (i % 2) == 1, showKickPromoteDemoteButtons, disableProfileClanButton);
				
				// worldPositionStays false keeps the prefab's local values under the new parent,
				// and then scale and position are set explicitly.
				item.transform.SetParent(scrollListContent, false);
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector3.one + (Vector3.forward * -1.1f);
			}
			
			// The singular label is used for exactly one member and the plural for every other
			// count, zero included.
			this.memberCountNameText.text = members.Count + " " + (members.Count == 1 ? LocalizationModel.GetLocalizedString("CLAN_MEMBER_LABEL") : LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL"));
		}
	}
	
	
	//----------------------------//
	//          LEAVE CLAN        //
	//----------------------------//
	private void LeaveClan() {
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		// Only the own-clan view with ClanModel data loaded can leave; anything else shows a
		// generic error alert.
		if (Singleton<ClanModel>.instance.myClan != null && this.clanCode == null && Singleton<ClanModel>.instance.player != null && Singleton<ClanModel>.instance.myClan.clanMembers != null) {
			// A leader can only leave when alone. With two or more members an alert is shown that
			// names the leader role.
			if (Singleton<ClanModel>.instance.player.clanRole == ClanRole.Leader && Singleton<ClanModel>.instance.myClan.clanMembers.Count > 1) {
				Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_LABEL", GHTool.Format(LocalizationModel.GetLocalizedString("CLAN_LEADER_CANNOT_LEAVE"), LocalizationModel.GetLocalizedString("CLAN_ROLE_Leader")), null, null);
			} else {
				Singleton<PanelModel>.instance.CreateConfirmationPanel("CLAN_LABEL", "CLAN_MEMBER_LIST_CONFIRMATION_LEAVE", delegate(PanelScript script) {
						// On success, the code shows an alert and closes the parent panel, if set,
						// and then this one. On failure nothing happens here.
						Singleton<ClanController>.instance.ClanLeave(delegate(bool success) {
							if (success) {
								Singleton<PanelModel>.instance.CreateAlertPanel("CLAN_MEMBER_LIST_SUCCESSFUL_LEAVE_TITLE", "CLAN_MEMBER_LIST_SUCCESSFUL_LEAVE", null, null);
								if (this.parentPanel != null) {
									this.parentPanel.DestroyPanel();
								}
								this.DestroyPanel();
							}
						});
				}, null, null);
			}
		} else {
			Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST", null, null);
		}
	}
	
	
	/// <summary>
	/// Repositions the flag icon given the right X pos for the text.
	/// </summary>
	private void RepositionFlagIcon() {
		// Change the calculation depending on language!
		float correction = 0.17f;
		Language currentLanguage = LocalizationModel.currentLanguage;
		// A per-character step for each language group; languages not listed keep 0.17.
		if (currentLanguage == Language.ChineseSimp || currentLanguage == Language.ChineseTrad || currentLanguage == Language.Japanese) {
			correction = 0.34f;
		} else if (currentLanguage == Language.Korean) {
			correction = 0.28f;
		} else if (currentLanguage == Language.Norwegian || currentLanguage == Language.Danish || currentLanguage == Language.French || currentLanguage == Language.German || currentLanguage == Language.Portuguese || currentLanguage == Language.Spanish || currentLanguage == Language.Turkish || currentLanguage == Language.Italian || currentLanguage == Language.Swedish) {
			correction = 0.2f;
		} else if (currentLanguage == Language.Russian) {
			correction = 0.22f;
		}
		
		// First, put the Zone X pos in the right place
		Vector3 pos = clanRegionText.transform.localPosition;
		// The shift grows with the text length: at 0.17 a 20-character text moves x by 20 × 0.17 −
		// 4.2 = −0.8.
		pos.x += clanRegionText.text.Length * correction - 4.2f;
		
		// Now make sure it's not too far over to the right
		if (pos.x > 0.13f) {
			pos.x = 0.13f;
		}
		
		// Do the Zone Flag Icon
		pos.y = flagIcon.transform.localPosition.y;
		flagIcon.transform.localPosition = pos;
	}
	
	
	/// <summary>
	/// Must be called before a leave for the parent panel to close too.
	/// </summary>
	public void SetParentPanel(PanelScript ps) {
		this.parentPanel = ps;
	}
	
	
	/// <summary>
	/// Destroys the panel.
	/// </summary>
	public override void DestroyPanel() {
		// Only the clan-changed subscription is dropped here; the member-count subscription stays
		// until OnDestroy.
		Singleton<ClanModel>.instance.ClanChangedDelegate -= ClanChangeHandler;
		
		base.DestroyPanel();
	}
	
}
