/*
 * Drives one panel used both to create a clan and to edit an existing clan's settings. Awake wires
 * the buttons, sets the starting icon and builds the list of stage requirement steps. Init then
 * picks the mode. Create mode shows the cost and the create button. Settings mode loads the
 * current clan from ClanModel, shifts the layout and locks the controls for members without the
 * Leader or CoLeaderAdmin role. When the player confirms, the name, description, toggles, stage
 * and chosen icon are read from the widgets, checked by CheckFields and passed to ClanController,
 * whose callback closes the panel on success.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;
using TMPro;
using UnityEngine.UI;

public class ClanCreatePanel : PanelScript
{
    [Header("Clan Name")]
    public TextMeshPro clanNameLabel;
    public InputField clanNameInputField;
    public Text clanNamePlaceholderText;
    public GameObject clanNameEditButton;
    public Canvas nameCanvas;

    [Header("Description")]
    public TextMeshPro descriptionLabel;
    public InputField descriptionInputField;
    public Text descriptionPlaceholderText;
    public Canvas descriptionCanvas;
    public GameObject descriptionEditButton;

    [Header("Privacy and Visibility")]
    public ToggleSelection privacyToggle;
    public tk2dUIItem publicButton;
    public tk2dUIItem privateButton;
    public ToggleSelection visibilityToggle;
    public tk2dUIItem globalButton;
    public tk2dUIItem countryButton;
    public TextMeshPro countryText;
    public tk2dSprite countryFlagIcon;

    [Header("Buttons")]
    public tk2dUIItem createButton;
    public TextMeshPro createCostText;
    public tk2dUIItem saveButton;

    [Header("Stage Requirement")]
    public GameObject stageRequirementSelector;
    public tk2dUIItem leftStageButton;
    public tk2dUIItem rightStageButton;
    public TextMeshPro selectedStageText;
    public TextMeshPro stageRequirementDesc;
    public TextMeshPro stageRequirementText;
    
    [Header("Code objects")]
    public GameObject codes;
    public GameObject passCode;
    public TextMeshPro passCodeText;
    public tk2dUIItem refreshPassCodeButton;
    public tk2dSprite refreshPassCodeIcon;
    public TextMeshPro clanCodeText;
    
    [Header("Choose Icon")]
    public tk2dUIItem chooseIconButton;
    public tk2dSprite chooseIconSprite;
    public GameObject chooseIconEditButton;

    [Header("Panel")]
    public tk2dSprite textBackground;
    public tk2dSlicedSprite background;
    
    /// <summary>
    /// Becomes true only when Init runs in settings mode with an existing clan; PrivacyToggled uses
    /// it to decide whether the pass code row follows the privacy toggle.
    /// </summary>
    private bool isSetting;
    /// <summary>
    /// Awake fills this with 0, 200, 400 … 2000, which is eleven entries; stageRequirementIndex
    /// points into it, and both arrow buttons wrap around its ends.
    /// </summary>
    private List<int> stageRequirementList = new List<int>();
    /// <summary>
    /// The icon currently shown on chooseIconSprite; UpdateClanIconSprite keeps it in step, and
    /// create and save requests send it.
    /// </summary>
    private ClanIconID currentSelectedIconID;
    private int stageRequirementIndex;
    /// <summary>
    /// Id of the blocker added while the on-screen keyboard is visible; -1 means no blocker is
    /// held.
    /// </summary>
    private int screenBlockedId = -1;

    protected override void Awake()
    {
        base.Awake();
        // Only the privacy toggle gets a change handler; visibility is read from
        // visibilityToggle.selectedIndex when a request is built.
        this.privacyToggle.onSelectionChanged += this.PrivacyToggled;
        this.createButton.OnClick += this.CreateButtonClicked;
        this.saveButton.OnClick += this.SaveButtonClicked;
        this.refreshPassCodeButton.OnClick += this.RefreshPassCodeButtonPressed;
        this.leftStageButton.OnClick += this.LeftStageButtonPressed;
        this.rightStageButton.OnClick += this.RightStageButtonPressed;
        // Both privacy buttons, and likewise both visibility buttons, call Toggle on their shared
        // ToggleSelection instead of setting a fixed index.
        this.publicButton.OnClick += delegate
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            this.privacyToggle.Toggle();
        };
        this.privateButton.OnClick += delegate
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            this.privacyToggle.Toggle();
        };
        this.globalButton.OnClick += delegate
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            this.visibilityToggle.Toggle();
        };
        this.countryButton.OnClick += delegate
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            this.visibilityToggle.Toggle();
        };
        this.chooseIconButton.OnClick += delegate
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            // The chooser gets the current icon, and it gets UpdateClanIconSprite as its result
            // callback, which updates both the sprite and currentSelectedIconID.
            Singleton<PanelModel>.instance.CreateClanChooseIconPanel().Init(this.currentSelectedIconID, new Action<ClanIconID>(UpdateClanIconSprite));
        };
        // An existing clan's icon is shown when one is set; otherwise ClanIcon1 is the starting
        // choice.
        if (!this.isSetting && Singleton<ClanModel>.instance.myClan != null && Singleton<ClanModel>.instance.myClan.clanIconID != ClanIconID.None)
        {
            UpdateClanIconSprite(Singleton<ClanModel>.instance.myClan.clanIconID);
        }
        else
        {
            UpdateClanIconSprite(ClanIconID.ClanIcon1);
        }
        
        // Both input canvases use the HUD camera so that their input fields are drawn and touched
        // through the same camera as the rest of the HUD.
        this.descriptionCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
        this.nameCanvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
        
        this.stageRequirementIndex = 0;
        // Steps of 200 from 0 to 2000 inclusive give eleven choices, and index 0, the value 0, is
        // the default.
        for (int i = 0; i <= 2000; i += 200)
        {
            this.stageRequirementList.Add(i);
        }
    }

    public void Init(bool isSettingsPanel)
    {
        // Registering here lets ClanController.DestroyClanPanels close this panel together with
        // the other clan panels after a successful create.
        Singleton<ClanController>.instance.AddClanPanelsToDestroy(this);
        this.clanNamePlaceholderText.text = LocalizationModel.GetLocalizedString("CLAN_CREATE_NAME_PLACEHOLDER");
        this.descriptionPlaceholderText.text = LocalizationModel.GetLocalizedString("CLAN_CREATE_DESCRIPTION_PLACEHOLDER");
        Language currentLanguage = LocalizationModel.currentLanguage;
        string countryCode = Singleton<AccountModel>.instance.countryCode;
        Singleton<LocalizationModel>.instance.SetFontAndText(this.countryText, currentLanguage, "COUNTRY_NAME_"+ countryCode);
        this.countryFlagIcon.SetSprite("CountryFlag_"+ countryCode);
        Singleton<LocalizationModel>.instance.SetFont(this.createCostText, currentLanguage);
        this.createCostText.text = ServerVarsModel.createClanCost.ToString();
        // Settings mode needs an existing clan; without myClan the panel falls back to create mode
        // even when isSettingsPanel is true.
        if (isSettingsPanel && Singleton<ClanModel>.instance.myClan != null)
        {
            this.isSetting = true;
            this.title.text = LocalizationModel.GetLocalizedString("CLAN_SETTINGS_TITLE");
            this.description.text = LocalizationModel.GetLocalizedString("CLAN_SETTINGS_DESC");
            this.clanNameInputField.text = Singleton<ClanModel>.instance.myClan.name;
            // The clan name is fixed in settings mode: the field is locked, its edit button is
            // hidden, and SaveButtonClicked never sends a name.
            this.clanNameInputField.interactable = false;
            this.clanNameEditButton.SetActive(false);
            this.stageRequirementDesc.gameObject.SetActive(false);
            this.descriptionInputField.text = Singleton<ClanModel>.instance.myClan.description;
            // Toggle indices: for privacy, 1 means private; for visibility, 0 means global and 1
            // means country only. PrivacyToggleIsSetToPrivate and VisibilityToggleIsSetToLocal
            // read them the same way.
            this.privacyToggle.SetSelection(Singleton<ClanModel>.instance.myClan.isPrivateClan ? 1 : 0, false);
            this.visibilityToggle.SetSelection(Singleton<ClanModel>.instance.myClan.isGlobalClan ? 0 : 1, false);
            this.createButton.gameObject.SetActive(false);
            this.saveButton.gameObject.SetActive(true);
            this.codes.SetActive(true);
            // The pass code row starts visible only for a private clan; PrivacyToggled shows or
            // hides it afterwards.
            this.passCode.SetActive(Singleton<ClanModel>.instance.myClan.isPrivateClan);
            Singleton<LocalizationModel>.instance.SetFont(this.passCodeText, currentLanguage);
            this.passCodeText.text = Singleton<ClanModel>.instance.myClan.passCode;
            Singleton<LocalizationModel>.instance.SetFont(this.clanCodeText, currentLanguage);
            this.clanCodeText.text = LocalizationModel.GetLocalizedString("CLAN_CODE") + ": " + Singleton<ClanModel>.instance.myClan.clanID;
            this.MoveAndScaleSettingsPanelObjects();
            // Looks for the saved requirement among the list values. A value off the 200 grid,
            // such as 300, matches nothing and leaves the index at 0, its value after Awake.
            for (int i = 0; i < this.stageRequirementList.Count; i++)
            {
                if (this.stageRequirementList[i] == Singleton<ClanModel>.instance.myClan.stageRequirement)
                {
                    this.stageRequirementIndex = i;
                    break;
                }
            }
            // A missing player record counts as having no rights, so the panel becomes read-only.
            bool userNotLeaderNorHavingAdminRights = Singleton<ClanModel>.instance.player == null || 
                                                (Singleton<ClanModel>.instance.player.clanRole != ClanRole.Leader && 
                                                 Singleton<ClanModel>.instance.player.clanRole !=
                                                 ClanRole.CoLeaderAdmin);
            if (userNotLeaderNorHavingAdminRights)
            {
                InitSettingsPanelForNonLeader();
            }
        }
        else
        {
            this.title.text = LocalizationModel.GetLocalizedString("CLAN_CREATE");
            this.description.text = LocalizationModel.GetLocalizedString("CLAN_CREATE_DESC");
            this.createButton.gameObject.SetActive(true);
            this.saveButton.gameObject.SetActive(false);
            this.codes.SetActive(false);
        }
        // Runs in both modes so that the stage label shows the entry at stageRequirementIndex.
        Singleton<LocalizationModel>.instance.SetFont(this.selectedStageText, currentLanguage);
        UpdateStageSelectedText();
    }

    /// <summary>
    /// Shifts the settings layout by fixed offsets added to each object's current position and sets
    /// the background height to 1700. Each call adds the offsets again, so it should run only once
    /// per panel.
    /// </summary>
    private void MoveAndScaleSettingsPanelObjects()
    {
        GHTool.MoveTo(this.stageRequirementSelector, this.stageRequirementSelector.transform.position + new Vector3(0f, 0.825f, 0f), 0f, 0f, LeanTweenType.linear, null, null);
        GHTool.ScaleTo(this.textBackground.gameObject, new Vector3(1f, 1.08f, 1f), 0f, 0f, LeanTweenType.linear, null, null);
        GHTool.MoveTo(this.textBackground.gameObject, this.textBackground.transform.position + new Vector3(0f, -0.5f, 0f), 0f, 0f, LeanTweenType.linear, null, null);
        GHTool.MoveTo(this.chooseIconButton.gameObject, this.chooseIconButton.transform.position + new Vector3(0f, -0.5f, 0f), 0f, 0f, LeanTweenType.linear, null, null);
        this.background.dimensions = new Vector2(this.background.dimensions.x, 1700f);
        GHTool.MoveTo(this.background.gameObject, this.background.transform.position + new Vector3(0f, -0.325f, 0f), 0f, 0f, LeanTweenType.linear, null, null);
        GHTool.MoveTo(this.saveButton.gameObject, this.saveButton.transform.position + new Vector3(0f, -0.725f, 0f), 0f, 0f, LeanTweenType.linear, null, null);
    }
    
    /// <summary>
    /// Makes settings mode view-only. Description, privacy, visibility, the stage arrows, pass code
    /// refresh and the icon chooser are disabled or hidden, and the save button is removed, so no
    /// update can be sent.
    /// </summary>
    private void InitSettingsPanelForNonLeader()
    {
        this.descriptionInputField.interactable = false;
        this.descriptionEditButton.SetActive(false);
        this.publicButton.enabled = false;
        this.privateButton.enabled = false;
        this.globalButton.enabled = false;
        this.countryButton.enabled = false;
        this.leftStageButton.gameObject.SetActive(false);
        this.rightStageButton.gameObject.SetActive(false);
        // With the arrow buttons hidden, the right margin (z) of the requirement text shrinks by
        // 0.7.
        Vector4 margins = this.stageRequirementText.textContainer.margins;
        this.stageRequirementText.textContainer.margins = new Vector4(margins.x, margins.y, margins.z - 0.7f, margins.w);
        this.refreshPassCodeButton.enabled = false;
        this.refreshPassCodeIcon.gameObject.SetActive(false);
        // Moves the pass code text 0.18 to the right of where it is now, after the refresh icon
        // has been hidden.
        GHTool.MoveTo(this.passCodeText.gameObject, passCodeText.transform.position + new Vector3(0.18f, 0f, 0f), 0f, 0f, LeanTweenType.linear, null, null);
        chooseIconEditButton.SetActive(false);
        this.chooseIconButton.enabled = false;
        this.saveButton.enabled = false;
        this.saveButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// The sprite name is the enum member's name, so ClanIcon1 selects the sprite named ClanIcon1.
    /// </summary>
    private void UpdateClanIconSprite(ClanIconID clanIconID)
    {
        this.chooseIconSprite.SetSprite(clanIconID.ToString());
        this.currentSelectedIconID = clanIconID;
    }

    /// <summary>
    /// Holds one blocker while the touch keyboard is visible and releases it when the keyboard
    /// closes; the -1 checks keep it to a single blocker per keyboard session.
    /// </summary>
    private void Update()
    {
        if (TouchScreenKeyboard.visible && screenBlockedId == -1)
        {
            screenBlockedId = ScreenBlocker.Add(999f, false);
        }
        else if (!TouchScreenKeyboard.visible && screenBlockedId != -1)
        {
            ScreenBlocker.Remove(screenBlockedId);
            screenBlockedId = -1;
        }
    }

    private void CreateButtonClicked()
    {
        // CheckFields returns true on an error and has already shown an alert, so the click only
        // plays a tap sound and stops.
        if (CheckFields())
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            return;
        }
        // A player who is already in a clan must confirm first. Confirming goes on to CreateClan,
        // which asks again about the cost; the other two callbacks only close the dialog.
        if (Singleton<ClanModel>.instance.myClan != null)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            Singleton<PanelModel>.instance.CreateConfirmationPanel("CLAN_LABEL", "CLAN_ALREADY_JOINED_DESCRIPTION", (PanelScript script) =>
            {
                this.CreateClan();
            }, delegate (PanelScript iPanelScript)
            {
                iPanelScript.DestroyPanel();
            }, delegate (PanelScript iPanelScript)
            {
                iPanelScript.DestroyPanel();
            });
            return;
        }
        Singleton<AudioController>.instance.PlaySound(SoundEnum.CollectCoin2, AudioGroupEnum.SoundEffects, 1f);
        this.CreateClan();
    }

    /// <summary>
    /// Asks the player to confirm spending the server-set cost; for example, a cost of 500 produces
    /// "500" followed by the currency sprite tag. The fields are read only when this confirmation
    /// is accepted.
    /// </summary>
    private void CreateClan()
    {
        int createClanCost = ServerVarsModel.createClanCost;
        string localizedString = LocalizationModel.GetLocalizedString("CLAN_CREATE");
        string message = GHTool.Format(LocalizationModel.GetLocalizedString("GENERIC_CONFIRM_SPEND"), new object[]
        {
            createClanCost + "<sprite=\"textSprites\" index=0>"
        });
        Singleton<PanelModel>.instance.CreateSmallConfirmationPanel(localizedString, message, delegate (PanelScript panelScript)
        {
            string clanName = this.clanNameInputField.text;
            string clanDescription = this.descriptionInputField.text;
            bool visibilitySetsLocal = this.VisibilityToggleIsSetToLocal();
            bool privacySetsPrivate = this.PrivacyToggleIsSetToPrivate();
            int stageRequirement = int.Parse(this.stageRequirementText.text);
            ClanIconID currentSelectedIcon = this.currentSelectedIconID;
            Singleton<ClanController>.instance.ClanCreate(clanName, clanDescription, visibilitySetsLocal,
                privacySetsPrivate, stageRequirement, currentSelectedIcon, delegate(bool success)
            {
                if (success)
                {
                    // On success the new clan's chat opens, then every registered clan panel and
                    // this one are destroyed; on failure nothing here changes and the panel stays
                    // open.
                    Singleton<PanelModel>.instance.CreateClanChatPanel(false, DateTime.MinValue, DateTime.MinValue);
                    Singleton<ClanController>.instance.DestroyClanPanels();
                    this.DestroyPanel();
                }
                });
        }, null, false);
    }

    private void SaveButtonClicked()
    {
        if (CheckFields())
        {
            return;
        }
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        // Blocks the screen while the update is pending; the callback removes the block whether or
        // not the save succeeded, and it closes the panel only on success.
        int blockId = ScreenBlocker.Add(30f, true);
        string clanDescription = this.descriptionInputField.text;
        bool visibilitySetsLocal = this.VisibilityToggleIsSetToLocal();
        bool privacySetsPrivate = this.PrivacyToggleIsSetToPrivate();
        int stageRequirement = int.Parse(this.stageRequirementText.text);
        ClanIconID currentSelectedIcon = this.currentSelectedIconID;
        Singleton<ClanController>.instance.ClanSettingsUpdate(clanDescription, visibilitySetsLocal,
            privacySetsPrivate, stageRequirement, currentSelectedIcon, delegate(bool success)
            {
                ScreenBlocker.Remove(blockId);
                if (success)
                {
                    DestroyPanel();
                }
            });
    }
    
    /// <summary>
    /// Returns true when a field is invalid, showing one alert for the first failure found. The
    /// checks run in order: the description must be non-empty, then at most 140 characters, then
    /// the name must be 4 to 16 letters, digits or whitespace with at least 4 of them not
    /// whitespace.
    /// </summary>
    private bool CheckFields()
    {
        bool error = false;
        if (string.IsNullOrEmpty(descriptionInputField.text))
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "CLAN_CREATE_DESC_REQUIRED");
            error = true;
            return error;
        }

        if (descriptionInputField.text.Length > 140)
        {
            Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "ERROR_PROCESSING_REQUEST");
            error = true;
            return error;
        }

        var regex = new Regex(@"^[\p{L}\p{N}\s]{4,16}$");
        // The regex alone accepts names that are mostly blank, and the extra count rejects them.
        // For example, "ab  " passes the regex at length 4 but has only 2 non-whitespace
        // characters, while "ab cd" has 4 and passes.
        if (regex.IsMatch(clanNameInputField.text) && (clanNameInputField.text.Where(c => !char.IsWhiteSpace(c)).Count() >= 4))
        {
            return error;
        } 
        // The 4 and 16 put into the message match the regex bounds, so changing one needs the
        // other changed too.
        Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", GHTool.Format(LocalizationModel.GetLocalizedString("NAME_INPUT_ERROR"), 4, 16));
        error = true;
        return error;
    }

    /// <summary>
    /// An empty string from ClanRefreshCode signals failure and leaves the old code on screen; the
    /// blocker is removed on both paths.
    /// </summary>
    private void RefreshPassCodeButtonPressed()
    {
        int blockerID = ScreenBlocker.Add(15f, true);
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        Singleton<ClanController>.instance.ClanRefreshCode(delegate (string newPassCode)
        {
            if (newPassCode != string.Empty)
            {
                this.passCodeText.text = newPassCode;
            }
            else
            {
                Singleton<PanelModel>.instance.CreateAlertPanel("ERROR_HEADER", "CLAN_SETTINGS_REFRESH_CODE_ERROR");
            }
            ScreenBlocker.Remove(blockerID);
        });
    }

    /// <summary>
    /// Steps down through stageRequirementList, wrapping from index 0 to the last entry (2000 with
    /// the list built in Awake).
    /// </summary>
    private void LeftStageButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        if (this.stageRequirementIndex == 0)
        {
            this.stageRequirementIndex = this.stageRequirementList.Count - 1;
        }
        else
        {
            this.stageRequirementIndex--;
        }
        this.UpdateStageSelectedText();
    }

    /// <summary>
    /// Steps up through the list, wrapping from the last entry back to index 0 (from 2000 to 0).
    /// </summary>
    private void RightStageButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        if (this.stageRequirementIndex == this.stageRequirementList.Count - 1)
        {
            this.stageRequirementIndex = 0;
        }
        else
        {
            this.stageRequirementIndex++;
        }
        this.UpdateStageSelectedText();
    }

    private void UpdateStageSelectedText()
    {
        this.selectedStageText.text = this.stageRequirementList[this.stageRequirementIndex].ToString();
    }

    /// <summary>
    /// Reacts only in settings mode for a clan that is already private: index 1 (private) shows the
    /// pass code row and index 0 hides it. In create mode the toggle changes no other widget.
    /// </summary>
    private void PrivacyToggled(int index)
    {
        if (this.isSetting && Singleton<ClanModel>.instance.myClan.isPrivateClan)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
            if (index == 1)
            {
                this.passCode.SetActive(true);
            }
            else
            {
                this.passCode.SetActive(false);
            }
        }
    }

    private bool PrivacyToggleIsSetToPrivate()
    {
        return this.privacyToggle.selectedIndex == 1;
    }

    private bool VisibilityToggleIsSetToLocal()
    {
        return this.visibilityToggle.selectedIndex == 1;
    }
}
