using UnityEngine;
using TMPro;

/// <summary>
/// The hero's list item in the player tab: level, tap damage, and the button that levels the hero up with gold
/// </summary>
public class SwordMasterListItemScript : MonoBehaviour {
    public tk2dUIItem button;
    public tk2dSprite buttonSprite;
    public TextMeshPro levelText;
    public TextMeshPro damageText;
    public TextMeshPro buttonPromptText;
    public TextMeshPro buttonCostText;

    public int upgradeLevels { get; private set; }

    void Awake() {
        button.OnClick += UpgradeButtonHandler;
        Singleton<PlayerModel>.instance.GoldChangedDelegate += GoldChangedHandler;
        Singleton<PlayerModel>.instance.LevelChangedDelegate += LevelChangedHandler;
        Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate += FormatButton;
    }

    void OnDestroy() {
        button.OnClick -= UpgradeButtonHandler;
        if (Singleton<PlayerModel>.instance != null) {
            Singleton<PlayerModel>.instance.GoldChangedDelegate -= GoldChangedHandler;
            Singleton<PlayerModel>.instance.LevelChangedDelegate -= LevelChangedHandler;
        }
        if (Singleton<OptionsController>.instance != null) {
            Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate -= FormatButton;
        }
    }

    void GoldChangedHandler(double gold) {
        FormatButton();
    }

    void LevelChangedHandler(int level) {
        FormatButton();
    }

    // Levels bought with one click: the chosen upgrade amount, or as many as the gold buys for "max"
    void RefreshUpgradeLevels() {
        PlayerModel player = Singleton<PlayerModel>.instance;
        UpgradeAmount amount = Singleton<OptionsController>.instance.upgradeAmount;
        upgradeLevels = amount == UpgradeAmount.UpgradeMax ? Mathf.Max(1, player.GetMaxNumUpgrades()) : (int)amount;
    }

    public void FormatButton() {
        PlayerModel player = Singleton<PlayerModel>.instance;
        RefreshUpgradeLevels();

        double cost = player.GetUpgradeCost(upgradeLevels);
        levelText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), player.level);
        damageText.text = GHTool.ShowDoubleInShortString(player.currentDamage) + " " + LocalizationModel.GetLocalizedString("TAP_DAMAGE");
        buttonPromptText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_UP_MULTIPLE"), upgradeLevels);
        buttonCostText.text = GHTool.ShowDoubleInShortString(cost);
        buttonSprite.SetSprite(player.gold >= cost ? "goldButtonBig" : "grayButtonBig");
    }

    void UpgradeButtonHandler() {
        RefreshUpgradeLevels();
        if (Singleton<PlayerModel>.instance.UpgradePlayer(upgradeLevels)) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects);
        }
        else {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        }
    }
}
