/*
 * Runs one fairy that bobs and flies back and forth between two side points. A tap or a close
 * swipe makes it drop a chest, which falls to the ground, opens and grants a reward.
 * InitAndFlyInFairy subscribes to ad and click events, picks a reward or waits for one, then
 * starts the fly-in; the completion callback of each movement leg calls FlyInFairy again, which
 * forms the hover loop. DropChest ends the loop by changing fairyState, plays the exit, and
 * applies the reward when the chest lands, sometimes through a watch-video panel. Update destroys
 * the object once the state reaches FlownAway, unless the global FairyController.isVideo flag is
 * set.
 */
using System;
using System.Collections;
using UnityEngine;

public class FairyScript : MonoBehaviour
{
    public FairyLWFSprite fairyLWFSprite;
    public tk2dUIItem fairyButton;
    public tk2dSprite skillIconSprite;
    public ChestLWFSprite chestLWFSprite;
    public GameObject chestGlowPS;

    /// <summary>
    /// Seconds per hover leg from one side point to the other. DUR2 is subtracted so the turn
    /// animation is queued at 6.0 - 1.7 = 4.3 s, leaving 1.7 s of turning before arrival.
    /// </summary>
    private float DUR = 6.0f;
    private float DUR2 = 1.7f;

    //these positions are at the outside left - right
    private Vector3 LEFT_POS = new Vector3(4.5f, 5f, -5f);
    /// <summary>
    /// Both points get the same random y offset in Awake and the transform's z in
    /// InitAndFlyInFairy. They are the two ends of every hover leg, and the first approach goes 1.5
    /// units beyond one of them.
    /// </summary>
    private Vector3 RIGHT_POS = new Vector3(-4.5f, 5f, -5f);

    /// <summary>
    /// Cached local position of the sprite child. Only its y is rewritten each frame, so x and z
    /// keep the values read in Start.
    /// </summary>
    private Vector3 fairySpritePos = new Vector3();

    /// <summary>
    /// Parameters for the sphere cast in FairyClickHandler: a radius of 0.4 swept 1 unit along +z
    /// to find other fairies stacked on this one.
    /// </summary>
    private float SPHERE_CAST_MAX_DISTANCE = 1f;
    private float SPHERE_CAST_RADIUS = 0.4f;
    private Vector3 SPHERE_CAST_DIRECTION = new Vector3(0, 0, 1);

    /// <summary>
    /// canClickFairy becomes true only when the first approach move completes, and DropChest clears
    /// it, so each fairy drops at most one chest. isLeftSide is set when the spawn x is below zero.
    /// </summary>
    private bool canClickFairy = false, isLeftSide;

    /// <summary>
    /// Stays -1 until a video is shown, which then stores the blocker that VideoWatchedHandler
    /// removes.
    /// </summary>
    private int screenBlockerID = -1;
    /// <summary>
    /// Mask with only the NonTouchable layer's bit cleared, so the sphere cast hits every other
    /// layer.
    /// </summary>
    private int layerMaskMain;

    /// <summary>
    /// Range(0, 100) with int arguments returns an integer from 0 to 99. It shifts each fairy's bob
    /// phase so fairies don't move in step.
    /// </summary>
    private float sinOffset;

    /// <summary>
    /// Holds the enum's default until InitAndFlyInFairy sets Hovering. DropChest moves it through
    /// DroppingChest and FlyingAway, and the exit callback sets FlownAway. Only Hovering allows
    /// taps and new hover legs.
    /// </summary>
    private FairyState fairyState;

    /// <summary>
    /// Passed to PerkModel.LoadFromServer when a FatFairyPerk reward lands, so it must be set
    /// before the chest lands for those rewards.
    /// </summary>
    public ServerResponse fatFairyResponse { get; set; }

    /// <summary>
    /// None means no reward has been chosen yet, and InitAndFlyInHelper polls for that. The video
    /// path sets it back to None after granting.
    /// </summary>
    public FairyReward fairyReward;

    /// <summary>
    /// Selects the big fly loop, the big and fat animations, the special chest fall and open, and
    /// the fat-fairy analytics event.
    /// </summary>
    public bool isFat { get; set; }

    /// <summary>
    /// Set by FlyOffScreenAndDestroy. The next hover leg checks it and sends the fairy off past the
    /// side point instead of looping.
    /// </summary>
    private bool timeToFlyAwayForJAY = false;

    private Vector3 newPos;

    private void Awake()
    {
        layerMaskMain = ~(1 << LayerMask.NameToLayer("NonTouchable"));

        // One offset is shared by both ends, so each leg stays level at a random height between
        // -0.6 and +1.0 around y = 5.
        float randomY = UnityEngine.Random.Range(-0.6f, 1.0f);
        LEFT_POS.y += randomY;
        RIGHT_POS.y += randomY;

        isFat = false;

        // Subscribed here and removed in OnDestroy. The ad and button handlers are added later, in
        // InitAndFlyInFairy.
        Singleton<TouchController>.instance.SwipeAttackedDelegate += SwipeAttackedHandler;
    }

