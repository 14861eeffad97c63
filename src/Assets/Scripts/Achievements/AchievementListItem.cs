/*
 * Shows one achievement as a list row: icon, a description carrying the current tier's
 * requirement, a progress bar capped at that requirement, one star per collected tier, and a
 * reward button whose look follows the achievement's status. InitListItem must run after Awake; it
 * subscribes the row to the model's update delegate, which is raised for every achievement type,
 * so UpdateListItem ignores types other than this row's. Pressing the button collects through the
 * model, which redraws the row through that delegate, then adds the returned diamonds with an
 * animation and logs the gain.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class AchievementListItem : MonoBehaviour {
    public tk2dUIItem collectButton;
    public tk2dSprite mainIcon;
    public tk2dSlicedSprite progressBar;
    public GameObject progressLine;
    public GameObject diamondIcon;
    public GameObject[] star; // This is a group of star icon that represent number of star
    public TMPro.TextMeshPro descText, progressText;
    // Reward Button BG
    public tk2dSprite rewardButtonBG;
    // Reward Buttons
    public TMPro.TextMeshPro rewardText;
    public TMPro.TextMeshPro rewardAmountText;
    public GameObject collectionPS;
    public GameObject newIcon;
    public TMPro.TextMeshPro bigCompleteText;
    AchievementType achievementType;
    AchievementInfo info;
    Vector2 progressDim;

    AchievementModel aMod;


    public void Awake() {
        aMod = Singleton<AchievementModel>.instance;
        // Keeps the full bar width so each update scales from it; scaling the current dimensions
        // instead would shrink the bar a little more on every redraw.
        progressDim = progressBar.dimensions;
        collectButton.OnClick += CollectButtonHandler;
    }

    // use this to init list to set fonts
    public void InitListItem(AchievementType iType) {
        

        Language currentLang = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(descText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(progressText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(rewardText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(rewardAmountText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(bigCompleteText, currentLang);
        achievementType = iType;
        aMod.UpdatedAchievementDelegate += UpdateListItem;
        newIcon.SetActive(false);
        UpdateListItem(achievementType);
    }

    public void OnDestroy() {
        aMod.UpdatedAchievementDelegate -= UpdateListItem;
    }

    public void UpdateListItem(AchievementType iType) {
        if(iType != achievementType) {
            return;
        }

        info = aMod.GetAchievmentInfo(achievementType);

        // Tier runs from 0 up to requirement.Count, and equal to Count means every tier was
        // collected, so only a larger tier is rejected.
        if( (int) info.tier > info.requirement.Count) {
            GHDebug.LogWarning(" There are more Tiers then Requirements for " + achievementType);
            return;
        }
        if ((int)info.tier > info.diamondReward.Count) {
            GHDebug.LogWarning(" There are more Tiers then Diamond Rewards for " + achievementType);
            return;
        }
        
        mainIcon.SetSprite("achievement" + achievementType);

        
        double requirement = info.GetCurrentTierRequirement();
        string reqStr = string.Empty;
        // Values up to 1000 print in full and larger ones in short form, so 1000 shows as 1000
        // while 1500 goes through ShowDoubleInShortString.
        if (requirement > 1000){
            reqStr = GHTool.ShowDoubleInShortString(requirement);
        }
        else {
            reqStr = requirement.ToString();
        }

        descText.text = GHTool.Format(LocalizationModel.GetLocalizedString("ACHIEVEMENT_DESC_" + achievementType.GetEnumString()), reqStr);

        double progress = info.progress;
        // Once all tiers are collected, tier equals Count and the clamp shows the last tier's
        // requirement instead of reading past the list.
        double req = info.requirement[Mathf.Clamp((int)info.tier, -1, info.requirement.Count - 1)];


        // Progress is a running total that can exceed this tier's requirement, so it is capped to
        // keep the text and bar at most full.
        if (progress > req) {
            progress = req;
        }

        progressText.text = GHTool.ShowDoubleInShortString(progress) + " / " + GHTool.ShowDoubleInShortString(req);

        Vector2 tempdim = progressDim;
        // Width scales by progress over requirement: a 200 wide bar at 30 of 60 becomes 100 wide.
        tempdim.x = tempdim.x * (float)(progress / req);
        progressBar.dimensions = tempdim;


        Vector3 tempPos = progressBar.transform.localPosition;
        tempPos.z += 0.05f;
        // The marker sits just in front of the bar and moves right by one hundredth of the filled
        // width, e.g. 1 unit for a 100 wide fill.
        tempPos.x += tempdim.x / 100;
        progressLine.transform.localPosition = tempPos;

        for (int i = 0; i < star.Length; i++) {
            // Stars count collected tiers: at tier 2, star[0] and star[1] are on and the rest off.
            if( i < (int)info.tier) {
                star[i].SetActive(true);
            }
            else {
                star[i].SetActive(false);
            }
        }
        
        rewardAmountText.text = "<sprite=\"textSprites\" index=0> " + info.diamondReward[Mathf.Clamp((int)info.tier, -1, info.requirement.Count - 1)] + string.Empty;

        // ToBeCollected gets the orange Collect button and the new icon; Completed hides the
        // button and reward amount behind the big Complete text; any other status gets the gray
        // Reward button.
        if (info.status == AchievementStatus.ToBeCollected) {
            bigCompleteText.gameObject.SetActive(false);
            rewardButtonBG.SetSprite("buttonOrangeBig");
            rewardText.text = LocalizationModel.GetLocalizedString("COLLECT");
            newIcon.SetActive(true);

        } else if (info.status == AchievementStatus.Completed) {
            collectButton.gameObject.SetActive(false);
            bigCompleteText.gameObject.SetActive(true);
            Singleton<LocalizationModel>.instance.SetFontAndText(bigCompleteText, "COMPLETE");
            rewardAmountText.gameObject.SetActive(false);
            newIcon.SetActive(false);
        }
        else {
            bigCompleteText.gameObject.SetActive(false);
            rewardButtonBG.SetSprite("grayButtonBig");
            rewardText.text = LocalizationModel.GetLocalizedString("REWARD");
            newIcon.SetActive(false);
        }
    }

    private void CollectButtonHandler() {
        // Reads the status from the model rather than the cached info, so a press after the state
        // has changed does nothing.
        if(aMod.GetAchievmentInfo(achievementType).status == AchievementStatus.ToBeCollected) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.CollectCoin2, AudioGroupEnum.SoundEffects);

            // Advances the tier and returns that tier's diamonds; the model raises the update
            // delegate when the game is loaded, redrawing this row before the diamonds are added.
            int amt = Singleton<AchievementModel>.instance.CollectAchievement(achievementType);

            if(collectionPS != null) {
                Instantiate(collectionPS, collectButton.transform.position, Quaternion.identity);
            }

            // add diamonds with animation
            Vector3 pos = collectButton.transform.position;
            pos.y -= Singleton<HUD>.instance.transform.position.y;
            Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(amt, DiamondTransactionType.Achievement, pos);


            // analytic log
            Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, amt,
                DiamondSourceType.Achievement.GetEnumString(), 
                achievementType.GetEnumString());
            
	
        }

    }


}
