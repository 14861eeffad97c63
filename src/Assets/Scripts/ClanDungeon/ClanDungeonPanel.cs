/*
 * Shows the player's clan dungeon from a server response and starts dungeon runs. InitPanel reads
 * times, monster HP and level, helpers and contributions from the response. It rebuilds the
 * contribution list, sets the reward text and the HP bar, and picks one of three states: free
 * play, diamond play, or finished and waiting. It then starts a repeating countdown for that
 * state. When a countdown reaches zero, it asks the server for fresh contributions once and feeds
 * a successful reply back into InitPanel, so the panel refreshes itself. Update animates the HP
 * bar that InitPanel primes. The attack and diamond handlers set the stage logic, spawn the
 * dungeon prefab with the parsed values and close the panel.
 */
using UnityEngine;
using TMPro;
using System;
using System.Collections.Generic;

/// <summary>
/// Clan dungeon panel.
/// </summary>
public class ClanDungeonPanel : PanelScript {
    //Static
    public static Action<bool,DateTime,DateTime> UpdateNextFreePlay;
    
    //Inspector
    public Canvas canvas;
    /// <summary>
    /// Contribution rows are instantiated at this transform's position as its children.
    /// </summary>
    public Transform scrollListParent;
    /// <summary>
    /// Each instance must carry a ContributionListItemScript, which InitPanel calls Init on.
    /// </summary>
    public GameObject contributionPrefab;

    public tk2dSprite clanIcon;
    /// <summary>
    /// Alternate description shown while the dungeon is inactive; the base panel's description is
    /// used while it is active.
    /// </summary>
    public TextMeshPro description2;
    
    [Header("Monster")]
    public tk2dSprite monsterIcon;
    public TextMeshPro monsterLevelText;
    public TextMeshPro monsterNameText;
    public TextMeshPro monsterHPText;
    /// <summary>
    /// totalHPSprite gives the full bar width; oldHPSprite and currentHPSprite are resized between
    /// oldDim and newDim.
    /// </summary>
    public tk2dSlicedSprite oldHPSprite;
    public tk2dSlicedSprite currentHPSprite;
    public tk2dSlicedSprite totalHPSprite;

    [Header("Reward")]
    public GameObject rewardArrow;
    public TextMeshPro rewardText;
    public TextMeshPro bonusText;
    
    [Header("Time")]
    public TextMeshPro timeRemainingText;
    public TextMeshPro timeRemaining;
    public TextMeshPro waitTimeText;
    public TextMeshPro waitTime;

    [Header("Bottom Botton")]
    public tk2dUIItem attackButton;
    public TextMeshPro attackButtonText;
    public tk2dUIItem diamondButton;
    public TextMeshPro diamondButtonText;
    public tk2dUIItem completeButton;
    public TextMeshPro completeButtonText;
    public TextMeshPro costText;

    //Private
    private TimeSpan timeLeft;
    /// <summary>
    /// Read from clan_goal and used as the denominator for HP bar widths.
    /// </summary>
    private int monsterTotalHP;
    private int monsterCurrentHP;
    /// <summary>
    /// Falls back to 5 when the response has no dungeon_diamond_cost.
    /// </summary>
    private int diamondCost;
    /// <summary>
    /// Read from clan_level; InitPanel lowers it by one while the dungeon is inactive, so the
    /// defeated monster is shown.
    /// </summary>
    private int monsterLevel;
    
    /// <summary>
    /// Filled only when dungeon_helpers has exactly two entries, then passed to
    /// ClanDungeonScript.Init; otherwise the earlier values stay.
    /// </summary>
    private string h2Code;
    private string h3Code;
    
    /// <summary>
    /// Rows created by the last InitPanel; destroyed before each rebuild so refreshes do not stack
    /// rows.
    /// </summary>
    private List<GameObject> contributorGO = new List<GameObject>();

    private TimeSpan topTime;
    /// <summary>
    /// Shared by the three countdowns so that reaching zero sends only one refresh request; it
    /// resets to false whenever a countdown shows time left.
    /// </summary>
    private bool topTimeRefreshed = false;

    /// <summary>
    /// Server times, each shifted later by serverBufferTime seconds in InitPanel.
    /// </summary>
    private DateTime startTime;
    private DateTime endTime;
    private DateTime lastTime;

    /// <summary>
    /// Seconds added to every server time, so countdowns reach zero 5 seconds after the server's
    /// moment.
    /// </summary>
    private int serverBufferTime = 5;

