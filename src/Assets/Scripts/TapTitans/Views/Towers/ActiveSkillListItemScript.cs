/*
 * Shows one entry in the skill shop list: the skill's name, mana cost, level and description, plus
 * a buy or upgrade button whose label and colour follow the player's gold and level. Awake picks
 * the icon from the skill ID and subscribes to gold, level and game-load events. Initialize caches
 * the skill's ActiveSkillInfo and subscribes to language changes, which reapply fonts and redraw
 * every text. FormatBuyButton is the shared redraw, and through canBuy it adds one notification to
 * the player tab when a locked skill becomes affordable. OnButtonClick spends gold, upgrades the
 * skill and redraws.
 */
using System;
using TMPro;
using UnityEngine;

public class ActiveSkillListItemScript : MonoBehaviour
{
	private void Awake()
	{
		Singleton<PlayerModel>.instance.GoldChangedDelegate += this.FormatBuyButton;
		Singleton<GameController>.instance.GameLoadedDelegate += this.Initialize;
		Singleton<PlayerModel>.instance.LevelChangedDelegate += this.FormatBuyButton;
		this.buyButton.OnRelease += new Action(this.OnButtonClick);
		this.listItemButton.OnClick += new Action(this.OnListItemClick);
		// The icon is chosen from the skill ID. IDs not listed keep whatever sprite the icon
		// already has.
		switch (this.id)
		{
		case ActiveSkillID.TapBoost:
			this.skillIcon.SetSprite("fireSkillSquare");
			break;
		case ActiveSkillID.ShadowClone:
			this.skillIcon.SetSprite("shadowSkillSquare");
			break;
		case ActiveSkillID.CritBoost:
			this.skillIcon.SetSprite("critSkillSquare");
			break;
		case ActiveSkillID.HelperBoost:
			this.skillIcon.SetSprite("helperdmgSkillSquare");
			break;
		case ActiveSkillID.BurstDamage:
			this.skillIcon.SetSprite("jumpatkSkillSquare");
			break;
		case ActiveSkillID.HandOfMidas:
			this.skillIcon.SetSprite("midasSkillSquare");
			break;
		}
	}

	private void Start()
	{
	}

	private void OnDestroy()
	{
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= this.LanguageChangedDelegate;
		Singleton<PlayerModel>.instance.GoldChangedDelegate -= this.FormatBuyButton;
		Singleton<GameController>.instance.GameLoadedDelegate -= this.Initialize;
		Singleton<PlayerModel>.instance.LevelChangedDelegate -= this.FormatBuyButton;
		this.buyButton.OnRelease -= new Action(this.OnButtonClick);
		this.listItemButton.OnClick -= new Action(this.OnListItemClick);
	}

	private void OnListItemClick()
	{
		Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
		Singleton<PanelModel>.instance.CreateActiveSkillPanel(this.id, null);
	}

