/*
 * Keeps a prestige list item's button in step with PrestigeModel.CanPrestige. The button is
 * reformatted on game load, level change and language change: it shows the prestige label on the
 * gold sprite, or the unlock-level requirement on the gray one. Releasing the button opens the
 * prestige panel with a tap sound when prestige is allowed, and plays the unavailable sound
 * otherwise.
 */
using UnityEngine;
using TMPro;

public class PrestigeListItem : MonoBehaviour {

    public TextMeshPro nameText, buttonPromptText;
    public tk2dSprite buttonSprite;
    public tk2dUIItem listItemButton, buyButton;

    void Awake () {
        Singleton<GameController>.instance.GameLoadedDelegate += FormatBuyButton;
        Singleton<PlayerModel>.instance.LevelChangedDelegate += FormatBuyButton;

        buyButton.OnRelease += OnButtonClick;

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
	}

    private void Start() {
        LanguageChanged(LocalizationModel.currentLanguage);
    }

    private void OnDestroy() {
        Singleton<GameController>.instance.GameLoadedDelegate -= FormatBuyButton;
        Singleton<PlayerModel>.instance.LevelChangedDelegate -= FormatBuyButton;

        buyButton.OnRelease -= OnButtonClick;

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
    }

    private void LanguageChanged(Language l) {
        Singleton<LocalizationModel>.instance.SetFont(nameText);
        Singleton<LocalizationModel>.instance.SetFont(buttonPromptText);

        FormatBuyButton();
    }

    /// <summary>
    /// This overload matches LevelChangedDelegate's int parameter. The level itself is unused
    /// because CanPrestige is asked directly.
    /// </summary>
    private void FormatBuyButton(int lvl) {
        FormatBuyButton();
    }

    private void FormatBuyButton() {
        if (Singleton<PrestigeModel>.instance.CanPrestige()) {
            buttonPromptText.text = LocalizationModel.GetLocalizedString("PRESTIGE");

            buttonSprite.SetSprite("goldButtonBig");
        } else {
            // The localized template is filled with ServerVarsModel.prestigeLevelReq through
            // GHTool.Format.
            buttonPromptText.text = GHTool.Format(LocalizationModel.GetLocalizedString("UNLOCK_AT_LVL"), ServerVarsModel.prestigeLevelReq);
            
            buttonSprite.SetSprite("grayButtonBig");
        }
    }

    private void OnButtonClick() {
        if (Singleton<PrestigeModel>.instance.CanPrestige()) {
            Singleton<PanelModel>.instance.CreatePrestigePanel();
            // The button is reformatted right after the panel opens, so its label reflects
            // CanPrestige at that moment.
            FormatBuyButton();
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        } else {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.Unavailable, AudioGroupEnum.SoundEffects);
        }
    }
}
