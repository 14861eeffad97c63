/*
 * Runs the options screen. Awake subscribes a handler to each button, and Start sets the mute
 * icons, the fairy and rounding buttons and every label from the current option values. Each
 * handler changes a setting through OptionsController or another singleton, opens another panel or
 * an external page, and then refreshes the visuals it affects. UpdateLanguage is the central
 * refresh: it sets fonts and rebuilds every label from the live values, so most handlers call it
 * instead of editing one label. A press-and-hold button uses two private flags and a delayed
 * Invoke.
 */
using UnityEngine;
using System;
using TMPro;
using Map = System.Collections.Generic.Dictionary<string, object>;

public class OptionsPanelScript : PanelScript
{
    //PUBLIC VARIABLES
    #region - PUBLIC VARIABLES

    public tk2dUIItem       soundButton;
    public tk2dUIItem       musicButton;
    public tk2dUIItem       notificationsButton;
    public tk2dUIItem       supportButton;
    public tk2dUIItem       bankButton;
    public tk2dUIItem       rateButton;
    public tk2dUIItem       fairyButton;
    public tk2dUIItem       accountButton;
    public tk2dUIItem       tutorialButton;
    public tk2dUIItem       languageButton;
    public tk2dUIItem       roundingLevelsButton;
    public tk2dUIItem       evtaZoButton;
    public tk2dUIItem       merchButton;
    public tk2dUIItem       scientificNotationButton;
    public tk2dUIItem       updateHistoryButton;
    public tk2dUIItem       privacyButton;
    public tk2dUIItem       calculatorButton;
    public tk2dUIItem       batterySaveButton;
    public tk2dUIItem       lockBGButton;

    /// <summary>
    /// Labels for the buttons above, filled by UpdateLanguage, except the scientific ones, which
    /// SetScientificText fills.
    /// </summary>
    public TextMeshPro      soundButtonText;
    public TextMeshPro      musicButtonText;
    public TextMeshPro      notificationsButtonText;
    public TextMeshPro      supportButtonText;
    public TextMeshPro      bankButtonText;
    public TextMeshPro      rateButtonText;
    public TextMeshPro      fairyButtonText;
    public TextMeshPro      accountButtonText;
    public TextMeshPro      tutorialButtonText;
    public TextMeshPro      languageButtonText;
    public TextMeshPro      roundingLevelsButtonText;
    public TextMeshPro      roundingLevelsButtonBuyText;
    public TextMeshPro      versionText;
    public TextMeshPro      supportCodeText;
    public TextMeshPro      merchButtonText;
    public TextMeshPro      scientificNotationText;
    /// <summary>
    /// Sample numbers beside the scientific-notation button; SetScientificText emphasizes whichever
    /// format is active.
    /// </summary>
    public TextMeshPro      scientificNotationTexte15;
    public TextMeshPro      scientificNotationTextaa;
    public TextMeshPro      updateHistoryText;
    public TextMeshPro      privacyText;
    public TextMeshPro      calculatorText;
    public TextMeshPro      batterySaveText;
    public TextMeshPro      lockStageText;

    public tk2dSprite       fairyButtonSprite;
    public tk2dSprite       roundingLevelsButtonSprite;
    
    /// <summary>
    /// Each icon is shown only while its level is 0.
    /// </summary>
    public GameObject       soundMuteIcon;
    public GameObject       musicMuteIcon;
    #endregion
    //----------------------------

    //PRIVATE
    #region - PRIVATE VARIABLES

    bool evtaZoButtonAlreadyPressed = false;
    /// <summary>
    /// Press-and-hold state: clicking is true between OnDown and OnUp, and the wait time is how
    /// long after the press EvtaZoButtonAction runs its check.
    /// </summary>
    bool evtaZoButtonClicking = false;
    float evtaZoButtonWaitTime = 3.0f; //In seconds

    #endregion
    //----------------------------
	
