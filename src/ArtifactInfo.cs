/*
 * Holds one artifact's level and relic spending, together with the per-level numbers taken from
 * parsed data, and derives its bonuses and upgrade costs from them. level and relicsSpent are the
 * live values, while savedLevel and savedRelicsSpent are the ones GetSaveDict writes out.
 * LoadSaveDict sets both pairs, and ResetArtifact zeroes them. RefreshInfo must be called after
 * level changes, because the bonus and upgradeCost properties are recomputed only there.
 * GetMaxMultiUpgrade and GetMultiUpgradeCost work on the cost curve directly, measured against the
 * player's relics.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Artifact info. Contains data on a specific artifact. Used by ArtifactModel.
/// </summary>
public class ArtifactInfo
{
	public ObscuredInt level;
	public ObscuredInt savedLevel;
	public ObscuredDouble relicsSpent;
	public ObscuredDouble savedRelicsSpent;

	private string ARTIFACT_DAMAGE_BONUS_ID = "ArtifactDamageBonus";
	private string ARTIFACT_EFFECT_BONUS_ID = "ArtifactEffectBonus";

	/// <summary>
	/// Sets only the ID, so both bonus IDs stay null and every per-level number stays zero.
	/// </summary>
	public ArtifactInfo(ArtifactID artifactID)
	{
		this.artifactID = artifactID;
	}

	public ArtifactInfo(ParsedArtifactInfo parsedInfo)
	{
		this.artifactID = parsedInfo.artifactID;
		// Each ID is the prefix, an underscore and the enum name from ArtifactID.ToString.
		this.damageBonusID = ARTIFACT_DAMAGE_BONUS_ID + "_" + this.artifactID;
		this.effectBonusID = ARTIFACT_EFFECT_BONUS_ID + "_" + this.artifactID;
		this.maxLevel = parsedInfo.maxLevel;
		this.bonusType = parsedInfo.bonusType;
		this.effectPerLevel = parsedInfo.effectPerLevel;
		this.baseDamageBonus = parsedInfo.damageBonus;
		this.costCoef = parsedInfo.costCoef;
		this.costExpo = parsedInfo.costExpo;
	}

	public ArtifactID artifactID { get; private set; }
	public int maxLevel { get; private set; }
	public BonusType bonusType { get; private set; }

	public double effectPerLevel { get; private set; }
	public double totalEffectBonus { get; private set; }

	public double baseDamageBonus { get; private set; }
	public double nextDamageBonus { get; private set; }
	public double nextBonus { get; private set; }
	public double totalDamageBonus { get; private set; }

	public double costCoef { get; private set; }
	public double costExpo { get; private set; }
	public double upgradeCost { get; private set; }

	public string damageBonusID { get; private set; }
	public string effectBonusID { get; private set; }

	public System.Collections.Generic.Dictionary<string, object> GetSaveDict()
	{
		System.Collections.Generic.Dictionary<string, object> savedDict = new System.Collections.Generic.Dictionary<string, object>();
		// Only the saved pair is written, so a change to level alone is not persisted until
		// savedLevel is updated.
		savedDict["level"] = (int)this.savedLevel;
		savedDict["relics_spent"] = (double)this.savedRelicsSpent;
		return savedDict;
	}

	public void LoadSaveDict(System.Collections.Generic.Dictionary<string, object> saveDict)
	{
		// A missing key leaves the current values untouched. Convert accepts any boxed numeric
		// type.
		if (saveDict.ContainsKey("level"))
		{
			this.savedLevel = Convert.ToInt32(saveDict["level"]);
			this.level = savedLevel;
		}
		if (saveDict.ContainsKey("relics_spent"))
		{
			this.savedRelicsSpent = Convert.ToDouble(saveDict["relics_spent"]);
			this.relicsSpent = savedRelicsSpent;
		}
	}

	public void RefreshInfo()
	{
		double linearAmount = (this.effectPerLevel * (int)this.level);
		// Percentage bonus types are stored as multipliers. With effectPerLevel 0.05 at level 4,
		// totalEffectBonus is 1.2 and nextBonus is 1.25; any other type gives 0.2 and 0.25.
		this.totalEffectBonus = Singleton<BonusModel>.instance.IsBonusTypePercentage(this.bonusType) ? 1 + linearAmount : linearAmount;

		double nextLinearAmount = (this.effectPerLevel * ((int)this.level + 1));
		this.nextBonus = Singleton<BonusModel>.instance.IsBonusTypePercentage(this.bonusType) ? 1 + nextLinearAmount : nextLinearAmount;

		this.totalDamageBonus = this.baseDamageBonus * (int)this.level;
		this.nextDamageBonus = this.baseDamageBonus * ((int)this.level + 1);

		// This is the cost of reaching level n+1, computed as costCoef times (n+1) to the power
		// costExpo, then rounded. For example, costCoef 10 and costExpo 2 at level 2 give 90.
		this.upgradeCost = Math.Round(this.costCoef * Math.Pow((double)this.level + 1, this.costExpo));
	}

	public void ResetArtifact()
	{
		this.savedLevel = 0;
		this.level = 0;

		this.savedRelicsSpent = 0;
		this.relicsSpent = 0;
	}

	public string GetLocalizedName()
	{
		return LocalizationModel.GetLocalizedString("ARTIFACT_NAME_" + artifactID.ToString());
	}

	public override string ToString()
	{
		return string.Format("[ArtifactInfo: ID={8}, level={9}, relicsSpent={10}, totalEffectBonus={0}, nextDamageBonus={1}, totalDamageBonus={2}, upgradeCost={3}, damageBonusID={4}, effectBonusID={5}, isUnlocked={6}, isMaxed={7}]"
			, totalEffectBonus, nextDamageBonus, totalDamageBonus, upgradeCost, damageBonusID, effectBonusID, isUnlocked, isMaxed, artifactID, level, relicsSpent);
	}

	public bool isUnlocked { get { return this.level > 0; } }
	/// <summary>
	/// A maxLevel of 0 means the artifact has no cap, so it is never maxed.
	/// </summary>
	public bool isMaxed { get { return this.maxLevel > 0 && this.level >= this.maxLevel; } }

	/// <summary>
	/// Returns the maximum multi-upgrade (up to 10) 
	/// </summary>
	/// <returns>The max multi upgrade.</returns>
	public int GetMaxMultiUpgrade()
	{
		double availableRelics = Math.Floor(Singleton<PlayerModel>.instance.relics);
		double upgradeCost = Math.Round(this.costCoef * Math.Pow(this.level + 1, costExpo));

		//Loop from 0 up to 10 (maximum of 10 multi upgrades)
		int maxPossibleMultiUpgrades = (this.maxLevel == 0) ? 10 : Math.Min(this.maxLevel - (int)this.level, 10);
		// The loop runs at most ten times. When maxLevel is nonzero it is further limited to the
		// levels that remain.
		for (int i = 0; i < maxPossibleMultiUpgrades; i++)
		{
			//Break if we can't afford the cost
			if (availableRelics < Math.Ceiling(upgradeCost)) //We ceiling the upgrade cost to resolve a rounding issue (for example, when the cost is very close to but not exactly 34, we should still return 34)
			{
				return i;
			}

			// upgradeCost becomes a running total of the rounded costs of the next i+2 levels.
			// With costs 90, 160 and 250 and 250 relics, the totals are 90, 250 and 500, so the
			// loop returns 2 at i=2.
			upgradeCost += Math.Round(this.costCoef * Math.Pow(this.level + i + 2, costExpo));
		}
		return maxPossibleMultiUpgrades;
	}

	/// <summary>
	/// Gets the max multi upgrade cost.
	/// </summary>
	/// <returns>The max multi upgrade cost.</returns>
	public double GetMultiUpgradeCost()
	{
		double costSum = 0;
		int maxMultiUpgrade = GetMaxMultiUpgrade();
		// Sums the same rounded per-level costs for the count that GetMaxMultiUpgrade returned.
		// The result is 0 when not even one upgrade is affordable.
		for (int i = 1; i <= maxMultiUpgrade; i++)
		{
			costSum += Math.Round(this.costCoef * Math.Pow(this.level + i, this.costExpo));
		}

		return costSum;
	}
}
