/*
 * Tracks one helper's level, damage, upgrade pricing, improvements and buyable skills, building on
 * the parsed base data. SetLevel stores the level and runs CheckImprovements, which multiplies in
 * any improvement thresholds just reached and calls RefreshInfo to recompute evolvedLevel and
 * currentDPS. RefreshUpgradeUIAmounts works out the level count, cost and damage gain for the next
 * purchase, with the count ending exactly at the next evolve threshold. Prices are a geometric
 * series, and GetMaxNumUpgrades inverts that series to find how many levels the player's gold
 * covers. Changes are reported through delegates on HelperModel.instance.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HelperInfo : ParsedHelperInfo
{
    public List<HelperSkillInfo> helperSkills = new List<HelperSkillInfo>();

    /// <summary>
    /// Reused by GetListOfBuyableSkills, so every call returns this same list instance after
    /// clearing and refilling it.
    /// </summary>
    private List<HelperSkillInfo> buyableHelperSkills = new List<HelperSkillInfo>();

    public HelperInfo()
    { }

    public HelperInfo(ParsedHelperInfo parsedInfo)
    {
        // The arrays are assigned by reference, so this helper and the parsed info share the same
        // purchaseCost and dps arrays.
        ID = parsedInfo.ID;
        type = parsedInfo.type;
        purchaseCost = parsedInfo.purchaseCost;
        dps = parsedInfo.dps;
        unlockOrder = parsedInfo.unlockOrder;
        // Starts at 1 because CheckImprovements multiplies each reached improvement amount into
        // it.
        improvementBonus = 1;
    }

    /// <summary>
    /// Current helper level
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt level { get; private set; }

    /// <summary>
    /// Is the helper unlocked by the player?
    /// </summary>
    /// <value><c>true</c> if is unlocked; otherwise, <c>false</c>.</value>
    public bool isUnlocked { get { return level > 0; } }

    /// <summary>
    /// The current DPS contribution of the helper
    /// </summary>
    public double currentDPS { get; private set; }

    /// <summary>
    /// The percentage of damage this helper is doing of the total damage being done by helpers
    /// </summary>
    public double dpsPercent { get; private set; }

    /// <summary>
    /// The current evolve index, 0 = base, 1 = level 2 and so on
    /// </summary>
    public int evolvedLevel { get; private set; }

    /// <summary>
    /// The current index of how many improvements have been purchased
    /// </summary>
    public int improvementIndex { get; private set; }

    /// <summary>
    /// The total amount of improvement this helper has based on all purchased improvements
    /// </summary>
    public double improvementBonus { get; private set; }

    public int GetWeaponLevel()
    {
        return HelperModel.instance.GetHelperWeaponLevel( ID );
    }

    /// <summary>
    /// Current helper upgrade amount
    /// </summary>
    public int upgradeLevel { get; private set; }

    /// <summary>
    /// Current upgrade cost to purchase
    /// </summary>
    public double upgradeCost { get; private set; }

    /// <summary>
    /// Current DPS increase after purchase
    /// </summary>
    public double upgradeDamage { get; private set; }

    /// <summary>
    /// Call this method to get the DPS contribution for a specific level
    /// </summary>
    /// <returns>The DPS.</returns>
    /// <param name="iLevel">I level.</param>
    public double GetDPS(int iLevel)
    {
        // Helper types other than Melee, Spell and Ranged keep a multiplier of 1.
        double bonusAmount = 1.0f;
        switch (type)
        {
            case HelperType.Melee:
                bonusAmount = BonusModel.instance.GetBonus(BonusType.MeleeHelperDamage);
                break;
            case HelperType.Spell:
                bonusAmount = BonusModel.instance.GetBonus(BonusType.SpellHelperDamage);
                break;
            case HelperType.Ranged:
                bonusAmount = BonusModel.instance.GetBonus(BonusType.RangedHelperDamage);
                break;
        }
            

        // DPS grows linearly with iLevel, so level 0 gives 0 and doubling the level doubles the
        // result. Every other factor is a multiplier from the server vars, bonuses or weapon
        // level.
        double dps = (GetHelperUpgradeBase() *
            ServerVarsModel.dMGScaleDown *
            GetEfficiency() *
            iLevel *
            improvementBonus *
            bonusAmount *
            BonusModel.instance.GetBonus(BonusType.AllDamage) *
            BonusModel.instance.GetBonus(BonusType.AllHelperDamage) *
            (1f + HelperModel.instance.GetAdditionalDamageMultiplierFromWeaponLevel(ID)));

        return dps;
    }

	/// <summary>
	/// A value of -1 marks the cache as empty; after the first calculation the value is kept for
	/// the life of this instance.
	/// </summary>
	private double EFFICIENCY = -1;

	private double GetEfficiency()
	{
		if( EFFICIENCY == -1 )
		{
			// The result is (1 - inefficiency * min(n, slowDown))^n, where n is the capped unlock
			// order. For example, inefficiency 0.01, slowDown 10 and n = 5 give 0.95^5 ≈ 0.774, so
			// helpers unlocked later lose more efficiency.
			EFFICIENCY = System.Math.Pow( 
				(1 - ServerVarsModel.helperInefficiency *
					System.Math.Min( GetHelperFormulaIDInt(), ServerVarsModel.helperInefficiencySlowDown ) ),
				GetHelperFormulaIDInt() );
		}
		return EFFICIENCY;
	}

    public int GetHelperFormulaIDInt()
	{
        int formulaIDInt = unlockOrder;
        
        // Caps the unlock order at maxHelperFormulaInt, so every helper past that order uses the
        // same efficiency.
        if( formulaIDInt > ServerVarsModel.maxHelperFormulaInt )
		{
            formulaIDInt = ServerVarsModel.maxHelperFormulaInt;
		}
		
		return formulaIDInt;
	}
    
    /// <summary>
    /// Call this method when level up or evolution happens
    /// </summary>
    public void RefreshInfo()
    {
        // Thresholds are exclusive: a level equal to helperEvolveLevel1 is still evolve stage 0,
        // and the next level reaches stage 1.
        if (level > ServerVarsModel.helperEvolveLevel2)
        {
            evolvedLevel = 2;
        }
        else if (level > ServerVarsModel.helperEvolveLevel1)
        {
            evolvedLevel = 1;
        }
        else
        {
            evolvedLevel = 0;
        }

        double prevDps = currentDPS;
        currentDPS = GetDPS (level);
        // The delegate fires only when the value changed and the game has finished loading.
        if (currentDPS != prevDps && GameController.isGameLoaded)
		{
            if (HelperModel.instance.HelperDPSChangedDelegate != null)
            {
                HelperModel.instance.HelperDPSChangedDelegate( this, currentDPS );
            }
        }
    }

    /// <summary>
    /// Call this method with all damage changes so dps percentage could be refreshed
    /// </summary>
    public void RefreshDPSPercentage()
    {
        double prevDps = dpsPercent;
        // With no total helper DPS the share is set to 0, which also keeps the division from
        // running with a zero divisor.
        if (HelperModel.instance.GetAllHelperDPS () > 0)
        {
            dpsPercent = currentDPS / HelperModel.instance.GetAllHelperDPS ();
        }
        else
        {
            dpsPercent = 0;
        }

        if (dpsPercent != prevDps && HelperModel.instance.HelperDPSPercentageChangedDelegate != null)
        {
            HelperModel.instance.HelperDPSPercentageChangedDelegate (this, dpsPercent);
        }
    }

    /// <summary>
    /// Call this method in update or whenever options change to refresh UI
    /// </summary>
    public void RefreshUpgradeUIAmounts_OLD()
    {
        if (level < 1)
        {
            upgradeLevel = 1;
        }
        else
        {
            // The enum's underlying integer is used directly as the number of levels to buy.
            int intUpgrade = (int)OptionsController.instance.upgradeAmount;
            upgradeLevel = intUpgrade;
            switch (OptionsController.instance.upgradeAmount)
            {
                case UpgradeAmount.Upgrade10:
                case UpgradeAmount.Upgrade100:
                    if (OptionsController.instance.roundUpgrades)
                    {
                        // Rounds up to the next multiple, e.g. step 10 at level 23 gives 7 levels,
                        // reaching 30.
                        upgradeLevel = intUpgrade - (level % intUpgrade);
                    }
                    break;
                case UpgradeAmount.UpgradeMax:
                    upgradeLevel = GetMaxNumUpgrades();

                    if (upgradeLevel < 1)
                    {
                        upgradeLevel = 1;
                    }
                    if (OptionsController.instance.roundUpgrades)
                    {
                        int total = level + upgradeLevel;
                        if (total < 100)
                        {
                            // Rounds the target down to a multiple of 10 below 100, or of 100 from
                            // 100 up, with at least 10 or 100 levels. For example, level 23 with
                            // 15 affordable gives total 38, which becomes 7 and is then raised to
                            // 10.
                            upgradeLevel -= (upgradeLevel + level) % 10;
                            if (upgradeLevel < 10)
                            {
                                upgradeLevel = 10;
                            }
                        }
                        else
                        {
                            upgradeLevel -= (upgradeLevel + level) % 100;
                            if (upgradeLevel < 100)
                            {
                                upgradeLevel = 100;
                            }
                        }
                    }
                    break;
            }
        }

        // See if we can only upgrade to the evolution level and no more
        int levelToEvolve = LevelsToEvolve();
        if (levelToEvolve == 0)
        {
            upgradeLevel = 1;
        }
        else if (levelToEvolve >= 1 && upgradeLevel > levelToEvolve)
        {
            upgradeLevel = levelToEvolve;
        }

        if (upgradeLevel < 1)
        {
            GHDebug.LogError("UPGRADE LEVEL WENT WRONG", null);
            upgradeLevel = 1;
        }

        upgradeCost = GetUpgradeCost(upgradeLevel);
        // The evolve branch of GetUpgradeCost multiplies a rounded cost by evolveCostMultiplier
        // and can produce fractions, so small costs are rounded up for display.
        if (upgradeCost < 1000)
        {
            upgradeCost = Math.Ceiling(upgradeCost);
        }

        // Figure out how much damage this upgrade would give us
        if (level < 1)
        {
            upgradeDamage = GetDPS(1);
        }
        else
        {
            upgradeDamage = GetDPS(level + upgradeLevel) - GetDPS(level);
        }
    }

    public void RefreshUpgradeUIAmounts()
    {
        if (level < 1)
        {
            upgradeLevel = 1;
        }
        else
        {
            int intUpgrade = (int)OptionsController.instance.upgradeAmount;

            // Starts from what the player can afford, then caps it at the chosen step unless the
            // step is Max.
            upgradeLevel = GetMaxNumUpgrades();

            if( OptionsController.instance.upgradeAmount != UpgradeAmount.UpgradeMax &&
                upgradeLevel > intUpgrade )
            {
                upgradeLevel = intUpgrade;
            }

			if( OptionsController.instance.roundUpgrades )
            {
                if (OptionsController.instance.upgradeAmount == UpgradeAmount.UpgradeMax)
                {
                    int total = level + upgradeLevel;
                    if (total < 100)
                    {
                        upgradeLevel -= (upgradeLevel + level) % 10;
                        if (upgradeLevel < 10)
                        {
                            upgradeLevel = 10;
                        }
                    }
                    else
                    {
                        upgradeLevel -= (upgradeLevel + level) % 100;
                        if (upgradeLevel < 100)
                        {
                            upgradeLevel = 100;
                        }
                    }
                }
                else
                {
                    // Replaces the affordable count with the count that reaches the next multiple
                    // of the step, e.g. step 100 at level 230 gives 70.
                    upgradeLevel = intUpgrade - (level % intUpgrade);
                }
            }
        }

        // See if we can only upgrade to the evolution level and no more
        int levelToEvolve = LevelsToEvolve();
        // At an evolve threshold only one level can be bought, and GetUpgradeCost prices that
        // level as an evolution.
        if (levelToEvolve == 0)
        {
            upgradeLevel = 1;
        }
        else if (levelToEvolve >= 1 && upgradeLevel > levelToEvolve)
        {
            upgradeLevel = levelToEvolve;
        }

        if (upgradeLevel < 1)
        {
            upgradeLevel = 1;
        }

        upgradeCost = GetUpgradeCost(upgradeLevel);
        if (upgradeCost < 1000)
        {
            upgradeCost = Math.Ceiling(upgradeCost);
        }

        // Figure out how much damage this upgrade would give us
        if (level < 1)
        {
            upgradeDamage = GetDPS(1);
        }
        else
        {
            upgradeDamage = GetDPS(level + upgradeLevel) - GetDPS(level);
        }
    }

    /// <summary>
    /// Returns the number of levels till this helper can evolve. ZERO being the helper can evolve
    /// </summary>
    /// <returns></returns>
    public int LevelsToEvolve()
    {
        // Returns 0 when level sits exactly on a threshold, which the rest of the class treats as
        // "evolve is next". For example, with evolveLevel1 = 50, level 48 returns 2.
        if (level <= ServerVarsModel.helperEvolveLevel1)
        {
            return ServerVarsModel.helperEvolveLevel1 - level;
        }
        if (level <= ServerVarsModel.helperEvolveLevel2)
        {
            return ServerVarsModel.helperEvolveLevel2 - level;
        }

        return -1; // Can't level up, we maxed
    }

    public float GetAdditionalDamageMultiplierFromWeaponLevel()
    {
        return GetAdditionDamageMultiplierFromWeaponLevel( GetWeaponLevel() );
    }

    /// <summary>
    /// The parameter hides the level property; each weapon level adds 0.5, so weapon level 3 gives
    /// 1.5.
    /// </summary>
    public float GetAdditionDamageMultiplierFromWeaponLevel( int level )
    {
        return level * 0.5f;
    }

    public void SetLevel(int newLevel)
    {
        level = newLevel;
        // Must run after the level changes so that thresholds the new level reaches are applied.
        CheckImprovements();
    }

    public double GetUpgradeCost(int iLevels)
    {
        double upgradeCost = 0;
        if (LevelsToEvolve() == 0)
        {
            upgradeCost = GetUpgradeCost(level, 1) * ServerVarsModel.evolveCostMultiplier;
        }
        else
        {
            upgradeCost = GetUpgradeCost(level, iLevels);
        }
        return upgradeCost;
    }

    public double GetUpgradeCost(int iStartLevel, int iLevels)
    {
        // This is the closed form of the sum of B·r^k for k from start to start+levels-1. With B =
        // 1, r = 2, start 0 and 3 levels, it gives 1 + 2 + 4 = 7.
        double cost = GetHelperUpgradeBase() * Math.Pow(ServerVarsModel.helperUpgradeBase, iStartLevel) *
                      (Math.Pow(ServerVarsModel.helperUpgradeBase, iLevels) - 1) /
                      (ServerVarsModel.helperUpgradeBase - 1);

        // HelperUpgradeCost acts as a fractional discount, so a bonus of 0.2 makes the cost 80% of
        // the base price.
        double finalCost = cost * (1 - BonusModel.instance.GetBonus(BonusType.HelperUpgradeCost));

        finalCost = Math.Ceiling(finalCost);
        
        return finalCost;
    }

    public int GetMaxNumUpgrades()
    {
        return GetMaxNumUpgrades(level, PlayerModel.instance.gold);
    }

    public int GetMaxNumUpgrades(double iGold)
    {
        return GetMaxNumUpgrades(level, iGold);
    }

    public int GetMaxNumUpgrades(int iStartLevel, double iGold)
    {
        double costReducer = 1 - BonusModel.instance.GetBonus(BonusType.HelperUpgradeCost);

        // Inverts the series cost: n = log(gold·(r-1)/(reducer·B·r^start) + 1) / log r, truncated.
        // With B = 1, r = 2, start 0 and 10 gold, log2(11) ≈ 3.46 gives 3 levels (cost 7), while 4
        // levels would cost 15.
        double afford = Math.Log((iGold * (ServerVarsModel.helperUpgradeBase - 1)) / (costReducer * GetHelperUpgradeBase() *
                           Math.Pow(ServerVarsModel.helperUpgradeBase, iStartLevel)) + 1) / Math.Log(ServerVarsModel.helperUpgradeBase);
        return (int)afford;
    }

    void CheckImprovements()
    {
        bool improved = false;

        double improveBonus = 1;

        // Resumes from the first improvement not yet applied and stops at the first threshold not
        // reached, so improvementLevels must be ascending. The index never goes back, so lowering
        // the level keeps earlier bonuses.
        for (int i = improvementIndex; i < HelperModel.instance.improvementLevels.Count; ++i)
        {
            if (level >= HelperModel.instance.improvementLevels[i])
            {
                improvementIndex = i + 1;
                improvementBonus *= HelperModel.instance.improvementAmounts[i];
                improved = true;

                // Holds only the multiplier gained in this call, e.g. levels [10, 25] with amounts
                // [2, 2] and a jump from 0 to 30 give 4, while improvementBonus keeps the running
                // total.
                improveBonus *= HelperModel.instance.improvementAmounts[i];
            }
            else
            {
                break;
            }
        }

        if (improved)
        {
            RefreshInfo();
        }

        // Runs even when nothing improved, passing 1 in that case.
        if (HelperModel.instance.HelperImprovementChangedDelegate != null)
        {
            HelperModel.instance.HelperImprovementChangedDelegate(ID, improveBonus);
        }
    }

    public string GetUpgradeButtonString()
    {
        return "[" + ID + "] L:" + level + ", U_C:" + upgradeCost + ", U_D:" + upgradeDamage + ", U_L:" + upgradeLevel;
    }

    public override string ToString()
    {
        return "[" + ID + "] L:" + level + ", DPS:" + currentDPS + ", Imp:" + improvementIndex + "/" + improvementBonus;
    }

    public List<HelperSkillInfo> GetListOfBuyableSkills()
    {
        buyableHelperSkills.Clear();

        for (int i = 0; i < helperSkills.Count; ++i)
        {
            if (!helperSkills[i].isUnlocked && helperSkills[i].requiredLevel <= level)
            {
                buyableHelperSkills.Add(helperSkills[i]);
            }
        }

        // Sorts by requiredLevel, so the skill that unlocks earliest comes first; List.Sort does
        // not keep the order of equal levels.
        buyableHelperSkills.Sort(delegate(HelperSkillInfo x, HelperSkillInfo y)
        {
            return (x.requiredLevel).CompareTo(y.requiredLevel);
        });

        return buyableHelperSkills;
    }

    public int GetHelperImprovementLevelRequirement()
    {
        if (HelperModel.instance.improvementLevels.Count > 0 &&
            improvementIndex < HelperModel.instance.improvementLevels.Count)
        {
            return HelperModel.instance.improvementLevels[improvementIndex];
        }

        // 9999 signals that no further improvement is pending.
        return 9999;
    }

    public int GetHelperPreviousImprovementLevelRequirement()
    {
        if (HelperModel.instance.improvementLevels.Count > 0 &&
            improvementIndex < HelperModel.instance.improvementLevels.Count)
        {
            // Before the first improvement this gives the first threshold; after that it gives the
            // one most recently reached. Once all are reached it gives 9999.
            return HelperModel.instance.improvementLevels[improvementIndex <= 0 ? improvementIndex : improvementIndex - 1];
        }

        return 9999;
    }

    public float GetHelperImprovementAmount()
    {
        if (improvementIndex < HelperModel.instance.improvementAmounts.Count)
        {
            return HelperModel.instance.improvementAmounts[improvementIndex];
        }

        // A multiplier of 1 means no further improvement remains.
        return 1f;
    }

    public double GetHelperUpgradeBase()
    {
        // Only the first purchaseCost entry feeds the cost and DPS formulas.
        return purchaseCost[0];
    }
}