    void Start()
    {
        fairySpritePos = fairyLWFSprite.transform.localPosition;
        sinOffset = UnityEngine.Random.Range(0, 100);
    }

    void Update()
    {
        // Bob with amplitude 0.4 and angular speed 3 rad/s, which gives a period of 2π/3 ≈ 2.09 s.
        fairySpritePos.y = Mathf.Sin((Time.time + sinOffset) * 3.0f) * 0.4f;
        fairyLWFSprite.transform.localPosition = fairySpritePos;

        //detect destroy
        if (fairyState == FairyState.FlownAway)
            if (!Singleton<FairyController>.instance.isVideo)
                Destroy(gameObject);
    }

    /// <summary>
    /// Set by VideoWatchedHandler so that the next Yes press grants the reward instead of starting
    /// a video.
    /// </summary>
    private bool isCollectVideoReward = false;

    private PanelScript fairyVideoPanelScript;

    /// <summary>
    /// Stops a second Yes press from starting another video while the first is pending.
    /// </summary>
    private bool hasClickedWatchedButton = false;

    /// <summary>
    /// In C#, removing a handler that was never added has no effect, so this is safe even if
    /// InitAndFlyInFairy never ran.
    /// </summary>
    void OnDestroy()
    {
        Singleton<AdsModel>.instance.VideoWatchedDelegate -= VideoWatchedHandler;
        Singleton<AdsModel>.instance.VideoFailedDelegate -= VideoFailedHandler;

        fairyButton.OnDown -= FairyClickHandler;

        Singleton<TouchController>.instance.SwipeAttackedDelegate -= SwipeAttackedHandler;
    }

    /// <summary>
    /// Call this after placing the fairy, because it reads the transform's x and z. With the
    /// default None it asks FairyController to choose a reward; InitAndFlyInHelper allows that
    /// reward to arrive up to a few seconds later.
    /// </summary>
    public void InitAndFlyInFairy(FairyReward reward = FairyReward.None)
    {
        Singleton<AdsModel>.instance.VideoWatchedDelegate += VideoWatchedHandler;
        Singleton<AdsModel>.instance.VideoFailedDelegate += VideoFailedHandler;

        // Copies the spawn depth into both side points so the moves stay in the fairy's z plane.
        LEFT_POS.z = this.transform.position.z;
        RIGHT_POS.z = this.transform.position.z;

        chestLWFSprite.gameObject.SetActive(false);
        skillIconSprite.gameObject.SetActive(false);

        fairyButton.OnDown += FairyClickHandler;
        fairyState = FairyState.Hovering;

        // A fairy spawned left of x = 0 is turned 180° about y. isLeftSide then swaps the exit and
        // turn animations and flips the chest glow.
        if (this.transform.position.x < 0)
        {
            isLeftSide = true;
            this.gameObject.transform.Rotate(Vector3.up, 180f);
        }

        if (reward == FairyReward.None)
        {
            Singleton<FairyController>.instance.GenerateReward(this);
        }
        else
        {
            fairyReward = reward;
        }
        // Started by name, so the string must match the method name exactly.
        StartCoroutine("InitAndFlyInHelper");
    }

    /// <summary>
    /// Polls every second for a reward. Waited time runs 1, 2, … 6; only at 6 does it exceed 5, so
    /// after about six seconds with no reward the fairy is destroyed. A reward already set means no
    /// wait at all.
    /// </summary>
    private IEnumerator InitAndFlyInHelper()
    {
        float DUR = 1f;
        float waitedTime = 0f;
        WaitForSeconds wait = new WaitForSeconds(DUR);

        bool isNone = false;

        while (fairyReward == FairyReward.None)
        {
            yield return wait;

            waitedTime += DUR;
            if (waitedTime > 5)
            {
                isNone = true;
                break;
            }
        }

        if (isNone)
        {
            Destroy(gameObject);
        }
        else
        {
            // A left spawn gives isForward false, so the approach goes to RIGHT_POS.x - 1.5 =
            // -6.0; a right spawn goes to LEFT_POS.x + 1.5 = 6.0.
            FlyInFairy(!isLeftSide);
        }
    }

    /// <summary>
    /// Lets outside code mark the chest as landed. It only acts during DroppingChest; every other
    /// state is left alone.
    /// </summary>
    public void ChangToChestOnGround()
    {
        if (fairyState == FairyState.DroppingChest)
        {
            fairyState = FairyState.ChestOnGround;
        }
    }

    /// <summary>
    /// The guard keeps repeated calls from restarting the exit. The exit callback hides the sprite
    /// and sets FlownAway, and Update then destroys the object.
    /// </summary>
    private void FlyAwayAndDestroy()
    {
        if (fairyState != FairyState.FlyingAway)
        {
            fairyState = FairyState.FlyingAway;

            GHTool.StopAnimation(this.gameObject, false);

            fairyLWFSprite.PlayAnimation(isFat ? FairyAnimations.Fat_Fly_Away : FairyAnimations.Exit, LWFAnimationClipType.PlayOnce, 0, null, () =>
            {
                fairyState = FairyState.FlownAway;
                fairyLWFSprite.gameObject.SetActive(false);
            });
        }
    }

