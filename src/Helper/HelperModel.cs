/*
 * Holds every helper's data and progress. Awake parses the helper, helper skill and improvement
 * tables and a sprite layout JSON into lookups. LoadFromSaveDict calls InitModel to build live
 * HelperInfo and HelperSkillInfo objects from those lookups, then restores levels, unlocked
 * skills, story flags and weapon levels. Upgrades and skill unlocks spend gold through PlayerModel
 * and register bonuses with BonusModel under string keys. Bonus, gold and option events refresh
 * helper stats, upgrade UI amounts and the summed DPS. The lowest weapon level across helpers
 * becomes a weapon set count, which is turned into an AllDamage bonus.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static per-skill data read from the HelperSkillInfo table; parsedUnlockCost is the cost before
/// any bonus, computed in ParseHelperSkillInfo.
/// </summary>
public class ParsedHelperSkillInfo {
	public int skillID;
	public HelperID owner;
	public BonusType bonusType;
	public string name;
	public double magnitude;
	public int requiredLevel;
	public double parsedUnlockCost;

	public ParsedHelperSkillInfo(){}
}

/// <summary>
/// Live skill state, one per skill, built by InitModel from the parsed entry so unlocking never
/// touches the parsed lookup.
/// </summary>
public class HelperSkillInfo : ParsedHelperSkillInfo {
	public bool isUnlocked = false;

	public HelperSkillInfo(){}

	/// <summary>
	/// Copies every parsed field; isUnlocked keeps its default of false, and LoadFromSaveDict or
	/// UnlockHelperSkill set it later.
	/// </summary>
	public HelperSkillInfo(ParsedHelperSkillInfo parsedInfo){
		this.skillID = parsedInfo.skillID;
		this.owner = parsedInfo.owner;
		this.name = parsedInfo.name;
		this.bonusType = parsedInfo.bonusType;
		this.magnitude = parsedInfo.magnitude;
		this.requiredLevel = parsedInfo.requiredLevel;
		this.parsedUnlockCost = parsedInfo.parsedUnlockCost;
	}
	
	/// <summary>
	/// Scales the parsed cost down by the HelperUpgradeCost bonus fraction, e.g. 1000 with a bonus
	/// of 0.2 gives 800; if the owning helper has any weapon level above zero the cost becomes 0
	/// whatever the bonus.
	/// </summary>
	public double GetUnlockCost(){
		double cost = this.parsedUnlockCost * (1 - Singleton<BonusModel>.instance.GetBonus(BonusType.HelperUpgradeCost));
        cost = Singleton<HelperModel>.instance.GetHelperWeaponLevel(owner) > 0 ? 0 : cost;
        return cost;
	}

	public string GetHelperIconSpriteName()
    {
        // The suffix cycles through 0–9 by skill ID: skill 13 gives (13 − 1) % 10 = 2, and skill
        // 11 wraps back to 0.
        return "HelperIcon" + GHTool.GetEnumString(owner) + "_" + ((skillID - 1) % 10);
    }

}

/// <summary>
/// Singleton that also takes part in global local saves (SaveToSaveDict/LoadFromSaveDict) and in
/// server save and sync.
/// </summary>
public class HelperModel : Singleton<HelperModel>, ISavable<ISavableGlobal>, ISavableGlobal, IServerSave {
    //////////////////////////////////////////////////////////////////////////////
	// Properties
	//////////////////////////////////////////////////////////////////////////////
	public List<int> improvementLevels { get; private set; }
	/// <summary>
	/// Parallel to improvementLevels: index i of both lists comes from the same table row, and rows
	/// missing either cell are skipped, so the two lists stay the same length.
	/// </summary>
	public List<float> improvementAmounts { get; private set; }

    //////////////////////////////////////////////////////////////////////////////
	// Member
	//////////////////////////////////////////////////////////////////////////////

	private Dictionary<HelperID, ParsedHelperInfo> allParsedHelperInfos;
	/// <summary>
	/// Live helpers, rebuilt from allParsedHelperInfos by InitModel; empty or null until a load has
	/// run it, and cleared again on prestige.
	/// </summary>
	private Dictionary<HelperID, HelperInfo> allHelperInfos;

	/// <summary>
	/// Holds HelperSkillInfo objects typed as the parsed base; InitModel copies each into
	/// allHelperSkillInfos.
	/// </summary>
	private Dictionary<int, ParsedHelperSkillInfo> allParsedHelperSkillInfos;
	private Dictionary<int, HelperSkillInfo> allHelperSkillInfos;
	/// <summary>
	/// A helper without an entry counts as weapon level 0 (see GetHelperWeaponLevel); the sum of
	/// these values is compared with the server in SyncToServer.
	/// </summary>
	public Dictionary<HelperID, int> allHelperWeaponLevels;

    //SAVED
    public HashSet<HelperID> helperStoryUnlocked;

    // Layout Data
    private Dictionary<HelperID, Dictionary<string, HelperLayout>> allHelpersLayout; 

	// Look up helper information by its unlock order
	private Dictionary<int, HelperID> helperUnlockOrderToHelperID;

	/// <summary>
	/// Change events for listeners; every call made to them in this class is preceded by a null
	/// check.
	/// </summary>
	public System.Action<HelperInfo> HelperUpgradeDelegate;
	public System.Action<HelperSkillInfo> HelperSkillUpdatedDelegate;
	public System.Action<HelperID> HelperWeaponLevelChangedDelegate;
	public System.Action HelperWeaponSetChangedDelegate;
	public System.Action<HelperInfo, double> HelperDPSChangedDelegate;
	public System.Action<HelperInfo, double> HelperDPSPercentageChangedDelegate;
	public System.Action AllHelperDPSChangedDelegate;
	public System.Action UpdateNewIconStoryDelegate;
	public System.Action<HelperID, double> HelperImprovementChangedDelegate;
	
	/// <summary>
	/// Bonus types whose update makes BonusUpdatedHandler refresh helper stats and schedule a DPS
	/// recompute; other bonus types are ignored here.
	/// </summary>
	private static HashSet<BonusType> allHelperBonusTypes = new HashSet<BonusType>{
		BonusType.AllDamage,
		BonusType.AllHelperDamage,
		BonusType.HelperUpgradeCost,
		BonusType.MeleeHelperDamage,
		BonusType.SpellHelperDamage,
		BonusType.RangedHelperDamage
	};

	/// <summary>
	/// Cached total of every helper's currentDPS, written only by RefreshAllHelperDPS and read by
	/// GetAllHelperDPS.
	/// </summary>
	private double allHelperDPS = 0;

	/// <summary>
	/// Lowest weapon level across all helpers, kept by RefreshHelperWeaponSet; −1 when there are no
	/// helpers.
	/// </summary>
	public int weaponSetCount = 0;
	//////////////////////////////////////////////////////////////////////////////
	// Initializations
	//////////////////////////////////////////////////////////////////////////////

	private void Awake(){
		Singleton<GameController>.instance.BonusModelLoadedDelegate += this.BonusModelLoadedHandler;
		Singleton<BonusModel>.instance.bonusUpdatedDelegate += BonusUpdatedHandler;
		Singleton<PlayerModel>.instance.GoldChangedDelegate += GoldChangedHandler;
		Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate += UpgradeAmountChangedHandler;
		// Subscribes to this model's own upgrade event, so every upgrade, including each level
		// restored on load, schedules the debounced DPS recompute.
		Singleton<HelperModel>.instance.HelperUpgradeDelegate += HelperUpgradeHandler;
		Singleton<PrestigeModel>.instance.prestigeDelegate += PrestigeHandler;
		
		// Helper info must be parsed before skill info, because skill parsing filters owners and
		// prices skills from allParsedHelperInfos.
		this.ParseHelperInfo();
		this.ParseHelperSkillInfo();
		this.ParseImprovementsInfo();
		this.ParseLayout();
	}

	private void OnDestroy(){
		Singleton<GameController>.instance.BonusModelLoadedDelegate -= this.BonusModelLoadedHandler;
		Singleton<BonusModel>.instance.bonusUpdatedDelegate -= BonusUpdatedHandler;
		Singleton<PlayerModel>.instance.GoldChangedDelegate -= GoldChangedHandler;
		Singleton<OptionsController>.instance.UpgradeAmountChangedDelegate -= UpgradeAmountChangedHandler;
		Singleton<PrestigeModel>.instance.prestigeDelegate -= PrestigeHandler;
	}


	/// <summary>
	/// Builds the static helper lookup and the unlock-order index; a later row with the same
	/// HelperID or UnlockOrder overwrites the earlier one.
	/// </summary>
	private void ParseHelperInfo(){
		this.allParsedHelperInfos = new Dictionary<HelperID, ParsedHelperInfo>(GHComparers.HelperIDComparer);
		this.helperUnlockOrderToHelperID = new Dictionary<int, HelperID>();

		InfoDoc helperInfoDoc = InfoDocs.GetInfoDoc("HelperInfo");
		for (int row = 0; row < helperInfoDoc.GetRowCount(); row++){
			HelperID helperID = HelperID.None;
			if (!helperInfoDoc.TryGetCell<HelperID>(row, "HelperID", out helperID)) {
				continue;
			}
			int isInGame = 0;
			// A row whose IsInGame cell is 0 is dropped; a row with no IsInGame cell is kept.
			if(helperInfoDoc.TryGetCell<int>(row, "IsInGame", out isInGame)){
				if(isInGame == 0){
					continue;
				}
			}
			ParsedHelperInfo parsedHelperInfo = new ParsedHelperInfo();
			parsedHelperInfo.ID = helperID;

			helperInfoDoc.TryGetCell<HelperType>(row, "HelperType", out parsedHelperInfo.type);
			helperInfoDoc.TryGetCell<int>(row, "UnlockOrder", out parsedHelperInfo.unlockOrder);

			// purchaseCost[0] also serves as the base price of this helper's skills
			// (GetHelperUpgradeBase).
			helperInfoDoc.TryGetCell<double>(row, "PurchaseCost1", out parsedHelperInfo.purchaseCost[0]);
			helperInfoDoc.TryGetCell<double>(row, "PurchaseCost2", out parsedHelperInfo.purchaseCost[1]);
			helperInfoDoc.TryGetCell<double>(row, "PurchaseCost3", out parsedHelperInfo.purchaseCost[2]);

			helperInfoDoc.TryGetCell<double>(row, "DPS1", out parsedHelperInfo.dps[0]);
			helperInfoDoc.TryGetCell<double>(row, "DPS2", out parsedHelperInfo.dps[1]);
			helperInfoDoc.TryGetCell<double>(row, "DPS3", out parsedHelperInfo.dps[2]);


			this.allParsedHelperInfos[helperID] = parsedHelperInfo;
			this.helperUnlockOrderToHelperID[parsedHelperInfo.unlockOrder] = parsedHelperInfo.ID;
		}
	}


	private void ParseHelperSkillInfo(){
		this.allParsedHelperSkillInfos = new Dictionary<int, ParsedHelperSkillInfo>();

		InfoDoc helperSkillInfoDoc = InfoDocs.GetInfoDoc("HelperSkillInfo");
		for (int row = 0; row < helperSkillInfoDoc.GetRowCount(); row++){
			int skillID = 0;
			if (!helperSkillInfoDoc.TryGetCell<int>(row, "HelperSkillID", out skillID)) {
				continue;
			}

			HelperSkillInfo helperSkillInfo = new HelperSkillInfo();
			helperSkillInfo.skillID = skillID;

			helperSkillInfoDoc.TryGetCell<HelperID>(row, "Owner", out helperSkillInfo.owner);
			// Skills whose owner was not parsed, for example because its IsInGame cell is 0, are
			// dropped.
			if(!this.allParsedHelperInfos.ContainsKey(helperSkillInfo.owner)) continue; 
			helperSkillInfoDoc.TryGetCell<BonusType>(row, "BonusType", out helperSkillInfo.bonusType);
			helperSkillInfoDoc.TryGetCell<string>(row, "Name", out helperSkillInfo.name);
			helperSkillInfoDoc.TryGetCell<double>(row, "Magnitude", out helperSkillInfo.magnitude);

			helperSkillInfoDoc.TryGetCell<int>(row, "RequiredLevel", out helperSkillInfo.requiredLevel);

			// Cost = first purchase cost × helperUpgradeBase^(requiredLevel − 1) ×
			// passiveSkillCostMultiplier; e.g. base 50, helperUpgradeBase 1.07, requiredLevel 10
			// and multiplier 5 give 50 × 1.838 × 5 ≈ 459.6.
			helperSkillInfo.parsedUnlockCost = GetHelperUpgradeBase(helperSkillInfo.owner) * 
				System.Math.Pow(ServerVarsModel.helperUpgradeBase, helperSkillInfo.requiredLevel - 1) * 
				ServerVarsModel.passiveSkillCostMultiplier;

			this.allParsedHelperSkillInfos[skillID] = helperSkillInfo;
		}
	}

	/// <summary>
	/// Returns the helper's first purchase cost, or 0 with a logged error; ParseHelperSkillInfo
	/// only reaches it after checking that the owner exists.
	/// </summary>
	private double GetHelperUpgradeBase(HelperID helperID){
		double output = 0;
		if (this.allParsedHelperInfos.ContainsKey(helperID)){
			output = this.allParsedHelperInfos[helperID].purchaseCost[0];
		} else {
			GHDebug.LogError("Can't find helper upgrade base for helper: " + helperID);
		}
		return output;
	}

	/// <summary>
	/// Reads Level/Amount pairs in row order; no sorting or duplicate check is done.
	/// </summary>
	private void ParseImprovementsInfo(){
		improvementLevels = new List<int>();
		improvementAmounts = new List<float>();

		InfoDoc infoDoc = InfoDocs.GetInfoDoc("HelperImprovementsInfo");

		for (int row = 0; row < infoDoc.GetRowCount(); row++){
			int level = 0;
			float amount = 0.0f;
			if (!infoDoc.TryGetCell<int>(row, "Level", out level)) {
                continue;
            }
			if (!infoDoc.TryGetCell<float>(row, "Amount", out amount)) {
                continue;
            }
				
			improvementLevels.Add(level);
			improvementAmounts.Add(amount);
		}
	}


	/// <summary>
	/// Creates fresh live dictionaries and attaches each skill to its owner's helperSkills list, so
	/// anything left over from earlier state is discarded.
	/// </summary>
	private void InitModel(){
		this.allHelperInfos = new Dictionary<HelperID, HelperInfo>(GHComparers.HelperIDComparer);
		this.allHelperSkillInfos = new Dictionary<int, HelperSkillInfo>();
		this.allHelperWeaponLevels = new Dictionary<HelperID, int>(GHComparers.HelperIDComparer);

		foreach (ParsedHelperInfo parsedHelperInfo in this.allParsedHelperInfos.Values){
			this.allHelperInfos[parsedHelperInfo.ID] = new HelperInfo(parsedHelperInfo);
		}

		foreach (ParsedHelperSkillInfo parsedHelperSkillInfo in this.allParsedHelperSkillInfos.Values){
			HelperSkillInfo helperSkillInfo = new HelperSkillInfo(parsedHelperSkillInfo);
			this.allHelperSkillInfos[parsedHelperSkillInfo.skillID] = helperSkillInfo;

			HelperInfo helperInfo = GetHelperInfo(helperSkillInfo.owner);
			if(helperInfo != null){
				helperInfo.helperSkills.Add(helperSkillInfo);
			}
		}

		// Strips every skill's bonus key from BonusModel, so the loader can re-add exactly the
		// saved unlocked skills without duplicates.
		RemoveAllHelperSkillBonuses();
	}



	//////////////////////////////////////////////////////////////////////////////
	// Event handlers
	//////////////////////////////////////////////////////////////////////////////

	private void BonusModelLoadedHandler(){
		// Refreshes stats first, then UI, then the DPS total, because the total sums the
		// currentDPS values the first step updates.
		this.RefreshAllHelperInfo();
		this.RefreshAllHelperUIInfo();
		this.RefreshAllHelperDPS();
	}

	private void BonusUpdatedHandler(BonusType bonusType, double amount){
		if (allHelperBonusTypes.Contains(bonusType)){
			RefreshAllHelperInfo();
			// null is enough here because HelperUpgradeHandler ignores its argument and only
			// schedules the DPS recompute.
			HelperUpgradeHandler(null);
		}
	}

	private void GoldChangedHandler(double newAmount){
		this.RefreshAllHelperUpgradeUIAmounts();
	}

	private void UpgradeAmountChangedHandler(){
		this.RefreshAllHelperUpgradeUIAmounts();
	}

	/// <summary>
	/// Only helpers with a level above zero are refreshed on gold or upgrade-amount changes;
	/// RefreshAllHelperUIInfo covers every helper.
	/// </summary>
	private void RefreshAllHelperUpgradeUIAmounts(){
		foreach (HelperInfo helperInfo in this.allHelperInfos.Values){
			if (helperInfo.level > 0){
				helperInfo.RefreshUpgradeUIAmounts();
			}
		}
	}

	public void RefreshAllHelperUIInfo(){
		foreach (HelperInfo helperInfo in this.allHelperInfos.Values){
			helperInfo.RefreshUpgradeUIAmounts();
		}
	}

	/// <summary>
	/// Returns the damage multiplier from the weapon set count.
	/// </summary>
	/// <returns>The helper weapon damage multiplier.</returns>
	public float GetDamageBonusFromWeaponSetCount(){
		// A count of 0 or less gives the neutral multiplier 1; otherwise the result is count × 10,
		// e.g. 3 full sets give 30.
		if (weaponSetCount <= 0){
			return 1f;
		}
		return weaponSetCount * 10;
	}

	/// <summary>
	/// Returns the multiplicative additional damage bonus on top of the given helper ID's base damage bonus 
	/// from its weapon level. This multiplier is the same for all levels of the weapons.
	/// </summary>
	/// <param name="id">Helper ID.</param>
	public float GetAdditionalDamageMultiplierFromWeaponLevel(HelperID id){
		// Uses the dictionary indexer, so an ID missing from allHelperInfos throws
		// KeyNotFoundException.
		return allHelperInfos[id].GetAdditionalDamageMultiplierFromWeaponLevel();
	}


	private void RefreshAllHelperInfo(){
		foreach (HelperInfo helperInfo in this.allHelperInfos.Values){
			if (helperInfo.level > 0){
				helperInfo.RefreshInfo();
			}
		}
	}

	/// <summary>
	/// Counts helpers already past the current set level: with weaponSetCount 2 and weapon levels
	/// 3, 2 and 4 it returns 2.
	/// </summary>
	public int GetWeaponSetProgress(){
		int output = 0;
		foreach (HelperInfo helperInfo in this.allHelperInfos.Values){
			if (helperInfo.GetWeaponLevel() > weaponSetCount){
				output++;
			}
		}
		return output;
	}

	/// <summary>
	/// Debounce: any pending call is cancelled and a new one scheduled 0.01 s later, so a burst of
	/// upgrades gives one recompute. Unity's Invoke looks the method up by its name string, so
	/// renaming RefreshAllHelperDPS breaks this without a compile error.
	/// </summary>
	private void HelperUpgradeHandler(HelperInfo helperInfo){
		CancelInvoke("RefreshAllHelperDPS");
		Invoke("RefreshAllHelperDPS", 0.01f);
	}

	public void RefreshAllHelperDPSPercentage(){
		foreach(HelperInfo helperInfo in allHelperInfos.Values){
			helperInfo.RefreshDPSPercentage();
		}
	}


	/// <summary>
	/// Recomputes the total from scratch, reports it to achievements, and raises
	/// AllHelperDPSChangedDelegate only when the total actually changed.
	/// </summary>
	public void RefreshAllHelperDPS(){
		double oldAllHelperDPS = this.allHelperDPS;
		this.allHelperDPS = 0;

		foreach (HelperInfo helperInfo in this.allHelperInfos.Values){
			this.allHelperDPS += helperInfo.currentDPS;
		}

		Singleton<AchievementModel>.instance.SetProgress(AchievementType.HelperDPS, allHelperDPS, false);

		if (this.allHelperDPS != oldAllHelperDPS && AllHelperDPSChangedDelegate != null){
			AllHelperDPSChangedDelegate();
		}
		// Percentages are always refreshed, even when the total did not change.
		RefreshAllHelperDPSPercentage();
	}
	/// <summary>
	/// −1 marks "no helper seen yet", so the first helper's weapon level seeds the minimum; e.g.
	/// levels 2, 5 and 3 give a set count of 2 and an AllDamage bonus of 20.
	/// </summary>
	private void RefreshHelperWeaponSet(){
		int minLevel = -1;
		foreach (HelperInfo helperInfo in this.allHelperInfos.Values){
			if(minLevel == -1){
				minLevel = helperInfo.GetWeaponLevel();
			}
			else if (helperInfo.GetWeaponLevel() < minLevel) {
				minLevel = helperInfo.GetWeaponLevel();
			}
		}

		if (weaponSetCount != minLevel){
			weaponSetCount = minLevel;
			// count × 10 is never 1, so this branch runs only when the count is 0 or below,
			// removing the "HelperWeaponSet" bonus instead of setting it.
			if (GetDamageBonusFromWeaponSetCount() == 1){
				Singleton<BonusModel>.instance.RemoveBonus("HelperWeaponSet", true);
			} else {
				Singleton<BonusModel>.instance.ModifyBonus(BonusType.AllDamage, GetDamageBonusFromWeaponSetCount(), "HelperWeaponSet", true);	
			}

			if (HelperWeaponSetChangedDelegate != null){
				HelperWeaponSetChangedDelegate();
			}
		}
	}

	/// <summary>
	/// Raises the weapon level by one and adds one weapons achievement point; unknown helpers are
	/// ignored entirely.
	/// </summary>
	public void AddHelperWeapon(HelperID helperID){
		if(allHelperInfos.ContainsKey(helperID)){
			int weaponLevel = allHelperInfos[helperID].GetWeaponLevel() + 1;
			SetHelperWeaponLevel(helperID, weaponLevel);
			Singleton<AchievementModel>.instance.AddProgress(AchievementType.Weapons, 1);
		}
	}

	public int GetHelperWeaponLevel(HelperID helperID){
		int weaponLevel = 0;
		if(allHelperWeaponLevels.ContainsKey(helperID)){
			weaponLevel = allHelperWeaponLevels[helperID];
		}
		return weaponLevel;
	}

	/// <summary>
	/// Replaces the dictionary without refreshing helpers or the set count; LoadFromServer follows
	/// it with SetHelperWeaponLevel calls.
	/// </summary>
	private void ClearWeaponLevels(){
		this.allHelperWeaponLevels = new Dictionary<HelperID, int>();
	}

	/// <summary>
	/// Writes only a changed level for a known helper; the helper is refreshed and the set count
	/// recomputed before the change event fires.
	/// </summary>
	private void SetHelperWeaponLevel(HelperID helperID, int weaponLevel){
		if (this.allHelperInfos.ContainsKey(helperID)){
			if (this.allHelperInfos[helperID].GetWeaponLevel() != weaponLevel){
				this.allHelperWeaponLevels[helperID] = weaponLevel;
				this.allHelperInfos[helperID].RefreshInfo();
				this.RefreshHelperWeaponSet();

				if (HelperWeaponLevelChangedDelegate != null){
					HelperWeaponLevelChangedDelegate(helperID);
				}
			}
		}
	}

	/// <summary>
	/// Sum of all helper levels; helpers at level 0 add nothing.
	/// </summary>
	public int GetTotalHelperLevels(){
		int totalLevels = 0;
		foreach (HelperInfo helperInfo in this.allHelperInfos.Values){
			totalLevels += helperInfo.level;
		}
		return totalLevels;
	}

	public double GetAllHelperDPS(){
		return this.allHelperDPS;
	}

	/// <summary>
	/// Returns null when no helper was parsed with that unlock order.
	/// </summary>
	public HelperInfo GetHelperInfoFromUnlockOrder(int unlockOrder){
		if (this.helperUnlockOrderToHelperID.ContainsKey(unlockOrder)){
			return this.GetHelperInfo(this.helperUnlockOrderToHelperID[unlockOrder]);
		}
		return null;
	}

	/// <summary>
	/// Returns HelperID.None when the unlock order is unknown.
	/// </summary>
	public HelperID GetHelperIDFromUnlockOrder(int unlockOrder){
		if (this.helperUnlockOrderToHelperID.ContainsKey(unlockOrder)){
			return this.helperUnlockOrderToHelperID[unlockOrder];
		}
		return HelperID.None;
	}

	public HelperInfo GetHelperInfo(HelperID helperID){
		if (this.allHelperInfos.ContainsKey(helperID)){
			return this.allHelperInfos[helperID];
		}
		return null;
	}

	/// <summary>
	/// Returns a new list, so callers may change it without affecting the model; use
	/// GetAllHelperInfosSorted when unlock order matters.
	/// </summary>
	public List<HelperInfo> GetAllHelperInfos(){
		return new List<HelperInfo>(this.allHelperInfos.Values);
	}

	public List<HelperInfo> GetAllHelperInfosSorted(){
		List<HelperInfo> output = new List<HelperInfo>(this.allHelperInfos.Values);
		// Sorted by ascending unlockOrder.
		output.Sort((h1, h2) => h1.unlockOrder.CompareTo(h2.unlockOrder));
		return output;
	}

	public int GetTotalHelperCount(){
		return this.allHelperInfos.Count;
	}

	public HelperSkillInfo GetHelperSkillInfo(int skillID){
		if (this.allHelperSkillInfos.ContainsKey(skillID)){
			return this.allHelperSkillInfos[skillID];
		}
		return null;
	}

	/// <summary>
	/// Upgrades the helper with its given upgrade amount UI setting.
	/// </summary>
	public bool UpgradeHelper(HelperID helperID){
		// Requires a known helperID, because the result of GetHelperInfo is dereferenced without a
		// null check.
		HelperInfo info = GetHelperInfo(helperID);
		return UpgradeHelper(helperID, info.upgradeLevel);
	}

	/// <summary>
	/// Levels are added only if SpendGold succeeds for the full cost of amount levels; on failure
	/// nothing changes and false is returned.
	/// </summary>
	public bool UpgradeHelper(HelperID helperID, int amount){
		HelperInfo info = GetHelperInfo(helperID);
		double cost = info.GetUpgradeCost(amount);

		if (Singleton<PlayerModel>.instance.SpendGold(cost, true)){
			info.SetLevel(info.level + amount);
			info.RefreshInfo();
			info.RefreshUpgradeUIAmounts();

			// Firing this event also reaches HelperUpgradeHandler, which schedules the DPS total
			// recompute.
			if (this.HelperUpgradeDelegate != null){
				HelperUpgradeDelegate(info);
			}

			Singleton<AchievementModel>.instance.AddProgress(AchievementType.HelperLevels, amount);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true without spending for a skill that is already unlocked; otherwise it charges
	/// GetUnlockCost, marks the skill unlocked and adds its bonus under the per-skill key.
	/// </summary>
	public bool UnlockHelperSkill(int helperSkillID){
		HelperSkillInfo skillInfo = GetHelperSkillInfo(helperSkillID);

		if (skillInfo.isUnlocked){
			GHDebug.LogWarning("HelperSkillID <" + helperSkillID + "> already unlocked.");

			return true;
		}

		double cost = skillInfo.GetUnlockCost();
		if (Singleton<PlayerModel>.instance.SpendGold(cost, true)){
			skillInfo.isUnlocked = true;
			Singleton<BonusModel>.instance.ModifyBonus(skillInfo.bonusType, skillInfo.magnitude, 
				GetHelperSkillBonusString(helperSkillID), true);

			if (HelperSkillUpdatedDelegate != null){
				HelperSkillUpdatedDelegate(skillInfo);
			}
			return true;
		}

		return false;
	}

	/// <summary>
	/// Per-skill bonus key, e.g. skill 7 gives "HelperModel_HelperSkill_7"; adding and removing
	/// skill bonuses both use it.
	/// </summary>
	public string GetHelperSkillBonusString(int helperSkillID){
		return "HelperModel_HelperSkill_" + helperSkillID;
	}

	public void RemoveAllHelperSkillBonuses(){
		foreach (HelperSkillInfo helperSkillInfo in this.allHelperSkillInfos.Values){
			Singleton<BonusModel>.instance.RemoveBonus(GetHelperSkillBonusString(helperSkillInfo.skillID), true);
		}
	}
	
	public List<HelperID> GetUnlockedHelpers(){
		List<HelperID> output = new List<HelperID>();

		foreach (KeyValuePair<HelperID, HelperInfo> entry in this.allHelperInfos){
			if (entry.Value.level > 0){
				output.Add(entry.Key);
			}
		}

		return output;
	}

	public List<HelperID> GetUnlockedHelpersOnSide(bool isLeft){
		List<HelperID> output = new List<HelperID>();
		// Both ranges are inclusive and compare the HelperID's underlying integer value: left is
		// 0–16, right is 17–36.
		int start = isLeft ? 0 : 17;
		int end = isLeft ? 16 : 36;

		foreach (KeyValuePair<HelperID, HelperInfo> entry in this.allHelperInfos){
			if (entry.Value.level > 0 && entry.Value.ID >=(HelperID)start && entry.Value.ID <=(HelperID)end){
				output.Add(entry.Key);
			}
		}

		return output;
	}


	/// <summary>
	/// Sets level 1 on every helper at 0 or below without refreshing stats or raising upgrade
	/// events.
	/// </summary>
	public void UnlockHelpers(){
		// Unlock all helpers that are not unlocked yet
		foreach (KeyValuePair<HelperID, HelperInfo> entry in this.allHelperInfos){
			if (entry.Value.level <= 0){
				entry.Value.SetLevel(1);
			}
		}
	}

	/// <summary>
	/// Maps the helper type to a rich-text sprite tag; any other type gives an empty string.
	/// </summary>
	public string getHelperTypeIcon(HelperInfo info)
	{
		switch(info.type)
		{
			case HelperType.Melee:
				return "<sprite=\"textSprites\" index=16>";
			case HelperType.Ranged:
				return "<sprite=\"textSprites\" index=18>";
			case HelperType.Spell:
				return "<sprite=\"textSprites\" index=19>";
		}   
		return string.Empty;
	}


	//////////////////////////////////////////////////////////////////////////////
	// Save and load
	//////////////////////////////////////////////////////////////////////////////

	public void SaveToSaveDict(SaveDict<ISavableGlobal> saveDict){
		// Only helpers with a level above zero are written; on load, helpers absent from the saved
		// map keep the level InitModel gave them.
		Dictionary<HelperID, int> allHelperLevels = new Dictionary<HelperID, int>(GHComparers.HelperIDComparer);
		foreach (HelperInfo helperInfo in this.allHelperInfos.Values){
			if (helperInfo.level > 0){
				allHelperLevels[helperInfo.ID] = helperInfo.level;
			}
		}

		saveDict["allHelperLevels"] = allHelperLevels;
		
		// new story unlocked
		saveDict["isUnreadStory"] = HelperTabScript.isUnreadStory ;
		saveDict["helperStoryUnlocked"] = helperStoryUnlocked;
		

		// Unlocked skills are saved as a set of skill IDs only; their bonuses are rebuilt from
		// table data on load.
		HashSet<int> unlockedHelperSkills = new HashSet<int>();
		foreach (HelperSkillInfo helperSkillInfo in allHelperSkillInfos.Values){
			if (helperSkillInfo.isUnlocked){
				unlockedHelperSkills.Add(helperSkillInfo.skillID);
			}
		}

		saveDict["allUnlockedHelperSkills"] = unlockedHelperSkills;
		saveDict["allHelperWeaponLevels"] = allHelperWeaponLevels;
	}

	public void LoadFromSaveDict(SaveDict<ISavableGlobal> saveDict){
		// InitModel must run first, because it creates the live dictionaries and clears old skill
		// bonuses before saved state is applied.
		this.InitModel();
		Dictionary<HelperID, int> allHelperLevels = saveDict.GetValueOrDefault<Dictionary<HelperID, int>>(
				"allHelperLevels", new Dictionary<HelperID, int>());
		foreach (HelperID helperID in allHelperLevels.Keys){
			if (this.allHelperInfos.ContainsKey(helperID)){
				this.allHelperInfos[helperID].SetLevel(allHelperLevels[helperID]);
				// Fires once per restored helper; the debounce in HelperUpgradeHandler collapses
				// these into one DPS recompute.
				if (this.HelperUpgradeDelegate != null){
					HelperUpgradeDelegate(this.allHelperInfos[helperID]);
				}
			}
		}

		// Saved skill IDs that no longer exist in the table are skipped; each remaining one has
		// its bonus registered again.
		HashSet<int> unlockedHelperSkills = saveDict.GetValueOrDefault<HashSet<int>>("allUnlockedHelperSkills", new HashSet<int>());
		foreach (int helperSkillID in unlockedHelperSkills){
			if (allHelperSkillInfos.ContainsKey(helperSkillID)){
				HelperSkillInfo helperSkillInfo = allHelperSkillInfos[helperSkillID];
				helperSkillInfo.isUnlocked = true;

				Singleton<BonusModel>.instance.ModifyBonus(helperSkillInfo.bonusType, helperSkillInfo.magnitude, 
					GetHelperSkillBonusString(helperSkillID), true);
			}
		}

		// new story unlocked 
		HelperTabScript.isUnreadStory = saveDict.GetValueOrDefault<bool>("isUnreadStory", false);
		if(HelperTabScript.isUnreadStory && UpdateNewIconStoryDelegate != null){
			UpdateNewIconStoryDelegate();
		}
		// After the saved story set is restored, RecheckHelperStoryUnlocked adds every helper
		// whose level is above zero, so levelled helpers always have their story marked.
		helperStoryUnlocked = saveDict.GetValueOrDefault<HashSet<HelperID>>("helperStoryUnlocked", new HashSet<HelperID>());
		RecheckHelperStoryUnlocked();



		
		// Weapon levels replace the whole dictionary, and the set count and its AllDamage bonus
		// are then recomputed.
		allHelperWeaponLevels = saveDict.GetValueOrDefault<Dictionary<HelperID, int>>("allHelperWeaponLevels", new Dictionary<HelperID, int>());
		RefreshHelperWeaponSet();
    }
	
	/// <summary>
	/// Comma-separated list with a trailing comma, e.g. two entries give "A,B,"; an empty string
	/// when the set is null.
	/// </summary>
	public string TEST_PRINT_HELPER_STORIES(){
		string output = string.Empty;
		if(helperStoryUnlocked == null){
			return string.Empty;
		}
		foreach	(HelperID id in helperStoryUnlocked){
			output += id + ",";
		}
		return output;
	}
	//////////////////////////////////////////////////////////////////////////////
	// Server Save
	//////////////////////////////////////////////////////////////////////////////

	public void SaveToServer(Dictionary<string,object> saveDict) {
		// new story unlocked
		saveDict["helperStoryUnlocked"] = helperStoryUnlocked;
    }

    /// <summary>
    /// Entries missing HelperID default to H01 and those missing Level to 0. Any exception is
    /// caught and only logged, so a failure part-way leaves the levels applied before it in place.
    /// </summary>
    public void LoadFromServer(Dictionary<string,object> saveDict) {
		try{
			if(saveDict.ContainsKey("helper_weapons")){
				List<object> weaponLevelList = GHTool.GetValueOrEmpty<List<object>>("helper_weapons", saveDict);
				ClearWeaponLevels();
				for(int i = 0; i < weaponLevelList.Count; i++){
					Dictionary<string, object> data = weaponLevelList[i] as Dictionary<string, object>;
					HelperID id = GHTool.GetValueOrDefault<HelperID>("HelperID", data, HelperID.H01);
					int level = GHTool.GetValueOrDefault<int>("Level", data, 0);
					SetHelperWeaponLevel(id, level);
				}
			}
			helperStoryUnlocked = GHTool.GetValueOrDefault<HashSet<HelperID>>("helperStoryUnlocked", saveDict, new HashSet<HelperID>());
		}
		catch(System.Exception e){
			GHDebug.LogError(e.StackTrace);
		}
    }

	public void SyncToServer(Dictionary<string, object> data) 
	{
		// Compares the server's weapon level sum with the local one, e.g. local levels 2 and 3 sum
		// to 5, and a server value of 6 triggers a refetch. Different levels with equal sums do
		// not trigger a refetch.
		int syncSum = GHTool.GetValueOrDefault<int>("helper_weapon_sync_sum", data, 0);
		int serverSum = 0;
		foreach(int level in allHelperWeaponLevels.Values){
			serverSum += level;
		}

		if(!syncSum.Equals(serverSum)){
			ServerAPI.HelperWeaponList(result => {
				if(result.IsSuccess){
					this.LoadFromServer(result.GetData());
				}
			}, null);
		}
	}

	//////////////////////////////////////////////////////////////////////////////
	// Story
	//////////////////////////////////////////////////////////////////////////////
	public bool UnlockHelperStory(HelperID helperID){
		// Returns true only the first time a helper's story is added.
		bool isNew = false;
		if(!this.helperStoryUnlocked.Contains(helperID)){
			this.helperStoryUnlocked.Add(helperID);
			isNew = true;
		}
		return isNew;
    }
	
	public void RecheckHelperStoryUnlocked(){
		foreach(HelperInfo info in this.allHelperInfos.Values){
			if(info.level > 0){
				UnlockHelperStory(info.ID);
			}

        }
	}
	//////////////////////////////////////////////////////////////////////////////
	// Layout
	//////////////////////////////////////////////////////////////////////////////
	public void PrestigeHandler()
	{
		// Empties the live helper and skill lookups; InitModel, called from LoadFromSaveDict, is
		// what fills them again.
		allHelperInfos.Clear();
		allHelperSkillInfos.Clear();
	}
	/// <summary>
	/// Reads a sprite-atlas JSON from Resources and skips the top-level "meta" key. Each frame
	/// becomes a HelperLayout grouped by the HelperID parsed from the frame name.
	/// </summary>
	private void ParseLayout(){
        this.allHelpersLayout = new Dictionary<HelperID, Dictionary<string, HelperLayout>>(GHComparers.HelperIDComparer);

		string infoPath = "Documents/HelperLayout";
        TextAsset textAsset = (TextAsset)Resources.Load (infoPath, typeof(TextAsset));
        if(textAsset == null){
            GHDebug.LogError("Can't load HelperLayout.json");
        }

        Dictionary<string,object> dict = MiniJSON.Json.Deserialize(textAsset.ToString()) as Dictionary<string,object>;
        foreach( KeyValuePair<string,object> ent1 in dict ){
            if (ent1.Key != "meta") {
                Dictionary<string,object> dict1 = ent1.Value as Dictionary<string,object>;
                foreach( KeyValuePair<string, object> ent2 in dict1 ){
                    //Split Helper ID and its index
                    string name = ent2.Key.Substring(0, ent2.Key.IndexOf('.'));
                    Dictionary<string,object> metaData = ent2.Value as Dictionary<string,object>;
                    bool isRotated = (bool)metaData["rotated"];
                    Dictionary<string,object> frameData = metaData["frame"] as Dictionary<string,object>;
                    Dictionary<string,object> sourceSizeData = metaData["sourceSize"] as Dictionary<string,object>;

                    int x = Convert.ToInt32(frameData["x"]);
                    int width = Convert.ToInt32(frameData["w"]);
                    int height = Convert.ToInt32(frameData["h"]);
                    int y = 0;
                    if (!isRotated) {
                    // y is counted down from 1024: frame y 100 with source height 50 gives 1024 −
                    // 100 − 50 = 874.
                    y = 1024 - Convert.ToInt32(frameData["y"]) - Convert.ToInt32(sourceSizeData["h"]);
                    }
                    else{
                        // For rotated frames the source width is subtracted instead, and width and
                        // height are swapped.
                        y = 1024 - Convert.ToInt32(frameData["y"]) - Convert.ToInt32(sourceSizeData["w"]);
                        int temp = width;
                        width = height;
                        height = temp;
                    }
                    Vector2 position = new Vector2(x, y);
                    Vector2 size = new Vector2(width, height);
                    HelperLayout helperLayout = new HelperLayout(name, position, size, isRotated);

                    string helperName = name.Substring(0,name.IndexOf("-"));
                    // Enum.Parse throws if the prefix is not an exact HelperID name.
                    HelperID helperID = (HelperID)System.Enum.Parse(typeof(HelperID), helperName); 

                    if(!allHelpersLayout.ContainsKey(helperID)){
                        allHelpersLayout.Add(helperID, new Dictionary<string, HelperLayout>());
                    }
                    // Dictionary.Add throws if the same frame name appears twice for one helper.
                    allHelpersLayout[helperID].Add(name, helperLayout);

                }

            }
        }
    }

    /// <summary>
    /// Returns null and logs an error for a helper with no parsed layout frames.
    /// </summary>
    public Dictionary<string, HelperLayout> GetHelperLayout(HelperID iID) {
        if (allHelpersLayout.ContainsKey(iID)) {
            return allHelpersLayout[iID];
        }

        GHDebug.LogError(iID + " doesn't have a set of Layouts");
        return null;
    }
}
