/*
 * One cell of the daily reward calendar. LoadInfo sets its day number and looks up its
 * DailyRewardInfo in the model. SetPanelStatus then styles the cell as upcoming, today or
 * collected against the model's count and picks an icon and label for the prize type. A press
 * plays a sound and asks the owning panel to select the cell, so setDailyRewardsPanel must run
 * before any press.
 */
using UnityEngine;

public class DailyRewardSlot : MonoBehaviour {

    public int dayNumber;
    public TMPro.TextMeshPro dayNumberText;
    public tk2dSprite rewardImage;
    public GameObject checkMarkSpriteObject;
    public tk2dUIItem rewardSlotPanelButton;
    public TMPro.TextMeshPro rewardInfo;
    public tk2dSprite panelSprite;
    protected DailyRewardPanelScript panelScript;
    public tk2dSpriteCollectionData HUDCollection;

    [HideInInspector]
    public DailyRewardInfo info;

    private void Start() {
        Singleton<LocalizationModel>.instance.SetFont(rewardInfo);
        // OnDown fires on press, not release, so selection happens as soon as the finger touches.
        rewardSlotPanelButton.OnDown += onButtonClick;
    }

    public void LoadInfo(int dayNum) {
        dayNumber = dayNum;
        dayNumberText.text = dayNum.ToString();
        // If the lookup fails the slot keeps only its number and is not styled.
        if (!Singleton<DailyRewardModel>.instance.allDailyRewardInfo.TryGetValue(dayNumber, out info)) {
            Debug.LogError("Daily Reward with day number " + dayNumber + " Could not be retrieved from info doc");
            return;
        }

        SetPanelStatus();
    }

    public void onButtonClick() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        panelScript.setSelectedSlot(this);
    }

    public void setDailyRewardsPanel(DailyRewardPanelScript scr) {
        panelScript = scr;
    }


    //sets the slot's status (Collected, Today, etc.) along with corresponding visual functions
    public void SetPanelStatus() {
        dayNumberText.text = dayNumber.ToString();
        
        // Today is count % NUMBER_OF_DAYS + 1; with 7 days and 9 collected, today is day 3, so
        // days 4 and up are default, day 3 is today, and days 1 to 2 show as collected with half
        // alpha and a check mark.
        if (dayNumber > Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected % Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS + 1) {
            panelSprite.SetSprite("Slot-Default");
            rewardImage.color = GHTool.getColorWithAlpha(rewardImage.color, 1f);
            checkMarkSpriteObject.SetActive(false);
            dayNumberText.gameObject.SetActive(true);
            rewardInfo.color = GHTool.getColorWithAlpha(rewardInfo.color, 1f);
        } else if (dayNumber == Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected % Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS + 1) {
            panelSprite.SetSprite("Slot-Today");
            rewardImage.color = GHTool.getColorWithAlpha(rewardImage.color, 1);
            checkMarkSpriteObject.SetActive(false);
            dayNumberText.gameObject.SetActive(true);
            rewardInfo.color = GHTool.getColorWithAlpha(rewardInfo.color, 1f);
        } else {
            panelSprite.SetSprite("Slot-Collected");
            rewardImage.color = GHTool.getColorWithAlpha(rewardImage.color, 0.5f);
            rewardInfo.color = GHTool.getColorWithAlpha(rewardInfo.color, 0.5f);
            checkMarkSpriteObject.SetActive(true);
            dayNumberText.gameObject.SetActive(false);
        }

        // The scale is reset on every call because chest tokens enlarge the image and slots are
        // re-styled whenever the panel refreshes.
        rewardImage.scale = Vector3.one;

        //Generates rewardImage and rewardInfo based on reward slot type
        switch (info.type) {
            case DailyRewardPrizeType.DIAMONDS:
                rewardImage.SetSprite("Diamond-Reward");
                rewardInfo.text = info.amount.ToString();
                break;
            case DailyRewardPrizeType.EQUIPMENT:
                rewardImage.SetSprite("Equipment-Reward");
                rewardInfo.text = LocalizationModel.GetLocalizedString("EQUIPMENT");
                break;
            case DailyRewardPrizeType.MONSTER_GOLD:
                rewardImage.SetSprite(HUDCollection, "coinIcon");
                // Gold shown is the monster base gold multiplied by info.amount, as a short number
                // string.
                rewardInfo.text = GHTool.ShowDoubleInShortString(Singleton<MonsterModel>.instance.GetMonsterBaseGold() * info.amount, true);
                break;
            case DailyRewardPrizeType.EGG:
                rewardImage.SetSprite("Egg-Reward");
                rewardInfo.text = LocalizationModel.GetLocalizedString("EGG");
                break;
            case DailyRewardPrizeType.PERK:
                rewardInfo.text = LocalizationModel.GetLocalizedString("PERK");
                rewardImage.SetSprite("Generic-Perk");
                break;
            case DailyRewardPrizeType.HELPER_WEAPON:
                rewardImage.SetSprite("Helper-Weapon-Reward");
                rewardInfo.text = LocalizationModel.GetLocalizedString("HELPER_WEAPONS");
                break;
            case DailyRewardPrizeType.MAKE_IT_RAIN:
                rewardImage.SetSprite("Egg-Reward");
                rewardInfo.text = LocalizationModel.GetLocalizedString("PERK");
                break;
            case DailyRewardPrizeType.SKILL_POINT:
                rewardImage.SetSprite(HUDCollection, "SkillPoint");
                rewardInfo.text = LocalizationModel.GetLocalizedString("SKILL");
                break;
            case DailyRewardPrizeType.CHEST_TOKEN:
                rewardImage.scale = 1.2f * Vector3.one;
                rewardImage.SetSprite("chestTokenSmall");
                rewardInfo.text = info.amount.ToString();
                break;
        }
    }
}
