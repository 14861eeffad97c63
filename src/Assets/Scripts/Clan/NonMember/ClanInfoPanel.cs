/*
 * Shows a summary of a clan the player is not in and runs the flow for joining it. Init fills the
 * labels and sprites from a Clan, and decides whether the bottom button joins or just closes the
 * panel. Init must run before any button is pressed, because every handler reads curClan. A join
 * raises a screen blocker and calls JoinClan, either directly for a public clan or from the
 * password panel's yes button for a private one. The blocker is removed either in JoinClan when
 * the stage check fails or in Join_Callback when the server answers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Text;

/// <summary>
///     This is the panel that appears giving information about the clan when clicked.
/// </summary>
public class ClanInfoPanel : PanelScript {
    public Text clanNameText;
    public Text clanDescText;
    public TextMeshPro clanQuestText;
    public tk2dUIItem clanMemberListButton;
    public TextMeshPro clanMemberCountText;
    public TextMeshPro clanLeaderHeader;
    public Text clanLeaderText;
    public TextMeshPro clanReqText;
    public TextMeshPro clanPrivacyText;
    public TextMeshPro clanCodeText;
    public tk2dSprite clanIconSprite;
    public tk2dSprite clanFlagSprite;
    public tk2dSlicedSprite background;

    public tk2dUIItem joinButton;
    public TextMeshPro joinButtonText;

    /// <summary>
    /// Id returned by ScreenBlocker.Add when a join starts; JoinClan's failure branch and
    /// Join_Callback pass it back to ScreenBlocker.Remove.
    /// </summary>
    private int screenBlockerID;
    /// <summary>
    /// Set by Init and read by every button handler, so the handlers depend on Init having run.
    /// </summary>
    private Clan curClan;

    /// <summary>
    /// Registers the panel with ClanController so that DestroyClanPanels, called after a successful
    /// join, also closes it; disableProfileClanButton is only forwarded to the member list panel.
    /// </summary>
    public void Init(Clan clan, bool disableProfileClanButton = false) {
        if (clan == null) {
            Debug.LogError("Clan should not be null in init for - Info Panel");
        }

        curClan = clan;

        Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
        SetFonts();

        // The header is the localized leader role name followed by that role's sprite markup.
        clanLeaderHeader.text = LocalizationModel.GetLocalizedString("CLAN_ROLE_" + ClanRole.Leader) + ClanModel.GetClanRoleSprite(ClanRole.Leader);




        //Check to display the correct button
        bool isCantJoinClan = Singleton<ClanModel>.instance.myClan != null || clan.clanMembers.Count >= 50 || Singleton<PlayerModel>.instance.GetMaxStageReached() < clan.stageRequirement;
        // The Okay button, which only closes the panel, is shown when the player already has a
        // clan, the clan has 50 or more members, or the player's best stage is below the
        // requirement; e.g. requirement 120 and best stage 100 gives Okay.
        if (isCantJoinClan) {
            joinButton.gameObject.GetComponent<tk2dSprite>().SetSprite("buttonBlueSmall");
            joinButtonText.text = LocalizationModel.GetLocalizedString("OKAY");
            joinButton.OnClick += OkButtonPressed;
        } else {
            joinButtonText.text = LocalizationModel.GetLocalizedString("JOIN");
            joinButton.OnClick += JoinButtonPressed;
        }
        
        if (clan != null) {
            clanNameText.text = curClan.name;

            // The lambda captures the clan argument and disableProfileClanButton for later clicks.
            clanMemberListButton.OnClick += () => {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
                Singleton<PanelModel>.instance.CreateClanMemberListPanel(clan.clanID, true, false, disableProfileClanButton);
            };


            // Builds text such as "12/50" plus the localized members label, where the right side
            // is the server-defined maximum.
            StringBuilder sb = new StringBuilder()
                .Append(curClan.MemberCount.ToString())
                .Append("/")
                .Append(ServerVarsModel.clanMaxMembers)
                .Append(" ")
                .Append(LocalizationModel.GetLocalizedString("CLAN_MEMBERS_LABEL"));
            
            clanMemberCountText.text = sb.ToString();

           clanDescText.text = curClan.description;
            // Long descriptions get a smaller font: 94 or more characters use size 21, 55 to 93
            // use 26, and shorter text keeps the prefab size; e.g. 60 characters gives 26.
            if (clanDescText.text.Length >= 94) {
                clanDescText.fontSize = 21;
            }
            else if (clanDescText.text.Length >= 55) {
                clanDescText.fontSize = 26;
            }
            clanQuestText.text = curClan.score.ToString();
            clanLeaderText.text = curClan.leaderName;

            // Leader names over 15 characters drop to size 38 to fit.
            if (clanLeaderText.text.Length > 15) {
                clanLeaderText.fontSize = 38;
            }

            // A requirement of 0 is shown as the localized NONE instead of a number.
            clanReqText.text = curClan.stageRequirement == 0 ? LocalizationModel.GetLocalizedString("NONE") : curClan.stageRequirement.ToString();

            clanPrivacyText.text = curClan.isPrivateClan ? LocalizationModel.GetLocalizedString("PRIVATE") : LocalizationModel.GetLocalizedString("PUBLIC");
            clanCodeText.text = curClan.clanID;
            // The icon sprite name is the enum string of clanIconID, and the flag is
            // "CountryFlag_" plus the country code.
            clanIconSprite.SetSprite(GHTool.GetEnumString(curClan.clanIconID));
            clanFlagSprite.SetSprite("CountryFlag_" + clan.countryCode);
        }
    }

    /// <summary>
    /// Applies the current language's font to the TextMeshPro labels; the UnityEngine.UI Text
    /// fields are not touched here.
    /// </summary>
    void SetFonts() {
        Language language = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(clanQuestText, language);
        Singleton<LocalizationModel>.instance.SetFont(clanMemberCountText, language);
        Singleton<LocalizationModel>.instance.SetFont(clanLeaderHeader, language);
        Singleton<LocalizationModel>.instance.SetFont(clanReqText, language);
        Singleton<LocalizationModel>.instance.SetFont(clanPrivacyText, language);
        Singleton<LocalizationModel>.instance.SetFont(clanCodeText, language);
        Singleton<LocalizationModel>.instance.SetFont(joinButtonText, language);
    }

    /// <summary>
    /// Both branches first offer a rename when the display name equals the localized SWORDMASTER
    /// string; declining skips straight to the join step.
    /// </summary>
    void JoinButtonPressed() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);

        if (curClan.isPrivateClan) { //Clan is private
            // Ignores its PanelScript argument, so it works both as a panel callback and when
            // invoked with null.
            System.Action<PanelScript> createClanPasswordPanel = (PanelScript passwordPs) => {
                PanelScript newClanGo = Singleton<PanelModel>.instance.CreateClanPasswordPanel();

                // Reaches the input field through the fixed child path
                // Panel/MainContent/CodeInputField/UIBox/InputField, so renaming any of these
                // children in the prefab breaks the lookup.
                Transform temp = newClanGo.transform.transform.FindChild("Panel").FindChild("MainContent").FindChild("CodeInputField").FindChild("UIBox");
                temp.GetComponent<Canvas>().worldCamera = Singleton<HUD>.instance.HUDCamera;
                InputField inputField = temp.FindChild("InputField").GetComponent<InputField>();

                if (inputField != null) {
                    // Selects and activates the field so the player can type the code at once.
                    UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(inputField.gameObject, null);
                    inputField.Select();
                    inputField.ActivateInputField();
                }

                // On yes, blocks the screen and sends the typed text as the password.
                newClanGo.yesButtonDelegate += (a) => {
                                        screenBlockerID=ScreenBlocker.Add(15f, true);
                                        JoinClan(inputField.text);
                                    };
            };
            if (Singleton<AccountModel>.instance.displayName == LocalizationModel.GetLocalizedString("SWORDMASTER")) {
                Singleton<PanelModel>.instance.CreateConfirmationPanel("SCREEN_NAME", "CLAN_JOIN_CHANGE_SCREEN_NAME",
                    (confirmationPanelScript) => {
                        // The same action is passed as both edit-panel callbacks, so the password
                        // step follows whether or not the name is changed.
                        Singleton<PanelModel>.instance.CreateEditPlayerPanel(createClanPasswordPanel, createClanPasswordPanel, false);
                    }, createClanPasswordPanel);
            }
            else {
                createClanPasswordPanel.Invoke(null);
            }

        } else { //Clan is public
                                        // A public clan joins with the default empty password.
                                        System.Action<PanelScript> joinClanAction=(ps)=>{
                                                                screenBlockerID=ScreenBlocker.Add(15f, true);
                                                                JoinClan();
                                                        };
            if (Singleton<AccountModel>.instance.displayName == LocalizationModel.GetLocalizedString("SWORDMASTER")) {
                Singleton<PanelModel>.instance.CreateConfirmationPanel("SCREEN_NAME", "CLAN_JOIN_CHANGE_SCREEN_NAME",
                    (a) => {
                        Singleton<PanelModel>.instance.CreateEditPlayerPanel(joinClanAction, joinClanAction, false);
                    }, joinClanAction,null);
            } else {

                joinClanAction.Invoke(null);
            }
        }
    }
    /// <summary>
    /// Re-checks the stage requirement locally before sending the request; on failure it clears the
    /// blocker itself and shows the reached and required stages on two lines.
    /// </summary>
    void JoinClan(string password="") {
        //Check to see if maxstage we have is above the requirement.
        if (Singleton<PlayerModel>.instance.GetMaxStageReached() >= curClan.stageRequirement) {
            Singleton<ClanController>.instance.ClanJoin(curClan.clanID, Join_Callback, curClan,password);
        }
        else {
            ScreenBlocker.Remove(screenBlockerID);
            StringBuilder sb = new StringBuilder();
            sb.Append(LocalizationModel.GetLocalizedString("REACHED_STAGE"));
            sb.Append(": ");
            sb.AppendLine(Singleton<PlayerModel>.instance.GetMaxStageReached().ToString());
            sb.Append(GHTool.Format( LocalizationModel.GetLocalizedString("CLAN_MEMBER_LIST_REQUIRED_STAGE"),curClan.stageRequirement));

            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", sb.ToString(), null);
        }
    }

    /// <summary>
    /// Used when joining is not allowed; it only plays the tap sound and closes.
    /// </summary>
    void OkButtonPressed() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);

        DestroyPanel();
    }

    /// <summary>
    /// The blocker is cleared on both outcomes; on success the chat panel opens and all registered
    /// clan panels, this one included, are destroyed, while on failure this panel stays open.
    /// </summary>
    void Join_Callback(bool success) {
        
            ScreenBlocker.Remove(screenBlockerID);
        if (success) {
            Singleton<PanelModel>.instance.CreateClanChatPanel(false);
            Singleton<ClanController>.instance.DestroyClanPanels();
        }
    }
}
