/*
 * Plays queued reward effects in batches. Callers queue RewardAnimationInfo items with
 * AddRewardAnimation, then DoAnimation activates the object and runs StartRewardAnimation. That
 * coroutine spawns one RewardPS per reward in the batch at fixed layout offsets. It waits until
 * each one reports through RewardPSEndedHandler that it has ended, then moves to the next batch.
 * When the queue is empty it raises animationEndedDelegate, fades the looping background sound and
 * destroys itself. A click on the dark screen is passed on to each live RewardPS in turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiAnimationScreen : BaseAnimation {
    public tk2dUIItem darkScreen;
    public System.Action darkScreenClickedDelegate;
    public GameObject rewardPSPrefab;
    private AudioSource bgSound;

    private RewardScreenScript rewardScreenScript;

    private Queue<RewardAnimationInfo> rewardsToDisplay = new Queue<RewardAnimationInfo>();
    /// <summary>
    /// -1 means no batch size was given; DoAnimation then falls back to the maximum.
    /// </summary>
    private int numberOfRewardsPerScreen = -1;
    private List<RewardPS> rewardPSSlots = new List<RewardPS>();

    /// <summary>
    /// Counts RewardPS completions in the current batch. When it reaches the slot count,
    /// doNextAnimation releases the coroutine.
    /// </summary>
    private int numAnimationsEnded;
    private bool doNextAnimation;
    public bool isPlaying;

    public static readonly int MAX_NUMBER_OF_REWARDS_PER_SCREEN = 5;
    private List<RewardAnimationInfo> rewardAnimationInfoList;
    void Start() {
        // The click goes through darkScreenClickedDelegate, so other code can add listeners next
        // to the one registered below.
        this.darkScreen.OnClick += () => {
            if (this.darkScreenClickedDelegate != null) {
                this.darkScreenClickedDelegate();
            }
        };

        this.darkScreenClickedDelegate += () => {
            StartCoroutine(this.DarkScreenClickedHandler());
        };
        this.numAnimationsEnded = 0;
        this.doNextAnimation = false;
    }

    /// <summary>
    /// Adds the reward animation.
    /// </summary>
    /// <param name="rewardAnimationType"> type of reward.</param>
    /// <param name="name">Prefix name.  Eg:Chests {name} RuneSlot.</param>
    /// <param name="imageName">Sprite name.</param>
    public void AddRewardAnimation(RewardAnimationType rewardAnimationType, string name = null, string imageName = null, System.Action psEndedAction = null, int rewardValue = 2, System.Action entireAnimationEndedAction = null) {
        this.AddRewardAnimation(new RewardAnimationInfo(rewardAnimationType, name, imageName, psEndedAction, rewardValue), entireAnimationEndedAction);
    }

    public void AddRewardAnimation(RewardAnimationInfo rewardAnimationInfo, System.Action entireAnimationEndedAction = null) {
        if (rewardAnimationInfo == null) {
            GHDebug.LogError("RewardAnimationInfo is null");
            return;
        }

        List<RewardAnimationInfo> list = new List<RewardAnimationInfo>();
        list.Add(rewardAnimationInfo);
        
        AddRewardAnimation(list, entireAnimationEndedAction);
    }
    
    /// <summary>
    /// Each call replaces the batch size for the whole queue and adds its end action. Actions from
    /// several calls therefore all run once, when everything has finished.
    /// </summary>
    public void AddRewardAnimation(List<RewardAnimationInfo> rewardAnimationInfoList, System.Action entireAnimationEndedAction = null, int numberOfRewardsPerScreen = 5) {
        if (rewardAnimationInfoList == null) {
            GHDebug.LogError("RewardAnimationInfoList is null");
            return;
        }

        if (rewardAnimationInfoList.Count == 0) {
            GHDebug.LogError("RewardAnimationInfoList is empty");
            return;
        }

        if (numberOfRewardsPerScreen < 1 || numberOfRewardsPerScreen > MAX_NUMBER_OF_REWARDS_PER_SCREEN) {
            GHDebug.LogError("numberOfRewardsPerScreen must be in between 1 and " + MAX_NUMBER_OF_REWARDS_PER_SCREEN + " inclusive, numberOfRewardsPerScreen was " + numberOfRewardsPerScreen);
            return;
        }

        this.numberOfRewardsPerScreen = numberOfRewardsPerScreen;
        for (int i = 0; i < rewardAnimationInfoList.Count; i++) {
            // Null entries and RewardAnimationType.None are skipped without a log, so the queue
            // can end up shorter than the list.
            if (rewardAnimationInfoList[i] != null && rewardAnimationInfoList[i].rewardAnimationType != RewardAnimationType.None) {
                rewardsToDisplay.Enqueue(rewardAnimationInfoList[i]);
            }
        }

        if (entireAnimationEndedAction != null) {
            this.animationEndedDelegate += entireAnimationEndedAction;
        }
    }

    public override void DoAnimation() {
        if (numberOfRewardsPerScreen == -1) {
            numberOfRewardsPerScreen = MAX_NUMBER_OF_REWARDS_PER_SCREEN;
        }
        
        gameObject.SetActive(true);
        // If nothing was queued, the loop is skipped: the end actions fire at once and the object
        // is destroyed.
        StartCoroutine(StartRewardAnimation());
    }

    protected IEnumerator StartRewardAnimation() {
        WaitForSeconds waitTime = new WaitForSeconds(0.1F);

        // Special sounds are soloed for the whole run; the matching UnSoloSpecialFade runs only
        // after the last batch.
        Singleton<AudioController>.instance.SoloSpecialMixer();
        this.bgSound = Singleton<AudioController>.instance.PlaySound(SoundEnum.RewardSoundBG, AudioGroupEnum.Special, 1f);
        this.bgSound.pitch = 0.87f;
        this.bgSound.loop = true;
        Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.Special, 1f);
        while (rewardsToDisplay.Count > 0) {
            // The batch size is the smaller of what remains and the per-screen limit. For example,
            // 7 rewards at 5 per screen play as a batch of 5, then a batch of 2.
            this.AddRewardPSGameObjects(Mathf.Min(rewardsToDisplay.Count, numberOfRewardsPerScreen));
            for (int i = 0; i < rewardPSSlots.Count; i++) {
                rewardPSSlots[i].gameObject.SetActive(true);
                rewardPSSlots[i].RewardPSEndedDelegate += this.RewardPSEndedHandler;
                // Each slot takes the next reward in queue order, with a 0.1 second stagger
                // between slots.
                rewardPSSlots[i].DoRewardPSAnimation(rewardsToDisplay.Dequeue());
                yield return waitTime;
            }

            // Polls every 0.1 seconds until RewardPSEndedHandler has torn down the batch.
            while (!doNextAnimation) {
                yield return waitTime;
            }
            doNextAnimation = false;
        }

        if (animationEndedDelegate != null) {
            animationEndedDelegate();
        }
        Singleton<AudioController>.instance.FadeOutSound(bgSound, 0.65f, true);
        Singleton<AudioController>.instance.PlaySound(SoundEnum.Upgrade, AudioGroupEnum.Special, 1f);
        Singleton<AudioController>.instance.UnSoloSpecialFade();
        
        Destroy(gameObject);
    }

    protected void RewardPSEndedHandler() {
        this.numAnimationsEnded++;
        // Only when every slot in the batch has ended are the slots unsubscribed, destroyed and
        // the list cleared. The next batch therefore starts from an empty list.
        if (numAnimationsEnded == rewardPSSlots.Count) {
            numAnimationsEnded = 0;
            for (int i = 0; i < rewardPSSlots.Count; i++) {
                rewardPSSlots[i].RewardPSEndedDelegate -= this.RewardPSEndedHandler;
                Destroy(rewardPSSlots[i].gameObject);
            }
            rewardPSSlots.Clear();
            this.doNextAnimation = true;
        }
    }

    protected IEnumerator DarkScreenClickedHandler() {
        WaitForSeconds waitTime = new WaitForSeconds(0.1F);

        // go through each RewardPSHandler and click them
        for (int i = 0; i < rewardPSSlots.Count; i++) {
            // Reads the live list, so if the batch is cleared partway through, the loop stops
            // early.
            RewardPS rewardPS = rewardPSSlots[i].GetComponent<RewardPS>();
            rewardPS.DarkScreenClickedHandler();
            yield return waitTime;
        }
    }

    protected void AddRewardPSGameObjects(int count) {
        // Rejects sizes outside the range 1 to the maximum and leaves the slot list unchanged.
        if (count <= 0) {
            GHDebug.LogError("Did not add any rewards to animation");
            return;
        }
        if (count > MAX_NUMBER_OF_REWARDS_PER_SCREEN) {
            GHDebug.LogError("Can only animate at most " + MAX_NUMBER_OF_REWARDS_PER_SCREEN + " new items at a time");
            return;
        }
            
        // Offsets are added to the prefab's own local position. One reward sits 4 units up, two
        // sit side by side, three form a triangle and four form a square.
        if (count == 1) {
            MoveGOLocalPosition(this.AddRewardPSToScene(), 0, 4);
        }
        else if (count == 2) {
            MoveGOLocalPosition(this.AddRewardPSToScene(), -2.75F, 0);
            MoveGOLocalPosition(this.AddRewardPSToScene(), 2.75F, 0);
        }
        else if (count == 3) {
            MoveGOLocalPosition(this.AddRewardPSToScene(), 0, 3);
            MoveGOLocalPosition(this.AddRewardPSToScene(), -2.75F, -3);
            MoveGOLocalPosition(this.AddRewardPSToScene(), 2.75F, -3);
        }
        else if (count == 4) {
            MoveGOLocalPosition(this.AddRewardPSToScene(), 2.75F, -3);
            MoveGOLocalPosition(this.AddRewardPSToScene(), -2.75F, -3);
            MoveGOLocalPosition(this.AddRewardPSToScene(), 2.75F, 3);
            MoveGOLocalPosition(this.AddRewardPSToScene(), -2.75F, 3);
        }
        else if (count == 5) {
            float hudCameraAspect = Singleton<HUD>.instance.HUDCamera.aspect;
            // The vertical spacing shrinks as the aspect grows. Aspect 0.75 gives 4.5, the same as
            // the fallback for a zero aspect, and 0.5625 gives 6.
            float yDiff = hudCameraAspect != 0 ? 3.375f / hudCameraAspect : 4.5f;
            MoveGOLocalPosition(this.AddRewardPSToScene(), 2.75F, -yDiff);
            MoveGOLocalPosition(this.AddRewardPSToScene(), -2.75F, -yDiff);
            // The third of the five sits in the centre, between the two rows.
            MoveGOLocalPosition(this.AddRewardPSToScene(), 0, 0);
            MoveGOLocalPosition(this.AddRewardPSToScene(), 2.75F, yDiff);
            MoveGOLocalPosition(this.AddRewardPSToScene(), -2.75F, yDiff);
        }
        
            
    }

    protected GameObject AddRewardPSToScene() {
        GameObject rewardPSGO = Instantiate(this.rewardPSPrefab);
        // Passing false keeps the prefab's local position, which MoveGOLocalPosition then offsets.
        rewardPSGO.transform.SetParent(transform, false);
        rewardPSSlots.Add(rewardPSGO.GetComponent<RewardPS>());

        return rewardPSGO;
    }

    protected void MoveGOLocalPosition(GameObject GO, float x, float y) {
        GO.transform.localPosition = new Vector3(GO.transform.localPosition.x + x, GO.transform.localPosition.y + y, GO.transform.localPosition.z);
    }
}
