/*
 * Runs the Valentines event panel. It shows a shared progress bar toward three global goals, the
 * player's own hearts, a countdown to the next day and three task reward boxes. Start fills the
 * labels and box states from GlobalEventsModel, subscribes to GlobalEventsController callbacks and
 * starts a coroutine that requests fresh contribution totals. That coroutine animates an updating
 * text until UpdateContribution stores the totals and sets canBreak. It then colours the goal
 * bars, marks reached goals and tweens the bar. A successful reward collection adds one to the
 * stored totals, and OnDestroy removes both subscriptions.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Collections.Generic;

public class ValentinesPanelScript : PanelScript
{
    [Header("Goal Bars")]

    public TextMeshPro headerText;
    public TextMeshPro reward1Text;
    public TextMeshPro reward2Text;
    public TextMeshPro reward3Text;
    public GameObject progressBar;
    public TextMeshPro collectedAmountText;
    public TextMeshPro goal1Label;
    public TextMeshPro goal2Label;
    public TextMeshPro goal3Label;
    public TextMeshPro goal1Text;
    public TextMeshPro goal2Text;
    public TextMeshPro goal3Text;
    public GameObject goalHeart;
    public tk2dSprite goalBar1;
    public tk2dSprite goalBar2;
    public TextMeshPro dailyQuestText;
    public List<GameObject> goal3Icons;
    public List<GameObject> goal2Icons;
    public List<GameObject> goal1Icons;

    [Header("Reward Boxes")]
    public TextMeshPro heartTaskText;
    public TextMeshPro timeLeftText;
    public TextMeshPro heartsCollectedText;
    public TextMeshPro daysLeftText;
    public ValentinesRewardBoxScript[] rewardBoxes;

    /// <summary>
    /// Indices into rewardBoxes, so the inspector order of the array must match: clan message at 0,
    /// Chesterson defeated at 1, clan crate at 2.
    /// </summary>
    private int CHESTERSON_DEFEATED_BOX = 1;
    private int CLAN_CRATE_RECEIVED_BOX = 2;
    private int CLAN_MESSAGE_REWARD_BOX = 0;
    /// <summary>
    /// UpdateContribution sets this to end the waiting loop in StartUpdatingHeartsAnim;
    /// updateSuccess then picks which result branch runs.
    /// </summary>
    private bool canBreak;
    private bool updateSuccess;
    /// <summary>
    /// Totals from the last contribution callback. globalAmount may later be capped at goal 3, and
    /// RewardCollected adds to both totals.
    /// </summary>
    private double globalAmount;
    private double selfAmount;

    void Start()
    {
        UpdateLocalization();
        // Placeholder until the first UpdateTimer call 0.8 s later; after that the timer refreshes
        // every 0.8 s.
        timeLeftText.text = LocalizationModel.GetLocalizedString("TIME_LEFT_VALUE").Replace("{0}", "00:00:00");
        InvokeRepeating("UpdateTimer", 0.8f, 0.8f);

        Singleton<GlobalEventsController>.instance.GlobalEventContributionDelegate += UpdateContribution;
        Singleton<GlobalEventsController>.instance.GlobalEventRewardCollectedDelegate += RewardCollected;

        StartCoroutine(StartUpdatingHeartsAnim());

        // Fills both count texts from the stored totals, which are zero until UpdateContribution
        // runs.
        UpdateText();

        // Each goal is printed in short form followed by an inline text sprite; the coroutine
        // swaps in a completed label once that goal is reached.
        goal1Text.text = GHTool.ShowDoubleInShortString(ServerVarsModel.ValentineGoal1, true) + "<sprite=\"textSprites\" index=26>";
        goal2Text.text = GHTool.ShowDoubleInShortString(ServerVarsModel.ValentineGoal2, true) + "<sprite=\"textSprites\" index=26>";
        goal3Text.text = GHTool.ShowDoubleInShortString(ServerVarsModel.ValentineGoal3, true) + "<sprite=\"textSprites\" index=26>";

        goal1Label.text = LocalizationModel.GetLocalizedString("GOAL_1");
        goal2Label.text = LocalizationModel.GetLocalizedString("GOAL_2");
        goal3Label.text = LocalizationModel.GetLocalizedString("GOAL_3");
        dailyQuestText.text = LocalizationModel.GetLocalizedString("DAILY_QUEST");

        GlobalEventTaskInfo clanMessageInfo = Singleton<GlobalEventsModel>.instance.GetGlobalEventTaskInfo(GlobalEventType.Valentines, GlobalEventTaskType.SpecificClanMessage);
        GlobalEventTaskInfo chestersonDefeatedInfo = Singleton<GlobalEventsModel>.instance.GetGlobalEventTaskInfo(GlobalEventType.Valentines, GlobalEventTaskType.ChestersonDefeated);
        GlobalEventTaskInfo crateInfo = Singleton<GlobalEventsModel>.instance.GetGlobalEventTaskInfo(GlobalEventType.Valentines, GlobalEventTaskType.ClanCratesSentReceived);

        double clanMessageCurrent = Singleton<GlobalEventsModel>.instance.GetGlobalEventProgress(GlobalEventType.Valentines, GlobalEventTaskType.SpecificClanMessage);
        double clanMessageMax = Singleton<GlobalEventsModel>.instance.GetGlobalEventRequirement(GlobalEventType.Valentines, GlobalEventTaskType.SpecificClanMessage);
        bool clanMessageCollected = Singleton<GlobalEventsModel>.instance.GetGlobalEventTaskCollected(GlobalEventType.Valentines, GlobalEventTaskType.SpecificClanMessage);
        // A task can be collected once its progress reaches the requirement; the box picks its
        // button and heart from this flag and the collected flag.
        rewardBoxes[CLAN_MESSAGE_REWARD_BOX].Init(clanMessageCurrent >= clanMessageMax, 
            clanMessageCollected, 
            clanMessageCurrent, 
            clanMessageMax, 
            clanMessageInfo.rewardAmount, 
            GlobalEventTaskType.SpecificClanMessage);

        double chestersonDefeatedCurrent = Singleton<GlobalEventsModel>.instance.GetGlobalEventProgress(GlobalEventType.Valentines, GlobalEventTaskType.ChestersonDefeated);
        double chestersonDefeatedMax = Singleton<GlobalEventsModel>.instance.GetGlobalEventRequirement(GlobalEventType.Valentines, GlobalEventTaskType.ChestersonDefeated);
        bool chestersonDefeatedCollected = Singleton<GlobalEventsModel>.instance.GetGlobalEventTaskCollected(GlobalEventType.Valentines, GlobalEventTaskType.ChestersonDefeated);
        rewardBoxes[CHESTERSON_DEFEATED_BOX].Init(chestersonDefeatedCurrent >= chestersonDefeatedMax,
            chestersonDefeatedCollected,
            chestersonDefeatedCurrent,
            chestersonDefeatedMax,
            chestersonDefeatedInfo.rewardAmount,
            GlobalEventTaskType.ChestersonDefeated);

        double crateCurrent = Singleton<GlobalEventsModel>.instance.GetGlobalEventProgress(GlobalEventType.Valentines, GlobalEventTaskType.ClanCratesSentReceived);
        double crateMax = Singleton<GlobalEventsModel>.instance.GetGlobalEventRequirement(GlobalEventType.Valentines, GlobalEventTaskType.ClanCratesSentReceived);
        bool crateCollected = Singleton<GlobalEventsModel>.instance.GetGlobalEventTaskCollected(GlobalEventType.Valentines, GlobalEventTaskType.ClanCratesSentReceived);
        rewardBoxes[CLAN_CRATE_RECEIVED_BOX].Init(crateCurrent >= crateMax,
            crateCollected,
            crateCurrent,
            crateMax,
            crateInfo.rewardAmount,
            GlobalEventTaskType.ClanCratesSentReceived);

        

        // With less than a day left, the full remaining time is shown instead of a day count. Days
        // truncates, so 1 day 23 hours shows as 1 day.
        System.TimeSpan remainingTime = Singleton<GlobalEventsModel>.instance.GetTimeTilEventEnds(GlobalEventType.Valentines);
        int days = remainingTime.Days;
        if (days > 0)
        {
            daysLeftText.text = days + " " + LocalizationModel.GetLocalizedString("DAYS") + " " + LocalizationModel.GetLocalizedString("VALENTINES_REMAINING");
        }
        else
        {
            daysLeftText.text = LocalizationModel.GetLocalizedString("TIME_LEFT_VALUE").Replace("{0}", GHTool.ShowTimeSpan(remainingTime));
        }

        // The reward counts are fixed in code; only the item names are localised.
        reward3Text.text = "1 <color=#F9D224>" + LocalizationModel.GetLocalizedString("LEGENDARY_EQUIPMENT") + "</color>";
        reward2Text.text = "2 <color=#5F8EED>" + LocalizationModel.GetLocalizedString("RARE_EQUIPMENT") + "</color>";

        reward1Text.text = "4" + " " + LocalizationModel.GetLocalizedString("SPECIAL_AVATARS");

        // {0} and {1} in the localised sentence become an opening and a closing colour tag, so the
        // part between them is highlighted.
        heartTaskText.text = LocalizationModel.GetLocalizedString("VALENTINES_MAINPANEL_TASK1_DESC")
            .Replace("{0}", "<color=#E06868>")
            .Replace("{1}", "</color>");
        headerText.text = LocalizationModel.GetLocalizedString("VALENTINES_MAINPANEL_DESC")
            .Replace("{0}", "<color=#E06868>")
            .Replace("{1}", "</color>");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Unsubscribing stops the singleton's callbacks from reaching a destroyed panel.
        Singleton<GlobalEventsController>.instance.GlobalEventContributionDelegate -= UpdateContribution;
        Singleton<GlobalEventsController>.instance.GlobalEventRewardCollectedDelegate -= RewardCollected;
    }

    private void UpdateLocalization()
    {
        Singleton<LocalizationModel>.instance.SetFont(goal1Label);
        Singleton<LocalizationModel>.instance.SetFont(goal2Label);
        Singleton<LocalizationModel>.instance.SetFont(goal3Label);
        Singleton<LocalizationModel>.instance.SetFont(dailyQuestText);
        Singleton<LocalizationModel>.instance.SetFont(headerText);
        Singleton<LocalizationModel>.instance.SetFont(reward1Text);
        Singleton<LocalizationModel>.instance.SetFont(reward2Text);
        Singleton<LocalizationModel>.instance.SetFont(reward3Text);
        Singleton<LocalizationModel>.instance.SetFont(collectedAmountText);
        Singleton<LocalizationModel>.instance.SetFont(goal1Text);
        Singleton<LocalizationModel>.instance.SetFont(goal2Text);
        Singleton<LocalizationModel>.instance.SetFont(goal3Text);
        Singleton<LocalizationModel>.instance.SetFont(heartTaskText);
        Singleton<LocalizationModel>.instance.SetFont(timeLeftText);
        Singleton<LocalizationModel>.instance.SetFont(heartsCollectedText);
        Singleton<LocalizationModel>.instance.SetFont(daysLeftText);
    }

    private IEnumerator StartUpdatingHeartsAnim()
    {
        // Resets the bar to its empty size; 50 on y is the baseline that the goal percentage is
        // later added to.
        progressBar.transform.localScale = new Vector3(25, 50f, 1f);
        collectedAmountText.text = "Updating";
        Singleton<GlobalEventsModel>.instance.UpdateCurrentContributions(GlobalEventType.Valentines);

        // Appends a dot every 0.25 s and, once three are shown, resets to the localised UPDATING
        // text, so the dots cycle. The loop keeps running until a contribution callback arrives.
        while(!canBreak)
        {
            collectedAmountText.text += ".";
            yield return new WaitForSeconds(0.25f);

            if(collectedAmountText.text.Contains("..."))
            {
                collectedAmountText.text = LocalizationModel.GetLocalizedString("UPDATING");
            }
        }

        if(updateSuccess)
        {
            // Shows the uncapped total before the cap below is applied.
            UpdateText();

            // Caps the stored total at goal 3 and shows the goal heart. The capped value stays in
            // globalAmount, so RewardCollected counts on from it.
            if (globalAmount >= ServerVarsModel.ValentineGoal3)
            {
                globalAmount = ServerVarsModel.ValentineGoal3;
                goalHeart.gameObject.SetActive(true);
            }

            // Each flag is true while the global total is still below that goal; it drives that
            // goal's bar colour, its text and its icons.
            bool goal3NotComplete = globalAmount < ServerVarsModel.ValentineGoal3;
            bool goal2NotComplete = globalAmount < ServerVarsModel.ValentineGoal2;
            bool goal1NotComplete = globalAmount < ServerVarsModel.ValentineGoal1;

            Color greyColor = new Color(86f / 255f, 86f / 255f, 86f / 255f);
            Color pinkColor = new Color(252f / 255f, 149f / 255f, 149f / 255f);
            // goalBar2 turns pink once goal 2 is reached, and goalBar1 once goal 1 is reached; no
            // bar colour depends on goal 3.
            goalBar2.color = goal2NotComplete ? greyColor : pinkColor;
            goalBar1.color = goal1NotComplete ? greyColor : pinkColor;

            string completeString = "<color=#66ff66>" + LocalizationModel.GetLocalizedString("COMPLETED") + "!</color>";
            reward3Text.text = "1 <color=#F9D224>" + LocalizationModel.GetLocalizedString("LEGENDARY_EQUIPMENT") + "</color>";
            reward2Text.text = "2 <color=#5F8EED>" + LocalizationModel.GetLocalizedString("RARE_EQUIPMENT") + "</color>";
            reward1Text.text = "4" + " " + LocalizationModel.GetLocalizedString("SPECIAL_AVATARS");

            goal1Text.text = goal1NotComplete ? GHTool.ShowDoubleInShortString(ServerVarsModel.ValentineGoal1, true) + "<sprite=\"textSprites\" index=26>"
                : completeString;
            goal2Text.text = goal2NotComplete ? GHTool.ShowDoubleInShortString(ServerVarsModel.ValentineGoal2, true) + "<sprite=\"textSprites\" index=26>"
                : completeString;
            goal3Text.text = goal3NotComplete ? GHTool.ShowDoubleInShortString(ServerVarsModel.ValentineGoal3, true) + "<sprite=\"textSprites\" index=26>"
                : completeString;

            for (int i = 0; i < goal3Icons.Count; i ++)
            {
                goal3Icons[i].SetActive(!goal3NotComplete);
            }

            for (int i = 0; i < goal2Icons.Count; i++)
            {
                goal2Icons[i].SetActive(!goal2NotComplete);
            }

            for (int i = 0; i < goal1Icons.Count; i++)
            {
                goal1Icons[i].SetActive(!goal1NotComplete);
            }

            // Maps the total onto a piecewise scale: 0–45 up to goal 1, 45–135 from goal 1 to goal
            // 2, and 140–205 above goal 2. With goals of 1000, 5000 and 10000, a total of 3000
            // gives 45 + 90 * 2000/4000 = 90. A total exactly at goal 2 gives 135, while one just
            // above it starts at 140.
            float goalPercentage = (float)(45 * (globalAmount / ServerVarsModel.ValentineGoal1));
            if(globalAmount > ServerVarsModel.ValentineGoal2)
            {
                goalPercentage = (float)(140 + 65 * ((globalAmount - ServerVarsModel.ValentineGoal2) / (ServerVarsModel.ValentineGoal3 - ServerVarsModel.ValentineGoal2)));
            }
            else if(globalAmount >= ServerVarsModel.ValentineGoal1)
            {
                goalPercentage = (float) (45 + 90 * ((globalAmount - ServerVarsModel.ValentineGoal1) / (ServerVarsModel.ValentineGoal2 - ServerVarsModel.ValentineGoal1)));
            }

            // Adds the 50 baseline and clamps to 50–250, so the 3000 example tweens the bar's y
            // scale to 140 over 0.55 s.
            float scaleToValue = 50f + goalPercentage;
            scaleToValue = Mathf.Clamp(scaleToValue, 50, 250);

            LeanTween.scale(progressBar, new Vector3(25f, scaleToValue, 1f), 0.55f).setEase(LeanTweenType.easeInOutCubic);
        }
        else
        {
            // On failure the bar stays at its empty size and the count text shows the error
            // header.
            collectedAmountText.text = LocalizationModel.GetLocalizedString("ERROR_HEADER");
        }
    }

    /// <summary>
    /// Handles the controller's contribution callback: it stores the result and releases the
    /// waiting coroutine, which applies the result at its next check.
    /// </summary>
    private void UpdateContribution(bool success, double globalContributionAmount, double selfContributionAmount)
    {
        updateSuccess = success;
        canBreak = true;
        globalAmount = globalContributionAmount;
        selfAmount = selfContributionAmount;
    }

    /// <summary>
    /// Any successful reward collection adds one to both totals and refreshes the text; the
    /// callback's amount and task are not read here.
    /// </summary>
    private void RewardCollected(GlobalEventsRewardCallback rewardCallback)
    {
        if (rewardCallback.isSuccess)
        {
            globalAmount++;
            selfAmount++;

            UpdateText();
        }
    }

    private void UpdateText()
    {
        // The global total is printed as the raw number, while the player's own total uses the
        // short format.
        collectedAmountText.text = globalAmount + "<sprite=\"textSprites\" index=26>";
        heartsCollectedText.text = LocalizationModel.GetLocalizedString("VALENTINES_HEARTS_COLLECTED") + " " + GHTool.ShowDoubleInShortString(selfAmount, true) + "<sprite=\"textSprites\" index=26>";
    }

    private void UpdateTimer()
    {
        // Counts down to the model's next-day time; once that time has passed, the localised
        // UPDATING text is shown in place of a time.
        System.TimeSpan remainingTime = Singleton<GlobalEventsModel>.instance.timeTilNextDay - GHTime.currentTimeUTC;

        if(remainingTime > System.TimeSpan.Zero)
        {
            timeLeftText.text = LocalizationModel.GetLocalizedString("TIME_LEFT_VALUE").Replace("{0}",GHTool.ShowTimeSpan(remainingTime));
        }else
        {
            timeLeftText.text = LocalizationModel.GetLocalizedString("TIME_LEFT_VALUE").Replace("{0}", LocalizationModel.GetLocalizedString("UPDATING"));
        }
    }
}
