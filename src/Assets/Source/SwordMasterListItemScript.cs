using UnityEngine;
using TMPro;

/// <summary>
/// The hero's row in the player tab: level, tap damage and the button that levels the hero up with gold
/// (1, 10, 100 or as many levels as the gold pays for, as the options say).
/// </summary>
public class SwordMasterListItemScript : MonoBehaviour {

    public TextMeshPro nameText;
    public TextMeshPro levelText;
    public TextMeshPro damageText;
    public TextMeshPro costButtonText;
    public TextMeshPro buttonPromptText;

    public tk2dSprite buttonSprite;
    public tk2dUIItem buyButton;

    private int upgradeLevels = 1;

    private void Awake() {
        buyButton.OnClick += OnBuyButtonPressed;
        Singleton<PlayerModel>.instance.GoldChangedDelegate += GoldChangedHandler;
        Singleton<PlayerModel>.instance.LevelChangedDelegate += LevelChangedHandler;
        Singleton<PlayerModel>.instance.TapDamageChangedDelegate += TapDamageChangedHandler;
        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate += FormatBuyButton;
        Singleton<GameController>.instance.GameLoadedDelegate += FormatBuyButton;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
    }

    private void OnDestroy() {
        buyButton.OnClick -= OnBuyButtonPressed;
        Singleton<PlayerModel>.instance.GoldChangedDelegate -= GoldChangedHandler;
        Singleton<PlayerModel>.instance.LevelChangedDelegate -= LevelChangedHandler;
        Singleton<PlayerModel>.instance.TapDamageChangedDelegate -= TapDamageChangedHandler;
        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate -= FormatBuyButton;
        Singleton<GameController>.instance.GameLoadedDelegate -= FormatBuyButton;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
    }

    private void LanguageChanged(Language iLanguage) {
        Singleton<LocalizationModel>.instance.SetFont(nameText);
        Singleton<LocalizationModel>.instance.SetFont(levelText);
        Singleton<LocalizationModel>.instance.SetFont(damageText);
        Singleton<LocalizationModel>.instance.SetFont(costButtonText);
        Singleton<LocalizationModel>.instance.SetFont(buttonPromptText);
        nameText.text = LocalizationModel.GetLocalizedString("SWORDMASTER");

        FormatBuyButton();
    }

    private void OnBuyButtonPressed() {
        if (Singleton<PlayerModel>.instance.UpgradePlayer(upgradeLevels)) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects);
        }
        else {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        }
    }

    private void GoldChangedHandler(double iGold) {
        FormatBuyButton();
    }

    private void LevelChangedHandler(int iLevel) {
        FormatBuyButton();
    }

    private void TapDamageChangedHandler(double iDamage) {
        FormatBuyButton();
    }

    private int GetUpgradeLevels() {
        switch (Singleton<OptionsController>.instance.upgradeAmount) {
            case UpgradeAmount.Upgrade10:
                return 10;
            case UpgradeAmount.Upgrade100:
                return 100;
            case UpgradeAmount.UpgradeMax:
                return Mathf.Max(1, Singleton<PlayerModel>.instance.GetMaxNumUpgrades());
        }
        return 1;
    }

    private void FormatBuyButton() {
        PlayerModel playerModel = Singleton<PlayerModel>.instance;

        upgradeLevels = GetUpgradeLevels();
        double cost = playerModel.GetUpgradeCost(upgradeLevels);
        double damageGain = playerModel.GetBaseDamage(playerModel.level + upgradeLevels) - playerModel.GetBaseDamage(playerModel.level);

        levelText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", "<#52B8F0>" + playerModel.level + "</color>");
        damageText.text = GHTool.ShowDoubleInShortString(playerModel.currentDamage) + " " + LocalizationModel.GetLocalizedString("TAP_DAMAGE");
        buttonPromptText.text = LocalizationModel.GetLocalizedString("LEVEL_UP") + (upgradeLevels > 1 ? " x" + upgradeLevels : string.Empty)
                                + "\n+" + GHTool.ShowDoubleInShortString(damageGain);
        costButtonText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(cost);

        buttonSprite.SetSprite(playerModel.gold >= cost ? "buttonBlueBig" : "grayButtonBig");
    }
}