    protected override void Awake ()
    {
        base.Awake();
        
        soundButton.OnClick                 += SoundButtonPressed;
        musicButton.OnClick                 += MusicButtonPressed;
        notificationsButton.OnClick         += NotificationsButtonPressed;
        supportButton.OnClick               += SupportButtonPressed;
        bankButton.OnClick                  += BankButtonPressed;
        rateButton.OnClick                  += RateButtonPressed;
        fairyButton.OnClick                 += FairyButtonPressed;
        accountButton.OnClick               += AccountButtonPressed;
        tutorialButton.OnClick              += TutorialButtonPressed;
        languageButton.OnClick              += LanguageButtonPressed;
        roundingLevelsButton.OnClick        += RoundingLevelsButtonPressed;
        // This button listens to press and release instead of click, so the down handler can start
        // the timed check and the up handler can mark the release.
        evtaZoButton.OnDown               += EvtaZoButtonDown;
        evtaZoButton.OnUp                 += EvtaZoButtonUp;
        merchButton.OnClick                 += MerchButtonPressed;
        scientificNotationButton.OnClick    += ShowScientificButtonPressed;
        privacyButton.OnClick               += PrivacyButtonPressed;
        updateHistoryButton.OnClick         += UpdateHistoryButtonPressed;
        calculatorButton.OnClick            += CalculatorButtonPressed;
        batterySaveButton.OnClick           += BatterySaveButtonPressed;
        lockBGButton.OnClick                += LockBGButtonPressed;
    }
    
    // Use this for initialization
    protected void Start ()
    {
        soundMuteIcon.SetActive(Singleton<OptionsController>.instance.optionVolume == 0);
        musicMuteIcon.SetActive(Singleton<OptionsController>.instance.optionMusic == 0);

        UpdateFairyButton(false);
        UpdateRoundingLevelsButton();
        // UpdateFairyButton skips the label refresh when IsPlayerCheap is true, so this explicit
        // call makes sure every label is filled at Start.
        UpdateLanguage(LocalizationModel.currentLanguage);
        // Only Start sets this, so the button appears on the next Start after background locking
        // is unlocked.
        lockBGButton.gameObject.SetActive(Singleton<PlayerModel>.instance.hasUnlockedBackgroundLocking);
    }

