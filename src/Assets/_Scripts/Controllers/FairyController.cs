/*
 * Spawns fairies onto the HUD, picks a reward for each one and shows the timed reward bars that
 * announce what a fairy gave. A fairy QTE spawns one fairy, then a chain of delayed extra spawns.
 * Each FairyScript stays in fairyScripts until a FlyAway coroutine or a prestige sends it off
 * screen. GenerateReward chooses between a server-decided fat fairy, a video-ad fairy and an
 * ordinary coin or skill fairy, using two timestamps and a video option that are persisted through
 * the global save dictionary. ShowRewardBar builds a bar whose text, icon size and lifetime depend
 * on the reward type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FairyController : Singleton<FairyController>, ISavable<ISavableGlobal>, ISavableGlobal
{
    /// <summary>
    /// Raised at the end of every GenerateReward call with the controller's isVideo flag.
    /// </summary>
    public Action<bool>     FairyEnteredDelegate;

    public GameObject       fairyPrefab;

    /// <summary>
    /// Full visible width of the main camera in world units, set once in Awake.
    /// </summary>
    public float            FairyWidth { get; private set; }

    public GameObject       fairyRewardBarPrefab;
    /// <summary>
    /// Parent for every reward bar that ShowRewardBar instantiates.
    /// </summary>
    public GameObject       fairyRewardBarLayoutGroup;

    /// <summary>
    /// Time of the last fat-fairy reward; a fat fairy can only appear once fatFairyRewardTime
    /// minutes have passed since it.
    /// </summary>
    DateTime                fatFairyLastCollectedTime;
    /// <summary>
    /// Start of the current first-time ad window; once fairyAdFirstSessionExpireTimeMin minutes
    /// pass, the next GenerateReward uses the first-time ad chance and resets this to now.
    /// </summary>
    DateTime                firstSessionLastCollectedTime;
    /// <summary>
    /// Fairies currently on screen, used to stagger spawn depth and to send all of them away at
    /// once.
    /// </summary>
    List<FairyScript>       fairyScripts        = new List<FairyScript> ();

    /// <summary>
    /// Set when a video fairy is chosen; while it stays true, GenerateReward skips the video
    /// branch.
    /// </summary>
    public bool isVideo {get; set;}
    /// <summary>
    /// Player option, saved globally; when false, no video fairy is generated.
    /// </summary>
    public bool optionFairyVideoOn {get; set;}

    #region ISavableGlobal implementation

    /// <summary>
    /// Writes both timestamps and the video option under the keys that LoadFromSaveDict reads back.
    /// </summary>
    public void SaveToSaveDict (SaveDict<ISavableGlobal> saveDict)
    {
        saveDict ["fatFairyLastCollectedTime"] = fatFairyLastCollectedTime;
        saveDict ["optionFairyVideoOn"] = optionFairyVideoOn;
        saveDict ["firstSessionLastCollectedTime"] = firstSessionLastCollectedTime;
    }

    public void LoadFromSaveDict (SaveDict<ISavableGlobal> saveDict)
    {
        if (saveDict.ContainsKey ("fatFairyLastCollectedTime"))
        {
            fatFairyLastCollectedTime = (DateTime)saveDict ["fatFairyLastCollectedTime"];
        }
        else
        {
            // With no saved time, the fat-fairy cooldown starts now, so a new save waits the full
            // fatFairyRewardTime before a fat fairy can appear.
            fatFairyLastCollectedTime = GHTime.currentTimeUTC;
        }

        if (saveDict.ContainsKey ("firstSessionLastCollectedTime"))
        {
            firstSessionLastCollectedTime = (DateTime)saveDict ["firstSessionLastCollectedTime"];
        }
        else
        {
            // Backdating by exactly the expiry window lets the first GenerateReward call qualify
            // for the first-time ad chance. Example: with a 30-minute window the stored time is 30
            // minutes ago, so elapsed >= 30 holds at once.
            firstSessionLastCollectedTime = GHTime.currentTimeUTC - new TimeSpan (0, ServerVarsModel.fairyAdFirstSessionExpireTimeMin, 0);
        }
        
        if (saveDict.ContainsKey ("optionFairyVideoOn"))
        {
            optionFairyVideoOn = (bool)saveDict ["optionFairyVideoOn"];
        }
        else
        {
            // Video fairies are on unless the player saved the option as off.
            optionFairyVideoOn = true;
        }
            
    }

    #endregion

    void Awake ()
    {
        isVideo = false;
        // OnDestroy removes these same two handlers, so the singletons keep no reference to a
        // destroyed controller.
        Singleton<QTEController>.instance.OnQTEReady += OnQTEReady;
        Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
        // Orthographic size is half the view height, so size × aspect × 2 is the full view width.
        // Example: size 5 and aspect 0.5625 give 5.625.
        FairyWidth = Singleton<MainCamera>.instance.camera.orthographicSize * Singleton<MainCamera>.instance.camera.aspect * 2.0f;
    }
   
    void OnDestroy ()
    {
        Singleton<QTEController>.instance.OnQTEReady -= OnQTEReady;
        Singleton<PrestigeModel>.instance.prestigeDelegate -= PrestigeHandler;
    }

    void OnQTEReady (QTEType type)
    {
        // Only fairy QTEs spawn fairies, and only once the reached stage is at least
        // fairyStartStage.
        if (type == QTEType.Fairy && Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.ReachStage).progress >= ServerVarsModel.fairyStartStage )
        {
            SpawnFairy ();

            double chance = Singleton<BonusModel>.instance.GetBonus(BonusType.DoubleFairyChance);

            // Up to five extra fairies chain off the bonus chance, which halves after each success
            // and stops at the first failure. Example: chance 0.4 needs rand < 0.4 for the first
            // extra, then < 0.2, then < 0.1, with extras arriving 0.5 s, 1.0 s and 1.5 s after the
            // first.
            for (int i = 0; i < 5; i++)
            {
                float rand = UnityEngine.Random.value;
                if (rand < chance)
                {
                    Invoke("SpawnExtraFairy", 0.5f*(i+1));
                    chance /= 2;
                }
                else
                {
                    break;
                }
            }
        }
    }

    // Same as OnQTEReady, but wihtout chance to get QTE ready check.
    public void TestOnATEReady ()
    {
        SpawnFairy();
        
        double chance = Singleton<BonusModel>.instance.GetBonus(BonusType.DoubleFairyChance);

        // In test mode the first extra is certain, but the chance still halves, so later extras
        // need rand below 0.5, 0.25 and so on.
        if (GameModel.isTestMode)
        {
            chance = 1;
        }
        
        for (int i = 0; i < 5; i++)
        {
            float rand = UnityEngine.Random.value;
            if (rand < chance)
            {
                Invoke("SpawnExtraFairy", 0.5f*(i+1));
                chance /= 2;
            }
            else
            {
                break;
            }
        }
    }

    public void SpawnFairy (bool playSound = true)
    {
        // Default fairies carry no preset reward and fly away after 150 seconds.
        SpawnFairy(FairyReward.None, 2.5f*60, playSound);
    }

    public void SpawnFairy (FairyReward reward, float time, bool playSound = true)
    {
        GameObject fairyGO = GameObject.Instantiate (fairyPrefab);
        float random = 1.0f;
   
        // Picks the left or right side with equal odds; the sign flips the x offset of 6.
        if (UnityEngine.Random.value < 0.5f)
        {
            random = -1.0f;
        }

        if (playSound)
        {
            Singleton<AudioController>.instance.PlaySound(SoundEnum.FairyEnter, AudioGroupEnum.SoundEffects);
        }


        // Each fairy already on screen shifts the new one's z by -0.1, so stacked fairies don't
        // share one depth. Example: three tracked fairies give z = -5.3.
        float moveDownOffset = fairyScripts.Count * -0.1f;

        fairyGO.transform.SetParent(Singleton<HUD>.instance.transform);
        fairyGO.transform.localPosition = new Vector3 (6f * random, 7.5f, -5f + moveDownOffset);

        FairyScript fairyScript = fairyGO.GetComponent<FairyScript> ();
        fairyScript.InitAndFlyInFairy (reward);

        fairyScripts.Add(fairyScript);

        // Schedules the automatic departure; FlyAway also drops the fairy from fairyScripts.
        StartCoroutine (FlyAway (fairyScript, time));
    }

    public void SpawnMakeItRainFaries()
    {
        float time = 0.0f;

        // Spreads the spawns evenly over three seconds. Example: 6 fairies give a 0.5 s step,
        // spawning at 0, 0.5, … 2.5 s.
        float spawnDelay = 3f / ServerVarsModel.makeItRainFairyCount;

        for (int i = 0; i < ServerVarsModel.makeItRainFairyCount; i++)
        {
            Invoke("SpawnMakeItRainFairy", time);
            time += spawnDelay;
        }

        // One bar announces the whole make-it-rain total rather than one bar per fairy.
        Singleton<FairyController>.instance.ShowRewardBar (FairyReward.MakeItRainFairy, Singleton<PerkModel>.instance.GetTotalMakeItRainAmount());
    }

    void SpawnMakeItRainFairy()
    {
        // Make-it-rain fairies are silent and leave after 10 seconds.
        SpawnFairy(FairyReward.MakeItRainFairy, 10, false);
    }

    /// <summary>
    /// Target of the delayed Invoke calls in the QTE handlers, which call methods by name with no
    /// arguments.
    /// </summary>
    private void SpawnExtraFairy()
    {
        SpawnFairy();
    }

    public void FlyAwayAllFaires()
    {
        // Walks backwards so that RemoveAt doesn't shift entries that have not been visited yet.
        for (int i = fairyScripts.Count - 1; i >= 0; i--)
        {
            fairyScripts[i].FlyOffScreenAndDestroy ();
            fairyScripts.RemoveAt(i);
        }
    }

    public void ShowRewardBar (FairyReward fairyReward, double amount)
    {
        // A fairy with no reward gets no bar.
        if (fairyReward == FairyReward.None) return;

        GameObject fairyRewardBarGO = GameObject.Instantiate (Singleton<FairyController>.instance.fairyRewardBarPrefab);
        FairyRewardBarScript fairyRewardBarScript = fairyRewardBarGO.GetComponent<FairyRewardBarScript>();
        fairyRewardBarGO.transform.SetParent(fairyRewardBarLayoutGroup.transform);

        fairyRewardBarGO.transform.localPosition = new Vector3(0,-1.24f,0);

        // Every branch except the final active-skill one removes its bar after these 5 seconds.
        float time = 5;
        
        // The icon sprite name is the enum name itself, so each reward needs a sprite named after
        // it.
        string iconName = fairyReward.ToString();
        fairyRewardBarScript.iconSprite.SetSprite(iconName);

        float iconSize = 1.0f;

        Singleton<LocalizationModel>.instance.SetFont(fairyRewardBarScript.rewardText);

        // Coin rewards write the short-formatted amount into the {0} of the localized template.
        if (fairyReward == FairyReward.DropCoins)
        {
            string rewardStr = LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + fairyReward);
            rewardStr = GHTool.ReplaceStringInString(rewardStr, "{0}", GHTool.ShowDoubleInShortString(amount, true));
            fairyRewardBarScript.rewardText.text = rewardStr;
            StartCoroutine (RemoveFairyBar (fairyRewardBarGO, time));
        }
        else if (fairyReward == FairyReward.VideoAdsCoins || fairyReward == FairyReward.MakeItRainFairy || fairyReward == FairyReward.VideoAdsDiamonds)
        {
            iconSize = 0.3f;
            string rewardStr = LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + fairyReward);
            rewardStr = GHTool.ReplaceStringInString(rewardStr, "{0}", GHTool.ShowDoubleInShortString(amount, true));
            fairyRewardBarScript.rewardText.text = rewardStr;
            StartCoroutine (RemoveFairyBar (fairyRewardBarGO, time));           
        }
        else if (fairyReward == FairyReward.FatFairyPerkClanMakeItRain ||
                 fairyReward == FairyReward.FatFairyPerkDoom ||
                 fairyReward == FairyReward.FatFairyPerkPowerOfSwipe ||
                 fairyReward == FairyReward.FatFairyPerkDoubleDamage ||
                 fairyReward == FairyReward.FatFairyPerkMakeItRain)
        {
            iconSize = 0.5f;
            string rewardStr = GHTool.Format(LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + GHTool.GetEnumString(fairyReward)), "", "");

            // Each perk fills the template's two placeholders with an opening and a closing color
            // tag, so the marked part of the text is tinted by perk group.
            switch (fairyReward)
            {
                case FairyReward.FatFairyPerkMakeItRain:
                case FairyReward.FatFairyPerkClanMakeItRain:
                    rewardStr = GHTool.Format(LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + GHTool.GetEnumString(fairyReward)), "<color #ffd930>", "</color>");
                    break;
                case FairyReward.FatFairyPerkPowerOfSwipe:
                case FairyReward.FatFairyPerkDoubleDamage:
                    rewardStr = GHTool.Format(LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + GHTool.GetEnumString(fairyReward)), "<color #ff9130>", "</color>");
                    break;
                case FairyReward.FatFairyPerkDoom:
                    rewardStr = GHTool.Format(LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + GHTool.GetEnumString(fairyReward)), "<color #acff30>", "</color>");
                    break;
            }
            
            fairyRewardBarScript.rewardText.text = rewardStr;
            StartCoroutine (RemoveFairyBar (fairyRewardBarGO, time));           
        }
        else if (fairyReward == FairyReward.ActiveSkillBurstDamage)
        {
            iconSize = 0.3f;
            fairyRewardBarScript.rewardText.text = LocalizationModel.GetLocalizedString("ACTIVE_SKILL_NAME_BurstDamage");
            StartCoroutine (RemoveFairyBar (fairyRewardBarGO, time));
        }
        else if (fairyReward == FairyReward.VideoAdsManaRefill)
        {
            iconSize = 0.3f;
            string rewardStr = LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + fairyReward);
            fairyRewardBarScript.rewardText.text = rewardStr;
            StartCoroutine (RemoveFairyBar (fairyRewardBarGO, time));           
        }
        else
        {
            // The listed skill rewards keep their bar until the skill ends, with a live countdown,
            // instead of for a fixed 5 seconds.
            ActiveSkillID skillID = ActiveSkillID.None;

            if (fairyReward == FairyReward.ActiveSkillCritBoost)            skillID = ActiveSkillID.CritBoost;
            else if (fairyReward == FairyReward.ActiveSkillHelperBoost)     skillID = ActiveSkillID.HelperBoost;
            else if (fairyReward == FairyReward.ActiveSkillShadowClone)     skillID = ActiveSkillID.ShadowClone;
            else if (fairyReward == FairyReward.ActiveSkillTapBoost)        skillID = ActiveSkillID.TapBoost;
            else if (fairyReward == FairyReward.ActiveSkillHandMidas)       skillID = ActiveSkillID.HandOfMidas;
            
            if (skillID != ActiveSkillID.None)
            {
                StartCoroutine (UpdateRewardTextTimer (fairyRewardBarScript, skillID, fairyReward));
            }

            iconSize = 0.3f;
        }

        
        // Applied last, so each branch only needs to set iconSize.
        fairyRewardBarScript.iconSprite.scale = new Vector3(iconSize, iconSize, 1);
    }

    IEnumerator RemoveFairyBar (GameObject fairyRewardBarGO, float time)
    {
        yield return new WaitForSeconds (time);
        Destroy (fairyRewardBarGO.gameObject);
    }

    IEnumerator UpdateRewardTextTimer (FairyRewardBarScript fairyRewardBarScript, ActiveSkillID activeSkillID, FairyReward fairyReward)
    {
        ActiveSkillInfo info = Singleton<ActiveSkillModel>.instance.GetSkillInfo(activeSkillID);

        string rewardStr = LocalizationModel.GetLocalizedString("FAIRY_REWARD_" + fairyReward);

        string rewardStr2 = rewardStr;

        var waitTime = new WaitForSeconds(0.1f);

        if (info != null)
        {
            // Refreshes every 0.1 s with the remaining seconds truncated to an integer (4.7 shows
            // 4), until activeTimer reaches zero.
            while (info.activeTimer > 0)
            {
                rewardStr2 = GHTool.ReplaceStringInString(rewardStr, "{0}", (int)info.activeTimer + "");
                fairyRewardBarScript.rewardText.text = rewardStr2;
                yield return waitTime;
            }
        }
        // When there is no skill info, the coroutine goes straight to this short pause before the
        // bar is destroyed.
        yield return new WaitForSeconds(0.3f);
        Destroy (fairyRewardBarScript.gameObject);
    }



    /// <summary>
    /// Picks the fairy's reward from one roll in [0,1). Below fairyFatChance, with the cooldown
    /// passed, gives a fat fairy. Below fairyAdChance + fairyFatChance gives a video fairy when
    /// allowed. Anything else gives an ordinary reward. Returns true on every path.
    /// </summary>
    public bool GenerateReward (FairyScript fairyScript)
    {
        float fairyAdChance = ServerVarsModel.fairyAdChance;

        // Runs on every call, whichever branch follows: once the window has expired, this fairy
        // uses the first-time ad chance and the window restarts now.
        if ((GHTime.currentTimeUTC - firstSessionLastCollectedTime).TotalMinutes >= ServerVarsModel.fairyAdFirstSessionExpireTimeMin)
        {
            fairyAdChance = ServerVarsModel.fairyAdChanceFirstTime;
            firstSessionLastCollectedTime = GHTime.currentTimeUTC;
        }

        float rand = UnityEngine.Random.value;
        
        // When the fat cooldown has not passed, a roll below fairyFatChance falls through and can
        // still land in the video band below.
        if (rand < ServerVarsModel.fairyFatChance && (GHTime.currentTimeUTC - fatFairyLastCollectedTime).TotalMinutes >= ServerVarsModel.fatFairyRewardTime)
        {
            Singleton<AnalyticsModel>.instance.LogFatFairyShown();
            // isFat is set at once, but the reward is filled in only when the server responds.
            fairyScript.isFat = true;
            ServerAPI.GetFatFairyReward ((ServerResponse response) => {
                GHDebug.LogError("FAIRY: " + response);
                if (response.IsSuccess)
                {
                    fairyScript.fatFairyResponse = response;

                    // An unrecognised reward string leaves the fairy with FairyReward.None, for
                    // which ShowRewardBar shows nothing.
                    string rewardStr = response.GetString("reward", string.Empty);
                    
                    if (rewardStr == "doom")
                    {
                        fairyScript.fairyReward = FairyReward.FatFairyPerkDoom;
                    }
                    else if (rewardStr == "make_it_rain_clan")
                    {
                        fairyScript.fairyReward = FairyReward.FatFairyPerkClanMakeItRain;
                    }
                    else if (rewardStr == "make_it_rain")
                    {
                        fairyScript.fairyReward = FairyReward.FatFairyPerkMakeItRain;
                    }
                    else if (rewardStr == "power_of_swipe")
                    {
                        fairyScript.fairyReward = FairyReward.FatFairyPerkPowerOfSwipe;
                    }
                    else if (rewardStr == "double_damage")
                    {
                        fairyScript.fairyReward = FairyReward.FatFairyPerkDoubleDamage;
                    }
                    else
                    {
                        fairyScript.fairyReward = FairyReward.None;
                        GHDebug.LogError ("No Reward for FAT FAIRY");
                    }

                    // The cooldown restarts from the server's time if the response has one,
                    // otherwise from now; a failed call leaves it unchanged.
                    fatFairyLastCollectedTime = response.GetValueOrDefault<DateTime>("fat_fairy_last_reward", GHTime.currentTimeUTC);
                    GHDebug.LogError ("fat time: " + fatFairyLastCollectedTime);
                }
                else
                {
                    GHDebug.LogError ("Get Fat Fairy call failed");
                }
            });
        }
        else if (optionFairyVideoOn && rand < fairyAdChance + ServerVarsModel.fairyFatChance && !Singleton<FairyController>.instance.isVideo && Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.ReachStage).progress >= ServerVarsModel.videoFairyStartStage)
        {
            // Marks a video fairy so that later calls skip this branch while isVideo stays true.
            isVideo = true;

            float rand2 = UnityEngine.Random.value;
            // Coins take whatever share the other three video rewards leave. Example: mana 0.1,
            // diamonds 0.2 and Midas 0.1 leave 0.6 for coins, so rand2 below 0.6 gives coins,
            // below 0.8 diamonds and below 0.9 Hand of Midas.
            float videoCoinsChance = 1.0f - ServerVarsModel.adsManaRefillChance - ServerVarsModel.adsDiamondsChance - ServerVarsModel.adsHandMidasChance;

            if (Singleton<PlayerModel>.instance.diamondReceivedFairy < Singleton<PlayerModel>.instance.diamondMaxFairy)
            {
                if (rand2 < videoCoinsChance)
                {
                    fairyScript.fairyReward = FairyReward.VideoAdsCoins;
                }
                else if (rand2 < videoCoinsChance + ServerVarsModel.adsDiamondsChance)
                {
                    fairyScript.fairyReward = FairyReward.VideoAdsDiamonds;
                }
                else if (rand2 < videoCoinsChance + ServerVarsModel.adsDiamondsChance + ServerVarsModel.adsHandMidasChance)
                {
                    fairyScript.fairyReward = FairyReward.ActiveSkillHandMidas;
                }
                else
                {
                    // Mana refill is offered only when the mana cap is positive and mana is below
                    // the required fraction; otherwise this slice gives diamonds. The cap check
                    // also keeps the division off a zero divisor.
                    if (Singleton<PlayerModel>.instance.currentManaCap > 0 && Singleton<PlayerModel>.instance.currentMana / Singleton<PlayerModel>.instance.currentManaCap < ServerVarsModel.adsManaRefillPercentRequired)
                    {
                        fairyScript.fairyReward = FairyReward.VideoAdsManaRefill;                      
                    }
                    else
                    {
                        fairyScript.fairyReward = FairyReward.VideoAdsDiamonds;
                    }
                }
            }
            else
            {
                // Once the fairy diamond cap is reached, diamonds are dropped: mana refill keeps
                // its chance, and Midas and coins split the rest evenly. Example: mana 0.2 gives
                // mana below 0.2, Midas below 0.6 and coins above that.
                if (rand2 < ServerVarsModel.adsManaRefillChance)
                {
                    fairyScript.fairyReward = FairyReward.VideoAdsManaRefill;
                }
                else if (rand2 < ServerVarsModel.adsManaRefillChance + ((1 - ServerVarsModel.adsManaRefillChance)  / 2))
                {
                    fairyScript.fairyReward = FairyReward.ActiveSkillHandMidas;
                }
                else
                {
                    fairyScript.fairyReward = FairyReward.VideoAdsCoins;
                }
            }


            
        }
        else
        {
           
            Singleton<AnalyticsModel>.instance.LogFairyShown();
            float rand2 = UnityEngine.Random.value;
            // The non-coin share is split into five equal slices: crit boost, helper boost, tap
            // boost, shadow clone, and a last slice for burst damage.
            float fairyActiveSkillChance = ((1 - ServerVarsModel.fairyDropCoinsChance) / 5);

            if (rand2 < ServerVarsModel.fairyDropCoinsChance)
            {
                fairyScript.fairyReward = FairyReward.DropCoins;
            }
            else if (rand2 < ServerVarsModel.fairyDropCoinsChance + fairyActiveSkillChance && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.CritBoost))
            {
                // A roll in the slice of a skill that is already active falls through to the next
                // check. Example: coin chance 0.5 gives 0.1 slices, so rand2 0.62 picks helper
                // boost, or tap boost if helper boost is active.
                fairyScript.fairyReward = FairyReward.ActiveSkillCritBoost;
            }
            else if (rand2 < ServerVarsModel.fairyDropCoinsChance + fairyActiveSkillChance*2 && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.HelperBoost))
            {
                fairyScript.fairyReward = FairyReward.ActiveSkillHelperBoost;
            }            
            else if (rand2 < ServerVarsModel.fairyDropCoinsChance + fairyActiveSkillChance*3 && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.TapBoost))
            {
                fairyScript.fairyReward = FairyReward.ActiveSkillTapBoost;
            }            
            else if (rand2 < ServerVarsModel.fairyDropCoinsChance + fairyActiveSkillChance*4 && !Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.ShadowClone))
            {
                fairyScript.fairyReward = FairyReward.ActiveSkillShadowClone;
            }
            else if (!Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.CritBoost))
            {
                // Reached from the last slice or from any fall-through, but only while crit boost
                // is inactive; otherwise the fairy drops coins.
                fairyScript.fairyReward = FairyReward.ActiveSkillBurstDamage;

            }
            else
            {
                fairyScript.fairyReward = FairyReward.DropCoins;
            }            
        }
        
        if (FairyEnteredDelegate != null)
        {
            FairyEnteredDelegate(isVideo);
        }

        return true;
    }

    public double GetFairyGoldAmount()
    {
        return Singleton<MonsterModel>.instance.GetChestersonGold() * ServerVarsModel.fairyCoinChestersonCount;
    }

    public double GetFairyAdsGoldAmount()
    {
        // The video coin reward is 10% of the total make-it-rain amount (5000 gives 500);
        // FairyPanelScript shows this figure.
        return Singleton<PerkModel>.instance.GetTotalMakeItRainAmount() * 0.1;
    }
        
    IEnumerator FlyAway (FairyScript fairyScript, float time)
    {
        yield return new WaitForSeconds (time);
        // The Unity null check is also true for a destroyed object, so a fairy that was already
        // sent off, for example by FlyAwayAllFaires, is skipped.
        if (fairyScript != null)
        {
            fairyScript.FlyOffScreenAndDestroy();
            fairyScripts.Remove(fairyScript);
        }
    }
    
    void PrestigeHandler ()
    {
        // A prestige clears every fairy on screen.
        FlyAwayAllFaires ();
    }

}
