/*
 * Shows the current daily achievement as a list row with a countdown to its expiry. UpdateListItem
 * copies the model's daily state into local fields and redraws; it runs on every
 * UpdatedDailyAchievementDelegate call, and InitListItem raises that delegate once itself to draw
 * the row. The collect button asks the server to collect, takes the diamonds paid as the rise in
 * the server's total over the player's local total, and then tells the model the daily was
 * collected.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class AchievementDailyListItem : MonoBehaviour {
    public tk2dUIItem collectButton;
    public tk2dSprite mainIcon;
    public tk2dSlicedSprite progressBar;
    public GameObject progressLine;
    public TMPro.TextMeshPro descText, desc2Text, timeText,progressText;
    // Reward Button BG
    public tk2dSprite rewardButtonBG;
    // Reward Buttons
    public TMPro.TextMeshPro rewardText;
    public TMPro.TextMeshPro bigCompleteText;
    public TMPro.TextMeshPro rewardAmountText;
    public GameObject collectionPS;
    public GameObject newIcon;
    private Vector2 progressDim;
    private AchievementModel aMod;
    private DailyAchievementType achievementType;
    // local copy of data 
    private float currentProgress;
    private float totalProgress;
    private System.DateTime expireTime;
    private bool collected;

    Vector3 timeTextOrigin;
    Vector3 timeTextUp;
    

    private string localizedTimerText = string.Empty;

    public void Awake() {
        aMod = Singleton<AchievementModel>.instance;
        progressDim = progressBar.dimensions;
        collectButton.OnClick += CollectButtonHandler;
        // Two timer positions: the original one and one 0.5 higher, used when the collected state
        // hides the button.
        timeTextOrigin = timeText.gameObject.transform.localPosition;
        timeTextUp = timeTextOrigin;
        timeTextUp.y += 0.5f;
    }

    // use this to init list to set fonts
    public void InitListItem() {
        Language currentLang = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(descText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(desc2Text, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(timeText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(progressText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(rewardAmountText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(rewardText, currentLang);
        Singleton<LocalizationModel>.instance.SetFont(bigCompleteText, currentLang);
        aMod.UpdatedDailyAchievementDelegate += UpdateListItem;

        // The model's new flag is cleared as soon as a row shows it, so the icon appears only on
        // the first panel opened after a draw.
        if (aMod.newDailyAchievement) {
            newIcon.SetActive(true);
            aMod.SetNewDailyAchievement(false);
        }
        else {
            newIcon.SetActive(false);
        }

        if(aMod.UpdatedDailyAchievementDelegate != null) {
            // Raises the shared delegate, which redraws this row and every other subscriber.
            aMod.UpdatedDailyAchievementDelegate();
        }

    }

    public void OnDestroy() {
        aMod.UpdatedDailyAchievementDelegate -= UpdateListItem;
        }


public void UpdateListItem() {
        achievementType = aMod.currentDailyAchievement;
    // Values are truncated to whole numbers both for display and for the full check below.
    currentProgress = (int)aMod.currentDailyAchievementProgress;
    expireTime = aMod.dailyAchievmentExpireTime;
    collected = aMod.dailyAchievementCollected;
        totalProgress = (int)aMod.currentDailyAchievementTotal;
        mainIcon.SetSprite("dailyAchievement" + achievementType);
        descText.text = "<#FFB515>" + LocalizationModel.GetLocalizedString("DAILY_QUEST") + "</color> " ;
        desc2Text.text = GHTool.Format(LocalizationModel.GetLocalizedString("DAILY_ACHIEVEMENT_DESC_" + achievementType.GetEnumString()), totalProgress);

        if(currentProgress > totalProgress) {
            currentProgress = totalProgress;
        }
        progressText.text = currentProgress + " / " + totalProgress;

        Vector2 tempdim = progressDim;
        // Same scaling as the achievement rows: a 200 wide bar at 3 of 6 becomes 100 wide.
        tempdim.x = tempdim.x * (float)(currentProgress / totalProgress);
        progressBar.dimensions = tempdim;

        Vector3 tempPos = progressBar.transform.localPosition;
        tempPos.z += 0.05f;
        tempPos.x += tempdim.x / 100;
        progressLine.transform.localPosition = tempPos;
        
        localizedTimerText = collected ? LocalizationModel.GetLocalizedString("NEXT_QUEST") : LocalizationModel.GetLocalizedString("DAILY_TIME");

        // Cancelling first keeps a single repeating timer however often the row redraws.
        CancelInvoke("UpdateTimer");
        InvokeRepeating("UpdateTimer", 0, 0.2f);

        rewardAmountText.text = "<sprite=\"textSprites\" index=0>" + aMod.GetDailyRewardAmount();
        // Button and amount are shown again first, since only the collected branch hides them.
        collectButton.gameObject.SetActive(true);
        rewardAmountText.gameObject.SetActive(true);
        // Collected hides the button and amount, shows Complete and moves the timer up; full shows
        // the orange Collect button; otherwise the gray Reward button. The equality holds once the
        // model has capped progress at the total.
        if (collected) {
            collectButton.gameObject.SetActive(false);
            bigCompleteText.gameObject.SetActive(true);
            Singleton<LocalizationModel>.instance.SetFontAndText(bigCompleteText, "COMPLETE");
            timeText.transform.localPosition = timeTextUp;
            rewardAmountText.gameObject.SetActive(false);
        }
        else if(currentProgress == totalProgress) {
            bigCompleteText.gameObject.SetActive(false);
            timeText.transform.localPosition = timeTextOrigin;
            rewardButtonBG.SetSprite("buttonOrangeBig");
            rewardText.text = LocalizationModel.GetLocalizedString("COLLECT");
        }
        else {
            bigCompleteText.gameObject.SetActive(false);
            timeText.transform.localPosition = timeTextOrigin;
            rewardButtonBG.SetSprite("grayButtonBig");
            rewardText.text = LocalizationModel.GetLocalizedString("REWARD");
        }
    }

    void UpdateTimer() {
        System.TimeSpan remainTime = expireTime - GHTime.currentTimeUTC;
        if (remainTime < System.TimeSpan.Zero) {
            timeText.text = localizedTimerText + " 00:00:00";
        } else {
            // Uses the hours, minutes and seconds components, each padded to two digits: 3 h 5 min
            // 9 s shows 03:05:09. Whole days are not shown.
            string hour = (remainTime.Hours > 9) ? remainTime.Hours + "" : "0" + remainTime.Hours;
            string min = (remainTime.Minutes > 9) ? remainTime.Minutes + "" : "0" + remainTime.Minutes;
            string sec = (remainTime.Seconds > 9) ? remainTime.Seconds + "" : "0" + remainTime.Seconds;
            timeText.text = localizedTimerText + " " + hour + ":" + min + ":" + sec;
        }
    }

    private void CollectButtonHandler() {
        if (collected) {
        }
        else if(currentProgress == totalProgress) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.CollectCoin2, AudioGroupEnum.SoundEffects);

            // blockers
            int screenBlockID = ScreenBlocker.Add();

            ServerAPI.CollectDailyAchievement(new RequestFinishedDelegate(delegate (ServerResponse result) {

                ScreenBlocker.Remove(screenBlockID);

                // On a failed request nothing else changes, so the button stays and can be pressed
                // again.
                if (result.IsSuccess) {
                    // The server returns its running total of diamonds received; the difference
                    // from the player's stored total is what this claim paid, e.g. 120 against 100
                    // gives 20.
                    int amt = result.GetValueOrDefault<int>("diamond_received_server", 0) - Singleton<PlayerModel>.instance.diamondReceivedServer;
                    System.DateTime expireTimes = result.GetValueOrDefault<System.DateTime>("daily_expire_time", default(System.DateTime));

                    // Zero or less means the server had already paid, so the daily is marked
                    // collected without adding diamonds or raising the count.
                    if (amt > 0) {
                        if (collectionPS != null) {
                            Instantiate(collectionPS, collectButton.transform.position, Quaternion.identity);
                        }

                        // add diamonds with animation
                        Vector3 pos = collectButton.transform.position;
                        pos.y -= Singleton<HUD>.instance.transform.position.y;
                        Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(amt, DiamondTransactionType.Server, pos);

                        aMod.CollectDailyAchievement(expireTimes, true);
                        newIcon.SetActive(false);

                        // analytic log
                        Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, amt,
                            DiamondSourceType.Achievement.GetEnumString(),
                            achievementType.GetEnumString());
                    } else {
                        Singleton<NotificationModel>.instance.ShowNotification(LocalizationModel.GetLocalizedString("DAILY_ACHIEVEMENT_ALREADY_COLLECTED"), 5);
                        aMod.CollectDailyAchievement(expireTimes, false);
                    }
                }


            }));
        }
        else {
            // can only claim after finish
        }
        
    }


}
