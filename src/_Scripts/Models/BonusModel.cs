using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Aggregates bonuses per type from named sources. Additive types sum from 0 and multiplicative
/// types multiply from 1. Each identifier holds at most one container, so its contribution can be
/// undone exactly.
/// </summary>
public class BonusModel : Singleton<BonusModel>
{
	
	#region Delegates
	
	/// <summary>
	/// Fired with the type and its GetBonus value, only once GameController.isBonusModelLoaded is
	/// set and the caller asked to broadcast.
	/// </summary>
	public Action<BonusType, double> bonusUpdatedDelegate;
	
	#endregion
	
	#region Private Members
	
	private Dictionary<BonusType, double> allBonuses = new Dictionary<BonusType, double>(GHComparers.BonusTypeComparer);
	
	/// <summary>
	/// This and allBonusContainersPerType must stay in sync: identifier to container, and type to
	/// identifiers.
	/// </summary>
	private Dictionary<string, BonusContainer> allBonusContainers = new Dictionary<string, BonusContainer>();
	private Dictionary<BonusType,  HashSet<string>> allBonusContainersPerType = new Dictionary<BonusType, HashSet<string>>(GHComparers.BonusTypeComparer);

	#endregion

	

	#region Monobehaviour Functions
	private void Awake()
	{
		// Seeds every BonusType in both dictionaries, so indexing in GetBonus and GetAllBonusIDs
		// never misses.
		ResetAllBonuses();
	}
	#endregion


	#region Public Functions
	/// <summary>
	/// Get the resulting bonus from the bonus type
	/// </summary>
	/// <param name="bonusType">Bonus type.</param>
	public double GetBonus(BonusType bonusType)
	{
		if (IsBonusTypePercentage(bonusType) && IsBonusTypeAdditive(bonusType))
		{
			// Additive percentage types store only the sum of deltas. For example ArtifactDamage
			// sources of 0.2 and 0.3 store 0.5 and return 1.5.
			return 1 + allBonuses[bonusType];
		}

		return allBonuses[bonusType];
	}