    public override void UpdateLanguage (Language language)
    {
        base.UpdateLanguage(language);

        // Each label gets the font for the given language before its text is assigned.
        Singleton<LocalizationModel>.instance.SetFont(soundButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(musicButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(notificationsButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(supportButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(bankButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(rateButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(fairyButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(accountButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(tutorialButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(languageButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(roundingLevelsButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(roundingLevelsButtonBuyText, language);
        Singleton<LocalizationModel>.instance.SetFont(versionText, language);
        Singleton<LocalizationModel>.instance.SetFont(supportCodeText, language);
        Singleton<LocalizationModel>.instance.SetFont(merchButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(scientificNotationText, language);
        Singleton<LocalizationModel>.instance.SetFont(updateHistoryText, language);
        Singleton<LocalizationModel>.instance.SetFont(privacyText, language);
        Singleton<LocalizationModel>.instance.SetFont(calculatorText, language);
        Singleton<LocalizationModel>.instance.SetFont(batterySaveText, language);

        // The level name goes on a second line; for example, optionVolume 0 gives the SOUND
        // string, a colon, a newline and OFF in upper case.
        soundButtonText.text            = LocalizationModel.GetLocalizedString("SOUND") + ":\n" + GetVolumeString(Singleton<OptionsController>.instance.optionVolume);
        musicButtonText.text            = LocalizationModel.GetLocalizedString("MUSIC") + ":\n" + GetVolumeString(Singleton<OptionsController>.instance.optionMusic);
        notificationsButtonText.text    = LocalizationModel.GetLocalizedString("NOTIFICATIONS") + ":\n" + GetOnOffString(Singleton<OptionsController>.instance.optionNotification);
        
        supportButtonText.text          = LocalizationModel.GetLocalizedString("SUPPORT");
        bankButtonText.text             = LocalizationModel.GetLocalizedString("BANK");
        rateButtonText.text             = LocalizationModel.GetLocalizedString("RATE");

        fairyButtonText.text            = LocalizationModel.GetLocalizedString("FAIRY") + ": " + GetEnabledDisabledString(Singleton<FairyController>.instance.optionFairyVideoOn);
        accountButtonText.text          = LocalizationModel.GetLocalizedString("ACCOUNT");
        tutorialButtonText.text         = LocalizationModel.GetLocalizedString("TUTORIAL");
        languageButtonText.text         = LocalizationModel.GetLocalizedString("LANGUAGE");
        
        roundingLevelsButtonText.text   = LocalizationModel.GetLocalizedString("LEVEL_ROUNDING") + ": " + GetEnabledDisabledString(Singleton<OptionsController>.instance.roundUpgrades);
        // The multiplier shown here is the fixed text x10, whatever upgradeAmount is.
        roundingLevelsButtonBuyText.text = LocalizationModel.GetLocalizedString("BUY") + ": x10";

        // The version is not looked up for translation, only prefixed with v; the support code
        // comes from AccountModel after a localized label.
        versionText.text                = "v" + GameModel.appVersion;
        supportCodeText.text            = LocalizationModel.GetLocalizedString("SUPPORT_CODE") + ": " + Singleton<AccountModel>.instance.supportCode;

        merchButtonText.text            = LocalizationModel.GetLocalizedString("MERCH");

        updateHistoryText.text          = LocalizationModel.GetLocalizedString("UPDATE_HISTORY");

        privacyText.text                = LocalizationModel.GetLocalizedString("PRIVACY");

        calculatorText.text             = LocalizationModel.GetLocalizedString("CALCULATOR"); 

        // Battery save shows ON/OFF, while background lock shows ON/DEFAULT. Their button handlers
        // rebuild these same strings, so a format change here must be repeated there.
        batterySaveText.text            = LocalizationModel.GetLocalizedString("BATTERY_SAVE") + " " + (Singleton<OptionsController>.instance.lowSettingsMode ? LocalizationModel.GetLocalizedString("ON") : LocalizationModel.GetLocalizedString("OFF"));
        lockStageText.text = LocalizationModel.GetLocalizedString("STAGE_LOCKED_UNLOCKED_LABEL") + " " + (Singleton<OptionsController>.instance.lockBackground ? LocalizationModel.GetLocalizedString("ON") : LocalizationModel.GetLocalizedString("DEFAULT"));
        // SetScientificText sets the scientific label and both samples, so they are refreshed on
        // each language update too.
        SetScientificText();
    }
    
    #region - BUTTON METHODS
    void SoundButtonPressed ()
    {
        // The controller cycles the level and returns it; the full label refresh follows so the
        // new level name appears, and the mute icon tracks level 0.
        int newVolume = Singleton<OptionsController>.instance.ChangeSFXVolume();
        
        UpdateLanguage(LocalizationModel.currentLanguage);
        
        soundMuteIcon.SetActive(newVolume == 0 ? true : false);
        
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
    }
    void MusicButtonPressed ()
    {
        int newVolume = Singleton<OptionsController>.instance.ChangeGameMusicVolume();
        
        UpdateLanguage(LocalizationModel.currentLanguage);
        musicMuteIcon.SetActive(newVolume == 0 ? true : false);
        
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
    }
    private void NotificationsButtonPressed ()
    {
        // Here the tap sound plays before the toggle, and the toggle also fires
        // NotificationOptionChangedDelegate for other listeners.
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        
        Singleton<OptionsController>.instance.ToggleLocalNotifications();
        UpdateLanguage(LocalizationModel.currentLanguage);
    }
    private void SupportButtonPressed ()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        Singleton<PanelModel>.instance.CreateRequestSupportPanel();
    }
    private void BankButtonPressed ()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        // The callback given to the bank panel re-evaluates the fairy button without toggling it,
        // so it follows IsPlayerCheap again when the bank panel invokes it.
        Singleton<PanelModel>.instance.CreateBankPanel(() => {
            UpdateFairyButton(false);
            return;
        });
    }
    private void RateButtonPressed ()
    {
        Singleton<PanelModel>.instance.CreateRateGamePanel();
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
    }
    private void FairyButtonPressed ()
    {
        // true asks UpdateFairyButton to toggle, but it skips the toggle while IsPlayerCheap is
        // true.
        UpdateFairyButton(true);
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
    }
    private void AccountButtonPressed ()
    {
        Singleton<AccountModel>.instance.ShowAccountPanel(false);
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
    }
    private void TutorialButtonPressed ()
    {
        Singleton<PanelModel>.instance.CreateTutorialPanel();
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
    }
    private void RoundingLevelsButtonPressed ()
    {
        // UpdateRoundingLevelsButton swaps the sprite and then refreshes every label.
        Singleton<OptionsController>.instance.ToggleRoundUpgrades();
        UpdateRoundingLevelsButton();
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
    }
    private void LanguageButtonPressed()
    {
        // The new panel is told to mark the currently selected language.
        LanguageSelectPanelScript tLanguagePanel = Singleton<PanelModel>.instance.CreateLanguageSelectPanel();
        tLanguagePanel.UpdateSelectedLanguageUI();

        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
    }

    private void ShowScientificButtonPressed()
    {
        // ToggleScientific restarts the game before this panel's label is updated.
        Singleton<OptionsController>.instance.ToggleScientific();
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        SetScientificText();
    }

    private void SetScientificText()
    {
        // In the active format's sample only the suffix is wrapped in a color tag, while the
        // inactive sample is wrapped whole in another tag, so the two samples swap emphasis on
        // each toggle.
        if (Singleton<OptionsController>.instance.showScientific)
        {
            scientificNotationText.text     = LocalizationModel.GetLocalizedString("OPTIONS_SCIENTIFIC_NOTATION") + ": " + LocalizationModel.GetLocalizedString("ENABLED");
            scientificNotationTexte15.text  = "1.2" + "<#ffdb0a>e15</color>";
            scientificNotationTextaa.text   = "<#565656>" + "1.2aa</color>";
        }
        else
        {
            scientificNotationText.text     = LocalizationModel.GetLocalizedString("OPTIONS_SCIENTIFIC_NOTATION") + ": " + LocalizationModel.GetLocalizedString("DISABLED");
            scientificNotationTexte15.text  = "<#565656>" + "1.2e15</color>";
            scientificNotationTextaa.text   = "1.2" + "<#ffdb0a>aa</color>";
        }
    }
    
    private void MerchButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        // Opens the merchandise page through the platform's URL handler.
        Application.OpenURL("https://merch.example/collections/tap-titans");
    }

    private void CalculatorButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        Singleton<PanelModel>.instance.CreateCalculatorPanel();
    }

    private void PrivacyButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        Application.OpenURL("http://studio.example/privacy");
    }
    
    private void UpdateHistoryButtonPressed()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        Singleton<PanelModel>.instance.CreateUpdateHistoryPanel();
    }

    void EvtaZoButtonDown()
    {
        // A press is ignored once evtaZoButtonAlreadyPressed is set; otherwise the hold flag is
        // raised, the tap plays and the check is scheduled evtaZoButtonWaitTime seconds later.
        if(evtaZoButtonAlreadyPressed)
        {
            return;
        }

        evtaZoButtonClicking = true;
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1);
        // Invoke finds the method by its string name, so renaming EvtaZoButtonAction requires
        // changing this string too.
        Invoke("EvtaZoButtonAction", evtaZoButtonWaitTime);
    }

    void EvtaZoButtonUp()
    {
        // Clearing the flag lets the delayed check see that the button was released before the
        // wait ended.
        evtaZoButtonClicking = false;
    }

    void EvtaZoButtonAction()
    {
        if(evtaZoButtonClicking && !evtaZoButtonAlreadyPressed)
        {
        }
    }
    #endregion
    //----------------------------

    #region - HELPER METHODS
    public string GetVolumeString(int volume)
    {
        // Levels 0 to 2 have their own names; any other value, including negatives and anything
        // above 2, shows HIGH.
        if(volume == 0)
        {
            return LocalizationModel.GetLocalizedString("OFF").ToUpper();
        }
        else if(volume == 1)
        {
            return LocalizationModel.GetLocalizedString("LOW").ToUpper();
        }
        else if(volume == 2)
        {
            return LocalizationModel.GetLocalizedString("MEDIUM").ToUpper();
        }
        else
        {
            return LocalizationModel.GetLocalizedString("HIGH").ToUpper();
        }
    }
    /// <summary>
    /// Upper-cased like the volume names, unlike GetEnabledDisabledString, which keeps the
    /// localized case.
    /// </summary>
    public string GetOnOffString(bool isOn)
    {
        if(isOn)
        {
            return LocalizationModel.GetLocalizedString("ON").ToUpper();
        }
        else
        {
            return LocalizationModel.GetLocalizedString("OFF").ToUpper();
        }
    }

    public string GetEnabledDisabledString(bool isEnabled)
    {
        if(isEnabled)
        {
            return LocalizationModel.GetLocalizedString("ENABLED");
        }
        else
        {
            return LocalizationModel.GetLocalizedString("DISABLED");
        }
    }

    void UpdateRoundingLevelsButton()
    {
        // The sprite follows the current rounding flag and nothing is toggled here, so Start can
        // call this just to sync.
        if(Singleton<OptionsController>.instance.roundUpgrades == true)
        {
            roundingLevelsButtonSprite.SetSprite("optionsRoundingLevelsEnabled");
        }
        else
        {
            roundingLevelsButtonSprite.SetSprite("optionsRoundingLevelsDisabled");
        }

        UpdateLanguage(LocalizationModel.currentLanguage);
    }

    void UpdateFairyButton(bool iToogle)
    {
        // When IsPlayerCheap is true, the fairy option is forced on and the sprite and label are
        // drawn at half alpha, and both the toggle and the label refresh are skipped. Otherwise
        // the colors return to white, the sprite follows the current setting and every label is
        // refreshed.
        if (Singleton<IAPModel>.instance.IsPlayerCheap() == true)
        {
            Singleton<FairyController>.instance.optionFairyVideoOn = true;
            fairyButtonSprite.SetSprite("optionsFairyEnabled");
            fairyButtonSprite.color = new Color(1f, 1f, 1f, 0.5f); 
            fairyButtonText.color = new Color(1f, 1f, 1f, 0.5f);  
        }
        else
        {
            if(iToogle)
                Singleton<OptionsController>.instance.ToggleFairy();

            fairyButtonSprite.color = Color.white;  
            fairyButtonText.color = Color.white;  

            if(Singleton<FairyController>.instance.optionFairyVideoOn)
            {
                fairyButtonSprite.SetSprite("optionsFairyEnabled");
            }
            else
            {
                fairyButtonSprite.SetSprite("optionsFairyDisabled");
            }

            UpdateLanguage(LocalizationModel.currentLanguage);
        }
    }
    #endregion

    private void BatterySaveButtonPressed()
    {
        // true flips battery save before the frame rate is reapplied; only this label is rebuilt,
        // in the same format as UpdateLanguage.
        Singleton<OptionsController>.instance.ToggleQualitySettingsSettings(true);
        batterySaveText.text            = LocalizationModel.GetLocalizedString("BATTERY_SAVE") + " " + (Singleton<OptionsController>.instance.lowSettingsMode ? LocalizationModel.GetLocalizedString("ON") : LocalizationModel.GetLocalizedString("OFF"));
    }
    
    private void LockBGButtonPressed()
    {
        // While background locking is locked, the toggle changes nothing and this only rewrites
        // the same label.
        Singleton<OptionsController>.instance.ToggleLockStageBackgrounds();
        lockStageText.text = LocalizationModel.GetLocalizedString("STAGE_LOCKED_UNLOCKED_LABEL") + " " + (Singleton<OptionsController>.instance.lockBackground ? LocalizationModel.GetLocalizedString("ON") : LocalizationModel.GetLocalizedString("DEFAULT"));
    }
}
