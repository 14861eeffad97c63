/*
 * Drives the on-screen stage strip: icons for two earlier stages, the current stage and the next,
 * each with a border and a number label, each sprite named from a background theme and the stage
 * index modulo five. InitProgress lays the strip out statically once the game has loaded and
 * subscribes to stage changes. On each Main or Tournament stage change, SetUpProgress puts every
 * icon one slot to the right, where it stood before the change, and PlayAnimation then tweens them
 * into their slots. Awake captures the slot positions from the icons' scene placement. The filler
 * images show background-lock timing, tinted with theme colors mapped in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class StageProgressionScript : Singleton<StageProgressionScript>
{
    //[Header("Heads")]
    public tk2dSprite prevPrevStageIcon;
    public tk2dSprite prevStageIcon;
    public tk2dSprite currentStageIcon;
    public tk2dSprite nextStageIcon;

    //[Header("Borders")]
    public tk2dSprite prevPrevStageBorder;
    public tk2dSprite prevStageBorder;
    public tk2dSprite currentStageBorder;
    public tk2dSprite nextStageBorder;

    //[Header("Progressing Classes")]
    public tk2dSprite dotsLeft;
    /// <summary>
    /// Both colors are set in Start and again in InitProgress; the faded color dims the side icons.
    /// </summary>
    Color iconColor, prevNextFadedColor;
    public float animationTime = 1f;
    /// <summary>
    /// currentScaleUp sizes the centre icon and nextScaleUp sizes the side icons.
    /// </summary>
    public float currentScaleUp = 1f, nextScaleUp = 0.85f;
    public tk2dTextMesh prevPrevStageText;
    public tk2dTextMesh prevStageText;
    public tk2dTextMesh currentStageText;
    public tk2dTextMesh nextStageText;
    public tk2dSprite prevStageArrow, prevPrevStageArrow, nextStageArrow;    
    /// <summary>
    /// nextNextPos is an extra slot to the right of nextPos, from which the new next icon slides
    /// in.
    /// </summary>
    Vector3 prevPrevPos, prevPos, currentPos, nextPos, nextNextPos;

    public Image bgLockTimerFiller, bgLockNextTimerFiller;
    public List<Color> stageFillerColors;
    /// <summary>
    /// Filled in Start, so SetBGLockColor and the lookups in SetUpProgress find nothing before
    /// then.
    /// </summary>
    private Dictionary<BackgroundType, Color> backgroundFillerColorDict = new Dictionary<BackgroundType, Color>();

    void Awake()
    {
        // InitProgress runs when the game-loaded delegate fires, and each run adds the
        // stage-change subscription.
        Singleton<GameController>.instance.GameLoadedDelegate += InitProgress;
        prevPrevPos = prevPrevStageIcon.gameObject.transform.localPosition;
        prevPos = prevStageIcon.gameObject.transform.localPosition;
        currentPos = currentStageIcon.gameObject.transform.localPosition;
        nextPos = nextStageIcon.gameObject.transform.localPosition;
        // The extra slot sits one gap to the right of next, using the prevPrev-to-prev gap: with
        // prevPrev at x=-3, prev at x=-1.5 and next at x=1.5, nextNext lands at x=3.
        nextNextPos = nextPos;
        nextNextPos.x += prevPos.x - prevPrevPos.x;
    }
    
    // Use this for initialization
    void Start ()
    {
        float newScale = GHTool.ConvertBaseOnAspect(1f, 0.8f);
        transform.localScale = new Vector3(newScale, newScale, newScale);

        iconColor = Color.white;
        prevNextFadedColor = new Color(1f, 1f, 1f, 0.6901961f);
        int level = Singleton<StageLogicController>.instance.currentStage;
        
        // Stage 1 has no previous stage, so the leading dots are hidden.
        if(level == 1)
        {
            dotsLeft.gameObject.SetActive(false);
        }

        // Pairs stageFillerColors with the enum values in declaration order, skipping None, so the
        // list needs one color for every non-None theme: if None is the first of four values, the
        // other three take colors 0, 1 and 2.
        BackgroundType[] themes = (BackgroundType[])System.Enum.GetValues(typeof(BackgroundType));
        int j = 0;
        for (int i = 0; i < themes.Length; i++)
        {
            if(themes[i] != BackgroundType.None)
            {
                backgroundFillerColorDict.Add(themes[i], stageFillerColors[j++]);
            }
        }
    }

    public void SetBGLockColor(BackgroundType backgroundType)
    {
        // A theme with no mapped color leaves the filler color unchanged.
        if (backgroundFillerColorDict.ContainsKey(backgroundType))
        {
            bgLockTimerFiller.color = backgroundFillerColorDict[backgroundType];
        }
    }

    public void SetBGLockProgress(float percentage)
    {
        // Hidden at zero; the fill drains as the percentage rises, so 0.25 shows a fill of 0.75.
        bgLockTimerFiller.gameObject.SetActive(percentage > 0f);
        bgLockTimerFiller.fillAmount = 1f - percentage;
    }

    public void InitProgress()
    {
        iconColor = Color.white;
        prevNextFadedColor = new Color(1f, 1f, 1f, 0.6901961f);
        BackgroundModel bgModel = Singleton<BackgroundModel>.instance;
        int level = Singleton<StageLogicController>.instance.currentStage;
        // The suffix cycles through five sprite variants per theme.
        int themeCount = 5;

        int prevBg = (int)bgModel.GetBackgroundThemeByLevel(level, CharacterType.SwordMaster);
        int nextBg = (int)bgModel.GetBackgroundThemeByLevel(level + 1, CharacterType.SwordMaster);
        // Stage N uses the theme of N and the suffix (N-1) mod 5; at level 7 the current icon is
        // StageIcon plus the theme of 7 and _1, and the next icon uses the theme of 8 and _2.
        string spriteIDCurrent = "StageIcon" + prevBg + "_" + (level - 1) % themeCount;
        string spriteIDNext = "StageIcon" + nextBg + "_" + level % themeCount;

        // The static layout never shows the stage two back; only the animated path in
        // SetUpProgress does.
        prevPrevStageIcon.gameObject.SetActive(false);
        if (level == 1)
        {//First level, don't want to show anything else.
            dotsLeft.gameObject.SetActive(false);
            prevStageIcon.gameObject.SetActive(false);
        }
        else
        {
            // Builds the sprite for level-1 from that stage's own theme, with the suffix (level-2)
            // mod 5.
            int prevPrevBG2 = (int)bgModel.GetBackgroundThemeByLevel(level - 1, CharacterType.SwordMaster);
            string spriteIDPrevPrev = "StageIcon" + prevPrevBG2 + "_" + (level - 2) % themeCount;
            prevStageIcon.gameObject.SetActive(true);
            dotsLeft.gameObject.SetActive(true);
            prevStageIcon.gameObject.transform.localScale = new Vector3(nextScaleUp, nextScaleUp, nextScaleUp);
            prevStageIcon.transform.localPosition = prevPos;
            prevStageText.text = (level - 1) + "";
            prevStageIcon.SetSprite(spriteIDPrevPrev);
        }

        currentStageIcon.gameObject.transform.localScale = Vector3.one * currentScaleUp;
        currentStageIcon.transform.localPosition = currentPos;
        currentStageText.text = level + "";
        currentStageIcon.SetSprite(spriteIDCurrent);

        nextStageIcon.gameObject.transform.localScale = new Vector3(nextScaleUp, nextScaleUp, nextScaleUp);
        nextStageIcon.transform.localPosition = nextPos;
        nextStageText.text = (level + 1) + "";
        nextStageIcon.SetSprite(spriteIDNext);

        // Animations start only after this subscription is made.
        Singleton<StageLogicController>.instance.StageChangedDelegate += StageChangedHandler;

        // All four labels take the font of the current stage's theme, including labels for stages
        // that may belong to another theme.
        tk2dFontData themeFont = BackgroundModel.GetFontForBackground(bgModel.GetBackgroundThemeByLevel(level, CharacterType.SwordMaster));
        prevPrevStageText.font = themeFont;
        prevStageText.font = themeFont;
        currentStageText.font = themeFont;
        nextStageText.font = themeFont;
    }

    private void StageChangedHandler(StageType iType)
    {
        // Dungeon stage changes leave the strip untouched.
        if (iType == StageType.Main || iType == StageType.Tournament)
        {
            PlayAnimation();
        }
    }

    void PlayAnimation()
    {
        // At stage 1 there is nothing behind to rebuild, so the tweens start from the InitProgress
        // layout.
        if(Singleton<StageLogicController>.instance.currentStage > 1)
        {
            SetUpProgress();
        }        

        Vector3 nextScaleTo = new Vector3(nextScaleUp, nextScaleUp, nextScaleUp);               
        // The dots fade in the first time they appear, from fully transparent.
        if(!dotsLeft.gameObject.activeSelf)
        {
            dotsLeft.gameObject.SetActive(true);
            dotsLeft.color = Color.clear;
            GHTool.Fade(dotsLeft.gameObject, Color.clear, iconColor, animationTime);
        }

        // The new next icon fades in, grows from zero and slides in from the extra right slot.
        GHTool.Fade(nextStageIcon.gameObject, Color.clear, prevNextFadedColor, animationTime);
        GHTool.Fade(nextStageBorder.gameObject, Color.clear, prevNextFadedColor, animationTime);
        GHTool.Fade(nextStageText.gameObject, Color.clear, prevNextFadedColor, animationTime);
        nextStageIcon.gameObject.transform.localScale = Vector3.zero;
        GHTool.Scale(nextStageIcon.gameObject, Vector3.zero, nextScaleTo, animationTime, 0f, LeanTweenType.linear);
        GHTool.MoveLocal(nextStageIcon.gameObject, nextNextPos, nextPos, animationTime, 0f, LeanTweenType.easeInOutSine);

        // The old next icon becomes current: it moves to the centre, brightens and scales up.
        GHTool.Fade(currentStageIcon.gameObject, prevNextFadedColor, iconColor, animationTime);
        GHTool.Fade(currentStageBorder.gameObject, prevNextFadedColor, iconColor, animationTime);
        GHTool.Fade(currentStageText.gameObject, prevNextFadedColor, iconColor, animationTime);
        GHTool.Scale(currentStageIcon.gameObject, nextScaleTo, Vector3.one * currentScaleUp, animationTime, 0f, LeanTweenType.linear);
        GHTool.MoveLocal(currentStageIcon.gameObject, nextPos, currentPos, animationTime, 0f, LeanTweenType.easeInOutSine);
        
        // The old current icon moves left, dims and shrinks to side size.
        GHTool.Fade(prevStageBorder.gameObject, iconColor, prevNextFadedColor, animationTime);
        GHTool.Fade(prevStageIcon.gameObject, iconColor, prevNextFadedColor, animationTime);
        GHTool.Fade(prevStageText.gameObject, iconColor, prevNextFadedColor, animationTime);
        GHTool.Scale(prevStageIcon.gameObject, Vector3.one * currentScaleUp, nextScaleTo, animationTime, 0f, LeanTweenType.linear);
        GHTool.MoveLocal(prevStageIcon.gameObject, currentPos, prevPos, animationTime, 0f, LeanTweenType.easeInOutSine);

        // The stage two back fades out and shrinks almost to nothing; z stays at 1 so the scale
        // never collapses fully.
        GHTool.Fade(prevPrevStageIcon.gameObject, prevNextFadedColor, Color.clear, animationTime);
        GHTool.Fade(prevPrevStageBorder.gameObject, prevNextFadedColor, Color.clear, animationTime);
        GHTool.Fade(prevPrevStageText.gameObject, prevNextFadedColor, Color.clear, animationTime);
        GHTool.Scale(prevPrevStageIcon.gameObject, nextScaleTo, new Vector3(0.01f, 0.01f, 1f), animationTime, 0f, LeanTweenType.linear);
        GHTool.MoveLocal(prevPrevStageIcon.gameObject, prevPos, prevPrevPos, animationTime, 0f, LeanTweenType.easeInOutSine);
    }

    private void SetUpProgress()
    {
        BackgroundModel bgModel = Singleton<BackgroundModel>.instance;
        int level = Singleton<StageLogicController>.instance.currentStage;
        int themeCount = 5;

        // The names are shifted by one: prevPrevBg is the theme of level-1 and prevBg is the theme
        // of level.
        int prevPrevBg = (int)bgModel.GetBackgroundThemeByLevel(level - 1, CharacterType.SwordMaster);
        int prevBg = (int)bgModel.GetBackgroundThemeByLevel(level, CharacterType.SwordMaster);
        // True when the level is a multiple of BIG_BOSS_STAGE_DELTA.
        bool bossLvl = level % BackgroundModel.BIG_BOSS_STAGE_DELTA == 0;
        // The extra flag is set only on a boss level while the background is waiting for the boss
        // to be defeated.
        BackgroundType nextBgType = bgModel.GetBackgroundThemeByLevel(level + 1, CharacterType.SwordMaster,
            Singleton<BackgroundModel>.instance.lockedWaitingForBossDefeat && bossLvl);
        int nextBg = (int)nextBgType;
        // The next-icon filler shows only on boss levels with the background-lock option on.
        bgLockNextTimerFiller.gameObject.SetActive(bossLvl && Singleton<OptionsController>.instance.lockBackground);
        if(backgroundFillerColorDict.ContainsKey(nextBgType))
        {
            bgLockNextTimerFiller.color = backgroundFillerColorDict[nextBgType];
        }

        // Sprites for level-1, level and level+1, each with the suffix of its stage index minus
        // one, mod 5.
        string prevPrev = "StageIcon" + prevPrevBg + "_" + (level - 2) % themeCount;
        string prev = "StageIcon" + prevBg + "_" + (level - 1) % themeCount;
        string next = "StageIcon" + nextBg + "_" + level % themeCount;

        tk2dFontData themeFont = BackgroundModel.GetFontForBackground(bgModel.GetBackgroundThemeByLevel(level, CharacterType.SwordMaster));
        prevPrevStageText.font = themeFont;
        prevStageText.font = themeFont;
        currentStageText.font = themeFont;
        nextStageText.font = themeFont;

        // Resets every icon to its own slot before the slot shifts below, undoing any
        // half-finished tween position.
        prevPrevStageIcon.gameObject.transform.localPosition = prevPrevPos;
        prevStageIcon.gameObject.transform.localPosition = prevPos;
        currentStageIcon.gameObject.transform.localPosition = currentPos;
        nextStageIcon.gameObject.transform.localPosition = nextPos;
        
        // At stage 2 or below there is no stage two back to show.
        if(level <= 2)
        {
            prevPrevStageIcon.gameObject.SetActive(false);
            prevStageIcon.gameObject.SetActive(true);
        }
        else
        {
            int prevPrevBg2 = (int)Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(level - 2, CharacterType.SwordMaster);
            string prevPrev2 = "StageIcon" + prevPrevBg2 + "_" + (level - 3) % themeCount;
            prevPrevStageIcon.gameObject.SetActive(true);
            prevStageIcon.gameObject.SetActive(true);
            prevPrevStageIcon.gameObject.transform.localScale = Vector3.one;
            // Starts in the prev slot at full scale, so PlayAnimation slides it left to
            // prevPrevPos.
            prevPrevStageIcon.transform.localPosition = prevPos;
            prevPrevStageText.text = (level - 2) + "";
            prevPrevStageIcon.SetSprite(prevPrev2);
        }

        // The previous stage starts in the centre at centre scale, as it was before the change.
        prevStageIcon.gameObject.transform.localScale = Vector3.one * currentScaleUp;
        prevStageIcon.transform.localPosition = currentPos;
        prevStageText.text = (level - 1) + "";
        prevStageIcon.SetSprite(prevPrev);

        // The current stage starts in the next slot, from which PlayAnimation moves it to the
        // centre.
        currentStageIcon.gameObject.transform.localScale = Vector3.one;
        currentStageIcon.transform.localPosition = nextPos;
        currentStageText.text = level + "";
        currentStageIcon.SetSprite(prev);

        // Parked in the extra slot; PlayAnimation then sets its scale to zero before growing it.
        nextStageIcon.gameObject.transform.localScale = Vector3.one;
        nextStageIcon.transform.localPosition = nextNextPos;
        nextStageText.text = (level + 1) + "";
        nextStageIcon.SetSprite(next);
    }

    public void SetNextIcon(bool forceGrabTheme = false)
    {
        int level = Singleton<StageLogicController>.instance.currentStage;
        int themeCount = 5;

        // forceGrabTheme is passed through to the theme lookup and also decides whether the next
        // filler is shown.
        BackgroundType nextBgType = Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(level + 1, CharacterType.SwordMaster, forceGrabTheme);
        int nextBg = (int)nextBgType;
        bgLockNextTimerFiller.gameObject.SetActive(forceGrabTheme);
        if (backgroundFillerColorDict.ContainsKey(nextBgType))
        {
            bgLockNextTimerFiller.color = backgroundFillerColorDict[nextBgType];
        }

        // Replaces only the next icon's sprite, with no tween, using the same naming rule as the
        // other icons.
        string next = "StageIcon" + nextBg + "_" + level % themeCount;
        nextStageIcon.SetSprite(next);
    }
}
