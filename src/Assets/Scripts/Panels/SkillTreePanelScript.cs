/*
 * Runs a talent-tree panel where the player spends skill points, keeping its own level table
 * (UI_idToLevelDict) that moves ahead of SkillTreeModel until the server confirms. Each upgrade is
 * applied locally at once, counted per talent and added to spentPointsServer. CallServer then
 * throttles sending, so upgrades made within serverGapTime go out together through
 * ServerReturnCallDelegate. Each reply goes first to Upgrade_Callback, which stores confirmed
 * levels in the model or refunds points and recopies levels on failure, and then to
 * ServerResponseCallback, which reopens sending and, once the panel is closing, destroys it. Reset
 * is a separate diamond-priced server call that zeroes every level.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using TMPro;

public class SkillTreePanelScript : PanelScript
{
    /// <summary>
    /// Collider enabled in Init and disabled in Close.
    /// </summary>
    public BoxCollider blocker;

    [Header("Main Stuff")]
    public GameObject mainContainer;
    public tk2dUIItem[] skillTreeButtons;

    public tk2dUIItem upgradeButton;
    public tk2dUIItem resetButton;
    public GameObject lockedBlocker;
    public GameObject borderHighlight;

    public TextMeshPro currentSkillPoints;

    [Header("Bottom Panel")]
    public tk2dSprite currentIcon;
    public TextMeshPro titleText;
    public TextMeshPro talentLevelText;
    public TextMeshPro costText;
    public TextMeshPro currentSkillDescText;
    public TextMeshPro currentSkillAmountText;
    public TextMeshPro currentSkillNextDescText;
    public TextMeshPro upgradeButtonText;

    public TextMeshPro stageLevelRequirementText;
    public GameObject nextUpgradeText;

    public tk2dSprite resetBlinkSprite;

    private TalentItemScript currentSelectedSkill;
    public Action<TalentID> SkillTreeSkillChangedDelegate;

    /// <summary>
    /// Per-talent levels shown by the panel. Seeded from the model, raised on each local upgrade
    /// before the server confirms it, and recopied from the model when a send fails.
    /// </summary>
    private Dictionary<TalentID, int> UI_idToLevelDict;

    private bool panelClosing = false;
    // 升级事件的记录（服务器通信用）
    private Dictionary<TalentID, int> idToUpgradeTimesDict = new Dictionary<TalentID, int>(GHComparers.TalentIDComparer);


    /// <summary>
    /// Points spent locally and not yet confirmed by the server. Refunded in full when an upgrade
    /// send fails.
    /// </summary>
    private int spentPointsServer = 0;
    /// <summary>
    /// Snapshot of spentPointsServer taken when a send starts. On success it is subtracted, so only
    /// points spent while the request was out remain: spend 3, send (snapshot 3), spend 2 more, and
    /// success leaves 2.
    /// </summary>
    private int previousPointsServer;

    /// <summary>
    /// Sends the batched upgrade counts. Built in Init and invoked by LaunchServerCall and by
    /// Close.
    /// </summary>
    private Action ServerReturnCallDelegate;
    /// <summary>
    /// Set false when a send is scheduled and true again when its reply arrives, so a new send is
    /// not scheduled while one is pending.
    /// </summary>
    private bool canCallServer = true;
    /// <summary>
    /// Seconds LaunchServerCall waits before sending; upgrades made during this gap join the same
    /// batch.
    /// </summary>
    private float serverGapTime = 2.0f;

    /// <summary>
    /// True while a WaitForNextServerCall loop is polling, so CallServer does not start a second
    /// one.
    /// </summary>
    private bool isWaiting = false;
    /// <summary>
    /// Poll interval in seconds used by WaitForNextServerCall.
    /// </summary>
    private float serverPollTime = 1.0f;

    /// <summary>
    /// Must run before the panel is used, because it builds the level table and the send delegate.
    /// indexToStartWith must index a non-null button.
    /// </summary>
    public void Init(int indexToStartWith = 0)
    {
        Singleton<LocalizationModel>.instance.SetFont(titleText);
        title.text = LocalizationModel.GetLocalizedString("SKILL_TREE");

        // Reset so replies after reopening update the panel instead of destroying it.
        panelClosing = false;
        mainContainer.SetActive(true);
        blocker.enabled = true;

        Singleton<SkillTreeModel>.instance.Init();
        UpdatePlayerPointText();

        // The panel's own copy, using the talent comparer, so local upgrades leave the model
        // untouched until the server confirms them.
        UI_idToLevelDict = new Dictionary<TalentID, int>(Singleton<SkillTreeModel>.instance.idToLevelDict, GHComparers.TalentIDComparer);
        idToUpgradeTimesDict = new Dictionary<TalentID, int>(GHComparers.TalentIDComparer);
        ClearCurrentUpgradedTimes();

        for (int x = 0; x < skillTreeButtons.Length; x++)
        {
            if (skillTreeButtons[x] == null)
            {
                continue;
            }

            // Declared inside the loop so each click handler captures its own item rather than the
            // last one.
            TalentItemScript skillTreeItemScript = skillTreeButtons[x].GetComponent<TalentItemScript>();
            skillTreeButtons[x].OnClick += () => {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
                SkillTreeButtonClicked(skillTreeItemScript);
            };

            int starting_level = UI_idToLevelDict[skillTreeItemScript.skillTreeID];
            skillTreeItemScript.Init(starting_level, starting_level > 0);
            TweenUpgrade(skillTreeItemScript);
            UpdateSkillButtons(skillTreeItemScript);
        }

        upgradeButton.OnClick += UpgradeButtonPressed;
        resetButton.OnClick += ResetButtonClicked;
        Singleton<PlayerModel>.instance.SkillPointChangedDelegate += SkillPointChangedHandler;
        SkillPointChangedHandler((int)Singleton<PlayerModel>.instance.skillPointsSpentServer);     // 第一次进来这里会初始化 button 状态。

        // Runs once per send: it snapshots the unconfirmed points, sends the per-talent counts and
        // clears them at once, so upgrades made while the request is out start a new batch. The
        // reply updates levels and points before reopening sending.
        ServerReturnCallDelegate += () =>
        {
            previousPointsServer = spentPointsServer;
            ServerAPI.UpdateSkillTree(idToUpgradeTimesDict, (ServerResponse response) =>
            {
                Upgrade_Callback(response);
                ServerResponseCallback(response);
            }, null);

            ClearCurrentUpgradedTimes();
        };

        // Selecting the starting talent also starts WaitForNextServerCall, which schedules a first
        // send through CallServer when none is pending.
        SkillTreeButtonClicked(skillTreeButtons[indexToStartWith].GetComponent<TalentItemScript>());
        currentSelectedSkill.Highlight(true);
        borderHighlight.transform.position = new Vector3(currentSelectedSkill.transform.position.x, currentSelectedSkill.transform.position.y, borderHighlight.transform.position.z);

        UpdateLanguage(LocalizationModel.currentLanguage);
        UpdateBottomPanel();
    }

    /// <summary>
    /// Reapplies the given language's font to each text field of the panel after the base class
    /// update.
    /// </summary>
    public override void UpdateLanguage(Language language)
    {
        base.UpdateLanguage(language);

        Singleton<LocalizationModel>.instance.SetFont(currentSkillPoints, language);
        Singleton<LocalizationModel>.instance.SetFont(title, language);
        Singleton<LocalizationModel>.instance.SetFont(titleText, language);
        Singleton<LocalizationModel>.instance.SetFont(talentLevelText, language);
        Singleton<LocalizationModel>.instance.SetFont(costText, language);
        Singleton<LocalizationModel>.instance.SetFont(currentSkillDescText, language);
        Singleton<LocalizationModel>.instance.SetFont(currentSkillAmountText, language);
        Singleton<LocalizationModel>.instance.SetFont(currentSkillNextDescText, language);
        Singleton<LocalizationModel>.instance.SetFont(upgradeButtonText, language);
        Singleton<LocalizationModel>.instance.SetFont(stageLevelRequirementText, language);
    }

    /// <summary>
    /// Ignores the passed value and reads the server-side spent total. The reset button is shown
    /// only when that total is not zero.
    /// </summary>
    void SkillPointChangedHandler(int skillPoints)
    {
        if((int)Singleton<PlayerModel>.instance.skillPointsSpentServer == 0)
        {
            resetButton.gameObject.SetActive(false);
        }
        else
        {
            resetButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Public way to select a talent by button index. Takes the same path as a tap, without the
    /// click sound.
    /// </summary>
    public void ClickAtIndex(int index)
    {
        SkillTreeButtonClicked(skillTreeButtons[index].GetComponent<TalentItemScript>());
    }
    /// <summary>
    /// Asks for confirmation with the diamond price. If the player can pay, it resets on the server
    /// and mirrors the result locally.
    /// </summary>
    void ResetButtonClicked()
    {
        Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
        int diamondCost = Singleton<SkillTreeModel>.instance.GetCurrentResetCost();
        // The {0} placeholder gets the cost followed by an inline TextMeshPro sprite tag.
        Singleton<PanelModel>.instance.CreateConfirmationPanel(LocalizationModel.GetLocalizedString("CONFIRMATION"), LocalizationModel.GetLocalizedString("SKILL_TREE_RESET_CONFIRMATION").Replace("{0}", diamondCost.ToString() + "<sprite=\"textSprites\" index=0>"),
        (a) => {
            if (Singleton<PlayerModel>.instance.CheckEnoughDiamondsShowPanel(diamondCost, PurchaseType.SkillTreeReset))
            {
                // Stops scheduled sends and polling and resets both throttling flags, so none of
                // them runs while the reset request is out.
                StopAllCoroutines();
                canCallServer = true;
                isWaiting = false;
                int screenBlockerID = ScreenBlocker.Add(30);
                ServerAPI.ResetSkillTree((response) => {
                    ScreenBlocker.Remove(screenBlockerID);

                    if (response.IsSuccess)
                    {
                        StartCoroutine(ResetBlinkAnim());
                        // Diamonds are deducted locally only after the server accepts the reset.
                        // Points are resynced from the response data.
                        Singleton<PlayerModel>.instance.SpendDiamonds(diamondCost, DiamondTransactionType.Server);
                        Singleton<PlayerModel>.instance.SyncSkillPoints(response.GetData());

                        Singleton<SkillTreeModel>.instance.ResetSkills();

                        for (int x = 0; x < skillTreeButtons.Length; x++)
                        {
                            // Buttons are zeroed only while the panel is active. Otherwise
                            // UI_idToLevelDict keeps the old levels until the next Init recopies
                            // them.
                            if (skillTreeButtons[x] != null && gameObject.activeInHierarchy)
                            {
                                TalentItemScript talentItemScript = skillTreeButtons[x].GetComponent<TalentItemScript>();
                                UI_idToLevelDict[talentItemScript.skillTreeID] = 0;
                                int currentLevel = 0;
                                talentItemScript.Init(currentLevel, false);
                                talentItemScript.CanUpgrade(false);
                                UpdateSkillButtons(talentItemScript);
                                TweenUpgrade(talentItemScript);
                            }
                        }
                        ClearCurrentUpgradedTimes();
                        UpdateBottomPanel();
                        // Selecting the first talent again refreshes the upgrade button for level
                        // 0 and restarts the send polling stopped above.
                        SkillTreeButtonClicked(skillTreeButtons[0].GetComponent<TalentItemScript>());
                        Singleton<SaveModel>.instance.Save(true);

                        Singleton<AnalyticsModel>.instance.LogPurchaseItem(PurchaseType.SkillTreeReset, GHTool.GetEnumString(PurchaseType.SkillTreeReset), ResourceType.Diamond, diamondCost, 1);
                    }
                    else
                    {
                        Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR_HEADER"), LocalizationModel.GetLocalizedString("SKILL_TREE_RESET_ERROR"));
                    }
                });
            }
        },
        null, null);
    }

    /// <summary>
    /// Flashes the reset overlay: shown at 0.7 alpha, faded to transparent over 0.5 seconds, then
    /// hidden. At 0.25 seconds into the fade the lerp factor is 0.5, which gives alpha 0.35.
    /// </summary>
    IEnumerator ResetBlinkAnim()
    {
        Color whiteWithAlpha = new Color(1, 1, 1, 0.7f);
        Color whiteNoAlpha = new Color(1, 1, 1, 0);

        resetBlinkSprite.gameObject.SetActive(true);

        resetBlinkSprite.color = whiteWithAlpha;

        yield return new WaitForEndOfFrame();

        float colorFadeTime = 0.5f;
        float timer = 0;
        while (timer < colorFadeTime)
        {
            resetBlinkSprite.color = Color.Lerp(whiteWithAlpha, whiteNoAlpha, timer / colorFadeTime);
            yield return null;
            // The timer advances after the yield, so the first faded frame uses factor 0 and the
            // last lerped frame stays below 1. The clear colour set below completes the fade.
            timer += Time.deltaTime;
        }
        resetBlinkSprite.color = Color.clear;
        resetBlinkSprite.gameObject.SetActive(false);
    }
    /// <summary>
    /// Moves the highlight and border to the tapped talent and enables the upgrade button only when
    /// points, stage and prerequisite allow. It then refreshes the bottom panel and starts the send
    /// poll.
    /// </summary>
    void SkillTreeButtonClicked(TalentItemScript skillTreeIS)
    {
        if (currentSelectedSkill != null && gameObject.activeInHierarchy)
        {
            currentSelectedSkill.Highlight(false);
        }

        skillTreeIS.Highlight(true);
        currentSelectedSkill = skillTreeIS;
        borderHighlight.transform.position = new Vector3(currentSelectedSkill.transform.position.x, currentSelectedSkill.transform.position.y, borderHighlight.transform.position.z);

        bool prereqUnlocked = IsPrereqUnlocked(Singleton<SkillTreeModel>.instance.idToSkillDict[currentSelectedSkill.skillTreeID]);

        SetUpgradeButtonActive(CanUpgrade(currentSelectedSkill.skillTreeID) && prereqUnlocked && Singleton<SkillTreeModel>.instance.GetStageReqMet(currentSelectedSkill.skillTreeID));

        UpdateBottomPanel();
        // Started by name so CallServer's StopCoroutine by name can cancel it.
        StartCoroutine("WaitForNextServerCall");
    }

    void ClearCurrentUpgradedTimes()
    {
        idToUpgradeTimesDict.Clear();
    }

    /// <summary>
    /// Throttles sends. If none is pending, it schedules one after serverGapTime; otherwise it
    /// starts a single poll that retries once the pending reply reopens sending. With no send
    /// pending, taps at 0 and 1 second both go out in the batch sent at 2 seconds.
    /// </summary>
    public void CallServer()
	{
		// StopCoroutine with a string cancels only a poll started by name, as in
		// SkillTreeButtonClicked.
		StopCoroutine("WaitForNextServerCall");

        if (canCallServer)
        {
            StartCoroutine(LaunchServerCall());
        }
        else if (!isWaiting)
        {
            StartCoroutine(WaitForNextServerCall());
        }
    }

    /// <summary>
    /// Closes the gate before waiting, so calls during the gap fall through to polling. The
    /// delegate then sends everything counted so far.
    /// </summary>
    IEnumerator LaunchServerCall()
    {
        canCallServer = false;
        isWaiting = false;

        yield return new WaitForSeconds(serverGapTime);

        if(ServerReturnCallDelegate != null)
		{
            ServerReturnCallDelegate();
        }
    }

    /// <summary>
    /// Polls every serverPollTime seconds until the previous reply sets canCallServer, then
    /// schedules the next send. If sending is already open, it calls CallServer before the first
    /// yield.
    /// </summary>
    IEnumerator WaitForNextServerCall()
    {
        isWaiting = true;

        // One WaitForSeconds instance is reused across iterations.
        WaitForSeconds waitTime = new WaitForSeconds(serverPollTime);

        while (!canCallServer)
        {
            yield return waitTime;
        }

        isWaiting = false;
        CallServer();
    }

    /// <summary>
    /// Second step of each reply, after Upgrade_Callback. It reopens sending. On a failure while
    /// the panel is open, it closes sending again, shows an alert and stops all coroutines, and
    /// dismissing the alert reopens sending only if the account is synced. When the panel is
    /// closing, the reply completes the close by destroying it.
    /// </summary>
    void ServerResponseCallback(ServerResponse result)
    {
        canCallServer = true;

        if (!panelClosing)
        {
            if (result.IsSuccess)
            {
            }
            else
            {
                canCallServer = false;

                Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR_HEADER"), LocalizationModel.GetLocalizedString("SKILL_TREE_SERVER_ERROR1"), (a) =>
                {
                    canCallServer = Singleton<AccountModel>.instance.IsSyncedToServer();
                }, (a) =>
                {
                    canCallServer = Singleton<AccountModel>.instance.IsSyncedToServer();
                });

                StopAllCoroutines();
            }
        }
        else if (this != null)
        {
            base.DestroyPanel();
        }
    }

    /// <summary>
    /// Without a server sync the panel shows an alert and closes instead of upgrading.
    /// </summary>
    void UpgradeButtonPressed()
    {
        if (Singleton<AccountModel>.instance.IsSyncedToServer())
        {
            if (currentSelectedSkill != null)
            {
                Singleton<AudioController>.instance.PlaySound(SoundEnum.TapButton1, AudioGroupEnum.SoundEffects);
                // The current level indexes the entry holding the cost of the next level; at level
                // 0, entry 0 is the unlock cost.
                int currentLevelIndex = UI_idToLevelDict[currentSelectedSkill.skillTreeID];
                TalentInfoItem skillTreeInfo = Singleton<SkillTreeModel>.instance.idToSkillDict[currentSelectedSkill.skillTreeID].upgradeInfoList[currentLevelIndex];
                if (skillTreeInfo.unlockCost == -1) { UpdateBottomPanel(); return; }    // 已经满级的情况

                // Points are deducted only if SpendSkillPoints returns true. The level then rises
                // locally and the cost joins the unconfirmed total.
                if (!Singleton<SkillTreeModel>.instance.GetSkillCapped(currentSelectedSkill.skillTreeID) && Singleton<PlayerModel>.instance.SpendSkillPoints(skillTreeInfo.unlockCost))
                {
                    spentPointsServer += skillTreeInfo.unlockCost;

                    if (UI_idToLevelDict.ContainsKey(TalentID.None)) 
                    {
                        UI_idToLevelDict.Remove(TalentID.None);
                    }

                    // Counting repeats lets several levels of one talent go out in a single send:
                    // two taps on one talent send 2.
                    if (idToUpgradeTimesDict.ContainsKey(currentSelectedSkill.skillTreeID))
                    {
                        idToUpgradeTimesDict[currentSelectedSkill.skillTreeID]++;
                    }
                    else
                    {
                        idToUpgradeTimesDict.Add(currentSelectedSkill.skillTreeID, 1);
                    }

                    UI_idToLevelDict[currentSelectedSkill.skillTreeID]++;
                    currentSelectedSkill.Unlock(true);
                    currentSelectedSkill.BlinkUpgrade();

                    // Every item's unlock tween is rechecked, since a new level can satisfy
                    // another talent's prerequisite.
                    for (int x = 0; x < skillTreeButtons.Length; x++)
                    {
                        if (skillTreeButtons[x] != null)
                        {
                            TalentItemScript talentItemScript = skillTreeButtons[x].GetComponent<TalentItemScript>();
                            if (currentSelectedSkill.skillTreeID == talentItemScript.skillTreeID)
                            {
                                UpdateSkillButtons(talentItemScript);
                            }

                            TweenUpgrade(talentItemScript);
                        }
                    }

                    CallServer();

                    UpdatePlayerPointText();

                }

                // Runs even when nothing was spent, so the button and the panel match the current
                // points.
                SetUpgradeButtonActive(CanUpgrade(currentSelectedSkill.skillTreeID) && Singleton<SkillTreeModel>.instance.GetStageReqMet(currentSelectedSkill.skillTreeID));
                for (int x = 0; x < skillTreeButtons.Length; x++)
                {
                    if (skillTreeButtons[x] != null)
                    {
                        TalentItemScript talentItemScript = skillTreeButtons[x].GetComponent<TalentItemScript>();
                        UpdateSkillButtons(talentItemScript);
                        if (talentItemScript.skillTreeID != currentSelectedSkill.skillTreeID)
                        {
                            talentItemScript.Highlight(false);
                        }
                    }
                }

                UpdateBottomPanel();
                currentSelectedSkill.Highlight(true);
                borderHighlight.transform.position = new Vector3(currentSelectedSkill.transform.position.x, currentSelectedSkill.transform.position.y, borderHighlight.transform.position.z);
            }
        }
        else
        {
            Singleton<PanelModel>.instance.CreateAlertPanel(LocalizationModel.GetLocalizedString("ERROR_HEADER"), LocalizationModel.GetLocalizedString("INTERNET_REQUIRED"));

            DestroyPanel();
        }
    }

    /// <summary>
    /// First step of each reply. On success, server levels go into SkillTreeModel (ids the model
    /// lacks are skipped), points and bonuses are synced, and only points spent during the request
    /// stay unconfirmed; the panel's own levels are kept. On failure, pending counts are dropped,
    /// unconfirmed points are refunded and levels are recopied from the model, which undoes the
    /// local upgrades.
    /// </summary>
    private void Upgrade_Callback(ServerResponse response)
    {
        if (response.IsSuccess)
        {

            List<object> skillJsonList = response.GetValueOrEmpty<List<object>>("skills");
            for (int x = 0; x < skillJsonList.Count; x++)
            {
                Dictionary<string, object> skillInfo = (Dictionary<string, object>)skillJsonList[x];

                string id = skillInfo["skill_id"].ToString();
                // Enum.Parse throws if the server sends a name that is not a TalentID.
                TalentID talentID = (TalentID)System.Enum.Parse(typeof(TalentID), id);
                int level = int.Parse(skillInfo["level"].ToString());

                if (Singleton<SkillTreeModel>.instance.idToLevelDict.ContainsKey(talentID))
                {
                    Singleton<SkillTreeModel>.instance.idToLevelDict[talentID] = level;
                }
            }

            Singleton<PlayerModel>.instance.SyncSkillPoints(response.GetData());
            Singleton<SkillTreeModel>.instance.ApplyAllBonuses();
            spentPointsServer -= previousPointsServer;
        }
        else
        {
            ClearCurrentUpgradedTimes();
            Singleton<PlayerModel>.instance.AddSkillPoints(spentPointsServer);
            spentPointsServer = 0;

            UI_idToLevelDict.Clear();   // 注意，再拷一次 SkillTreeModel 里面的东西
            UI_idToLevelDict = new Dictionary<TalentID, int>(Singleton<SkillTreeModel>.instance.idToLevelDict, GHComparers.TalentIDComparer);
        }

        // Refreshes every item and the selected highlight after either outcome.
        for (int x = 0; x < skillTreeButtons.Length; x++)
        {
            if (skillTreeButtons[x] != null)
            {
                TalentItemScript talentItemScript = skillTreeButtons[x].GetComponent<TalentItemScript>();

                UpdateSkillButtons(talentItemScript);
                if (talentItemScript.skillTreeID != currentSelectedSkill.skillTreeID)
                {
                    talentItemScript.Highlight(false);
                }
            }
        }

        UpdateBottomPanel();

        if (currentSelectedSkill != null)
        {
            currentSelectedSkill.Highlight(true);
            borderHighlight.transform.position = new Vector3(currentSelectedSkill.transform.position.x, currentSelectedSkill.transform.position.y, borderHighlight.transform.position.z);
 
        }

        UpdatePlayerPointText();

    }



    /// <summary>
    /// Plays the ready-to-unlock animation only on a level-0 talent that CanUpgrade allows and
    /// whose prerequisite is None or already levelled. Any other case stops it, and inactive items
    /// are skipped.
    /// </summary>
    void TweenUpgrade(TalentItemScript talentItemScript)
    {
        if (!talentItemScript.gameObject.activeInHierarchy) { return; }

        TalentID id = Singleton<SkillTreeModel>.instance.idToSkillDict[talentItemScript.skillTreeID].requirement;
        bool shouldTween = id == TalentID.None;
        if (UI_idToLevelDict.ContainsKey(id))
        {
            shouldTween = shouldTween || UI_idToLevelDict[id] > 0;
        }

        bool canUpgrade = CanUpgrade(talentItemScript.skillTreeID);
        bool talentLocked = UI_idToLevelDict[talentItemScript.skillTreeID] == 0;
        if (canUpgrade && shouldTween && talentLocked)
        {
            talentItemScript.TweenUpgrade();
        }
        else
        {
            talentItemScript.StopTweenUpgrade();
        }
    }

    /// <summary>
    /// Fills the bottom panel from the selected talent's local level. upgradeInfoList[level] holds
    /// the cost of the next level, and an unlockCost of -1 marks the maximum.
    /// </summary>
    void UpdateBottomPanel()
    {
        if (currentSelectedSkill == null)
        {
            GHDebug.LogError("No skill was selected somehow");
            return;
        }

        int level = UI_idToLevelDict[currentSelectedSkill.skillTreeID];
        Talent skill = Singleton<SkillTreeModel>.instance.idToSkillDict[currentSelectedSkill.skillTreeID];

        titleText.text = LocalizationModel.GetLocalizedString(currentSelectedSkill.localizationTextHeader);

        currentIcon.SetSprite(currentSelectedSkill.mainIcon.GetComponent<tk2dSprite>().spriteId);

        string nextUpString = LocalizationModel.GetLocalizedString(currentSelectedSkill.localizationTextHeader + "_NEXTDESC");
        if (level < skill.upgradeInfoList.Count)
        {
            // At level 0 the amount from entry 1 is shown, which is what the first unlock grants.
            // Level 0 shows entry 1; level 2 shows entry 2.
            double currentMultiplier = (level == 0) ? skill.upgradeInfoList[level + 1].amount : skill.upgradeInfoList[level].amount;
            currentSkillAmountText.text = nextUpString.Replace("{0}", GHTool.ShowDoubleInShortString(currentMultiplier, true));
            currentSkillDescText.text = LocalizationModel.GetLocalizedString(currentSelectedSkill.localizationTextHeader + "_DESC");
            currentSkillDescText.text = currentSkillDescText.text.Replace("{0}", GHTool.ShowDoubleInShortString(currentMultiplier, true));
        }

        // Next-level text is shown only while a further entry exists. A locked talent shows an
        // availability message instead.
        if (level + 1 < skill.upgradeInfoList.Count)
        {
            double nextMultiplier = skill.upgradeInfoList[level + 1].amount;
            string nextUpString2 = LocalizationModel.GetLocalizedString(currentSelectedSkill.localizationTextHeader + "_NEXTDESC");
            nextUpString2 = nextUpString2.Replace("{0}", GHTool.ShowDoubleInShortString(nextMultiplier, true));
            currentSkillNextDescText.text = level == 0 ? LocalizationModel.GetLocalizedString("SKILL_TREE_REQ_AVAILABLE") : nextUpString2;
        }

        if (level > 0)
        {
            SetLockedBlockerActive(false);
            talentLevelText.text = GHTool.Format(LocalizationModel.GetLocalizedString("LEVEL_SHORT"), "<color=#00BFFFFF>" + level + "</color>");
            upgradeButtonText.text = LocalizationModel.GetLocalizedString("UPGRADE");
            if (skill.upgradeInfoList[level].unlockCost != -1)
            {
                costText.text = GHTool.Format(LocalizationModel.GetLocalizedString("NUM_SKILL_POINTS"), Singleton<SkillTreeModel>.instance.idToSkillDict[currentSelectedSkill.skillTreeID].upgradeInfoList[level].unlockCost.ToString());
                currentSelectedSkill.SetLevelText(level.ToString());
            }
            else
            {
                costText.text = LocalizationModel.GetLocalizedString("MAX");
                currentSelectedSkill.SetLevelText(level.ToString());
                SetLockedBlockerActive(true);
                stageLevelRequirementText.text = LocalizationModel.GetLocalizedString("MAX");
            }

            currentSelectedSkill.Unlock(true);
        }
        else
        {
            // A locked talent shows its stage requirement and is blocked if that stage has not
            // been reached.
            SetStageAvailable();
            talentLevelText.text = "<color=#B3B3B3FF>" + LocalizationModel.GetLocalizedString("LOCKED") + "</color>";
            upgradeButtonText.text = LocalizationModel.GetLocalizedString("UNLOCK");
            costText.text = GHTool.Format(LocalizationModel.GetLocalizedString("NUM_SKILL_POINTS"), Singleton<SkillTreeModel>.instance.idToSkillDict[currentSelectedSkill.skillTreeID].upgradeInfoList[level].unlockCost.ToString());
        }
    }

    /// <summary>
    /// Matches one item's look to its local level: unlocked above 0, prerequisite flag true when
    /// there is no requirement or the requirement has a level, plus the CanUpgrade state. The
    /// requirement id must be in the level table.
    /// </summary>
    void UpdateSkillButtons(TalentItemScript skillTreeItemScript)
    {
        // Logs and returns for talents missing from the panel's level table.
        if (!UI_idToLevelDict.ContainsKey(skillTreeItemScript.skillTreeID))
        {
            GHDebug.LogError(skillTreeItemScript.skillTreeID + " skill not found");
            return;
        }

        TalentID id = skillTreeItemScript.skillTreeID;
        TalentID requirement = Singleton<SkillTreeModel>.instance.idToSkillDict[id].requirement;
        int level = UI_idToLevelDict[skillTreeItemScript.skillTreeID];

        if (level <= 0)
        {
            skillTreeItemScript.Unlock(false);
        }
        else
        {
            skillTreeItemScript.Unlock(true);
        }

        skillTreeItemScript.SetPrereqLocked(requirement == TalentID.None || UI_idToLevelDict[requirement] > 0);
        skillTreeItemScript.CanUpgrade(CanUpgrade(skillTreeItemScript.skillTreeID));
    }

    /// <summary>
    /// Sets the visual state and the tap state together; the collider is disabled with the gray
    /// look, so the button cannot be pressed. Children named UnlockedIcon, CostText and BuyText
    /// must exist.
    /// </summary>
    void SetUpgradeButtonActive(bool isActive)
    {
        if (isActive)
        {
            upgradeButton.transform.FindChild("UnlockedIcon").GetComponent<tk2dSprite>().SetSprite("buttonBlueBig");
            upgradeButton.transform.FindChild("CostText").GetComponent<TextMeshPro>().color = Color.white;
            upgradeButton.transform.FindChild("BuyText").GetComponent<TextMeshPro>().color = Color.white;
            upgradeButton.GetComponent<BoxCollider>().enabled = true;
        }
        else
        {
            upgradeButton.transform.FindChild("UnlockedIcon").GetComponent<tk2dSprite>().SetSprite("grayButtonBig");
            upgradeButton.transform.FindChild("CostText").GetComponent<TextMeshPro>().color = new Color(0.82f, 0.82f, 0.82f);
            upgradeButton.transform.FindChild("BuyText").GetComponent<TextMeshPro>().color = new Color(0.82f, 0.82f, 0.82f);
            upgradeButton.GetComponent<BoxCollider>().enabled = false;
        }
    }

    /// <summary>
    /// A talent is upgradable when the model's next cost is not -1 (maximum), the player holds at
    /// least that many points and the stage requirement is met. This reads the model, not the
    /// panel's local levels.
    /// </summary>
    bool CanUpgrade(TalentID talentID)
    {
        return Singleton<SkillTreeModel>.instance.GetCurrentUnlockCost(talentID) != -1 && Singleton<PlayerModel>.instance.skillPoints >= Singleton<SkillTreeModel>.instance.GetCurrentUnlockCost(talentID) && Singleton<SkillTreeModel>.instance.GetStageReqMet(talentID);
    }

    bool IsPrereqUnlocked(Talent talentItem)
    {
        //if current skill's prereq is 0, the current skill is available
        TalentID id = talentItem.requirement;
        return id == TalentID.None || UI_idToLevelDict[id] > 0;
    }

    /// <summary>
    /// Replaces {0} in the localized string with the current point count in white.
    /// </summary>
    void UpdatePlayerPointText()
    {
        currentSkillPoints.text = GHTool.ReplaceStringInString(LocalizationModel.GetLocalizedString("SKILL_TREE_POINT_AVAILABLE"), "{0}", "<color=#ffffff>" + Singleton<PlayerModel>.instance.skillPoints + "</color>");
    }

    void SetStageAvailable()
    {
        int stageLevelRequirement = Singleton<SkillTreeModel>.instance.idToSkillDict[currentSelectedSkill.skillTreeID].stageRequirement;
        SetLockedBlockerActive(!Singleton<SkillTreeModel>.instance.GetStageReqMet(currentSelectedSkill.skillTreeID));
        Singleton<LocalizationModel>.instance.SetFont(stageLevelRequirementText);
        stageLevelRequirementText.text = GHTool.Format(LocalizationModel.GetLocalizedString("STAGE_AVAILABLE"), stageLevelRequirement.ToString());
    }

    /// <summary>
    /// The locked blocker and the next-upgrade text are never shown together.
    /// </summary>
    void SetLockedBlockerActive(bool active)
    {
        nextUpgradeText.SetActive(!active);
        lockedBlocker.SetActive(active);
    }

    /// <summary>
    /// Unsubscribes and stops scheduled sends, then Close flushes any counted upgrades at once.
    /// Final destruction happens in ServerResponseCallback when that reply arrives.
    /// </summary>
    public override void DestroyPanel()
    {
        Singleton<PlayerModel>.instance.SkillPointChangedDelegate -= SkillPointChangedHandler;

        StopAllCoroutines();
        StartCoroutine(Close());
    }

    /// <summary>
    /// Hides the content, sends pending counts, releases the blocker collider and marks the panel
    /// closing, so the reply destroys it.
    /// </summary>
    IEnumerator Close(Action callback = null)
    {
        mainContainer.SetActive(false);

        if(ServerReturnCallDelegate != null)
		{
            ServerReturnCallDelegate();
        }

        blocker.enabled = false;

        panelClosing = true;

        yield return null;
    }

}
