/*
 * Shows one Valentines task reward box and collects its reward. Init sets the task type and which
 * of the collect button, full heart and empty heart are visible. Clicking the button hides it and
 * asks GlobalEventsController to collect. The controller's callback is filtered to this box's
 * event and task. On success it shows the full heart and animates the diamonds; on failure it
 * restores the button so the player can retry.
 */
using UnityEngine;
using TMPro;

public class ValentinesRewardBoxScript : MonoBehaviour
{
    public tk2dSprite emptyHeart;
    public tk2dSprite fullHeart;
    public tk2dUIItem collectButton;
    public TextMeshPro progressText;
    public TextMeshPro rewardText;

    public GlobalEventTaskType taskType;

    private void Awake()
    {
        Singleton<GlobalEventsController>.instance.GlobalEventRewardCollectedDelegate += CollectReward;

        collectButton.OnClick += (() =>
        {
            collectButton.gameObject.SetActive(false);
            Singleton<GlobalEventsController>.instance.GlobalEventCollectReward(GlobalEventType.Valentines, taskType);
        });
    }

    private void OnDestroy()
    {
        Singleton<GlobalEventsController>.instance.GlobalEventRewardCollectedDelegate -= CollectReward;
    }

    private void CollectReward(GlobalEventsRewardCallback callback)
    {
        if (callback.eventType == GlobalEventType.Valentines && taskType == callback.taskType)
        {
            if (callback.isSuccess)
            {
                fullHeart.gameObject.SetActive(true);

                Vector3 collectPos = collectButton.transform.position;
                // The diamond animation starts from the button, with its y made relative to the
                // HUD's world y.
                collectPos.y = collectPos.y - Singleton<HUD>.instance.transform.position.y;
                Singleton<PlayerModel>.instance.AddDiamondsWithAnimation((int)callback.amount, DiamondTransactionType.Server, collectPos);
            }
            else
            {
                collectButton.gameObject.SetActive(true);
            }
        }
    }

    public void Init(bool canCollect, bool collected, double currentProgress, double maxProgress, double rewardAmount, GlobalEventTaskType task)
    {
        // The button shows only for a completed, uncollected task, and the empty heart shows until
        // the task is complete.
        collectButton.gameObject.SetActive(canCollect && !collected);
        fullHeart.gameObject.SetActive(collected);
        emptyHeart.gameObject.SetActive(!canCollect);

        Singleton<LocalizationModel>.instance.SetFont(progressText);
        progressText.text = canCollect ? LocalizationModel.GetLocalizedString("COMPLETE") : currentProgress + "/" + maxProgress;
        rewardText.text = "<sprite=\"textSprites\" index=0> " + GHTool.ShowDoubleInShortString(rewardAmount, true);
        // Overwrites any inspector value; CollectReward matches callbacks against it, so Init must
        // run before a collection can succeed.
        taskType = task;
    }
}
