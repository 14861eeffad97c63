/*
 * Shows the end-of-event results panel for Valentines. Start asks the server for the event's
 * results while a coroutine fills the counter with random eight-digit numbers. The server callback
 * sets serverGotNumber, which makes the coroutine swap in the real global total or an error label.
 * A positive personal contribution reveals the reward goals and turns the button into a collect
 * button. OnCollect claims the reward only in that case and then closes the panel.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class ValentinesEndedPanelScript : PanelScript {
    public TextMeshPro collectedHeartsText;
    public tk2dUIItem collectPrizeButton;
    /// <summary>
    /// Set by the server callback on success and failure alike; RandomNumberText polls it to know
    /// when to stop cycling.
    /// </summary>
    bool serverGotNumber;
    public TextMeshPro betterLuckNextTimeText;
    public TextMeshPro collectButtonText;
    public GameObject goal1, goal2, goal3;
    public TextMeshPro bannerTitle, bannerDesc, heartsCollectedLabelText, reward1, reward2, reward3;

    /// <summary>
    /// Global total from the server, or -1 when the request failed, which RandomNumberText turns
    /// into an error label.
    /// </summary>
    private double globalCount;
    private double selfContribution;

    GlobalEventInfo info;

    void Start() {
        info = Singleton<GlobalEventsModel>.instance.GetGlobalEventInfo(GlobalEventType.Valentines);
        StartCoroutine(RandomNumberText());

        // The button stays hidden until a successful response arrives.
        collectPrizeButton.gameObject.SetActive(false);
        ServerAPI.GetEventResults(info.globalEventTypeServerID, (result) => {
            serverGotNumber = true;
            if (result.IsSuccess) {
                globalCount = result.GetValueOrDefault("global_count", 0.0);
                selfContribution = result.GetValueOrDefault("player_count", 0.0);
                // Any contribution above zero counts as earning a reward. Zero shows the
                // better-luck text, hides the three goals and labels the button OKAY.
                bool hasReward = selfContribution > 0;
                betterLuckNextTimeText.gameObject.SetActive(!hasReward);
                collectPrizeButton.gameObject.SetActive(true);

                goal1.gameObject.SetActive(hasReward);
                goal2.gameObject.SetActive(hasReward);
                goal3.gameObject.SetActive(hasReward);
                collectButtonText.text = hasReward ? LocalizationModel.GetLocalizedString("COLLECT") + "!" : LocalizationModel.GetLocalizedString("OKAY");
            }
            else {
                globalCount = -1;
            }
        },null);
        // Subscribed right away, but the button can only be clicked once the success branch shows
        // it.
        collectPrizeButton.OnClick += OnCollect;

        UpdateLocalization();
    }

    private void UpdateLocalization() {        
        Singleton<LocalizationModel>.instance.SetFont(collectedHeartsText);
        Singleton<LocalizationModel>.instance.SetFont(bannerTitle);
        Singleton<LocalizationModel>.instance.SetFont(bannerDesc);
        Singleton<LocalizationModel>.instance.SetFont(heartsCollectedLabelText);
        Singleton<LocalizationModel>.instance.SetFont(reward1);
        Singleton<LocalizationModel>.instance.SetFont(reward2);
        Singleton<LocalizationModel>.instance.SetFont(reward3);
        Singleton<LocalizationModel>.instance.SetFont(betterLuckNextTimeText);
        Singleton<LocalizationModel>.instance.SetFont(collectButtonText);

        bannerTitle.text = LocalizationModel.GetLocalizedString("EVENT_COMPLETED");
        bannerDesc.text = LocalizationModel.GetLocalizedString("VALENTINES_FULLCOMPLETE");
        // The trailing colon is trimmed, so a localized label ending in ':' is shown without it.
        heartsCollectedLabelText.text = LocalizationModel.GetLocalizedString("VALENTINES_HEARTS_COLLECTED").TrimEnd(':');

        // Each reward line pairs a fixed count with a localized name, and the two equipment
        // rewards are wrapped in rich-text color tags.
        reward3.text = "1" + ' ' + "<color=#F9D224>" + LocalizationModel.GetLocalizedString("LEGENDARY_EQUIPMENT") + "</color>";
        reward2.text = "2" + ' ' + "<color=#5F8EED>" + LocalizationModel.GetLocalizedString("RARE_EQUIPMENT") + "</color>";
        reward1.text = "4" + ' ' + LocalizationModel.GetLocalizedString("SPECIAL_AVATARS");
    }

    private IEnumerator RandomNumberText() {
        while (!serverGotNumber) {
            // Random.Range with ints excludes the upper bound, so values run from 10000000 to
            // 99999998, always eight digits, refreshed every 0.1 s.
            collectedHeartsText.text = Random.Range(10000000, 99999999) + "<sprite=\"textSprites\" index=26>";
            yield return new WaitForSeconds(0.1f);
        }

        // Runs within 0.1 s of the response. A value of -1 selects the error header; otherwise the
        // total is printed followed by the same sprite tag.
        collectedHeartsText.text = globalCount == -1 ? LocalizationModel.GetLocalizedString("ERROR_HEADER") : globalCount + "<sprite=\"textSprites\" index=26>";
    }

    private void OnCollect() {
        if (selfContribution > 0) {
            Singleton<GlobalEventsModel>.instance.ClaimReward(GlobalEventType.Valentines);
        }
        DestroyPanel();
    }
}