    /// <summary>
    /// Each animation stage waits healthAnimDelay seconds and then lerps for healthAnimTime
    /// seconds.
    /// </summary>
    private float healthAnimTime = 0.5f;
    private float healthAnimDelay = 0.5f;

    /// <summary>
    /// Progress counters for the current animation stage, reset at each stage start.
    /// </summary>
    private float healthAnimCurrentTime=0;
    private float healthAnimCurrentDelay=0;
    /// <summary>
    /// True during the first stage, when currentHPSprite shrinks; false during the second, when
    /// oldHPSprite follows.
    /// </summary>
    private bool roundOne = true;
    private bool playHealthAnim = false;
    /// <summary>
    /// Target and start sizes of the HP bars; both start from totalHPSprite and only x is changed.
    /// </summary>
    private Vector2 newDim;
    private Vector2 oldDim;
    
    /// <summary>
    /// Subscribes the handlers once; AttackButtonHandler and DiamondButtonYes unsubscribe
    /// themselves so a second tap cannot start another run.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        diamondButton.OnClick += DiamondButtonHandler;
        attackButton.OnClick += AttackButtonHandler;
    }

    private void Destroy() {
        diamondButton.OnClick -= DiamondButtonHandler;
        attackButton.OnClick -= AttackButtonHandler;
    }
    
    /// <summary>
    /// Runs when the panel opens and again from the countdown refreshes. A failed response closes
    /// the panel, and a player without a clan leaves it unchanged.
    /// </summary>
    public void InitPanel(ServerResponse result) {
        if (result.IsSuccess) {
            if (Singleton<ClanModel>.instance.myClan != null) {
                canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;
                SetFonts();

                startTime = result.GetValueOrDefault<DateTime>("start_time");
                endTime = result.GetValueOrDefault<DateTime>("end_time");
                lastTime = result.GetValueOrDefault<DateTime>("last_time_contributed");
                diamondCost = result.GetValueOrDefault<int>("dungeon_diamond_cost",5);
                monsterLevel = result.GetValueOrDefault<int>("clan_level");
                monsterTotalHP = result.GetValueOrDefault<int>("clan_goal");
                // A missing current_hp defaults to the total, giving a full bar.
                monsterCurrentHP = result.GetValueOrDefault<int>("current_hp",monsterTotalHP);
                bool isDungeonActivated = result.GetValueOrDefault<bool>("active");

                // Adds the buffer to every time so all countdowns use the same offset.
                endTime = endTime.Add(new TimeSpan(0, 0, serverBufferTime));
                lastTime = lastTime.Add(new TimeSpan(0, 0, serverBufferTime));
                startTime = startTime.Add(new TimeSpan(0, 0, serverBufferTime));

                // While inactive, the next start time is stored on ClanModel.
                if (!isDungeonActivated) {
                    Singleton<ClanModel>.instance.dungeonStartTime = startTime;    
                }

                // Bonuses become percentages by treating the model value as a multiplier: 1.25
                // becomes 25. nextBonus uses score + 1 to show what the next clear would give.
                double currentBonus = 0;
                double nextBonus = 0;
                if (Singleton<ClanModel>.instance.myClan != null) {
                    currentBonus = 100*(Singleton<ClanModel>.instance.GetBonusDamageFromClanScore(Singleton<ClanModel>.instance.myClan.score)-1);
                    nextBonus = 100*(Singleton<ClanModel>.instance.GetBonusDamageFromClanScore( Singleton<ClanModel>.instance.myClan.score + 1)-1);
                }

                // Tells any subscribers whether the dungeon is active, along with the buffered
                // last contribution time and start time.
                if (UpdateNextFreePlay != null) {
                    UpdateNextFreePlay(isDungeonActivated,lastTime,startTime);
                }
				
                //Raid Members
                List<object> helpers = result.GetList("dungeon_helpers");
                if (helpers.Count == 2) {
                    h2Code = helpers[0].ToString();
                    h3Code = helpers[1].ToString();
                }

                ////Contributaions
                List<object> clanContribs = result.GetList("contributions");
                // Removes the previous rows before rebuilding the list.
                foreach (GameObject go in contributorGO)
                    Destroy(go);
                contributorGO.Clear();

                // Running rank shown on each row, starting at 1.
                int count = 1;
                // A copy of the member map: members who contributed are removed from it, so the
                // ones left get zero-score rows, and ClanModel's own map is not changed.
                var clanMembers = new Dictionary<string, ClanMember>(Singleton<ClanModel>.instance.myClan.clanMembers);
                foreach (object obj in clanContribs) {
                    Dictionary<string, object> contrib = obj as Dictionary<string, object>;
                    // Entries missing any of the three keys are skipped without using a rank; a
                    // contribution that does not parse shows as 0. Contributors not found in the
                    // member map still get a row.
                    if (contrib.ContainsKey("player_code") && contrib.ContainsKey("contribution") && contrib.ContainsKey("name")) {
                        string id = contrib["player_code"].ToString();
                        string name = contrib["name"].ToString();
                        int score = 0;
                        int.TryParse(contrib["contribution"].ToString(), out score);
                        if (clanMembers.ContainsKey(id)) {
                            clanMembers.Remove(id);
                        }
                        GameObject go = Instantiate(contributionPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
                        go.GetComponent<ContributionListItemScript>().Init(count, name, score, id);
                        count++;
                        contributorGO.Add(go);
                    }
                }

                // Members with no contribution are ranked after all contributors, with score 0, in
                // dictionary order.
                foreach(KeyValuePair<string,ClanMember> pair in clanMembers) {
                    GameObject go = Instantiate(contributionPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
                    go.GetComponent<ContributionListItemScript>().Init(count, pair.Value.playerName, 0, pair.Value.playerID);
                    count++;
                    contributorGO.Add(go);
                }

                // Pads the list to at least five rows with empty placeholders; e.g. three real
                // rows leave count at 4, adding placeholders ranked 4 and 5.
                for (int i = count; i < 6; i++) {
                    GameObject go = Instantiate(contributionPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
                    go.GetComponent<ContributionListItemScript>().Init(i, string.Empty, 0, string.Empty);
                    contributorGO.Add(go);
                }



                clanIcon.SetSprite(GHTool.GetEnumString(Singleton<ClanModel>.instance.myClan.clanIconID));
                    
                title.text = LocalizationModel.GetLocalizedString("CLAN_QUEST");

                // Set UI
                Singleton<LocalizationModel>.instance.SetFont(description2);
                // Only one of the two description objects is visible at a time.
                if (isDungeonActivated) {
                    description2.gameObject.SetActive(false);
                    description.gameObject.SetActive(true);
                    description.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_PANEL_DESC");
                }
                else {
                    description.gameObject.SetActive(false);
                    description2.gameObject.SetActive(true);
                    description2.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_PANEL_DESC_WAIT");
                }

                newDim = totalHPSprite.dimensions;
                oldDim = totalHPSprite.dimensions;
                
                // Inactive: shows only the current bonus without the arrow, labels the monster
                // DEFEATED and targets an empty bar.
                if (!isDungeonActivated) {
                    rewardText.text = LocalizationModel.GetLocalizedString("CLAN_DAMAGE_BONUS");
                    rewardArrow.SetActive(false);
                    bonusText.text = "<#ACFF30>" + GHTool.ShowDoubleInShortString(currentBonus) + "% </color>";
                    monsterLevel--;
                    monsterHPText.text = LocalizationModel.GetLocalizedString("DEFEATED");
                    
                    newDim.x = 0;
                    


                }
                else {
                    // Active: shows current and next bonus, and sizes the bar by remaining HP;
                    // e.g. 300 of 1000 HP with a full width of 200 gives 60.
                    rewardText.text = "<#52B8F0>"+LocalizationModel.GetLocalizedString("REWARD") +":</color> " + LocalizationModel.GetLocalizedString("CLAN_DAMAGE_BONUS");
                    rewardArrow.SetActive(true);
                    bonusText.text = GHTool.ShowDoubleInShortString(currentBonus) + "%          <#ACFF30>" + GHTool.ShowDoubleInShortString(nextBonus) + "% </color>";
                    newDim.x = (float)monsterCurrentHP/(float)monsterTotalHP * totalHPSprite.dimensions.x;
                    monsterHPText.text = monsterCurrentHP + " HP";

                }




                //Handles Animation
                ClanModel clanModel = Singleton<ClanModel>.instance;
                // ClanModel keeps the clan, level and HP seen the last time this panel was set up.
                string oldClan = clanModel.monsterClan;
                int oldLevel = clanModel.monsterLevel;
                int oldHealth = clanModel.monsterHealth;

                // Animates only when the clan and level match the last view and HP dropped; e.g.
                // last seen 500 of 1000 and now 300 with width 200 starts at 100 and ends at 60.
                if (oldClan == clanModel.myClan.clanID && oldLevel == monsterLevel && oldHealth > monsterCurrentHP) { //Animation
                    oldDim.x = (float)oldHealth / (float)monsterTotalHP * totalHPSprite.dimensions.x;                    
                } else { //Do not animation
                    oldDim.x = newDim.x; 
                }


                // Both bars start at the old width and Update animates them; otherwise they are
                // set to their final sizes right away.
                if (oldDim != newDim) { 
                    healthAnimCurrentTime = 0;
                    healthAnimCurrentDelay = 0;
                    oldHPSprite.dimensions = oldDim;
                    currentHPSprite.dimensions = oldDim;
                    roundOne = true;
                    playHealthAnim = true;
                    
                }
                else { //NO Animation
                    oldHPSprite.dimensions = oldDim;
                    currentHPSprite.dimensions = newDim;
                }
                
                // Saves the current state after the comparison, so the next InitPanel animates
                // only damage done after this one.
                clanModel.UpdateOldMonsterState(clanModel.myClan.clanID, monsterLevel, monsterCurrentHP);
                
                monsterIcon.SetSprite(Singleton<ClanDungeonModel>.instance.GetClanDungeonMonsterIconName(monsterLevel));
                monsterLevelText.text = GHTool.Format( LocalizationModel.GetLocalizedString("LEVEL"),monsterLevel);
                // Name keys repeat every 25 levels: level 27 uses the suffix 2.
                monsterNameText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_MONSTER_NAME" + monsterLevel%25);
                
                
                // Stops any countdown from an earlier InitPanel so refreshes do not pile up
                // repeating invokes; the new one runs every 0.2 seconds starting now.
                CancelInvoke("UpdateResetTime");
                CancelInvoke("UpdateFreeTime");
                CancelInvoke("UpdateActiveTime");
                if (isDungeonActivated) { //If dungeon is active


                    timeRemainingText.gameObject.SetActive(true);
                    timeRemaining.gameObject.SetActive(true);
                    timeRemainingText.text = LocalizationModel.GetLocalizedString("TIME_LEFT") +":";
                    InvokeRepeating("UpdateResetTime", 0, 0.2f);

                    // Free play when no contribution time is known or the configured number of
                    // minutes has passed since the last one; e.g. a 60-minute wait with the last
                    // contribution at 10:00 is free from 11:00.
                    if (lastTime == DateTime.MinValue || lastTime.AddMinutes(ServerVarsModel.clanDungoenBetweenFreePlayTime) <= GHTime.currentTimeUTC) { //Free play
                        waitTimeText.gameObject.SetActive(false);
                        waitTime.gameObject.SetActive(false);
                        diamondButton.gameObject.SetActive(false); 
                        completeButton.gameObject.SetActive(false);
                        attackButton.gameObject.SetActive(true);
                        attackButtonText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_PANEL_BUTTON");
                    }
                    else { //Paid Play
                        // Paid play: shows the diamond button with its cost and counts down to the
                        // next free play.
                        attackButton.gameObject.SetActive(false);
                        completeButton.gameObject.SetActive(false);
                        waitTimeText.gameObject.SetActive(true);
                        waitTime.gameObject.SetActive(true);
                        waitTimeText.text = LocalizationModel.GetLocalizedString("FREE_PLAY_IN") + ":";
                        InvokeRepeating("UpdateFreeTime", 0, 0.2f);
                        diamondButton.gameObject.SetActive(true);



                        costText.text = diamondCost + "";
                        diamondButtonText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_PANEL_BUTTON");
                    }
                }
                else {
                    // Inactive: shows the complete button and counts down to the next start.
                    timeRemainingText.gameObject.SetActive(false);
                    timeRemaining.gameObject.SetActive(false);

                    attackButton.gameObject.SetActive(false);
                    diamondButton.gameObject.SetActive(false);                    
                    completeButton.gameObject.SetActive(true);
                    completeButtonText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_COMPLETE_BUTTON");
                    waitTimeText.gameObject.SetActive(true);
                    waitTime.gameObject.SetActive(true);
                    waitTimeText.text = LocalizationModel.GetLocalizedString("PLAY_AGAIN_IN") + ":";
                    InvokeRepeating("UpdateActiveTime", 0, 0.2f);
                }
                
            }
        } else {
            SmallCloseButtonHandler();
        }
    }

    /// <summary>
    /// Applies the current language's font to the monster, reward, time, button and cost labels.
    /// </summary>
    private void SetFonts() {
        Language language = LocalizationModel.currentLanguage;
        Singleton<LocalizationModel>.instance.SetFont(monsterLevelText, language);
        Singleton<LocalizationModel>.instance.SetFont(monsterNameText, language);
        Singleton<LocalizationModel>.instance.SetFont(monsterHPText, language);
        Singleton<LocalizationModel>.instance.SetFont(rewardText, language);
        Singleton<LocalizationModel>.instance.SetFont(bonusText, language);
        Singleton<LocalizationModel>.instance.SetFont(timeRemainingText, language);
        Singleton<LocalizationModel>.instance.SetFont(timeRemaining, language);
        Singleton<LocalizationModel>.instance.SetFont(waitTimeText, language);
        Singleton<LocalizationModel>.instance.SetFont(attackButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(diamondButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(completeButtonText, language);

        Singleton<LocalizationModel>.instance.SetFont(costText, language);
    }

    
    /// <summary>
    /// First stage: after the delay, currentHPSprite lerps from the old to the new width, leaving
    /// oldHPSprite showing the lost part. Second stage: after another delay, oldHPSprite lerps to
    /// match it. With the defaults this takes about 2 seconds.
    /// </summary>
    private void Update() {

        
        if (playHealthAnim) {

            if (healthAnimCurrentDelay < healthAnimDelay) {
                healthAnimCurrentDelay += Time.deltaTime;
            }
            else {
                var animOffDim = new Vector2(Mathf.Lerp(oldDim.x, newDim.x, healthAnimCurrentTime / healthAnimTime), oldDim.y);
                
                if (roundOne) currentHPSprite.dimensions = animOffDim; //Animation -> health bar goes down
                else oldHPSprite.dimensions = animOffDim; //Back to positive dimension animation
                
                healthAnimCurrentTime += Time.deltaTime;
                // Each stage snaps to newDim at its end, so frame timing cannot leave the bar
                // short of the target.
                if (healthAnimCurrentTime > healthAnimTime) {
                    if (roundOne) {
                        currentHPSprite.dimensions = newDim;

                        healthAnimCurrentTime = 0;
                        healthAnimCurrentDelay = 0;
                        roundOne = false;
                    } else {
                        oldHPSprite.dimensions = newDim;
                        playHealthAnim = false;
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Unsubscribes first to block repeat taps, then starts a run passing false and 0, where the
    /// diamond path passes true and the cost.
    /// </summary>
    private void AttackButtonHandler() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        attackButton.OnClick -= AttackButtonHandler;

        Singleton<StageLogicController>.instance.SetStageLogic(StageType.ClanDungeon);
        // Loaded by Resources path, so the prefab must stay at
        // Prefabs/ClanPrefabs/ClanDungeonPrefab under a Resources folder.
        GameObject clanBossPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/ClanPrefabs/ClanDungeonPrefab"));


        ClanDungeonScript clanDungscript = clanBossPrefab.GetComponent<ClanDungeonScript>();
        clanDungscript.Init(h2Code, h3Code, monsterCurrentHP, monsterTotalHP,monsterLevel, false,0);
        
        BigCloseButtonHandler();
    }
    
    private void DiamondButtonHandler() {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects, 1f);
        // Goes on only when CheckEnoughDiamondsShowPanel returns true; the confirmation text shows
        // the cost followed by a text sprite.
        if (Singleton<PlayerModel>.instance.CheckEnoughDiamondsShowPanel( diamondCost, PurchaseType.ClanDungeonRetry,monsterLevel.ToString() )) {
            Singleton<PanelModel>.instance.CreateSmallConfirmationPanel(
                LocalizationModel.GetLocalizedString("CLAN_DUNGEON_DIAMOND_PLAY_TITLE"), 
                string.Format( LocalizationModel.GetLocalizedString("CLAN_DUNGEON_DIAMOND_PLAY_DESC"),
                    diamondCost.ToString() + "<sprite=\"textSprites\" index=0>"),
                DiamondButtonYes);
        }
    }

    /// <summary>
    /// Runs on confirmation: starts a paid run with the cost, closes the panel and then logs the
    /// diamond purchase for the current level.
    /// </summary>
    private void DiamondButtonYes(PanelScript iPanel) {
        diamondButton.OnClick -= DiamondButtonHandler;
        
        Singleton<StageLogicController>.instance.SetStageLogic(StageType.ClanDungeon);
        GameObject clanBossPrefab = (GameObject)Instantiate(Resources.Load("Prefabs/ClanPrefabs/ClanDungeonPrefab"));

        ClanDungeonScript clanDungscript = clanBossPrefab.GetComponent<ClanDungeonScript>();
        clanDungscript.Init(h2Code, h3Code, monsterCurrentHP, monsterTotalHP, monsterLevel, true, diamondCost);

        BigCloseButtonHandler();
        Singleton<AnalyticsModel>.instance.LogPurchaseItem(PurchaseType.ClanDungeonRetry, monsterLevel.ToString() , ResourceType.Diamond, diamondCost, 1);
    }
    
    /// <summary>
    /// Counts down to the buffered end time as zero-padded HH:MM:SS; e.g. 1 h 5 min 9 s shows
    /// "01:05:09".
    /// </summary>
    private void UpdateResetTime() {

        TimeSpan lastTime = endTime - GHTime.currentTimeUTC;

        string time = string.Empty;
        // At or past zero it shows 00:00:00 and sends one refresh; a successful reply re-runs
        // InitPanel, which replaces this countdown.
        if (lastTime > TimeSpan.Zero) {
            time += lastTime.Hours < 10 ? "0" + lastTime.Hours.ToString() : lastTime.Hours.ToString();
            time += ":";
            time += lastTime.Minutes < 10 ? "0" + lastTime.Minutes.ToString() : lastTime.Minutes.ToString();
            time += ":";
            time += lastTime.Seconds < 10 ? "0" + lastTime.Seconds.ToString() : lastTime.Seconds.ToString();

            topTimeRefreshed = false;
        } else {
            lastTime = TimeSpan.Zero;
            time = "00:00:00";

            if (!topTimeRefreshed) {
                topTimeRefreshed = true;
                ServerAPI.DungeonContributions((ServerResponse response)=> {
                    if(response.IsSuccess){
                        InitPanel(response);
                    }
                },null);
            }
        }
        
        timeRemaining.text = time;
    }

    private void UpdateFreeTime() {
        // Time left is the free-play wait minus the time since the last contribution; e.g. a
        // 60-minute wait with 45 minutes gone shows "00:15:00", in green through the rich text
        // tag.
        TimeSpan lastTime = new TimeSpan(0, ServerVarsModel.clanDungoenBetweenFreePlayTime, 0) - (GHTime.currentTimeUTC - this.lastTime);

        string time = string.Empty;
        if (lastTime > TimeSpan.Zero) {
            time += lastTime.Hours < 10 ? "0" + lastTime.Hours.ToString() : lastTime.Hours.ToString();
            time += ":";
            time += lastTime.Minutes < 10 ? "0" + lastTime.Minutes.ToString() : lastTime.Minutes.ToString();
            time += ":";
            time += lastTime.Seconds < 10 ? "0" + lastTime.Seconds.ToString() : lastTime.Seconds.ToString();

            topTimeRefreshed = false;
        } else {
            lastTime = TimeSpan.Zero;
            time = "00:00:00";

            if (!topTimeRefreshed) {
                topTimeRefreshed = true;
                ServerAPI.DungeonContributions((ServerResponse response)=> {
                    if(response.IsSuccess){
                        InitPanel(response);
                    }
                },null);
            }
        }
        
        waitTime.text = "<#ACFF30>"+ time+"</color>";
    }
    
    /// <summary>
    /// Counts down to the buffered next start time and refreshes the panel once when it is reached.
    /// </summary>
    private void UpdateActiveTime() {

        TimeSpan lastTime =  startTime - GHTime.currentTimeUTC;

        string time = string.Empty;
        if (lastTime > TimeSpan.Zero) {
            time += lastTime.Hours < 10 ? "0" + lastTime.Hours.ToString() : lastTime.Hours.ToString();
            time += ":";
            time += lastTime.Minutes < 10 ? "0" + lastTime.Minutes.ToString() : lastTime.Minutes.ToString();
            time += ":";
            time += lastTime.Seconds < 10 ? "0" + lastTime.Seconds.ToString() : lastTime.Seconds.ToString();

            topTimeRefreshed = false;
        } else {
            lastTime = TimeSpan.Zero;
            time = "00:00:00";

            if (!topTimeRefreshed) {
                topTimeRefreshed = true;
                ServerAPI.DungeonContributions((ServerResponse response)=> {
                    if(response.IsSuccess){
                        InitPanel(response);
                    }
                },null);
            }
        }
        waitTime.text = "<#ACFF30>"+ time+"</color>";
    }
}
