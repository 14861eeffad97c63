/*
 * Runs one timed clan-dungeon fight: the player taps to hit a monster while up to two clan-member
 * heroes hit it automatically, and shadow heroes climb on or off the monster's body. Init sets up
 * the scene, then a fixed chain runs: fade-in, Cheer, StartGame, the timer ticks, and EndGame
 * shows the results panel. As the monster's health fraction falls past evenly spaced thresholds,
 * body parts are erased, and outHelper tracks which shadow heroes are already gone. After the
 * server records the contribution and a delay, a tap calls CleanUpAndDestroy, which puts the
 * camera and HUD back and destroys the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClanDungeonScript : MonoBehaviour
{
    public LimitInputScript limitTouchScript;
    /// <summary>
    /// True only between StartGame and EndGame. It decides whether taps count as attacks and
    /// whether heroes fight in Update, and it stops EndGame from running twice.
    /// </summary>
    bool gameStarted;
    /// <summary>
    /// Set by DelayTapThrough after the results are shown. While it is true, the next tap leaves
    /// the dungeon.
    /// </summary>
    bool tapToContinue = false;
    /// <summary>
    /// Damage rate of the heroes, in hits per second. Their attack animations run at
    /// animPerSecHero, independent of this rate.
    /// </summary>
    float tapPerSecondHero = 3f;
    float animPerSecHero = 6f;
    public float cheerDelay = 1f;
    public float cheerTime = 1f;

    [Header("Player")]
    public PlayerLWFSprite player;
    public DungeonPlayerAnimationStateHandler playerStateHandler;

    /// <summary>
    /// The player's tap hits rotate through these clips. lastHit holds the index of the last one
    /// played so the same clip is not picked twice in a row.
    /// </summary>
    DungeonMonsterAnimations[] hitAnims = new DungeonMonsterAnimations[]
    {
        DungeonMonsterAnimations.Hit1,
        DungeonMonsterAnimations.Hit2,
        DungeonMonsterAnimations.Hit3
    };
    int lastHit = -1;
    /// <summary>
    /// Offset from a fighter's position where the floating damage number appears: one unit up and
    /// one unit toward the camera.
    /// </summary>
    Vector3 tapTextOffset = new Vector3(0,1f,-1f);

    [Header("Monster")]
    public DungeonMonsterLWFSprite monster;
    /// <summary>
    /// Only used by the test-mode F key in Update, which steps through monster levels.
    /// </summary>
    int testLvl = 1;

    [Header("Heroes")]
    public PlayerLWFSprite hero2;
    public DungeonPlayerAnimationStateHandler hero2StateHandler;
    public TextMesh hero2Name;
    public PlayerLWFSprite hero3;
    public DungeonPlayerAnimationStateHandler hero3StateHandler;
    public TextMesh hero3Name;
    /// <summary>
    /// Seconds until each hero's next damage hit and next attack animation. Update counts these
    /// down each frame.
    /// </summary>
    float hero2Cooldown = 0f;
    float hero3Cooldown = 0f;
    float hero2AnimCooldown = 0f;
    float hero3AnimCooldown = 0f;


    [Header("Health Bar")]
    public GameObject parentHealth;
    public tk2dSlicedSprite[] progressBars;
    public tk2dSlicedSprite[] underProgressBars;
    public TMPro.TextMeshPro healthText;
    /// <summary>
    /// Full widths of the end segments and the middle segments of the health bar. Init reads them
    /// from progressBars[0] and progressBars[1] before the first resize.
    /// </summary>
    float totalProgress;
    float totalProgressSmall;

    [Header("Fade Screen")]
    public GameObject fadeScreen;
    public float fadetime = 1f;

    [Header("Shadow Heroes")]
    public float jumpInDuration = 0.3f;
    public ShadowHeroLWFSprite[] shadowHero;
    public GameObject parentShip;
    /// <summary>
    /// Name of the last monster part scheduled for removal. ShowNewDamage compares against it so
    /// each threshold triggers only once.
    /// </summary>
    string lastPart = string.Empty;
    /// <summary>
    /// Local offsets under the monster transform where the break-off particles spawn for each body
    /// region.
    /// </summary>
    Vector2 headPos = new Vector2(-0.02f, 0.26f);
    Vector2 upperBodyPos = new Vector2(-0.02f, -0.13f);
    Vector2 lowerBodyPos = new Vector2(-0.02f, -0.01f);
    Vector2 rightShoulderPos = new Vector2(-0.25f, 0.2f);
    Vector2 rightLowerArmPos = new Vector2(-0.25f, 0.1f);
    Vector2 rightHandPos = new Vector2(-0.25f, -0.04f);
    Vector2 leftShoulderPos = new Vector2(0.2f, 0.23f);
    Vector2 leftLowerArmPos = new Vector2(0.2f, 0.03f);
    Vector2 leftHandPos = new Vector2(0.2f, -0.06f);
    /// <summary>
    /// Indices into shadowHero of heroes that are out: either never shown, or already leaving.
    /// Indices in it are skipped by jump-in and jump-out.
    /// </summary>
    List<int> outHelper = new List<int>();

    [Header("Time")]
    public GameObject parentTimer;
    public TMPro.TextMeshPro timerText;
    public tk2dSprite timerSemiCircle;
    public Color timerBackgroundColor;
    /// <summary>
    /// playTime is the match length from the server. timeRemaining counts down from it in
    /// UpdateTimer, and lastTimedTime holds the GHTime stamp of the previous tick.
    /// </summary>
    float playTime;
    float timeRemaining;
    float lastTimedTime;
    /// <summary>
    /// The last whole second that got the red pulse in UpdateTimer. StartUpTimer has its own local
    /// of the same name.
    /// </summary>
    int lastNumber;
    public GameObject startTimeText;


    [Header("End Panel")]
    public GameObject endPanel;
    public Transform endTop;
    public Transform endBottom;
    public TMPro.TextMeshPro endTitleText;
    public TMPro.TextMeshPro tappedXTimeText;
    public TMPro.TextMeshPro didXDamageText;
    public TMPro.TextMeshPro continueText;
    public TMPro.TextMeshPro continueDescText;


    bool usedDiamond;
    int diamondAmount;
    float monsterCurrentHealth;
    /// <summary>
    /// Monster HP when this run began. It caps the damage figure on the results panel.
    /// </summary>
    float endPanelMaxHealth;
    float monsterTotalHealth;
    int monsterLevel;
    int taps;
    float playerDamage;
    float hero2Damage;
    float hero3Damage;
    /// <summary>
    /// Total damage dealt by the player's own taps. Hero damage is not added here.
    /// </summary>
    float playerDamageDelt;
    float hero2MaxDamage;
    float hero3MaxDamage;

    public GameObject brakeOffPS;

    /// <summary>
    /// Must be called once right after the object is created. It schedules Cheer, StartGame and the
    /// countdown itself, so no other start call is needed.
    /// </summary>
    public void Init(string hero2Code, string hero3Code, int iCurrentHP, int iTotalHP, int iMonsterLevel, bool iUsedDiamond = false, int iDiamondAmount = 0)
    {

        Singleton<LocalizationModel>.instance.SetFont(endTitleText);
        Singleton<LocalizationModel>.instance.SetFont(tappedXTimeText);
        Singleton<LocalizationModel>.instance.SetFont(didXDamageText);
        Singleton<LocalizationModel>.instance.SetFont(continueText);
        Singleton<LocalizationModel>.instance.SetFont(continueDescText);

        Singleton<AudioController>.instance.DungeonSoundOn();
        limitTouchScript.SetMaxInputsPerSec(ServerVarsModel.tapsPerSecond);
        limitTouchScript.SetCoolDownDuration(ServerVarsModel.tapCoolDown);


        // The dungeon is placed far below the main stage, and the camera is moved to the same y to
        // look at it. CleanUpAndDestroy moves the camera back to y 0.
        transform.position = new Vector3(0f, -100f, -25f);
        Vector3 cameraPos = Singleton<MainCamera>.instance.camera.transform.position;
        cameraPos.y = -100f;
        Singleton<MainCamera>.instance.camera.transform.position = cameraPos;

        Singleton<HUD>.instance.HUDCamera.gameObject.SetActive(false);



        playTime = ServerVarsModel.clanDungoenPlayTime;
        timerText.text = (int)playTime + string.Empty;



        ClanController clanController = Singleton<ClanController>.instance;

        taps = 0;
        usedDiamond = iUsedDiamond;
        diamondAmount = iDiamondAmount;

        ClanMember myPlayer = Singleton<ClanModel>.instance.player;
        // Each player tap does the member's score in damage, with a floor of 50.
        playerDamage = Mathf.Max(myPlayer.score, 50f);
        clanController.UpdateClanMemberCustomization();
        clanController.LoadClanMemberCustomization(myPlayer, player, playerStateHandler);

        if (hero2Code != string.Empty)
        {
            ClanMember member = Singleton<ClanModel>.instance.myClan.GetMember(hero2Code);
            if (member != null)
            {
                hero2Name.text = member.playerName;
                // The hero's whole-match damage is score × server hero taps × play time, split
                // into hits of max/(30×3). Example: score 100, 2 taps, 30 s gives 6000 total, so
                // 66.7 per hit every 1/3 s.
                hero2MaxDamage = Mathf.Max(member.score, 50f) * ServerVarsModel.clanDungoenHeroTaps * ServerVarsModel.clanDungoenPlayTime;
                hero2Damage = hero2MaxDamage / (30f * tapPerSecondHero);
                hero2Cooldown = 1 / tapPerSecondHero;
                hero2AnimCooldown = 1 / animPerSecHero;
                clanController.LoadClanMemberCustomization(member, hero2, hero2StateHandler);
            }
            else
            {
                // The member was not found: only the sprite is hidden and the name label is left
                // as it is. Update checks activeSelf, so a hidden hero never attacks.
                hero2.gameObject.SetActive(false);
            }
        }
        else
        {
            hero2.gameObject.SetActive(false);
            hero2Name.gameObject.SetActive(false);
        }

        if (hero3Code != string.Empty)
        {
            ClanMember member = Singleton<ClanModel>.instance.myClan.GetMember(hero3Code);
            if (member != null)
            {
                hero3Name.text = member.playerName;
                hero3MaxDamage = Mathf.Max(member.score, 50f) * ServerVarsModel.clanDungoenHeroTaps * ServerVarsModel.clanDungoenPlayTime;
                hero3Damage = hero3MaxDamage / (30f * tapPerSecondHero);
                // Hero 3's first hit comes after 0.5 s instead of 1/3 s, so the two heroes do not
                // strike on the same frame. After that, Update resets it to 1/3 s.
                hero3Cooldown = 1.5f * (1f / tapPerSecondHero);
                hero3AnimCooldown = 1 / animPerSecHero;
                clanController.LoadClanMemberCustomization(member, hero3, hero3StateHandler);
            }
            else
            {
                hero3.gameObject.SetActive(false);
            }
        }
        else
        {
            hero3.gameObject.SetActive(false);
            hero3Name.gameObject.SetActive(false);
        }

        monsterLevel = iMonsterLevel;
        // These widths must be captured before UpdateHealthBar shrinks the bars. The true argument
        // also sizes the under-bars to the starting health.
        totalProgress = progressBars[0].dimensions.x;
        totalProgressSmall = progressBars[1].dimensions.x;
        monsterTotalHealth = iTotalHP;
        monsterCurrentHealth = iCurrentHP;
        endPanelMaxHealth = iCurrentHP;
        UpdateHealthBar(true);

        SetUpMonsterLWF(iMonsterLevel);

        fadeScreen.SetActive(true);
        GHTool.Fade(fadeScreen, Color.black, Color.clear, fadetime);

        // Compensates for screens where the orthographic size is not 9.5. Example: size 8 gives
        // 1.5, so the timer, the health bar and the monster move down 1.5 and the ship moves up
        // 0.75.
        float ortho = 9.5f - Singleton<MainCamera>.instance.camera.orthographicSize;
        Vector3 newPostion = parentTimer.transform.position;
        newPostion.y -= ortho;
        parentTimer.transform.position = newPostion;

        newPostion = parentHealth.transform.position;
        newPostion.y -= ortho;
        parentHealth.transform.position = newPostion;

        newPostion = monster.transform.position;
        newPostion.y -= ortho;
        monster.transform.position = newPostion;

        newPostion = parentShip.transform.position;
        newPostion.y += ortho / 2f;
        parentShip.transform.position = newPostion;

        for (int i = 0; i < shadowHero.Length; i++)
        {
            shadowHero[i].SetAnimationFrame(0);
        }

        // Cheer starts after the fade and cheerDelay, and StartGame follows cheerTime later. The
        // countdown gets the total delay so that "GO" lines up with StartGame.
        Invoke("Cheer", fadetime + cheerDelay);
        StartCoroutine("StartUpTimer", fadetime + cheerDelay + cheerTime);
    }

    void Cheer()
    {
        playerStateHandler.DoState("cheering", true);
        // Chains to StartGame, so the player cheers for cheerTime seconds before tapping counts.
        Invoke("StartGame", cheerTime);
    }

    void StartGame()
    {
        gameStarted = true;
        // Subscribed here, not in Init, so taps during the intro are ignored. CleanUpAndDestroy
        // removes the handler.
        Singleton<TouchController>.instance.touchEvent += TapEvent;

        timeRemaining = playTime;
        lastTimedTime = GHTime.time;

        StartCoroutine("StartCircleTimer");
        // Stops the intro countdown in case it is still looping when play begins.
        StopCoroutine("StartUpTimer");
        // Ticks every 0.1 s, starting now. EndGame cancels it.
        InvokeRepeating("UpdateTimer", 0, 0.1f);
    }

    void TapEvent(int touchIndex, TouchType touchType, Vector3 worldPosition)
    {
        // Only touch-down counts, so holding or dragging does not add attacks.
        if (touchType != TouchType.Began)
        { return; }

        if (gameStarted)
        {
            // The limiter caps taps per second, using the server values set in Init. Rejected taps
            // are dropped silently.
            if(limitTouchScript.InputAllowed())
            {
                limitTouchScript.IncrementTapCount();
                Attack(1);
            }
        }
        else if (tapToContinue)
        {
            CleanUpAndDestroy();
        }
    }

    void Update()
    {
        // Debug aid: in test mode each F press reloads the monster sheet at the next level.
        if(GameModel.isTestMode)
        {
            if (Input.GetKeyDown(KeyCode.F))
            {
                Debug.LogError("Level " + testLvl);
                SetUpMonsterLWF(testLvl);
                testLvl++;
            }
        }




        if(gameStarted)
        {
            // Animation and damage use separate timers, so each hero swings at 6 per second but
            // deals damage at 3 per second.
            if(hero2AnimCooldown > 0)
            {
                hero2AnimCooldown -= Time.deltaTime;
            }
            else if(hero2.gameObject.activeSelf)
            {
                hero2AnimCooldown = 1 / animPerSecHero;
                hero2StateHandler.DoState("attacking", true);
            }


            if (hero2Cooldown > 0)
            {
                hero2Cooldown -= Time.deltaTime;
            }
            else if(hero2.gameObject.activeSelf)
            {
                hero2Cooldown = 1 / tapPerSecondHero;
                Attack(2);
            }


            if (hero3AnimCooldown > 0)
            {
                hero3AnimCooldown -= Time.deltaTime;
            }
            else if (hero3.gameObject.activeSelf)
            {
                hero3AnimCooldown = 1 / animPerSecHero;
                hero3StateHandler.DoState("attacking", true);
            }

            if (hero3Cooldown > 0)
            {
                hero3Cooldown -= Time.deltaTime;
            }
            else if (hero3.gameObject.activeSelf)
            {
                hero3Cooldown = 1 / tapPerSecondHero;
                Attack(3);
            }
        }        
    }

    /// <summary>
    /// 1 is the player, and 2 or 3 is a hero. Only the player's hits play the slice sound and count
    /// toward taps, which are sent to the server at the end.
    /// </summary>
    void Attack(int iPlayer)
    {
        if(iPlayer == 1)
        {
            AudioSource ap = Singleton<AudioController>.instance.PlaySound(SoundEnum.BladeSlice5, AudioGroupEnum.DungeonSoundEffects);
            ap.pitch = UnityEngine.Random.Range(0.8f, 1.5f);
            playerStateHandler.DoState("attacking", true);
            taps++;
        }
        DamageMonster(iPlayer);
    }

    void DamageMonster(int iPlayer)
    {
        if(iPlayer == 1)
        {
            // Picks a random hit clip and, on a repeat, takes the next one instead. Example:
            // lastHit 2 and a roll of 2 gives (2+1)%3 = 0.
            int hit = UnityEngine.Random.Range(0, hitAnims.Length);
            if (hit == lastHit)
            {
                hit = (hit + 1) % hitAnims.Length;
            }
            lastHit = hit;
            // The queue is cleared first so rapid taps restart the hit clip instead of stacking.
            // The monster returns to idle afterward.
            monster.ClearQueue();
            monster.PlayAnimation(hitAnims[hit], LWFAnimationClipType.PlayOnce);
            monster.QueueAnimation(DungeonMonsterAnimations.Idle, LWFAnimationClipType.Loop);

            FadingTextQueue.ShowText(playerDamage, player.transform.position + tapTextOffset, GHtk2dFont.TitanOrange, Color.white, 1f, 0.25f, 3f);

            monsterCurrentHealth -= playerDamage;
            playerDamageDelt += playerDamage;

            // Only player hits check the part thresholds, so damage from heroes alone breaks no
            // parts until the player taps again.
            ShowNewDamage();
        }
        else if (iPlayer == 2)
        {
            FadingTextQueue.ShowText(hero2Damage, hero2.transform.position + tapTextOffset, GHtk2dFont.TitanOrange, Color.white, 1f, 0.25f, 3f);
            monsterCurrentHealth -= hero2Damage;
        }
        else
        {
            FadingTextQueue.ShowText(hero3Damage, hero3.transform.position + tapTextOffset, GHtk2dFont.TitanOrange, Color.white, 1f, 0.25f, 3f);
            monsterCurrentHealth -= hero3Damage;
        }

        UpdateHealthBar();

        //Monster died
        if (monsterCurrentHealth <= 0)
        {
            // EndGame does nothing once gameStarted is false, so further hits after death do not
            // rerun the ending.
            monsterCurrentHealth = 0;
            monster.PlayAnimation(DungeonMonsterAnimations.Death, LWFAnimationClipType.PlayOnce);
            EndGame();
        }
    }

    void SetUpMonsterLWF(int iMonsterLevel)
    {
        // The monster receives this script, so it can call back into it (for example
        // ShowStartDamage).
        monster.SetUpSheet(iMonsterLevel, this);
    }

    /// <summary>
    /// Restores damage from earlier runs without animation. With N parts, part i is out once the
    /// health fraction is at or below 1-(i+1)/(N+1). Example: N=4 gives thresholds 0.8, 0.6, 0.4,
    /// 0.2, so at 50% HP parts 0 and 1 are erased at once.
    /// </summary>
    public void ShowStartDamage()
    { 
        List<string> totalList = Singleton<ClanDungeonModel>.instance.GetBrakeList(monsterLevel);
        float currentPercent = monsterCurrentHealth / monsterTotalHealth;

        for (int i = 0; i < totalList.Count; i++)
        {
            float percentAtI = 1 - ((i + 1f) / (totalList.Count + 1));
            if (percentAtI >= currentPercent)
            {
                SetOut(totalList[i]);
                monster.EraseTexture(totalList[i]);
                lastPart = totalList[i];
            }
        }

        // Scales the number of visible shadow heroes to clan size. Example: 10 slots, 2 already
        // out and 5 members give random 2 and j 6, so 6 more random slots are marked out, leaving
        // 2 to jump in.
        int random = Singleton<ClanModel>.instance.myClan.MemberCount - 3;
        if (random < 0)
            random = 0;
        int j = shadowHero.Length - outHelper.Count - random;
        // Random draws repeat until j unused indices are found. The Count check ends the loop once
        // every slot is taken.
        while (j > 0 && outHelper.Count < shadowHero.Length)
        {
            int r = UnityEngine.Random.Range(0, shadowHero.Length);
            if(!outHelper.Contains(r))
            {
                outHelper.Add(r);
                j--;
            }
        }

        for (int i = 0; i < shadowHero.Length; i++)
        {
            if (outHelper.Contains(i))
                continue;
            StartCoroutine("ShadowHeroJumpIn", shadowHero[i]);
        }
    }

    /// <summary>
    /// Takes the last part whose threshold the health has reached. A hit that crosses two
    /// thresholds at once starts removal for the later part only. partToBreak stays empty above the
    /// first threshold, which matches the initial lastPart.
    /// </summary>
    void ShowNewDamage()
    {

        List<string> totalList = Singleton<ClanDungeonModel>.instance.GetBrakeList(monsterLevel);
        string partToBreak = string.Empty;
        float currentPercent = monsterCurrentHealth / monsterTotalHealth;

        for (int i = 0; i < totalList.Count; i++)
        {
            float percentAtI = 1 - ((i + 1f) / (totalList.Count + 1));
            if (percentAtI >= currentPercent)
            {
                partToBreak = totalList[i];
            }

        }

        if(partToBreak != lastPart)
        {
            lastPart = partToBreak;
            StartCoroutine(RemoveMonsterPart(partToBreak));
        }

  

    }

    /// <summary>
    /// For the five parts that carry a shadow hero, that hero leaves (if not already out) and there
    /// is a 1 s wait. Other parts skip straight to the effect. The index mapping must match SetOut.
    /// </summary>
    IEnumerator RemoveMonsterPart(string iPart)
    {
        switch (iPart)
        {
            case "ArmLowerLeft01":
                if (!outHelper.Contains(0))
                {
                    outHelper.Add(0);
                    shadowHero[0].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                    shadowHero[0].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                    // The final EnterRise with Stop appears to leave the hero parked on that clip
                    // after the exit plays.
                    shadowHero[0].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                }
                yield return new WaitForSeconds(1f);
                break;
            case "HandRight":
                if (!outHelper.Contains(1))
                {
                    outHelper.Add(1);
                    shadowHero[1].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                    shadowHero[1].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                    shadowHero[1].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                }
                yield return new WaitForSeconds(1f);
                break;
            case "HeadArmor01":
                if (!outHelper.Contains(2))
                {
                    outHelper.Add(2);
                    shadowHero[2].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                    shadowHero[2].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                    shadowHero[2].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                }
                yield return new WaitForSeconds(1f);
                break;
            case "UpperArmLeft01":
                if (!outHelper.Contains(8))
                {
                    outHelper.Add(8);
                    shadowHero[8].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                    shadowHero[8].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                    shadowHero[8].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                }
                yield return new WaitForSeconds(1f);
                break;
            case "UpperArm01":
                if (!outHelper.Contains(9))
                {
                    outHelper.Add(9);
                    shadowHero[9].PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
                    shadowHero[9].QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
                    shadowHero[9].QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
                }
                yield return new WaitForSeconds(1f);
                break;
        }
        Singleton<AudioController>.instance.PlaySound(SoundEnum.CrateLaunch, AudioGroupEnum.DungeonSoundEffects);
        PlayMonsterDamagePS(iPart);

        // Short pause after the particle burst before the part's texture disappears.
        yield return new WaitForSeconds(0.2f);
        monster.EraseTexture(iPart);
        yield return null;
    }

    void PlayMonsterDamagePS(string iPart)
    {
        // Each Vector2 offset becomes a Vector3 with z 0. A part not listed keeps the zero vector
        // and spawns no particles.
        Vector3 newPos = new Vector3();
        switch (iPart)
        {
            case "HandRight":
            case "HandArmor01":
                newPos = rightHandPos;
                break;
            case "HandLeft":
            case "HandArmorLeft01":
                newPos = leftHandPos;
                break;
            case "ArmLower01":
            case "ArmLowerArmor01":
                newPos = rightLowerArmPos;
                break;
            case "ArmLowerLeft01":
            case "ArmLowerArmorLeft01":
                newPos = leftLowerArmPos;
                break;
            case "UpperArm01":
            case "UpperArmArmor01":
                newPos = rightShoulderPos;
                break;
            case "UpperArmLeft01":
            case "UpperArmArmorLeft01":
                newPos = leftShoulderPos;
                break;
            case "HeadArmor01":
                newPos = headPos;
                break;
            case "BodyUpperArmor01":
                newPos = upperBodyPos;
                break;
            case "BodyLowerArmor01":
                newPos = lowerBodyPos;
                break;
        }
        if (newPos != Vector3.zero)
        {
            
            // Parented to the monster, so the offset is local to it and the effect follows the
            // monster.
            GameObject instance = Instantiate(brakeOffPS, monster.gameObject.transform);
            instance.transform.localPosition = newPos;
        }

    }

    IEnumerator ShadowHeroJumpIn(ShadowHeroLWFSprite iHero)
    {
        // Waits past the fade and the cheer delay, plus a random stagger of up to jumpInDuration,
        // so the heroes land one after another.
        yield return new WaitForSeconds(fadetime + cheerDelay + 0.2f + UnityEngine.Random.value * jumpInDuration);
        Singleton<AudioController>.instance.PlaySound(SoundEnum.Swing, AudioGroupEnum.DungeonSoundEffects);
        iHero.PlayAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.EnterFall, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.EnterLand, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.AttackLoop, LWFAnimationClipType.Loop);
    }

    /// <summary>
    /// Used by EndGame for the heroes still on the monster. Random stagger, then the same exit
    /// sequence RemoveMonsterPart uses.
    /// </summary>
    IEnumerator ShadowHeroJumpOut(ShadowHeroLWFSprite iHero)
    {
        yield return new WaitForSeconds(UnityEngine.Random.value * jumpInDuration);
        iHero.PlayAnimation(ShadowHeroAnimations.ExitStart, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.ExitRise, LWFAnimationClipType.PlayOnce);
        iHero.QueueAnimation(ShadowHeroAnimations.EnterRise, LWFAnimationClipType.Stop);
    }

    /// <summary>
    /// Marks the shadow hero tied to an already broken part as out, with no animation. Used by
    /// ShowStartDamage.
    /// </summary>
    void SetOut(string iPart)
    {
        switch (iPart)
        {
            case "ArmLowerLeft01":
                outHelper.Add(0);
                break;
            case "HandRight":
                outHelper.Add(1);
                break;
            case "HeadArmor01":
                outHelper.Add(2);
                break;
            case "UpperArmLeft01":
                outHelper.Add(8);
                break;
            case "UpperArm01":
                outHelper.Add(9);
                break;
        }
    }

    /// <summary>
    /// Splits health across progressBars.length equal segments. Walking from the top, segments
    /// fully above the health get zero width. The segment holding the health gets a partial width,
    /// and the segments below it are left untouched. Example: 3 bars at 50% HP gives bar 2 zero
    /// width and bar 1 half of totalProgressSmall.
    /// </summary>
    void UpdateHealthBar(bool iFirstTime = false)
    {
        // Clamps negative health to zero so the text and the widths never go below zero.
        if (monsterCurrentHealth <= 0)
        {
            monsterCurrentHealth = 0;
        }
        float currentPercent = monsterCurrentHealth / monsterTotalHealth;
        float fore = 1f / progressBars.Length;
        Vector2 theNewSize = new Vector2(0f, progressBars[0].dimensions.y);
        Vector2 zeroData = new Vector2(0f, progressBars[0].dimensions.y);
        bool hasBroken = false;

        for (int i = progressBars.Length - 1; i >= 0 ; i--)
        {
            if (hasBroken)
                continue;
            if (currentPercent > i * fore)
            {
                // The first and last segments use the wider end size, and the middle segments use
                // the small size.
                if (i == 0 || i == progressBars.Length - 1)
                {
                    theNewSize = new Vector2(((currentPercent - (i * fore)) / fore) * totalProgress, progressBars[0].dimensions.y);
                }
                else
                {
                    theNewSize = new Vector2(((currentPercent - (i * fore)) / fore) * totalProgressSmall, progressBars[0].dimensions.y);
                }

                progressBars[i].dimensions = theNewSize;

                // The under-bars are sized only on the first call, so later they keep showing the
                // starting health behind the shrinking bars.
                if (iFirstTime)
                {
                    underProgressBars[i].dimensions = theNewSize;
                }
                hasBroken = true;
            }
            else
            {
                progressBars[i].dimensions = zeroData;
                if (iFirstTime)
                {
                    underProgressBars[i].dimensions = zeroData;
                }
            }

        }

        healthText.text = (int)monsterCurrentHealth + " / " + (int)monsterTotalHealth + " HP";
    }

    /// <summary>
    /// Intro countdown. Time drops in 0.15 s steps and a number pops up each time the whole part
    /// falls. Example: iTime 3 gives 2.85 on the first pass, so "2" shows first. "GO" appears once
    /// the value is at or below 1.
    /// </summary>
    IEnumerator StartUpTimer(float iTime)
    {
        float timeLeft = iTime;
        int lastNumber = 4;
        while(timeLeft > 0)
        {
            timeLeft -= 0.15f;

            if(timeLeft > 1)
            {
                if ((int)timeLeft < lastNumber)
                {
                    lastNumber = (int)timeLeft;
                    GameObject startTimeGO = Instantiate(startTimeText, transform);
                    startTimeGO.SetActive(true);
                    ClanDungeonStartTimeScript startTIme = startTimeGO.GetComponent<ClanDungeonStartTimeScript>();
                    startTIme.Init(lastNumber);
                }

           
            }
            else if ((int)timeLeft < lastNumber)
            {
                lastNumber = (int)timeLeft;
                GameObject startTimeGO = Instantiate(startTimeText, transform);
                startTimeGO.SetActive(true);
                ClanDungeonStartTimeScript startTIme = startTimeGO.GetComponent<ClanDungeonStartTimeScript>();
                startTIme.Init("GO");
            }

            yield return new WaitForSeconds(0.15f);
        }
    }

    /// <summary>
    /// Runs every 0.1 s. Under 6 s each new whole second turns red and scales from 2 down to 1. At
    /// 0 the text is cleared.
    /// </summary>
    void UpdateTimer()
    { 
        timerText.text = ((int)timeRemaining).ToString();
        if (timeRemaining < 6 && lastNumber != (int)timeRemaining)
        {
            lastNumber = (int)timeRemaining;
            if (lastNumber == 0)
            { timerText.text = string.Empty; }
            else
            {                
                timerText.color = Color.red;
                GHTool.StopAnimation(timerText.gameObject, false);
                timerText.transform.localScale = Vector3.one * 2;
                GHTool.ScaleTo(timerText.gameObject, Vector3.one, 1f);
            }
        }
    
        // Checked before subtracting, so the match ends while the display still reads 1. The
        // decrement uses real elapsed GHTime, not the 0.1 s interval.
        if (timeRemaining <= 1)
        {
            EndGame();
        }
        timeRemaining -= GHTime.time - lastTimedTime;
        lastTimedTime = GHTime.time;
    }

    /// <summary>
    /// Sweeps the semicircle in two half-turns of playTime/2 each. Between them it is recolored,
    /// reset, and scaled up 1% so it covers the first half.
    /// </summary>
    IEnumerator StartCircleTimer()
    {
        LeanTween.rotate(timerSemiCircle.gameObject, Vector3.forward * 180f, playTime / 2f);
        yield return new WaitForSeconds(playTime / 2f);
        timerSemiCircle.color = timerBackgroundColor;
        timerSemiCircle.transform.rotation = Quaternion.identity;
        timerSemiCircle.transform.localScale *= 1.01f;
        LeanTween.rotate(timerSemiCircle.gameObject, Vector3.forward * 180f, playTime / 2f);
        yield return new WaitForSeconds(playTime / 2f);
    }

    void StopCircleTimer()
    {
        LeanTween.cancel(timerSemiCircle.gameObject);
    }

    void EndGame()
    {
        if (gameStarted)
        {
            gameStarted = false;

            // Stops every timer source (the ticks, the coroutine, and the tween) so nothing calls
            // EndGame again or keeps animating.
            CancelInvoke("UpdateTimer");
            StopCoroutine("StartCircleTimer");
            StopCircleTimer();

            for (int i = 0; i < shadowHero.Length; i++)
            {
                if (outHelper.Contains(i))
                    continue;
                StartCoroutine("ShadowHeroJumpOut", shadowHero[i]);
            }

            StartCoroutine("ShowEndPanel");
        }
    }

    IEnumerator ShowEndPanel()
    {
        AudioSource ap = Singleton<AudioController>.instance.PlaySound(SoundEnum.CymbalRoll, AudioGroupEnum.DungeonSoundEffects);
        ap.pitch = 1.3f;
        yield return new WaitForSeconds(1f);

        parentHealth.SetActive(false);
        parentTimer.SetActive(false);
        endPanel.SetActive(true);

        float ortho = 9.5f - Singleton<MainCamera>.instance.camera.orthographicSize;
        Vector3 newPostion = endTop.position;
        newPostion.y -= ortho;
        endTop.position = newPostion;

        newPostion = endBottom.position;
        newPostion.y += ortho;
        endBottom.position = newPostion;

        endTitleText.text = LocalizationModel.GetLocalizedString("CLAN_DUNGEON_END_TITLE");
        tappedXTimeText.text = GHTool.Format(LocalizationModel.GetLocalizedString("YOU_TAPPED"), taps);
        // Player tap damage plus each hero's full planned damage, capped at the HP the monster had
        // at the start. Example: 10000 HP, 3000 tapped and 6000 for each hero shows 10000.
        int damage = (int)(Mathf.Min(endPanelMaxHealth, playerDamageDelt + hero2MaxDamage + hero3MaxDamage));
        didXDamageText.text = GHTool.Format(LocalizationModel.GetLocalizedString("AND_DID"), damage);

        continueText.text = LocalizationModel.GetLocalizedString("TAP_TO_CONTINUE");
        // Hidden until DelayTapThrough, which runs after the server replies.
        continueText.gameObject.SetActive(false);
        continueDescText.text = LocalizationModel.GetLocalizedString("MEMBER_HELP");

        // Sends the tap count and the diamond flag. ContributeCallBack handles the reply.
        ServerAPI.DungeonContribute(taps, usedDiamond, ContributeCallBack);
    }

    void ContributeCallBack(ServerResponse result)
    {
        // The tap-through is scheduled whatever the result, so a failed request still lets the
        // player leave.
        Invoke("DelayTapThrough", 3f);
        if(result.IsSuccess)
        { 
            // Diamonds and the daily quest are recorded locally only when the server accepted the
            // contribution.
            Singleton<PlayerModel>.instance.SpendDiamonds(diamondAmount, DiamondTransactionType.Server);
            Singleton<AchievementModel>.instance.AddToDailyAchievement(DailyAchievementType.ClanQuest, 1);
        }

    }

    void DelayTapThrough()
    {
        continueText.gameObject.SetActive(true);
        tapToContinue = true;
    }

    /// <summary>
    /// Blocks the screen while the contribution list loads. The callback uses only singletons, so
    /// it still works after this object is destroyed. Then the audio, touch handler, stage, camera
    /// and HUD are restored as before Init.
    /// </summary>
    void CleanUpAndDestroy()
    {
        int screenBlockerID = ScreenBlocker.Add(15f);
        ServerAPI.DungeonContributions(delegate (ServerResponse response)
        {
            ScreenBlocker.Remove(screenBlockerID);
            Singleton<PanelModel>.instance.CreateClanDungeonPanel(response);
        });
        Singleton<AudioController>.instance.MainGameSoundOn();
        tapToContinue = false;
        Singleton<TouchController>.instance.touchEvent -= this.TapEvent;
        Singleton<StageLogicController>.instance.SetStageLogic(StageType.Main);

        Vector3 cameraPos = Singleton<MainCamera>.instance.camera.transform.position;
        cameraPos.y = 0f;
        Singleton<MainCamera>.instance.camera.transform.position = cameraPos;
        Singleton<HUD>.instance.HUDCamera.gameObject.SetActive(true);

        Destroy(this.gameObject);
    }
}