    /// <summary>
    /// Make-it-rain fairies first try DropChest so that reward is still paid out; DropChest itself
    /// does nothing unless the fairy is clickable and hovering. The flag is picked up by the next
    /// hover leg.
    /// </summary>
    public void FlyOffScreenAndDestroy()
    {
        if (fairyState != FairyState.FlyingAway)
        {
            if (fairyReward == FairyReward.MakeItRainFairy)
            {
                DropChest();
            }

            timeToFlyAwayForJAY = true;
        }
    }

    /// <summary>
    /// Both guards make the drop happen once. The method then disables the fairy's collider, starts
    /// the fairy's exit, and drops the chest over 0.8 s. When the chest lands, it opens and the
    /// reward is applied. The achievement counts below are added at tap time, not at landing.
    /// </summary>
    public void DropChest()
    {
        if (!canClickFairy)
            return;
        if (fairyState != FairyState.Hovering)
            return;

        canClickFairy = false;

        fairyState = FairyState.DroppingChest;
        // PlaySound returns something with a pitch, which is varied between 0.9 and 1.3 so
        // repeated taps don't sound identical.
        Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyTap2).pitch = UnityEngine.Random.Range(0.9f, 1.3f);

        fairyLWFSprite.gameObject.GetComponent<BoxCollider>().enabled = false;

        GHTool.StopAnimation(this.gameObject, false);

        if (isFat)
        {
            chestLWFSprite.transform.localPosition = new Vector3(chestLWFSprite.transform.localPosition.x, -0.5f,
                chestLWFSprite.transform.localPosition.z);
        }
        FlyAwayAndDestroy();

        float duration = 0.8f;
        // The landing y is the ground y from BackgroundModel minus 1.023; x and z come from the
        // fairy.
        Vector3 GROUND_POS = new Vector3(this.transform.position.x,
                                         Singleton<BackgroundModel>.instance.GetGroundPos().y - 1.023f,
                                         this.transform.position.z);

        var CHEST_MOVE_ANIM = ChestAnimations.NormalFall;
        var OPEN_CHEST_ANIM = ChestAnimations.NormalOpen;

        if (isFat)
        {
            GROUND_POS.y = GROUND_POS.y;
            CHEST_MOVE_ANIM = ChestAnimations.SpecialFall;
            OPEN_CHEST_ANIM = ChestAnimations.SpecialOpen;
        }

        // Reparenting to the HUD keeps the chest alive when Update destroys the fairy, because
        // Unity destroys children along with their parent.
        chestLWFSprite.transform.SetParent(Singleton<HUD>.instance.transform);
        chestLWFSprite.gameObject.SetActive(true);

        chestLWFSprite.PlayAnimation(CHEST_MOVE_ANIM, LWFAnimationClipType.Loop, 0);