	/// <summary>
	/// Get the bonus amount with the given identifier. Will not traverse the hierarchy of the Bonus Model
	/// For example, if you ask for the BonusType.All bonus with the identifier "Pet" but it currently contains a value at BonusType.PetDamage. It will not return the value stored at BonusType.PetDamage.
	/// If this identifier does not exist, it will return a default value of the type specified
	/// </summary>
	/// <returns>The bonus.</returns>
	/// <param name="bonusType">Bonus type.</param>
	/// <param name="identifier">Identifier.</param>
	public double GetBonus(string identifier, BonusType defaultType = BonusType.All)
	{
		// Missing identifier: returns 1 when defaultType is a percentage type, which includes the
		// default All, and 0 otherwise.
		if (allBonusContainers.ContainsKey(identifier))
		{
			BonusContainer container = allBonusContainers[identifier];
			if (IsBonusTypePercentage(container.type) && IsBonusTypeAdditive(container.type))
			{
				return 1 + container.amount;
			}

			return container.amount;
		}
		
		if (IsBonusTypePercentage(defaultType))
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Get all the bonus IDs containing this bonus type.
	/// </summary>
	/// <returns>The bonus I ds.</returns>
	/// <param name="bonusType">Bonus type.</param>
	public HashSet<string> GetAllBonusIDs(BonusType bonusType)
	{
		return allBonusContainersPerType[bonusType];
	}

	/// <summary>
	/// Modifies the bonus of the bonus type with the given value and identifier.
	/// Will remove the given bonus type if the value is equal to 0
	/// Value cannot be below 0
	/// </summary>
	/// <param name="bonusType">Bonus type.</param>
	/// <param name="value">Value.</param>
	/// <param name="identifier">Identifier.</param>
	public void ModifyOrRemoveBonus(BonusType bonusType, double value, string identifier, bool broadcastDelegate = true)
	{
		// A value of 0 or less means removal, and bonusType is then ignored.
		if (value <= 0)
		{
			RemoveBonus(identifier, broadcastDelegate);
		}
		else
		{
			ModifyBonus(bonusType, value, identifier, broadcastDelegate);
		}
	}

	/// <summary>
	/// Modifies the bonus of the bonus type with the given value and identifier.
	/// Removes the old bonus type with the identifier first if it exists
	/// Value cannot be below 0
	/// </summary>
	/// <param name="bonusType">Bonus type.</param>
	/// <param name="value">Value.</param>
	/// <param name="identifier">Identifier.</param>
	public void ModifyBonus(BonusType bonusType, double value, string identifier, bool dirty = true)
	{
		// Non-positive values change nothing. Multiplicative removal divides by the stored amount,
		// so a zero factor could never be taken back out.
		if (value <= 0)
		{
			if (GameModel.isTestMode)
			{
				PanelModel.instance.CreateAlertPanel("ERROR", identifier + ": Bonus value must be greater than 0");
			}
			return;
		}

		// Remove the old bonus modifier applied by the same identifier, we need to update our aggregate bonus.
		RemoveBonus(identifier, false);

		// apply new bonus mod.
		if (IsBonusTypeAdditive(bonusType))
		{
			allBonuses[bonusType] += value;
		}
		else
		{
			// For example 1 × 1.5 × 2 = 3. Removing the 1.5 source later divides back to 2.
			allBonuses[bonusType] *= value;
		}

		// store off this bonus modifier for future removal needs.
		allBonusContainers[identifier] = new BonusContainer(value, bonusType);
		allBonusContainersPerType[bonusType].Add(identifier);

		// The old contribution was removed above without broadcasting, so a change fires one
		// notification. The old contribution may have been under a different type.
		if (bonusUpdatedDelegate != null && GameController.isBonusModelLoaded && dirty)
		{
			bonusUpdatedDelegate(bonusType, GetBonus(bonusType));
		}
	}

	/// <summary>
	/// Removes any bonus applied with this identifier
	/// </summary>
	/// <param name="identifier">Identifier.</param>
	public void RemoveBonus(string identifier, bool dirty = true)
	{
		if (allBonusContainers.ContainsKey(identifier))
		{
			var container = allBonusContainers[identifier];

			if (IsBonusTypeAdditive(container.type))
			{
				allBonuses[container.type] -= container.amount;
			}
			else
			{
				allBonuses[container.type] /= container.amount;
			}

			allBonusContainers.Remove(identifier);
			// Keep the per-type set in sync with allBonusContainers.
			allBonusContainersPerType[container.type].Remove(identifier);

			if (bonusUpdatedDelegate != null && GameController.isBonusModelLoaded && dirty)
			{
				bonusUpdatedDelegate(container.type, GetBonus(container.type));
			}
		}
	}

	/// <summary>
	/// Resets the bonus of the given type back to the its default value of 0 or 1. Defaults to 0 if type is not given
	/// </summary>
	public void ResetBonus(BonusType bonusType, bool broadcastDelegate = true)
	{
        //Remove this bonus type from all the containers applied to this bonus
        if (allBonusContainersPerType.ContainsKey(bonusType))
        {
            // Only containers filed under this type are dropped. Contributions of other types are
            // untouched.
            foreach (var identifier in allBonusContainersPerType[bonusType])
            {
                allBonusContainers.Remove(identifier);
            }
            allBonusContainersPerType[bonusType].Clear();
        }
        else
        {
            // The first reset, run from Awake, creates the set.
            allBonusContainersPerType[bonusType] = new HashSet<string>();
        }

        //Reset the bonus back to its default value
        if (IsBonusTypeAdditive(bonusType))
        {
            // Additive types start at 0 and multiplicative types at 1, the identity of each.
            allBonuses[bonusType] = 0;
        }
        else
        {
            allBonuses[bonusType] = 1;
        }

        if (bonusUpdatedDelegate != null && GameController.isBonusModelLoaded && broadcastDelegate)
		{
			bonusUpdatedDelegate(bonusType, GetBonus(bonusType));
		}
	}
	
	/// <summary>
	/// Resets all bonuses back to their default value(s).
	/// </summary>
	public void ResetAllBonuses(bool broadcastDelegate = true)
	{
		var values = Enum.GetValues(typeof(BonusType)); // don't use GHTool because we need the opposite (Array not string)
		foreach (var item in values)
		{
			ResetBonus((BonusType)item, broadcastDelegate);
		}
	}
	#endregion

	#region Bonus Type Categorization Functions

	/// <summary>
	/// Used to determine how to interpret a bonus value. For example, if Memory bonus is type Additive, your memory would be additively added when calculating stage gold reward
	/// If Memory bonus is type Multiplicative, your memory would be multiplicatively added when calculating stage gold reward
	/// Most bonus types will still need to have their respective calculations performed on their value, for example Memory gives percentage bonus, so you will need to multiply Memory bonus by 100 to get the true percenage value when adding it in calculation
	/// </summary>
	public bool IsBonusTypeAdditive(BonusType type)
	{
		// Any type not listed falls through to false, so a new BonusType is multiplicative unless
		// added to the first group.
		switch (type)
		{
			//Additive Percentages
			case BonusType.ArtifactDamage:
			case BonusType.BossTimer:
			case BonusType.BurstDamageSkillMana:
			case BonusType.ChestChance:
			case BonusType.CritBoostSkillDuration:
			case BonusType.CritBoostSkillMana:
			case BonusType.CritChance:
			case BonusType.DoubleFairyChance:
			case BonusType.Goldx10Chance:
			case BonusType.HandOfMidasSkillDuration:
            case BonusType.HandOfMidasSkillMana:
            case BonusType.HelperBoostSkillDuration:
            case BonusType.HelperBoostSkillMana:
			case BonusType.HelperUpgradeCost:
            case BonusType.HelperQTECount:
            case BonusType.InactiveAdvance:
            case BonusType.ManaPoolCap:
			case BonusType.ManaRegen:
            case BonusType.ManaMonsterMana:
            case BonusType.ManaTapRegen:
            case BonusType.Memory:
            case BonusType.MonsterCountPerStage:
			case BonusType.PetDamage:
            case BonusType.PetBossCount:
            case BonusType.PetQTEGold:
            case BonusType.PetOfflineDamage:
            case BonusType.ShadowCloneSkillDuration:
            case BonusType.ShadowCloneSkillMana:
            case BonusType.SplashDamage:
            case BonusType.TapBoostSkillDuration:
            case BonusType.TapBoostSkillMana:
            case BonusType.TapDamageFromHelpers:
            
                return true;
			//Multiplicative Percentages
			case BonusType.All:
			case BonusType.ArtifactGoldRam:
			case BonusType.ArtifactHP:
			case BonusType.ArtifactSkillRam:
			case BonusType.BossGoldReward:
			case BonusType.ChestAmount:
			case BonusType.Cooldown:
			case BonusType.CriticalDamageMult:
			case BonusType.GoldReward:
			case BonusType.HelperCost:
			case BonusType.HelperDamage:
			case BonusType.HSArtifactDamage:
			case BonusType.HSArtifactGoldRam:
			case BonusType.HSArtifactHP:
			case BonusType.HSArtifactSkillRam:
			case BonusType.InstakillChance:
			case BonusType.ManaCost:
			case BonusType.ManaDamage:
            case BonusType.MegaLootChance:
			case BonusType.MonsterHP:
			case BonusType.Multikill:
			case BonusType.OfflineGoldPerMin:
			case BonusType.Pet:
			case BonusType.PetGoldAmount:
            case BonusType.QuickKillGold:
			case BonusType.ResearchReq:
            case BonusType.SkillDuration:
            case BonusType.SkillDamage:
            case BonusType.Timescale:
			case BonusType.VIPGoldAmount:
			case BonusType.VIPSkillDuration:
			case BonusType.VIPSkillRegeneration:	
				return false;
		}

		return false;
	}

	/// <summary>
	/// Used to determine the way a value is displayed. 
	/// For example if it is is a percentage, a bonus value of 1.5 should be displayed as 150% when using the getter bonus with display
	/// </summary>
	public bool IsBonusTypePercentage(BonusType type)
	{
		// The default is true. Only the listed types are plain numbers, so a new BonusType counts
		// as a percentage.
		switch (type)
		{
			//Numbers
			case BonusType.BossTimer:
			case BonusType.BurstDamageSkillMana:
			case BonusType.ChestChance:
			case BonusType.CritBoostSkillDuration:
			case BonusType.CritBoostSkillMana:
			case BonusType.CritChance:
			case BonusType.DoubleFairyChance:
			case BonusType.Goldx10Chance:
			case BonusType.HandOfMidasSkillDuration:
			case BonusType.HandOfMidasSkillMana:
			case BonusType.HelperBoostSkillDuration:
			case BonusType.HelperBoostSkillMana:
			case BonusType.HelperUpgradeCost:
            case BonusType.HelperQTECount:
            case BonusType.InactiveAdvance:
            case BonusType.ManaPoolCap:
            case BonusType.ManaRegen:
			case BonusType.ManaMonsterMana:
            case BonusType.ManaTapRegen:
            case BonusType.Memory:
            case BonusType.MonsterCountPerStage:
			case BonusType.MonsterHP:
			case BonusType.PetDamage:
			case BonusType.PetBossCount:
			case BonusType.PetQTEGold:
			case BonusType.PetOfflineDamage:
			case BonusType.ShadowCloneSkillDuration:
			case BonusType.ShadowCloneSkillMana:
			case BonusType.SplashDamage:
			case BonusType.TapBoostSkillDuration:
			case BonusType.TapBoostSkillMana:
			case BonusType.TapDamageFromHelpers:
				return false;
		}

		return true;
	}

	#endregion

    /// <summary>
    /// Additive types get "+" or, for the reducing types, "-". Multiplicative types get "x". For
    /// example CritChance 0.05 is shown as 5 with "%", and BossTimer 2 as 2 with "s".
    /// </summary>
    public string GetBonusDisplayStringPrefix(double amount, BonusType type, string prefixColourString = null)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        //Some are double-display i.e. they are displayed as percentage but don't fit under the default percentage (e.g. ChestChance is displayed as a percentage value but should be * 100 to be correct)
        bool isPercentageDoubleDisplay = false;
        switch (type)
        {
            case BonusType.Memory:
            case BonusType.PetDamage:
            case BonusType.ArtifactDamage:
            case BonusType.HSArtifactDamage:
            case BonusType.CritChance:
            case BonusType.DoubleFairyChance:
            case BonusType.ChestChance:
            case BonusType.Goldx10Chance:
            case BonusType.HelperUpgradeCost:
            case BonusType.PetOfflineDamage:
            case BonusType.TapDamageFromHelpers:
			{
				isPercentageDoubleDisplay = true;
				break;
			}
        }

		bool isSeconds = false;
		switch (type)
		{
			case BonusType.BossTimer:
			case BonusType.CritBoostSkillDuration:
			case BonusType.HandOfMidasSkillDuration:
			case BonusType.HelperBoostSkillDuration:
			case BonusType.ShadowCloneSkillDuration:
			case BonusType.TapBoostSkillDuration:
			{
				isSeconds = true;
				break;
			}
		}

        if (!string.IsNullOrEmpty(prefixColourString))
		{
            sb.Append(prefixColourString);
        }
        if (IsBonusTypeAdditive(type))
		{
			//these are reducing bonus types
			if (type == BonusType.BossTimer 
				|| type == BonusType.MonsterCountPerStage
                || type == BonusType.HelperUpgradeCost
                || type == BonusType.BurstDamageSkillMana
                || type == BonusType.TapBoostSkillMana
                || type == BonusType.ShadowCloneSkillMana
                || type == BonusType.HelperBoostSkillMana
                || type == BonusType.HandOfMidasSkillMana
                || type == BonusType.CritBoostSkillMana
                )
			{
			    sb.Append("-");
			}
			else
			{
			    sb.Append("+");
			}
		}
		else
		{
			sb.Append("x");
		}
		if (isPercentageDoubleDisplay)
		{
			sb.Append((GHTool.ShowDoubleInShortString(amount * 100)) + "%");
		}
		else if (isSeconds)
		{
			sb.Append((GHTool.ShowDoubleInShortString(amount)) + "s");
		}
		else
		{
			sb.Append(GHTool.ShowDoubleInShortString(amount));
		}
        if (!string.IsNullOrEmpty(prefixColourString))
        {
            // Appended only when prefixColourString was given, so the closing tag pairs with it.
            sb.Append ("</color>");
        }
		return sb.ToString();
	}

