/*
 * Fills a stats panel with one scrollable list of two sections, "current" and "career". Each row
 * is a prefab instance under scrollListParent, and its values are read from singleton models.
 * InitPanel does all the work in one pass. The order in which rows are instantiated sets their
 * on-screen order: a spacer, the current-stats title, 14 current rows, the career title, then 16
 * career rows. No existing rows are removed first, so each call to InitPanel appends a further
 * full set of rows.
 */
using UnityEngine;

/// <summary>
/// Uses the title and description text fields, which are not declared here and so come from
/// PanelScript.
/// </summary>
public class StatsPanelScript : PanelScript{

    public Canvas canvas;
    public Transform scrollListParent;    // where we will instantiate updates
    public GameObject TitleListItemPrefab;
    public GameObject ContentListItemPrefab;

    /// <summary>
    /// Holds only the rows of the section being filled. It is swapped for a new array at the career
    /// section, so after InitPanel it references only the career rows.
    /// </summary>
    private GameObject[] statsListObjects;

    public void InitPanel()
    {
        // These counts must equal the highest index filled below plus one (current uses 0..13,
        // career 0..15). Adding a stat without raising its count throws IndexOutOfRangeException.
        int currentStatCount = 14;
        int careerStatCount = 16;

        statsListObjects = new GameObject[currentStatCount];

        // Points the canvas at the HUD camera so the panel renders with the same camera as the
        // HUD.
        canvas.worldCamera = Singleton<HUD>.instance.HUDCamera;

        title.text = LocalizationModel.GetLocalizedString("STATS");
        description.text = LocalizationModel.GetLocalizedString("STATS_DESCRIPTION");

        // Empty for spacing
        GameObject level = Instantiate(ContentListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
        // Blank label and value make an empty spacer row. Its tiny preferred and min heights keep
        // it from adding visible space.
        level.GetComponent<StatsListItemScript>().Init("", "");
        level.GetComponent<UnityEngine.UI.LayoutElement>().preferredHeight = .1f;
        level.GetComponent<UnityEngine.UI.LayoutElement>().minHeight = .1f;

        // Every row is parented to the same transform, so sibling order follows creation order:
        // this title always sits above the current-stat rows created next.
        GameObject statsTitleGO = Instantiate(TitleListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
        statsTitleGO.GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CURRENT_STATS"));

        // All rows are created before any is filled, so a stat's display position is its array
        // index, not the order of the Init calls below.
        for (int i = 0; i < currentStatCount; i++)
        {
            statsListObjects[i] = Instantiate(ContentListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
        }

        statsListObjects[0].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TOTAL_HELPER_LEVEL") + ":", Singleton<HelperModel>.instance.GetTotalHelperLevels());
        // critChance is a fraction scaled to a percent, e.g. 0.05 * 100 gives "5%". It is
        // concatenated as a raw float rather than passed through the short-string formatter.
        statsListObjects[1].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CRITICAL_TAP_CHANCE") + ":", Singleton<PlayerModel>.instance.critChance * 100f + "%");
        statsListObjects[2].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MIN_CRITICAL_TAP_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.critMinMult, true));
        statsListObjects[3].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MAX_CRITICAL_TAP_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.critMaxMult, true));
        // Bonuses are multipliers where 1 means no bonus. Subtracting 1 and scaling gives the
        // extra percent, e.g. 1.25 gives (1.25 - 1) * 100 = "25%". The rows up to index 8 follow
        // this pattern.
        statsListObjects[4].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("ALL_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.AllDamage) - 1) * 100, true) + "%");
        statsListObjects[5].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("HELPER_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.AllHelperDamage) - 1) * 100, true) + "%");
        statsListObjects[6].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MELEE_HELPER_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.MeleeHelperDamage) - 1) * 100, true) +"%");
        statsListObjects[7].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("RANGE_HELPER_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.RangedHelperDamage) - 1) * 100, true) +"%");
        statsListObjects[8].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MAGIC_HELPER_DAMAGE_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(BonusType.SpellHelperDamage) - 1) * 100, true) +"%");
        // Unlike the damage rows, the gold multiplier is shown as the raw factor with no percent
        // sign.
        statsListObjects[9].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("GOLD_MULTIPLIER") + ":", GHTool.ShowDoubleInShortString(Singleton<BonusModel>.instance.GetBonus(BonusType.GoldAll), true));

        // Don't show gold mult on stats if it's default 1x
        if(Singleton<BonusModel>.instance.GetBonus(BonusType.GoldAll) <= 1)
        {
            // The row is deactivated rather than skipped, so index 9 stays reserved and the later
            // indices do not shift.
            statsListObjects[9].SetActive(false);
        }


        // The same slot shows DPS while auto-attack is on, and per-hit damage otherwise, each with
        // its own localized label.
        if (Singleton<PetModel>.instance.IsAutoAttackOn())
        {
            statsListObjects[10].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("PET_DPS") + ":", GHTool.ShowDoubleInShortString(Singleton<PetModel>.instance.currentDPS, true));
        }
        else
        {
            statsListObjects[10].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("PET_DAMAGE") + ":", GHTool.ShowDoubleInShortString(Singleton<PetModel>.instance.currentDamage, true));
        }

        // Stays "N/A" when the span fails the range check below.
        string timeSincePrestige = "N/A";
        System.TimeSpan timeSincePrestigeSpan = GHTime.currentTimeUTC - Singleton<PrestigeModel>.instance.lastPrestigeTime;
        // A span of 1000 days or more, such as when lastPrestigeTime lies far in the past, shows
        // "N/A" instead of a huge formatted duration. Negative spans still pass this check.
        if (timeSincePrestigeSpan.TotalDays < 1000) // just for safety
        {
            timeSincePrestige = GHTool.ShowTimeSpan(timeSincePrestigeSpan);
        }

        statsListObjects[11].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TIME_SINCE_LAST_PRESTIGE") + ":", timeSincePrestige);
        statsListObjects[12].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("STATS_CLAN_SHIP_DAMAGE") + ":", GHTool.ShowDoubleInShortString(Singleton<ClanModel>.instance.GetClanShipAttackDamage(), true));
        // currentStatCount - 1 is index 13, the last current row. This uses the GetBonus overload
        // keyed by the clan's DAMAGE_STRING with BonusType.None, and the same minus-1, times-100
        // percent conversion.
        statsListObjects[currentStatCount - 1].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CLAN_DAMAGE_BONUS") + ":", GHTool.ShowDoubleInShortString((Singleton<BonusModel>.instance.GetBonus(Singleton<ClanModel>.instance.DAMAGE_STRING, BonusType.None) - 1) * 100, true) + "%");

        // Created after all current rows, so the career title appears below them.
        GameObject careerStatsTitleGO = Instantiate(TitleListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
        careerStatsTitleGO.GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CAREER_STATS"));

        // Replacing the array only drops references. The current-stat objects stay in the
        // hierarchy and on screen.
        statsListObjects = new GameObject[careerStatCount];
        for (int i = 0; i < careerStatCount; i++)
        {
            statsListObjects[i] = Instantiate(ContentListItemPrefab, scrollListParent.position, Quaternion.identity, scrollListParent.transform);
        }

        // Most career rows display the progress counter of the achievement of the matching type.
        AchievementModel am = Singleton<AchievementModel>.instance;

        statsListObjects[0].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("REACHED_STAGE") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.ReachStage).progress, true));
        statsListObjects[1].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("GOLD_EARNED") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.CollectGold).progress, true));
        statsListObjects[2].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TAPS") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.TapCount).progress, true));
        statsListObjects[3].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("MONSTER_KILLS") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.MonsterKill).progress, true));
        statsListObjects[4].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("BOSS_KILLS") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.BossKill).progress, true));
        statsListObjects[5].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CRITICAL_HITS") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.CriticalCount).progress, true));
        statsListObjects[6].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("CHESTERSON_KILLS") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.Chesterson).progress, true));
        // The prestige count is passed as is, without short-string formatting.
        statsListObjects[7].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("PRESTIGES") + ":", Singleton<PrestigeModel>.instance.GetPrestigeCount());
        statsListObjects[8].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TOTAL_GOLD_LOST_FROM_PRESTIGE") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.goldLostToPrestige, true));
        statsListObjects[9].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TOTAL_DPS_LOST_FROM_PRESTIGE") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.dpsLostToPrestige, true));
        // totalGameTime is in seconds, and the cast to int truncates the days. For example, 200000
        // s is about 2.31 days and shows as 2.
        statsListObjects[10].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("DAYS_SINCE_INSTALL") + ":", (int)System.TimeSpan.FromSeconds(GHTime.totalGameTime).TotalDays);
        // Active play time is kept separately from total game time and is shown as a formatted
        // duration.
        statsListObjects[11].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("PLAY_TIME") + ":", GHTool.ShowTimeSpan(System.TimeSpan.FromSeconds(GHTime.totalActiveGameTime)));
        statsListObjects[12].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("RELICS_EARNED") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.CollectRelics).progress, true));
        statsListObjects[13].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("FAIRIES_TAPPED") + ":", GHTool.ShowDoubleInShortString(am.GetAchievmentInfo(AchievementType.FairyCount).progress, true));
        statsListObjects[14].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("DAILY_ACHIEVEMENT_COUNT") + ":", GHTool.ShowDoubleInShortString(am.dailyAchievementCollectedCount, true));
        // careerStatCount - 1 is index 15, the final career row. Here titanPoints is read from
        // PlayerModel rather than from an achievement counter.
        statsListObjects[careerStatCount - 1].GetComponent<StatsListItemScript>().Init(LocalizationModel.GetLocalizedString("TITAN_POINTS") + ":", GHTool.ShowDoubleInShortString(Singleton<PlayerModel>.instance.titanPoints, true));
    }
}
