/*
 * Drives the HUD stat readouts: pet damage, tap damage, a live DPS figure, helper DPS, and a mana
 * bar with text. Awake subscribes to model events, and most of them only set needToRefresh.
 * RefreshPlayerStats, called by InvokeRepeating every 0.5 s, rewrites the texts only when that
 * flag is set. Update separately recomputes the live DPS every 0.3 s from damage reported to
 * DamageDealtToMonsterHandler plus the model's helper DPS. Mana changes redraw the bar immediately
 * through ManaChangedHandler, and a drop in mana animates a delayed bar toward the new fill.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class StatsDisplayScript : Singleton<StatsDisplayScript>
{
    public GameObject                       petDamageGO;
    public GameObject                       tapDamageGO;
    public GameObject                       currentDPSGO;
    public GameObject                       helperDPSGO;

    public TextMeshPro                      petDamageText;
    public TextMeshPro                      tapDamageText;
    public TextMeshPro                      currentDPSText;
    public TextMeshPro                      helperDPSText;

    public TextMeshPro                      manaText;
    public tk2dSlicedSprite                 manaBarBGSprite;
    public tk2dSprite                       manaBarWhiteSprite;
    public tk2dSlicedSprite                 manaBarSprite;
    public tk2dSlicedSprite                 manaBarDelaySprite;

    /// <summary>
    /// Length in seconds of each live-DPS sampling window. Update resets timer to this value after
    /// each sample.
    /// </summary>
    private const float                     CURRENT_DPS_REFRESH_RATE    = 0.3f;
    private float                           timer                       = 0.0f;
    /// <summary>
    /// Non-helper damage summed over the current window, cleared after each sample.
    /// </summary>
    private double                          accumulatedNonHelperDmg     = 0.0F;
    /// <summary>
    /// Per-second non-helper damage from the previous window, used to smooth the next reading.
    /// </summary>
    private double                          prevNonHelperDmg            = 0.0f;
    /// <summary>
    /// Width of the mana bar background, read in Awake and used as the full-bar length when placing
    /// the white marker.
    /// </summary>
    private float                           MANA_BAR_TOTAL_LENGTH;
    private Vector3                         MANA_BAR_WHITE_BEGIN_POS;

    bool                                    needToRefresh               = true;

    public CircleSkillFiller                petAttackProgressFiller;
    public GameObject                       petStatsIcon;

    /// <summary>
    /// Mana at the last bar redraw. A previous value higher than current mana starts the delay-bar
    /// animation.
    /// </summary>
    double                                  previousMana;

    #region Unity Methods
    private void Awake()
    {
        // ManaChangedHandler is subscribed here and a lambda is also subscribed below. Each mana
        // change therefore redraws the bar at once and also marks the texts for the next refresh.
        Singleton<GameController>.instance.GameLoadedDelegate += GameLoadedHandler;
        Singleton<StageLogicController>.instance.DamageDealtToMonsterDelegate += DamageDealtToMonsterHandler;
        Singleton<PlayerModel>.instance.ManaChangedDelegate += ManaChangedHandler;

        // RefreshPlayerStats runs every 0.5 s starting 0.5 s after Awake, but it returns early
        // unless needToRefresh was set.
        InvokeRepeating("RefreshPlayerStats", 0.5f, 0.5f);

        // Events which will require player stat display to be updated
        Singleton<PlayerModel>.instance.ManaChangedDelegate += (double amount) =>
        {
            SetNeedToRefresh();
        };
        Singleton<PlayerModel>.instance.ManaCapChangedDelegate += (double amount) =>
        {
            SetNeedToRefresh();
        };
        Singleton<PlayerModel>.instance.ManaRegenChangedDelegate += (double amount) =>
        {
            SetNeedToRefresh();
        };
        Singleton<PlayerModel>.instance.TapDamageChangedDelegate += (double amount) =>
        {
            SetNeedToRefresh();
        };
        Singleton<HelperModel>.instance.HelperUpgradeDelegate += (HelperInfo amount) =>
        {
            SetNeedToRefresh();
        };
        Singleton<HelperModel>.instance.HelperSkillUpdatedDelegate += (HelperSkillInfo amount) =>
        {
            SetNeedToRefresh();
        };
        Singleton<PetModel>.instance.PetDamageChangedDelegate += (double amount) =>
        {
            SetNeedToRefresh();
        };
        Singleton<EquipmentModel>.instance.EquipmentModifierChangedDelegate += (int _uniqueID, EquipmentInfo _info) =>
        {
            SetNeedToRefresh();
        };

        MANA_BAR_TOTAL_LENGTH = manaBarBGSprite.dimensions.x;

        // The white marker starts from the mana bar's local position, moved 0.1 back along z.
        MANA_BAR_WHITE_BEGIN_POS = manaBarSprite.transform.localPosition - Vector3.forward * 0.1f;

        AutoResize();

        Singleton<LocalizationModel>.instance.LanguageChangedDelegate += LanguageChanged;
    }

    private void Start()
    {
        // Applying the current language once also performs the first refresh, since
        // LanguageChanged forces one.
        LanguageChanged(LocalizationModel.currentLanguage);
    }

    /// <summary>
    /// Scales and places the four readouts as linear functions of the HUD camera's aspect (width /
    /// height). On a 9:16 screen (aspect 0.5625) the scale is about 1.0, the tap/helper rows sit at
    /// y ≈ 3.4 and the pet/DPS rows at y ≈ 4.9. A wider aspect gives smaller text placed lower;
    /// e.g. 0.75 gives a scale of about 0.80.
    /// </summary>
    private void AutoResize()
    {
        float aspect = Singleton<HUD>.instance.HUDCamera.aspect;

        // change font sizes
        float newScale = -1.066f * aspect + 1.6f;
        Vector3 newFontScale = new Vector3(newScale, newScale, newScale);

        petDamageGO.transform.localScale = newFontScale;
        tapDamageGO.transform.localScale = newFontScale;
        currentDPSGO.transform.localScale = newFontScale;
        helperDPSGO.transform.localScale = newFontScale;

        // change height
        float newHeight = -3.733f * aspect + 5.5f;
        tapDamageGO.transform.localPosition = new Vector3(tapDamageGO.transform.localPosition.x, newHeight, tapDamageGO.transform.localPosition.z);
        helperDPSGO.transform.localPosition = new Vector3(helperDPSGO.transform.localPosition.x, newHeight, helperDPSGO.transform.localPosition.z);

        newHeight = -5.33f * aspect + 7.9f;
        petDamageGO.transform.localPosition = new Vector3(petDamageGO.transform.localPosition.x, newHeight, petDamageGO.transform.localPosition.z);
        currentDPSGO.transform.localPosition = new Vector3(currentDPSGO.transform.localPosition.x, newHeight, currentDPSGO.transform.localPosition.z);
    }

    private void OnDestroy()
    {
        Singleton<GameController>.instance.GameLoadedDelegate -= GameLoadedHandler;
        Singleton<StageLogicController>.instance.DamageDealtToMonsterDelegate -= DamageDealtToMonsterHandler;
        Singleton<PlayerModel>.instance.ManaChangedDelegate -= ManaChangedHandler;
        Singleton<LocalizationModel>.instance.LanguageChangedDelegate -= LanguageChanged;
    }

    private void Update()
    {
        // timer starts at 0 and only counts down here, so the first sample is taken on a later
        // frame, once timer has gone negative.
        if(timer < 0)
        {
            // Converts the window total to a per-second rate using the nominal 0.3 s window, so
            // 300 damage gives 1000 per second.
            double totalNonHelperDmg = accumulatedNonHelperDmg / CURRENT_DPS_REFRESH_RATE;

            double allHelperDPS = Singleton<HelperModel>.instance.GetAllHelperDPS();

            // Smooths with 75% of this window and 25% of the last: 1000 now and 600 before gives
            // 900.
            double weightedNonHelperDmg = totalNonHelperDmg * .75 + prevNonHelperDmg * .25;

            prevNonHelperDmg = totalNonHelperDmg;

            // The shown DPS is the smoothed non-helper rate plus the helpers' DPS as reported by
            // the model, not measured helper hits.
            currentDPSText.text = GHTool.ShowDoubleInShortString(weightedNonHelperDmg + allHelperDPS, false);

            accumulatedNonHelperDmg = 0;

            timer = CURRENT_DPS_REFRESH_RATE;
        }

        timer -= Time.deltaTime;
    }
    #endregion

    #region Handlers
    private void DamageDealtToMonsterHandler(double damage, DamageType damageType)
    {
        // Helper damage is left out because Update adds helper DPS from the model; counting it
        // here as well would count it twice.
        if(damageType != DamageType.Helper)
        {
            accumulatedNonHelperDmg += damage;
        }
    }

    private void GameLoadedHandler()
    {
        // Setting previousMana above the cap means the first redraw after loading sees a drop
        // whenever current mana does not exceed the cap. That drop starts ManaAnim, which brings
        // the delay bar to the loaded fill.
        previousMana = Singleton<PlayerModel>.instance.currentManaCap + 1;
        needToRefresh = true;

        RefreshPlayerStats();
    }

    bool isFly = false;
    /// <summary>
    /// isFly blocks repeat calls only until one frame after the fades begin, while the fade chain
    /// itself runs about 1.5 s.
    /// </summary>
    public void FlashManaBar()
    {
        if(!isFly)
        {
            isFly = true;
            // The coroutine is stopped and started by name, which StopCoroutine(string) needs in
            // order to match it.
            StopCoroutine("FlashManaBarHelper");
            StartCoroutine("FlashManaBarHelper");
        }
    }

    IEnumerator FlashManaBarHelper()
    {
        GHDebug.Log("Color changing");
        // Chained fades: an instant fade to white, then five 0.3 s fades alternating tint, white,
        // tint, white, tint. Each fade starts from the previous one's completion callback, and the
        // chain ends on the tint.
        GHTool.FadeTo(manaBarSprite.gameObject, new Color(1f, 1f, 1f, 1f), 0f, 0, false, null,
            () =>
            {
                GHTool.FadeTo(manaBarSprite.gameObject, new Color(.1215f, .945f, 1f, 1), .3f, 0, false, null,
                () =>
                {
                    GHTool.FadeTo(manaBarSprite.gameObject, new Color(1f, 1f, 1f, 1f), .3f, 0, false, null,
                    () =>
                    {
                        GHTool.FadeTo(manaBarSprite.gameObject, new Color(.1215f, .945f, 1f, 1), .3f, 0, false, null,
                        () =>
                        {
                            GHTool.FadeTo(manaBarSprite.gameObject, new Color(1f, 1f, 1f, 1f), .3f, 0, false, null,
                            () =>
                            {
                                GHTool.FadeTo(manaBarSprite.gameObject, new Color(.1215f, .945f, 1f, 1), .3f, 0, false, null,
                                () =>
                                {
                                });
                            });
                        });
                    });
                });
            });
        
        yield return null;
        isFly = false;
    }

    /// <summary>
    /// The manaAmount argument is not used; the fill ratio is read from PlayerModel instead. For
    /// example, 30 mana of a 120 cap gives 0.25 and an x scale of 0.25. A cap of 0 or less leaves
    /// the ratio and width at 0 rather than dividing by it.
    /// </summary>
    private void ManaChangedHandler(double manaAmount)
    {
        float currentMaxWidth = 0;
        float ratioToFill = 0;
        if (Singleton<PlayerModel>.instance.currentManaCap > 0)
        {
            ratioToFill = Singleton<PlayerModel>.instance.currentMana / Singleton<PlayerModel>.instance.currentManaCap;
            currentMaxWidth = MANA_BAR_TOTAL_LENGTH * (float)ratioToFill;
        }

        manaBarSprite.transform.localScale = new Vector2((float)ratioToFill, 1f);

        if(previousMana > Singleton<PlayerModel>.instance.currentMana)
        {
            // Only a decrease starts the delayed shrink; an increase leaves the delay bar as it
            // is.
            StartCoroutine(ManaAnim((float)ratioToFill));
        }

        previousMana = Singleton<PlayerModel>.instance.currentMana;

        // Twice the world x of the screen's right edge, which equals the visible world width when
        // the main camera is centered on x = 0.
        float cameraWorldWidth = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height)).x * 2;

        // Maps the filled width into world space with a 10.8 * 100 divisor. With a 10.8-unit-wide
        // view and currentMaxWidth 200, the marker moves 10.8 * 200 / 1080 = 2 units right of its
        // start, less 0.05.
        float targetpos = (cameraWorldWidth * currentMaxWidth) / (10.8f * 100);
        manaBarWhiteSprite.transform.localPosition = new Vector3(MANA_BAR_WHITE_BEGIN_POS.x - 0.05f + targetpos, MANA_BAR_WHITE_BEGIN_POS.y, MANA_BAR_WHITE_BEGIN_POS.z);
    }

    IEnumerator ManaAnim(float percentage)
    {
        // The delay bar holds for 0.75 s, then scales to the new ratio over 0.25 s, so the lost
        // portion stays visible briefly.
        yield return new WaitForSeconds(.75f);
        LeanTween.scale(manaBarDelaySprite.gameObject, new Vector3(percentage, 1f, 1f), 0.25f);
    }
    #endregion

    #region Public Methods
    private void SetNeedToRefresh()
    {
        needToRefresh = true;
    }

    // Updates displayed stats with new numbers
    public void RefreshPlayerStats()
    {
        // The flag is cleared before the work, so events raised during the refresh mark it again
        // for the next tick.
        if(!needToRefresh)
        {
            return;
        }
        needToRefresh = false;

        // Redraws the bar as well, since the flag may have been set by cap changes that
        // ManaChangedHandler does not receive.
        ManaChangedHandler(Singleton<PlayerModel>.instance.currentMana);

        // Current and max mana are floored to whole numbers. The rich-text color tags give the
        // mana and regen parts different colors.
        string manaString = "<#34f5ff>" + Mathf.FloorToInt((float)Singleton<PlayerModel>.instance.currentMana).ToString() + "/" + Mathf.FloorToInt((float)Singleton<PlayerModel>.instance.currentManaCap).ToString();
        // Regen per second times 60 fills the per-minute placeholder, so 0.5 per second shows 30.
        string regenString = "<#959595>" + GHTool.Format(LocalizationModel.GetLocalizedString("(REGEN_[XXX]/min)"), GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.currentManaRegen * 60, true));
        manaText.text = manaString + " " + regenString;

        // Pet Damage
        if(Singleton<PetModel>.instance.StartedGivingPets())
        {
            petDamageText.text = GHTool.ShowDoubleInShortString(Singleton<PetModel>.instance.currentDamage, false);
            petDamageGO.SetActive(true);
            // Moves the pet attack filler right as the damage text grows: 0.29 per character plus
            // 1.5, so a five-character value puts it at 2.95.
            petAttackProgressFiller.transform.parent.localPosition = new Vector3((petDamageText.text.Length * 0.29f) + 1.5f, petAttackProgressFiller.transform.parent.localPosition.y, petAttackProgressFiller.transform.parent.localPosition.z);
        }
        else
        {
            // Until the pet model reports it has started giving pets, the whole pet readout stays
            // hidden.
            petDamageGO.SetActive(false);
        }

        // Tap and helper Damage
        tapDamageText.text = GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.currentDamage, false);

        // Helper DPS is read from the model on each refresh, the same figure Update adds into the
        // live DPS.
        helperDPSText.text = GHTool.ShowDoubleInShortString(Singleton<HelperModel>.instance.GetAllHelperDPS(), false);
    }

    // Updates texts to new language
    private void LanguageChanged(Language l)
    {
        // Applies the language's font to all five texts, then forces a refresh so their contents
        // are rewritten.
        Singleton<LocalizationModel>.instance.SetFont(petDamageText);
        Singleton<LocalizationModel>.instance.SetFont(tapDamageText);
        Singleton<LocalizationModel>.instance.SetFont(currentDPSText);
        Singleton<LocalizationModel>.instance.SetFont(helperDPSText);
        Singleton<LocalizationModel>.instance.SetFont(manaText);

        SetNeedToRefresh();
        RefreshPlayerStats();
    }

    /// <summary>
    /// Forwards the pet attack progress to the circular filler next to the pet readout.
    /// </summary>
    public void SetPetAttackProgressFiller(float percentage)
    {
        petAttackProgressFiller.SetPercentage(percentage);
    }

    public void CompletePetAttackAnimation() // called from skill filler animation event
    {
        // Pulses the pet icon to 1.15x over 0.15 s, then back to 1x over 0.25 s from the first
        // tween's completion callback.
        GHTool.ScaleTo(petStatsIcon, Vector3.one * 1.15f, .15f, 0f, LeanTweenType.linear, null, () =>
        {
            GHTool.ScaleTo(petStatsIcon, Vector3.one * 1f, .25f, 0f, LeanTweenType.linear, null, null);
        });
    }
    #endregion
}