        GHTool.MoveToLocal(chestLWFSprite.gameObject, GROUND_POS, duration, 0.0f, LeanTweenType.easeInSine, null, () =>
        {
            chestLWFSprite.PlayAnimation(OPEN_CHEST_ANIM, LWFAnimationClipType.PlayOnce, 0);

            if (isLeftSide)
            {
                // This matches the 180° turn given to left-side fairies by negating the glow's
                // local z. It runs at most once per fairy, since DropChest runs once.
                newPos = chestGlowPS.transform.localPosition;
                newPos.z *= -1;
                chestGlowPS.transform.localPosition = newPos;
            }
            chestGlowPS.SetActive(true);

            fairyState = FairyState.ChestOnGround;

            if (isFat)
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.HeavyChestImpact);
                Singleton<AudioController>.instance.PlaySound(SoundEnum.ChestOpen);

                Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyTap);
            }
            else
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.ChestOpen);

                Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyTap);
            }

            // Each skill reward fires only if that skill is not already active. Otherwise control
            // falls to the final else: for example, CritBoost while CritBoost is running ends as
            // DropCoins. Only BurstDamage passes a nonzero amount to the reward bar.
            if (fairyReward == FairyReward.ActiveSkillBurstDamage
                && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.BurstDamage))
            {
                double skillBurstAmount = Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(ActiveSkillID.BurstDamage);
                UseActiveSkill(ActiveSkillID.BurstDamage, skillBurstAmount);

                ShowSkillIcon(fairyReward);
            }
            else if (fairyReward == FairyReward.ActiveSkillCritBoost
                 && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.CritBoost))
            {
                UseActiveSkill(ActiveSkillID.CritBoost);

                ShowSkillIcon(fairyReward);
            }
            else if (fairyReward == FairyReward.ActiveSkillHelperBoost
                     && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.HelperBoost))
            {
                UseActiveSkill(ActiveSkillID.HelperBoost);

                ShowSkillIcon(fairyReward);
            }
            else if (fairyReward == FairyReward.ActiveSkillShadowClone
                     && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.ShadowClone))
            {
                UseActiveSkill(ActiveSkillID.ShadowClone);

                ShowSkillIcon(fairyReward);
            }
            else if (fairyReward == FairyReward.ActiveSkillTapBoost
                     && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.TapBoost))
            {
                UseActiveSkill(ActiveSkillID.TapBoost);

                ShowSkillIcon(fairyReward);
            }
            else if (fairyReward == FairyReward.DropCoins)
            {
                // Gold from FairyController, spread over 10 coins.
                DropCoin(Singleton<FairyController>.instance.GetFairyGoldAmount(), GROUND_POS, 10);
            }
            else if (fairyReward == FairyReward.MakeItRainFairy)
            {
                // The total make-it-rain amount is split across the configured number of fairies;
                // for example, 1000 with a count of 5 gives 200, dropped as one coin. This path
                // skips DropCoin, so no reward bar is shown.
                CoinsQueue.DropInGame(Singleton<PerkModel>.instance.GetTotalMakeItRainAmount() / ServerVarsModel.makeItRainFairyCount
                                                             , new Vector3(GROUND_POS.x, GROUND_POS.y, -16f), 1);
            }
            else if (fairyReward == FairyReward.VideoAdsCoins
                || fairyReward == FairyReward.VideoAdsDiamonds
                || fairyReward == FairyReward.ActiveSkillHandMidas
                || fairyReward == FairyReward.VideoAdsManaRefill)
            {
                // With Hand of Midas already running, the offer becomes a mana refill with
                // probability adsManaRefillChance and video coins otherwise; a chance of 0.25
                // gives mana on about a quarter of landings.
                if (fairyReward == FairyReward.ActiveSkillHandMidas && Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.HandOfMidas))
                {
                    if (UnityEngine.Random.value < ServerVarsModel.adsManaRefillChance)
                    {
                        fairyReward = FairyReward.VideoAdsManaRefill;
                    }
                    else
                    {
                        fairyReward = FairyReward.VideoAdsCoins;
                    }
                }

                // A global flag: while set, Update keeps every flown-away fairy alive, so this
                // panel's handlers still have an object to run on.
                Singleton<FairyController>.instance.isVideo = true;

                fairyVideoPanelScript = Singleton<PanelModel>.instance.CreateFairyPanel(fairyReward,
                                                                                        VideoYesButtonHandler, VideoNoButtonHandler);
            }
            else if (fairyReward == FairyReward.FatFairyPerkDoom)
            {
                // Perks are reloaded from the fat-fairy server response first, so the reward bar
                // shows the updated credit count.
                Singleton<PerkModel>.instance.LoadFromServer(fatFairyResponse.GetData());

                ShowSkillIcon(fairyReward);
                Singleton<FairyController>.instance.ShowRewardBar(fairyReward, Singleton<PerkModel>.instance.doomCredits);
            }
            else if (fairyReward == FairyReward.FatFairyPerkClanMakeItRain)
            {
                Singleton<PerkModel>.instance.LoadFromServer(fatFairyResponse.GetData());

                ShowSkillIcon(fairyReward);
                Singleton<FairyController>.instance.ShowRewardBar(fairyReward, Singleton<PerkModel>.instance.clanMakeItRainCredits);
            }
            else if (fairyReward == FairyReward.FatFairyPerkMakeItRain)
            {
                Singleton<PerkModel>.instance.LoadFromServer(fatFairyResponse.GetData());

                ShowSkillIcon(fairyReward);
                Singleton<FairyController>.instance.ShowRewardBar(fairyReward, Singleton<PerkModel>.instance.makeItRainCredits);
            }
            else if (fairyReward == FairyReward.FatFairyPerkPowerOfSwipe)
            {
                Singleton<PerkModel>.instance.LoadFromServer(fatFairyResponse.GetData());

                ShowSkillIcon(fairyReward);
                Singleton<FairyController>.instance.ShowRewardBar(fairyReward, Singleton<PerkModel>.instance.powerOfSwipeCredits);
            }
            else if (fairyReward == FairyReward.FatFairyPerkDoubleDamage)
            {
                Singleton<PerkModel>.instance.LoadFromServer(fatFairyResponse.GetData());

                ShowSkillIcon(fairyReward);
                Singleton<FairyController>.instance.ShowRewardBar(fairyReward, Singleton<PerkModel>.instance.doubleDamageCredits);
            }
            else
            {
                // Fallback for None, unmatched rewards and already-active skills: coins, with the
                // reward recorded as DropCoins so the bar shows coins.
                fairyReward = FairyReward.DropCoins;
                DropCoin(Singleton<FairyController>.instance.GetFairyGoldAmount(), GROUND_POS, 10);
            }

            //clean up
            AutoDestroyObject adjo = chestLWFSprite.gameObject.AddComponent<AutoDestroyObject>();
            adjo.ResetDestroyTimer(3.0f);
        });

        Singleton<AchievementModel>.instance.AddProgress(AchievementType.FairyCount, 1);
        Singleton<AchievementModel>.instance.AddToDailyAchievement(DailyAchievementType.FairyReward, 1);
    }

    /// <summary>
    /// Moves the fairy's position into the swipe's space by subtracting the HUD's local y. The
    /// Vector2 conversion drops z, so only x and y count. An offset of (1, 1) gives 2 and misses,
    /// while (1, 0.9) gives 1.81 and hits.
    /// </summary>
    private void SwipeAttackedHandler(Vector3 position)
    {
        Vector3 fairyPos = this.transform.position;
        fairyPos.y -= Singleton<HUD>.instance.transform.localPosition.y;
        fairyPos.z = position.z;
        if (canClickFairy && fairyState == FairyState.Hovering
            && Vector2.SqrMagnitude(position - fairyPos) < 2f)
        {
            FairyClickHandler();
        }
    }
    /// <summary>
    /// Drops this fairy's chest first, then sphere-casts along +z to drop any fairies overlapping
    /// it. DropChest checks its own guards, so this fairy, which is no longer clickable, is not
    /// dropped twice. Analytics is logged once per accepted click.
    /// </summary>
    private void FairyClickHandler()
    {
        if (!canClickFairy)
            return;
        if (fairyState != FairyState.Hovering)
            return;

        DropChest();

        //this is for the case that chest on ground fails
        //so when clicked the first chest will drop from one side then
        //the second we make them all drop when clicked, again
        RaycastHit[] allObjectHits = Physics.SphereCastAll(this.transform.position, SPHERE_CAST_RADIUS,
            SPHERE_CAST_DIRECTION, SPHERE_CAST_MAX_DISTANCE, layerMaskMain);
        for (int i = 0; i < allObjectHits.Length; i++)
        {
            FairyScript fairyScript = allObjectHits[i].collider.GetComponent<FairyScript>();
            if (fairyScript != null)
            {
                fairyScript.DropChest();
            }
        }

        if (isFat)
        {
            Singleton<AnalyticsModel>.instance.LogFatFairyClicked();
        }
        else
        {
            Singleton<AnalyticsModel>.instance.LogFairyClicked();
        }
    }

    /// <summary>
    /// Has two phases. Whale payers, or players who have already watched the video, are granted the
    /// reward and the panel is removed. Otherwise the first press syncs server time; on success it
    /// shows the video behind a 30 s blocker and schedules VideoWatchedHandler after 30 s as a
    /// fallback; on failure it shows an internet-required alert.
    /// </summary>
    private void VideoYesButtonHandler(PanelScript panelScript)
    {
        if (Singleton<IAPModel>.instance.payerStatus == PayerStatus.Whale
            || isCollectVideoReward)
        {
            Destroy(panelScript.gameObject);
            Singleton<AnalyticsModel>.instance.LogFairyVideoAccepted(fairyReward);
            // Stays 0 except for video coins, so a mana refill reports 0 to the reward bar.
            double dropCoin = 0.0f;

            if (fairyReward == FairyReward.VideoAdsCoins)
            {
                dropCoin = Singleton<FairyController>.instance.GetFairyAdsGoldAmount();
                DropCoin(dropCoin, new Vector3(Singleton<PlayerController>.instance.transform.position.x,
                                               Singleton<BackgroundModel>.instance.GetGroundPos().y - 1.023f,
                                               Singleton<PlayerController>.instance.transform.position.z),
                                               20);
            }
            else if (fairyReward == FairyReward.VideoAdsDiamonds)
            {
                // The blocker covers the server request. Lines below reset fairyReward to None
                // before this callback runs. That is why success passes VideoAdsDiamonds
                // explicitly, and failure sets VideoAdsCoins again before offering coins through
                // an alert whose two buttons both call RewardCoinsHandler.
                int blockerID = ScreenBlocker.Add(30f, true);
                ServerAPI.CollectFairyDiamond(ServerVarsModel.fairyVideoDiamondCount, (result) =>
                    {
                        ScreenBlocker.Remove(blockerID);
                        int amount = result.GetValueOrDefault<int>("diamonds_added", 0);

                        if (result.IsSuccess && amount > 0)
                        {
                            DropDiamond(amount);
                        }
                        else
                        {
                            Singleton<FairyController>.instance.isVideo = false;
                            fairyReward = FairyReward.VideoAdsCoins;
                            panelScript.DestroyPanel();
                            Singleton<PanelModel>.instance.CreateAlertPanel("Video Reward", "FAIRY_DIAMOND_FAILED",
                                                                            RewardCoinsHandler, RewardCoinsHandler);
                        }
                    }, null);
            }
            else if (fairyReward == FairyReward.ActiveSkillHandMidas)
            {
                UseActiveSkill(ActiveSkillID.HandOfMidas);
            }
            else if (fairyReward == FairyReward.VideoAdsManaRefill)
            {
                Singleton<PlayerModel>.instance.RefillMana();

                Singleton<FairyController>.instance.ShowRewardBar(fairyReward, dropCoin);
            }

            // Runs right after granting, or right after the diamond request starts. It clears the
            // global flag so flown-away fairies can be destroyed, and marks this reward as used.
            Singleton<FairyController>.instance.isVideo = false;
            fairyReward = FairyReward.None;

        }
        else if (!hasClickedWatchedButton)
        {
            Singleton<GHTime>.instance.SyncServerTime(true, (DateTime theTime) =>
            {
                fairyVideoPanelScript = panelScript;

                screenBlockerID = ScreenBlocker.Add(30f, true);
                hasClickedWatchedButton = true;
                Invoke("VideoWatchedHandler", 30f);
                Singleton<AdsModel>.instance.ShowFairyVideo();
            },
            () =>
            {
                Singleton<PanelModel>.instance.CreateAlertPanel("ERROR", "INTERNET_REQUIRED", null, null);
            });
        }
    }

    /// <summary>
    /// Reached from the AdsModel watched event or from the 30 s Invoke. It removes the blocker and,
    /// if the panel still exists, turns it into one centred Collect button and sets
    /// isCollectVideoReward so the next Yes grants the reward.
    /// </summary>
    private void VideoWatchedHandler()
    {
        ScreenBlocker.Remove(screenBlockerID);

        PanelScript saveFairyVideoPanelScript = fairyVideoPanelScript;
        if (saveFairyVideoPanelScript != null)
        {
            isCollectVideoReward = true;
            saveFairyVideoPanelScript.SetYesButtonText(LocalizationModel.GetLocalizedString("COLLECT"));
            Vector3 pos = saveFairyVideoPanelScript.yesButton.transform.localPosition;
            pos.x = 0.0f;
            saveFairyVideoPanelScript.yesButton.transform.localPosition = pos;
            saveFairyVideoPanelScript.noButton.gameObject.SetActive(false);
        }
    }

    private void VideoFailedHandler()
    {
    }

    /// <summary>
    /// Declining grants nothing. It clears the global video flag so Update can destroy this fairy
    /// once it has flown away.
    /// </summary>
    private void VideoNoButtonHandler(PanelScript panelScript)
    {
        Singleton<FairyController>.instance.isVideo = false;
        Destroy(panelScript.gameObject);
    }

    /// <summary>
    /// Diamond fallback: 20 coins at the player's x on the ground line. fairyReward was set to
    /// VideoAdsCoins just before, so the bar shows coins.
    /// </summary>
    private void RewardCoinsHandler(PanelScript panelScript)
    {
        double dropCoin = Singleton<FairyController>.instance.GetFairyAdsGoldAmount();
        DropCoin(dropCoin, new Vector3(Singleton<PlayerController>.instance.transform.position.x,
                                       Singleton<BackgroundModel>.instance.GetGroundPos().y - 1.023f,
                                       Singleton<PlayerController>.instance.transform.position.z),
                                       20);
    }

    /// <summary>
    /// Activates the skill, marks its HUD button unusable, and reports the amount, which is 0
    /// unless a caller passes one, to the reward bar.
    /// </summary>
    private void UseActiveSkill(ActiveSkillID activeSkillID, double amount = 0)
    {
        Singleton<ActiveSkillModel>.instance.ActivateSkill(activeSkillID, true);
        Singleton<HUD>.instance.allActiveSkillButtons[activeSkillID].SetUnusable();

        Singleton<FairyController>.instance.ShowRewardBar(fairyReward, amount);
    }

    /// <summary>
    /// Coins are dropped at a fixed z of -16. The bar shows fairyReward as it is at the moment of
    /// the call.
    /// </summary>
    private void DropCoin(double amount, Vector3 pos, int coinCount)
    {
        CoinsQueue.DropInGame(amount, new Vector3(pos.x, pos.y, -16f), coinCount);

        Singleton<FairyController>.instance.ShowRewardBar(fairyReward, amount);
    }

    /// <summary>
    /// Grants diamonds with the fairy transaction type, shows them on the reward bar, and logs the
    /// gain as coming from a fairy video.
    /// </summary>
    private void DropDiamond(int amount)
    {
        Singleton<PlayerModel>.instance.AddDiamondsWithAnimation(amount, DiamondTransactionType.Fairy);

        Singleton<FairyController>.instance.ShowRewardBar(FairyReward.VideoAdsDiamonds, amount);

        Singleton<AnalyticsModel>.instance.LogResourceGain(ResourceType.Diamond, amount,
                                                    GHTool.GetEnumString(DiamondSourceType.Fairy), GHTool.GetEnumString((object)"Video"));
    }

    /// <summary>
    /// Started again by the completion callback of each move, which makes the hover loop. Each call
    /// starts a new short coroutine, passing the direction as its argument.
    /// </summary>
    private void FlyInFairy(bool isForward)
    {
        if (isFat)
        {
            this.StartCoroutine("FlyFairyFatLoopHelper", isForward);
        }
        else
        {
            this.StartCoroutine("FlyFairyLoopHelper", isForward);
        }
    }

    /// <summary>
    /// Before the fairy is clickable, it flies to the approach point and then calls FlyInFairy
    /// again. While hovering, it moves for DUR to the other side point, with a looping flight
    /// animation facing the travel direction. It waits 4.3 s, then queues a turn whose callback
    /// queues the opposite-facing animation. In any other state nothing is started, which ends the
    /// loop.
    /// </summary>
    private IEnumerator FlyFairyFatLoopHelper(bool isForward)
    {
        if (!canClickFairy)
        {
            fairyLWFSprite.PlayAnimation(FairyAnimations.FlyForward_Big, LWFAnimationClipType.Loop, 0);

            Vector3 pos = RIGHT_POS;
            pos.x -= 1.5f;
            if (isForward)
            {
                pos = LEFT_POS;
                pos.x += 1.5f;
            }

            GHTool.MoveToLocal(gameObject, pos, 1.0f, 0.0f, LeanTweenType.easeInOutSine, null, () =>
            {
                canClickFairy = true;
                FlyInFairy(isForward);
            });
        }
        else if (fairyState == FairyState.Hovering)
        {
            FairyAnimations anims = FairyAnimations.Exit_Big;
            float zPos = this.transform.position.z;
            Vector3[] moveLeft = new Vector3[] {
                    LEFT_POS,
                    LEFT_POS,
                    new Vector3(2.0f, 6.0f, zPos),
                    new Vector3(0.0f, 6.0f, zPos),
                    new Vector3(-2.0f, 5.0f, zPos),
                    new Vector3(-4.0f, 5.0f, zPos),
                    RIGHT_POS,
                    RIGHT_POS
            };

            Vector3[] moveRight = new Vector3[] {
                    RIGHT_POS,
                    RIGHT_POS,
                    new Vector3(-2.0f, 6.0f, zPos),
                    new Vector3(0.0f, 6.0f, zPos),
                    new Vector3(2.0f, 5.0f, zPos),
                    new Vector3(4.0f, 5.0f, zPos),
                    LEFT_POS,
                    LEFT_POS
            };

            if (isForward)
            {
                anims = isLeftSide ? FairyAnimations.Exit_Right_Big : FairyAnimations.Exit_Left_Big;
                fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.Loop, 0);

                // If the flag is set, a second, concurrent tween goes 3 units past RIGHT_POS and
                // sets FlownAway. When this tween completes, FlyInFairy starts no new leg, because
                // the state is no longer Hovering.
                LeanTween.moveLocal(this.gameObject, RIGHT_POS, DUR).setEase(
                    LeanTweenType.easeInOutSine).setOnComplete(() =>
                        {
                            FlyInFairy(false);
                        });

                if (timeToFlyAwayForJAY)
                {
                    fairyState = FairyState.FlyingAway;
                    LeanTween.moveLocal(this.gameObject, RIGHT_POS + new Vector3(-3, 0, 0), DUR).setEase(
                        LeanTweenType.easeInOutSine).setOnComplete(() =>
                            {
                                fairyState = FairyState.FlownAway;
                                fairyLWFSprite.gameObject.SetActive(false);
                            });
                }

                yield return new WaitForSeconds((DUR) - (DUR2));

                anims = isLeftSide ? FairyAnimations.Turn_Right_To_Left_Big : FairyAnimations.Turn_Left_To_Right_Big;
                fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.PlayOnce, 0, null, () =>
                {
                    //set change direction on call back!
                    anims = isLeftSide ? FairyAnimations.Exit_Left_Big : FairyAnimations.Exit_Right_Big;
                    fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.PlayOnce);
                });
            }
            else
            {
                anims = isLeftSide ? FairyAnimations.Exit_Left_Big : FairyAnimations.Exit_Right_Big;
                fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.Loop, 0);

                LeanTween.moveLocal(this.gameObject, LEFT_POS, DUR).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
                {
                    FlyInFairy(true);
                });

                if (timeToFlyAwayForJAY)
                {
                    fairyState = FairyState.FlyingAway;
                    LeanTween.moveLocal(this.gameObject, LEFT_POS + new Vector3(3, 0, 0), DUR).setEase(
                        LeanTweenType.easeInOutSine).setOnComplete(() =>
                            {
                                fairyState = FairyState.FlownAway;
                                fairyLWFSprite.gameObject.SetActive(false);
                            });
                }

                yield return new WaitForSeconds((DUR) - (DUR2));

                anims = isLeftSide ? FairyAnimations.Turn_Left_To_Right_Big : FairyAnimations.Turn_Right_To_Left_Big;
                fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.PlayOnce, 0, null, () =>
                {
                    anims = isLeftSide ? FairyAnimations.Exit_Right_Big : FairyAnimations.Exit_Left_Big;
                    fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.PlayOnce);
                });
            }
        }
    }

    /// <summary>
    /// Same two-phase loop as the fat version, using the small animations and a linear approach
    /// move.
    /// </summary>
    private IEnumerator FlyFairyLoopHelper(bool isForward)
    {
        if (!canClickFairy)
        {
            fairyLWFSprite.PlayAnimation(FairyAnimations.FlyForward, LWFAnimationClipType.Loop, 0);

            Vector3 pos = RIGHT_POS;
            pos.x -= 1.5f;
            if (isForward)
            {
                pos = LEFT_POS;
                pos.x += 1.5f;
            }

            GHTool.MoveToLocal(gameObject, pos, 1.0f, 0.0f, LeanTweenType.linear, null, () =>
            {
                canClickFairy = true;
                FlyInFairy(isForward);
            });
        }
        else if (fairyState == FairyState.Hovering)
        {
            FairyAnimations anims = FairyAnimations.Exit;
            float zPos = this.transform.position.z;
            Vector3[] moveLeft = new Vector3[] {
                    LEFT_POS,
                    LEFT_POS,
                    new Vector3(2.0f, 6.0f, zPos),
                    new Vector3(0.0f, 6.0f, zPos),
                    new Vector3(-2.0f, 5.0f, zPos),
                    new Vector3(-4.0f, 5.0f, zPos),
                    RIGHT_POS,
                    RIGHT_POS
            };

            Vector3[] moveRight = new Vector3[] {
                    RIGHT_POS,
                    RIGHT_POS,
                    new Vector3(-2.0f, 6.0f, zPos),
                    new Vector3(0.0f, 6.0f, zPos),
                    new Vector3(2.0f, 5.0f, zPos),
                    new Vector3(4.0f, 5.0f, zPos),
                    LEFT_POS,
                    LEFT_POS
            };

            if (isForward)
            {
                anims = isLeftSide ? FairyAnimations.Exit_Right : FairyAnimations.Exit_Left;
                fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.Loop, 0);

                LeanTween.moveLocal(this.gameObject, RIGHT_POS, DUR).setEase(
                    LeanTweenType.easeInOutSine).setOnComplete(() =>
                        {
                            FlyInFairy(false);
                        });

                if (timeToFlyAwayForJAY)
                {
                    fairyState = FairyState.FlyingAway;
                    LeanTween.moveLocal(this.gameObject, RIGHT_POS + new Vector3(-3, 0, 0), DUR).setEase(
                        LeanTweenType.easeInOutSine).setOnComplete(() =>
                            {
                                fairyState = FairyState.FlownAway;
                                fairyLWFSprite.gameObject.SetActive(false);
                            });
                }

                yield return new WaitForSeconds((DUR) - (DUR2));

                anims = isLeftSide ? FairyAnimations.Turn_Right_To_Left : FairyAnimations.Turn_Left_To_Right;
                fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.PlayOnce, 0, null, () =>
                {
                    //set change direction on call back!
                    anims = isLeftSide ? FairyAnimations.Exit_Left : FairyAnimations.Exit_Right;
                    fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.PlayOnce);
                });
            }
            else
            {
                anims = isLeftSide ? FairyAnimations.Exit_Left : FairyAnimations.Exit_Right;
                fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.Loop, 0);

                LeanTween.moveLocal(this.gameObject, LEFT_POS, DUR).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
                {
                    FlyInFairy(true);
                });

                if (timeToFlyAwayForJAY)
                {
                    fairyState = FairyState.FlyingAway;
                    LeanTween.moveLocal(this.gameObject, LEFT_POS + new Vector3(3, 0, 0), DUR).setEase(
                        LeanTweenType.easeInOutSine).setOnComplete(() =>
                            {
                                fairyState = FairyState.FlownAway;
                                fairyLWFSprite.gameObject.SetActive(false);
                            });
                }

                yield return new WaitForSeconds(DUR - DUR2);

                anims = isLeftSide ? FairyAnimations.Turn_Left_To_Right : FairyAnimations.Turn_Right_To_Left;
                fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.PlayOnce, 0, null, () =>
                {
                    anims = isLeftSide ? FairyAnimations.Exit_Right : FairyAnimations.Exit_Left;
                    fairyLWFSprite.QueueAnimation(anims, LWFAnimationClipType.PlayOnce);
                });
            }

        }
    }

    /// <summary>
    /// The parameter hides the field of the same name. The sprite is looked up by the reward's enum
    /// name and rises to local (0, 1, -0.1) over 1.3 s. A fade is added at 0.1 cycles per second,
    /// which is 10 s per cycle. Active-skill icons are scaled to 0.6; perk icons stay at full size.
    /// </summary>
    private void ShowSkillIcon(FairyReward fairyReward)
    {
        float DUR = 1.3f;
        this.skillIconSprite.gameObject.SetActive(true);
        this.skillIconSprite.SetSprite(GHTool.GetEnumString(fairyReward));
        GHTool.MoveToLocal(this.skillIconSprite.gameObject, new Vector3(0.0f, 1.0f, -0.1f), DUR, 0.0f,
            LeanTweenType.easeOutSine);

        AutoSineFadeSprite asfs = this.skillIconSprite.gameObject.AddComponent<AutoSineFadeSprite>();
        asfs.cyclesPerSecond = 0.1f;
        asfs.Reset();
        float iconScale = 1f;
        if (fairyReward == FairyReward.ActiveSkillBurstDamage
                    || fairyReward == FairyReward.ActiveSkillCritBoost
                    || fairyReward == FairyReward.ActiveSkillHandMidas
                    || fairyReward == FairyReward.ActiveSkillHelperBoost
                    || fairyReward == FairyReward.ActiveSkillShadowClone
                    || fairyReward == FairyReward.ActiveSkillTapBoost)
        {
            iconScale = 0.6f;
        }
        this.skillIconSprite.scale = new Vector3(iconScale, iconScale, iconScale);
    }
}