	public string GetBonusDisplayString(double amount, BonusType type, string prefixColourString = null)
	{
		return GetBonusDisplayStringPrefix(amount, type, prefixColourString) + 
			" " + LocalizationModel.GetLocalizedString("BONUS_" + GHTool.GetEnumString(type));
	}

	public string DebugGetAllBonuses()
	{
		string str = "Bonuses:";
		var iterator = allBonusContainersPerType.Keys.GetEnumerator();
		while (iterator.MoveNext())
		{
			var setIter = allBonusContainersPerType[iterator.Current].GetEnumerator();
			while (setIter.MoveNext())
			{
				str += "\n" + GHTool.GetEnumString(iterator.Current) + " : " + setIter.Current + " : " + allBonusContainers[setIter.Current].amount;
			}
		}
		return str;
	}

    //Specific Convenience Getters

    public float Get10xGoldChance()
    {
        // Goldx10Chance is additive and not a percentage, so GetBonus returns the raw sum added to
        // the base.
        return ServerVarsModel.goldx10Chance + (float)BonusModel.instance.GetBonus(BonusType.Goldx10Chance);
    }

    public float GetChestersonChance()
    {
        return ServerVarsModel.chestersonChance + (float)BonusModel.instance.GetBonus(BonusType.ChestChance);
    }