	private void SetStatTexts()
	{
		// Localization keys are built from the enum name, for example
		// ACTIVE_SKILL_NAME_ShadowClone.
		this.nameText.text = LocalizationModel.GetLocalizedString("ACTIVE_SKILL_NAME_" + this.id);
		this.manaCostText.text = "<sprite=\"textSprites\" index=14> " + GHTool.ShowDoubleInShortString(this.info.manaCost, true) + " " + LocalizationModel.GetLocalizedString("MANA");
		// The {0} in LEVEL_SHORT is replaced by the level number wrapped in a TextMesh Pro colour
		// tag.
		this.levelText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "{0}", "<color=#52B8F0>" + this.info.level + "</color>");
		switch (this.id)
		{
		case ActiveSkillID.TapBoost:
			this.descriptionText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_QUICK_DESC_" + this.id), "{0}", GHTool.ShowDoubleInShortString(this.info.amount, true));
			break;
		case ActiveSkillID.ShadowClone:
			this.descriptionText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_QUICK_DESC_" + this.id), "{0}", GHTool.ShowDoubleInShortString(this.info.amount, true));
			break;
		case ActiveSkillID.CritBoost:
			// For CritBoost the amount is multiplied by 100 for display, so 0.05 shows as 5. The
			// other skills show the amount unchanged.
			this.descriptionText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_QUICK_DESC_" + this.id), "{0}", GHTool.ShowDoubleInShortString(this.info.amount * 100.0, true));
			break;
		case ActiveSkillID.HelperBoost:
			this.descriptionText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_QUICK_DESC_" + this.id), "{0}", GHTool.ShowDoubleInShortString(this.info.amount, true));
			break;
		case ActiveSkillID.BurstDamage:
			this.descriptionText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_QUICK_DESC_" + this.id), "{0}", GHTool.ShowDoubleInShortString(this.info.amount, true));
			break;
		case ActiveSkillID.HandOfMidas:
			this.descriptionText.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("ACTIVE_SKILL_QUICK_DESC_" + this.id), "{0}", GHTool.ShowDoubleInShortString(this.info.amount, true));
			break;
		}
	}

	private void Initialize()
	{
		// Later redraws read this cached info rather than asking the model again.
		this.info = Singleton<ActiveSkillModel>.instance.GetSkillInfo(this.id);
		this.newIcon.SetActive(false);
		Singleton<LocalizationModel>.instance.LanguageChangedDelegate += this.LanguageChangedDelegate;
		// Applies the current language at once, which also draws every text for the first time.
		this.LanguageChangedDelegate(LocalizationModel.currentLanguage);
	}

	private void LanguageChangedDelegate(Language language)
	{
		Singleton<LocalizationModel>.instance.SetFont(this.nameText);
		Singleton<LocalizationModel>.instance.SetFont(this.manaCostText);
		Singleton<LocalizationModel>.instance.SetFont(this.levelText);
		Singleton<LocalizationModel>.instance.SetFont(this.descriptionText);
		Singleton<LocalizationModel>.instance.SetFont(this.buttonCostText);
		Singleton<LocalizationModel>.instance.SetFont(this.buttonPromptText);
		this.SetStatTexts();
		this.FormatBuyButton();
	}

	/// <summary>
	/// Both overloads adapt the gold and level events to the parameterless redraw.
	/// </summary>
	private void FormatBuyButton(double gold)
	{
		this.FormatBuyButton();
	}

	private void FormatBuyButton(int lvl)
	{
		this.FormatBuyButton();
	}

	private void FormatBuyButton()
	{
		this.buttonCostText.text = "<sprite=\"textSprites\" index=9>" + GHTool.ShowDoubleInShortString(this.info.cost, true);
		this.buttonCostText.enabled = true;
		// The prompt is chosen in this order: unlock now, unlock at a given level, max level
		// (which also hides the cost), or upgrade.
		if (this.info.level == 0 && Singleton<PlayerModel>.instance.level >= this.info.unlockLevel)
		{
			this.buttonPromptText.text = LocalizationModel.GetLocalizedString("UNLOCK_SKILL");
		}
		else if (this.info.level == 0)
		{
			this.buttonPromptText.text = GHTool.Format(LocalizationModel.GetLocalizedString("UNLOCK_AT_LVL"), new object[]
			{
				this.info.unlockLevel
			});
		}
		else if (Singleton<ActiveSkillModel>.instance.IsActiveSkillAtMaxLevel(this.info.ID))
		{
			this.buttonPromptText.text = LocalizationModel.GetLocalizedString("MAX_LEVEL");
			this.buttonCostText.enabled = false;
		}
		else
		{
			// The upgrade gain is the next level's amount minus the current amount. An amount of
			// 150 against 100 shows "+50". For CritBoost it is scaled by 100 with a percent sign,
			// so 0.02 shows "+2%".
			double num = Singleton<ActiveSkillModel>.instance.GetSkillAmount(this.info.ID, this.info.level + 1) - this.info.amount;
			ActiveSkillID activeSkillID = this.id;
			if (activeSkillID != ActiveSkillID.CritBoost)
			{
				this.buttonPromptText.text = LocalizationModel.GetLocalizedString("UPGRADE") + "\n+" + GHTool.ShowDoubleInShortString(num, true);
			}
			else
			{
				this.buttonPromptText.text = LocalizationModel.GetLocalizedString("UPGRADE") + "\n+" + GHTool.ShowDoubleInShortString(num * 100.0, true) + "%";
			}
		}
		// A purchase is possible when gold covers the cost, the player has reached the unlock
		// level and the skill is not at max level.
		if (Singleton<PlayerModel>.instance.gold >= this.info.cost && this.info.unlockLevel <= Singleton<PlayerModel>.instance.level && !Singleton<ActiveSkillModel>.instance.IsActiveSkillAtMaxLevel(this.info.ID))
		{
			// canBuy makes sure a locked skill adds the player-tab notification only once. The
			// branch below removes it again if the skill stops being affordable.
			if (!this.canBuy && this.info.level <= 0)
			{
				Singleton<MenuBar>.instance.IncreaseNotificationCount(Tab.TabPlayer, 1);
				this.newIcon.SetActive(true);
				this.canBuy = true;
			}
			// A gold sprite marks an unlock and an orange sprite marks an upgrade.
			if (this.info.level <= 0)
			{
				this.buttonSprite.SetSprite("goldButtonBig");
			}
			else
			{
				this.buttonSprite.SetSprite("buttonOrangeBig");
			}
		}
		else
		{
			this.buttonSprite.SetSprite("grayButtonBig");
			if (this.canBuy && this.info.level <= 0)
			{
				Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabPlayer, 1);
				this.newIcon.SetActive(false);
				this.canBuy = false;
			}
		}
	}

	private void OnButtonClick()
	{
		// Buying is also refused while the skill is active. SpendGold comes last, so gold is taken
		// only after every other check has passed.
		if (Singleton<PlayerModel>.instance.gold >= this.info.cost && this.info.unlockLevel <= Singleton<PlayerModel>.instance.level && !Singleton<ActiveSkillModel>.instance.IsActiveSkillAtMaxLevel(this.info.ID) && !Singleton<ActiveSkillModel>.instance.IsSkillActive(this.info.ID) && Singleton<PlayerModel>.instance.SpendGold(this.info.cost, true))
		{
			Singleton<ActiveSkillModel>.instance.UpgradeSkill(this.info.ID);
			this.SetStatTexts();
			this.FormatBuyButton();
			// After the upgrade the level is above 0, so FormatBuyButton no longer clears the
			// notification. It is cleared here instead.
			if (this.canBuy)
			{
				Singleton<MenuBar>.instance.DecreaseNotificationCount(Tab.TabPlayer, 1);
				this.newIcon.SetActive(false);
				this.canBuy = false;
			}
			Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.SoundEffects, 1f);
		}
	}

	public ActiveSkillID id;

	public ActiveSkillInfo info;

	public TextMeshPro nameText;

	public TextMeshPro manaCostText;

	public TextMeshPro levelText;

	public TextMeshPro descriptionText;

	public TextMeshPro buttonCostText;

	public TextMeshPro buttonPromptText;

	public tk2dSprite skillIcon;

	public tk2dSprite buttonSprite;

	public tk2dUIItem listItemButton;

	public tk2dUIItem buyButton;

	public GameObject newIcon;

	/// <summary>
	/// True while this entry holds one count on the player tab's notification.
	/// </summary>
	private bool canBuy;
}
