/*
 * Drives the Valentine's event button and keeps its notification badge in step with whether
 * uncollected Valentines tasks remain. It listens for new-day and reward-collected events from the
 * global events controller and for its own clicks. Start subscribes the three handlers and
 * OnDestroy removes the same three, so the singletons hold no reference after the button is
 * destroyed. A click picks a panel by comparing the current UTC time against the event's end and
 * last-claim dates. A new day plays a heart burst and an icon pulse together.
 */
using System.Collections;
using UnityEngine;

public class ValentinesButtonScript : MonoBehaviour {

    public tk2dUIItem valentinesButton;
    public GameObject valentinesButtonNotification;
    public tk2dSprite valentinesButtonIcon;
    public ParticleSystem heartExplosionPS;

    private void Start() {
        Singleton<GlobalEventsController>.instance.GlobalEventNewDayDelegate += GlobalEventNewDayHandler;
        Singleton<GlobalEventsController>.instance.GlobalEventRewardCollectedDelegate += GlobalEventRewardCollectedHandler;
        valentinesButton.OnClick += ValentinesButtonClickHandler;
    }

    private void OnDestroy() {
        Singleton<GlobalEventsController>.instance.GlobalEventNewDayDelegate -= GlobalEventNewDayHandler;
        Singleton<GlobalEventsController>.instance.GlobalEventRewardCollectedDelegate -= GlobalEventRewardCollectedHandler;
        valentinesButton.OnClick -= ValentinesButtonClickHandler;
    }

    private void GlobalEventNewDayHandler() {
        // Hidden buttons skip both the animation and the badge update, since Unity cannot start
        // coroutines on an inactive object.
        if (valentinesButton.gameObject.activeInHierarchy) {
            PlayValentinesNewDayAnimation();
            valentinesButtonNotification.gameObject.SetActive(Singleton<GlobalEventsModel>.instance.HasUncollectedTasks(GlobalEventType.Valentines));
        }
    }

    private void GlobalEventRewardCollectedHandler(GlobalEventsRewardCallback rewardCallback) {
        // Only a Valentines collection that leaves no tasks uncollected clears the badge. Rewards
        // from other events leave it alone, and this handler never turns it on.
        if (rewardCallback.eventType == GlobalEventType.Valentines && !Singleton<GlobalEventsModel>.instance.HasUncollectedTasks(GlobalEventType.Valentines)) {
            valentinesButtonNotification.gameObject.SetActive(false);
        }
    }

    private void ValentinesButtonClickHandler() {
        GlobalEventInfo globalEventInfo = Singleton<GlobalEventsModel>.instance.GetGlobalEventInfo(GlobalEventType.Valentines);

        // There are three time windows. Up to and including endDate opens the event panel. After
        // endDate through lastClaimDate opens the end panel. Anything later shows an alert.
        if (GHTime.currentTimeUTC <= globalEventInfo.endDate) {
            Singleton<PanelModel>.instance.CreateValentinesPanel();
        }
        else if (GHTime.currentTimeUTC > globalEventInfo.endDate && GHTime.currentTimeUTC <= globalEventInfo.lastClaimDate) {
            Singleton<PanelModel>.instance.CreateValentinesEndPanel();
        }
        else {
            Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR_HEADER"), "The Valentine's event has fully been concluded! Look forward to the next event!");
        }
    }

    /// <summary>
    /// Both coroutines start in the same frame and run side by side, each lasting about three
    /// seconds.
    /// </summary>
    public void PlayValentinesNewDayAnimation() {
        StartCoroutine(PlayHeartExplosionPSMultipleTimes());
        StartCoroutine(PulsateValentinesIcon());
    }

    private IEnumerator PulsateValentinesIcon() {
        WaitForSeconds waitTime = new WaitForSeconds(0.5f);
        int numberOfTimes = 3;
        // Each pass grows the icon to 1.3 over 0.5 s and shrinks it back over 0.5 s, so three
        // passes take 3 s. The waits match the tween time, so each tween finishes before the next
        // starts.
        for (int i = 1; i <= numberOfTimes; i++) {
            GHTool.ScaleTo(valentinesButtonIcon.gameObject, new Vector3(1.3f, 1.3f, 1f), time: 0.5f, delay: 0, easeType: LeanTweenType.linear);
            yield return waitTime;
            GHTool.ScaleTo(valentinesButtonIcon.gameObject, new Vector3(1f, 1f, 1f), time: 0.5f, delay: 0, easeType: LeanTweenType.linear);
            yield return waitTime;
        }
    }

    private IEnumerator PlayHeartExplosionPSMultipleTimes() {
        WaitForSeconds waitTime = new WaitForSeconds(1f);
        int numberOfTimes = 3;
        // Plays the particle system three times, one second apart.
        for (int i = 1; i <= numberOfTimes; i++) {
            heartExplosionPS.Play();
            yield return waitTime;
        }
    }
}