    public double GetChestersonMultiplier()
    {
        // ChestAmount is multiplicative and starts at 1, so with no sources this is treasureGold
        // unchanged.
        return ServerVarsModel.treasureGold * BonusModel.instance.GetBonus(BonusType.ChestAmount);
    }

    public float GetMultiMonsterChance()
    {
        float talentAmount = (float)(ServerVarsModel.multiMonsterBaseChance + SkillTreeModel.instance.GetCurrentTalentAmount(TalentID.MultiMonsters));
        return talentAmount;
    }

    public double GetActiveSkillBonus(ActiveSkillID skillID)
    {
        // Skills not listed keep a factor of 1.
        double value = 1;
        switch (skillID)
        {
            case ActiveSkillID.BurstDamage:
                value = BonusModel.instance.GetBonus(BonusType.BurstDamageSkillAmount);
                break;
            case ActiveSkillID.CritBoost:
                value = BonusModel.instance.GetBonus(BonusType.CritBoostSkillAmount);
                break;
            case ActiveSkillID.TapBoost:
                value = BonusModel.instance.GetBonus(BonusType.TapBoostSkillAmount);
                break;
            case ActiveSkillID.HandOfMidas:
                value = BonusModel.instance.GetBonus(BonusType.HandOfMidasSkillAmount);
                break;
            case ActiveSkillID.HelperBoost:
                value = BonusModel.instance.GetBonus(BonusType.HelperBoostSkillAmount);
                break;
            case ActiveSkillID.ShadowClone:
                value = BonusModel.instance.GetBonus(BonusType.ShadowCloneSkillAmount);
                break;
            default:
                break;
        }
        return value;
    }
}

public class BonusContainer
{
	public double amount;
	public BonusType type;
	public BonusContainer(double amount, BonusType type)
	{
		this.amount = amount;
		this.type = type;
	}
}
