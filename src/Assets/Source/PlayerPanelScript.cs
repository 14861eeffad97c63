/*
 * Extends the edit-player panel with a story button that plays a tap sound and opens the lore book
 * panel for "SWORDMASTER". On start, it fills the name field from the account's display name, and
 * each language update sets the description's font before loading the localized story snippet.
 */
using System;
using UnityEngine;
using TMPro;

public class PlayerPanelScript : EditPlayerPanelScript {

    public tk2dUIItem storyButton;

    protected override void Awake() {
        base.Awake();

        storyButton.OnClick += () => {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
            Singleton<PanelModel>.instance.CreateLoreBookPanel("SWORDMASTER");
        };
    }

    protected override void Start() {
        base.Start();

        // This runs once here after base.Start, so the description is filled in the current
        // language before any language-change event arrives.
        UpdateLanguage(LocalizationModel.currentLanguage);

        displayNameInputField.Text = Singleton<AccountModel>.instance.displayName;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    public override void Init(Action<PanelScript> iSaveSuccessButtonDelegate = null, bool forceInput = false) {
        base.Init(iSaveSuccessButtonDelegate, forceInput);
    }

    public override void UpdateLanguage(Language language) {
        base.UpdateLanguage(language);

        Singleton<LocalizationModel>.instance.SetFont(description);

        description.text = LocalizationModel.GetLocalizedString("STORY_SNIPPET");
    }
}
