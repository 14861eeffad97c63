/*
 * Shows the daily reward calendar and the button that collects today's reward. Start localizes the
 * text, sets the countdown to the next day and enables or dims the button from DailyRewardModel's
 * state. It then wraps each scene slot in a DailyRewardSlot list and puts a border on today's
 * slot. Update redraws the countdown every frame and refreshes the panel when the day rolls over.
 * A collect tap sends a server request behind a screen blocker, and its callback writes the new
 * count to the model, refreshes the slots, processes rewards and runs the action set through Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DailyRewardPanelScript : PanelScript {

    private int screenBlockerId;
    public TMPro.TextMeshPro bannerDescription;
    public GameObject dailyRewardSlotPrefab;
    public GameObject[] DailyRewardSlots;
    private GameObject[] dailyRewardSlots;
    private Vector3 spawnPosition;
    public int numDailySlots = 14;
    public tk2dUIItem collectButton;
    public tk2dSprite collectButtonSprite;
    public TMPro.TextMeshPro collectButtonText;
    public tk2dSprite slotBorder;
    public TMPro.TextMeshPro timerText;
    private List<DailyRewardSlot> slots = new List<DailyRewardSlot>();
    protected DailyRewardSlot selectedSlot;
    public TMPro.TextMeshPro mysteryChestProgressText;
    DateTime tomorrow;
    TimeSpan timer;
    private string timerPrefix = "{0}";
    Action onCollectAction;

    //initial setup when opening the panel
    public void Start() {
        Singleton<LocalizationModel>.instance.SetFont(bannerDescription);
        Singleton<LocalizationModel>.instance.SetFont(collectButtonText);
        Singleton<LocalizationModel>.instance.SetFont(timerText);
        Singleton<LocalizationModel>.instance.SetFont(mysteryChestProgressText);

        // Fills the mystery chest label once here; later changes arrive through the token delegate
        // subscribed below.
        UpdateTokenCount();

        timerPrefix = LocalizationModel.GetLocalizedString("DAILY_REWARD_NEXT_REWARD");
        bannerDescription.text = LocalizationModel.GetLocalizedString("DAILY_REWARD_DESC");
        collectButton.OnClick += CollectButtonHandler;

        // Start of the next calendar day of GHTime.currentTimeUTC; at 22:15:30 the countdown in
        // timer is 01:44:30.
        tomorrow = GHTime.currentTimeUTC.AddDays(1).Date;
        timer = tomorrow - GHTime.currentTimeUTC;

        // Runs before the slot loop so that a missed-day reset has already zeroed the collected
        // count when today's slot is picked.
        resetCollected();

        title.text = LocalizationModel.GetLocalizedString("DAILY_REWARDS");

        Singleton<ChestTokenModel>.instance.chestTokenCountChangedDelegate += UpdateTokenCount;

        //initializing all daily reward slots
        for (int i = 0; i < DailyRewardSlots.Length; i++) {
            DailyRewardSlot cur = DailyRewardSlots[i].GetComponent<DailyRewardSlot>();
            cur.setDailyRewardsPanel(GetComponent<DailyRewardPanelScript>());
            // Slot i gets day number i + 1, and today's index is the collected count modulo
            // NUMBER_OF_DAYS; with 7 days and 9 collected, 9 % 7 = 2 selects day 3, and a full
            // cycle wraps back to day 1.
            cur.LoadInfo(i + 1);
            cur.setDailyRewardsPanel(this);

            //finds the slot corresponding to today and sets keeps visual representation updated using slotborder
            if (i == Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected % Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS) {
                setSelectedSlot(cur);
            }

            //keeps a list of dailyRewardSlot scripts to control their clickable and visual functions
            slots.Add(cur);
        }
    }

    /// <summary>
    /// The stored action is read only in DailyRewardCallback, so it can be set any time before the
    /// server answers.
    /// </summary>
    public void Init(Action onCollectAction = null) {
        this.onCollectAction = onCollectAction;
    }

    public void resetCollected() {
        // A missed day only zeroes the collected count and leaves the button as it was; ERROR
        // changes nothing.
        switch (Singleton<DailyRewardModel>.instance.GetCollected()) {
            //Panel for collecting today's rewards disables visual and clickable functionality
            case DailyRewardState.COLLECTED_TODAY:
                collectButton.enabled = false;
                collectButtonSprite.color = GHTool.getColorWithAlpha(collectButtonSprite.color, 0.5f);
                collectButtonText.color = GHTool.getColorWithAlpha(collectButtonText.color, 0.5f);
                break;
            case DailyRewardState.CAN_COLLECT_TODAY:
                collectButton.enabled = true;
                collectButtonSprite.color = GHTool.getColorWithAlpha(collectButtonSprite.color, 1);
                collectButtonText.color = GHTool.getColorWithAlpha(collectButtonText.color, 1);
                break;
            case DailyRewardState.MISSED_COLLECT_RESET:
                Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected = 0;
                break;
            case DailyRewardState.ERROR:
                break;
        }
    }

    //after panel has been opened, updates slots and related clickable and visual functions
    public void ResetSlotData() {
        foreach (DailyRewardSlot slot in slots) {
            slot.SetPanelStatus();
            
            if (slot.dayNumber == Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected % Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS + 1) {
                setSelectedSlot(slot);
            }
        }
    }

    /// <summary>
    /// Matches the delegate's signature; the passed count is ignored and re-read from
    /// ChestTokenModel.
    /// </summary>
    void UpdateTokenCount(int _notUsed) { UpdateTokenCount(); }

    void UpdateTokenCount() {
        // The second line fills PROGRESS with the current token count and the server-set cost, for
        // example 3 and 10, followed by an inline sprite tag.
        mysteryChestProgressText.text = LocalizationModel.GetLocalizedString("MYSTERY_CHEST") + "\n" + GHTool.Format(LocalizationModel.GetLocalizedString("PROGRESS"), new object[] { Singleton<ChestTokenModel>.instance.numChestTokens, ServerVarsModel.dailyRewardChestTokenCost }) + " <sprite=\"textSprites\" index=28>";
    }

    void Update() {
        timer = tomorrow - GHTime.currentTimeUTC;

        // Once the target time passes, it moves to the next day, the button and slots are re-read
        // from the model, and an expiry alert opens on each rollover while the panel stays open.
        if (timer.Ticks < 0) {
            tomorrow = GHTime.currentTimeUTC.AddDays(1).Date;
            resetCollected();
            ResetSlotData();

            //AlertPanel about how user missed their day
            Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("DAILY_REWARD_EXPIRED"), LocalizationModel.GetLocalizedString("DAILY_REWARD_EXPIRED_TITLE"));
        }

        if (LocalizationModel.currentLanguage == Language.ChineseTrad) {
            timerText.alignment = TMPro.TextAlignmentOptions.Right;
        } else {
            timerText.alignment = TMPro.TextAlignmentOptions.Center;
        }

        // Each unit is padded to two digits inside a color tag, so 1 h 5 m 9 s shows as 01:05:09;
        // days are not shown.
        timerText.text = GHTool.Format(timerPrefix, "<#A5F430FF>" + GHTool.Format("{0:D2}:{1:D2}:{2:D2}", timer.Hours, timer.Minutes, timer.Seconds) + "</color>");
    }

    //immediate feedback to user that button has been pressed
    public void CollectButtonHandler() {
        // A request goes out only when the selected slot is today's and nothing was collected
        // today; any other tap just moves the selection back to today.
        if (selectedSlot.dayNumber == Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected % Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS + 1 && Singleton<DailyRewardModel>.instance.GetCollected() != DailyRewardState.COLLECTED_TODAY) {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);

            screenBlockerId = ScreenBlocker.Add();
            if (selectedSlot.info.type == DailyRewardPrizeType.EQUIPMENT) {
                ServerAPI.CollectDailyReward(Singleton<EquipmentModel>.instance.GetRemoveAbleList(1), DailyRewardCallback, Singleton<EquipmentModel>.instance.GetRemoveAbleList(1));
            } else {
                ServerAPI.CollectDailyReward(DailyRewardCallback);
            }
            } else {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
            foreach (DailyRewardSlot slot in slots) {
                if (slot.dayNumber == Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected % Singleton<DailyRewardModel>.instance.NUMBER_OF_DAYS + 1) {
                    setSelectedSlot(slot);
                }
            }
        }
        // Runs before the server answers, so it shows the state from before the collect; the
        // callback calls it again.
        resetCollected();
    }

    //allows player to view the rewards attached to each slot
    public void setSelectedSlot(DailyRewardSlot slot) {
        // Re-parenting the border under the slot makes it follow that slot's transform.
        selectedSlot = slot;
        slotBorder.transform.position = slot.transform.position;
        slotBorder.transform.SetParent(slot.transform);
    }

    private void DailyRewardCallback(ServerResponse result) {

        // Removed before anything else, so the screen unblocks on every outcome.
        ScreenBlocker.Remove(screenBlockerId);
        if (result.IsSuccess) {
            Singleton<DailyRewardModel>.instance.dailyRewardDateLastCollected = result.GetValueOrEmpty<DateTime>("last_collected");
            Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected = result.GetValueOrDefault<int>("num_days", 0);
            resetCollected();
            ResetSlotData();

            if (result.GetValueOrDefault<bool>("did_collect", false)) {
                // Process rewards
                if (result.GetData().ContainsKey("rewards")) {
                    Singleton<RewardModel>.instance.ProcessRewards(result);
                if(onCollectAction != null) {
                        onCollectAction();
                    }
                }
            } else {
                GHDebug.Log("Could not collect");
            }
        } else if (result.ErrorCode == "Unknown") {

            // Failures are only logged; error codes other than these two do nothing.
            GHDebug.Log("Could not connect to Internet");
        } else if (result.ErrorCode == "404") {


            GHDebug.Log("Server Call not found on Server");
        }
    }

    void OnDestroy() {
        Singleton<ChestTokenModel>.instance.chestTokenCountChangedDelegate -= UpdateTokenCount;
    }
}
