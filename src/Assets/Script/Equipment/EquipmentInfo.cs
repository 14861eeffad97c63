/*
 * Holds one equipment item: stats that come from the catalog (category, bonus type, base and
 * per-level attribute, rarity) and state that belongs to this copy (unique id, level, look and the
 * locked, equipped, hidden, feeding and new flags). The database constructor and LoadSaveDict both
 * look the catalog stats up through EquipmentModel.GetEquipmentInfo by equipmentID. GetSaveDict
 * writes only the per-copy fields, so the catalog stats are looked up again on every load.
 * Properties have private setters, so outside code changes state only through the mutators at the
 * end. Equip and RefreshEquipmentBonus pass the item to EquipmentModel so its bonus is applied or
 * removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipmentInfo {
	/// <summary>
	/// Kept as double even though the generating constructor takes floats; -1 means the catalog
	/// entry was not known.
	/// </summary>
	double attributeBase;
	double attributeInc;

	/// <summary>
	/// Blank item: numbers are -1, enums are None, and isNew starts true.
	/// </summary>
	public EquipmentInfo ()
	{
		this.category = EquipmentCategory.None;
		this.equipmentID = EquipmentID.None;
		this.bonusType = BonusType.None;
		this.attributeBase = -1;
		this.attributeInc = -1;
		this.rarity = -1;
		this.uniqueID = -1;
		this.level = -1;
		this.locked = false;
		this.equipped = false;
		this.hidden = false;
		this.feeding = false;
		this.isNew = true;
		this.lookID = EquipmentID.None;
	}
	
	/// <summary>
	/// Every field here is an enum, number or bool, so the copy is independent of the source.
	/// </summary>
	public EquipmentInfo (EquipmentInfo iEquipmentInfo)
	{
		this.category = iEquipmentInfo.category;
		this.equipmentID = iEquipmentInfo.equipmentID;
		this.bonusType = iEquipmentInfo.bonusType;
		this.attributeBase = iEquipmentInfo.attributeBase;
		this.attributeInc = iEquipmentInfo.attributeInc;
		this.rarity = iEquipmentInfo.rarity;
		this.uniqueID = iEquipmentInfo.uniqueID;
		this.level = iEquipmentInfo.level;
		this.locked = iEquipmentInfo.locked;
		this.equipped = iEquipmentInfo.equipped;
		this.hidden = iEquipmentInfo.hidden;
		this.feeding = iEquipmentInfo.feeding;
		this.isNew = iEquipmentInfo.isNew;
		this.lookID = iEquipmentInfo.lookID;
	}
	
	//Call for generating a new equipment
	public EquipmentInfo (EquipmentCategory iCategory, EquipmentID iEquipmentID, BonusType bonusType, float iAttributeBase, float _attributeInc, int iRarity)
	{
		this.category = iCategory;
		this.equipmentID = iEquipmentID;
		this.bonusType = bonusType;
		this.attributeBase = iAttributeBase;
		this.attributeInc = _attributeInc;
		this.rarity = iRarity;
		// A newly generated item has no unique id or level yet; both stay -1 until a load or
		// database entry sets them.
		this.uniqueID = -1;
		this.level = -1;
		this.locked = false;
		this.equipped = false;
		this.hidden = false;
		this.feeding = false;
		this.isNew = true;
		// The look starts as the item itself.
		this.lookID = iEquipmentID;
	}
	
	//Call for generating from database entry
	public EquipmentInfo (EquipmentID iEquipmentID, int iUniqueID, int iLevel, EquipmentID iLookID)
	{
		// Only these four values come from the caller; the rest is taken from the catalog entry
		// for the same id.
		this.equipmentID = iEquipmentID;
		this.uniqueID = iUniqueID;		
		this.level = iLevel;
		this.lookID = iLookID;

		//see rest of the info from catalog
		EquipmentInfo eInfo = Singleton<EquipmentModel>.instance.GetEquipmentInfo(iEquipmentID);
		
		// With no catalog entry the stats fall back to -1, so GetBonusAmount gives boost × (-1 -
		// level), for example -6 × boost at level 5.
		if (eInfo != null)
		{
			category = eInfo.category;
			bonusType = eInfo.bonusType;
			attributeBase = eInfo.attributeBase;
			attributeInc = eInfo.attributeInc;
			rarity = eInfo.rarity;
		}
		else
		{
			category = EquipmentCategory.None;
			bonusType = BonusType.None;
			attributeBase = -1;
			attributeInc = -1;
			rarity = -1;
		}
		
		
		
		this.locked = false;
		this.equipped = false;
		this.hidden = false;
		this.feeding = false;
		this.isNew = true;
	}

	public EquipmentCategory category{ get; private set; }
	public EquipmentID equipmentID{ get; private set; }
	public EquipmentID lookID{ get; private set; }
	public int uniqueID{ get; private set; }
	public BonusType bonusType{ get; private set; }
	public int rarity { get; private set; }
	public int level { get; private set; }
	public bool locked{ get; private set; }
	public bool equipped { get; private set; }
	public bool hidden { get; private set; }
	public bool feeding { get; private set; }
	public bool isNew { get; private set; }




	//Saving / Loading
	public Dictionary<string, object> GetSaveDict()
	{
		Dictionary<string, object> tempDict = new Dictionary<string, object>();

		// Enum values are stored boxed, not as strings; catalog stats and feeding are left out and
		// are rebuilt on load.
		tempDict["equipmentID"] = equipmentID;
		tempDict["lookID"] = lookID;
		tempDict["uniqueID"] = uniqueID;
		tempDict["equipped"] = equipped;
		tempDict["locked"] = locked;
		tempDict["hidden"] = hidden;
		tempDict["level"] = level;
		tempDict["isNew"] = isNew;

		return tempDict;
	}//GetSaveDict

	/// <summary>
	/// Missing keys leave the current value in place. Returns false if the id resolves to None,
	/// before any other field is read, or if the catalog has no entry, by which point the saved
	/// fields are already applied.
	/// </summary>
	public bool LoadSaveDict(Dictionary<string, object> saveDict)
	{
		if (saveDict.ContainsKey("equipmentID"))
		{
			// The id is parsed from its string form, while lookID below is unboxed as int, so the
			// two keys must be saved in those shapes.
			equipmentID = GHTool.GetEnum<EquipmentID>(saveDict["equipmentID"].ToString());
			if (equipmentID == EquipmentID.None)
			{
				return false;
			}
		}

		if (saveDict.ContainsKey("lookID"))
		{
			lookID = (EquipmentID) ((int) saveDict["lookID"]);
		}
		
		if (saveDict.ContainsKey("uniqueID"))
		{
			uniqueID = (int) saveDict["uniqueID"];
		}
		
		if (saveDict.ContainsKey("equipped"))
		{
			equipped = (bool) saveDict["equipped"];
		}
		
		if (saveDict.ContainsKey("locked"))
		{
			locked = (bool) saveDict["locked"];
		}
		
		if (saveDict.ContainsKey("hidden"))
		{
			hidden = (bool) saveDict["hidden"];
		}
		
		if (saveDict.ContainsKey("level"))
		{
			level = (int) saveDict["level"];
		}

		if (saveDict.ContainsKey("isNew"))
		{
			isNew = (bool) saveDict["isNew"];
		}

		// The catalog stats are read only after equipmentID is final, so they match the loaded id.
		EquipmentInfo temp = Singleton<EquipmentModel>.instance.GetEquipmentInfo(equipmentID);
		if (temp == null)
		{
			return false;
		}
		
		//Assign the category and bonus
		category = temp.category;
		bonusType = temp.bonusType;
		attributeBase = temp.attributeBase;
		attributeInc = temp.attributeInc;
		rarity = temp.rarity;
		feeding = false; //Always false when init/refresh
		return true;
	}//LoadSaveDict

	/// <summary>
	/// A thisLevel of -100 means "use this item's level". Categories outside the five listed keep a
	/// boost of 1. Example: base 2, increment 0.5, level 10, AuraBoost 1.2 gives 1.2 × (2 + 5) =
	/// 8.4.
	/// </summary>
	public double GetBonusAmount(bool iRound = false, int thisLevel = -100)
	{
		double boostIndex = 1;
		
		switch (category)
		{
		case EquipmentCategory.Aura:
			boostIndex = Singleton<BonusModel>.instance.GetBonus(BonusType.AuraBoost);
			break;
		case EquipmentCategory.Hat:
			boostIndex = Singleton<BonusModel>.instance.GetBonus(BonusType.HelmetBoost);
			break;
		case EquipmentCategory.Slash:
			boostIndex = Singleton<BonusModel>.instance.GetBonus(BonusType.SlashBoost);
			break;
		case EquipmentCategory.Suit:
			boostIndex = Singleton<BonusModel>.instance.GetBonus(BonusType.ArmorBoost);
			break;
		case EquipmentCategory.Weapon:
			boostIndex = Singleton<BonusModel>.instance.GetBonus(BonusType.SwordBoost);
			break;
		}
		
		int calcLevel = thisLevel;
		if (thisLevel == -100)
		{
			calcLevel = this.level;
		}
		
		double returnInt = boostIndex * (attributeBase + attributeInc * calcLevel);
		
		if (iRound)
		{
			// Math.Round with two digits uses round-half-to-even by default.
			return System.Math.Round(returnInt, 2);
		}
		else
		{
			return returnInt;
		}
	}//GetBonusAmount

	/// <summary>
	/// Feeding needs the item unequipped, unlocked and not already queued; IsEquippable below
	/// ignores the lock.
	/// </summary>
	public bool IsFeedable()
	{
		if (!equipped && !locked && !feeding)
		{
			return true;
		}
		return false;
	}//IsFeedable
	
	
	public bool IsEquippable()
	{
		if (!equipped && !feeding)
		{
			return true;
		}
		return false;
	}//IsEquippable
	
	
	public void ToggleLock()
	{
		locked = !locked;
	}//ToggleLock
	
	
	/// <summary>
	/// Equip(false) unequips. Either way the item is made visible again and the model is told to
	/// add or remove the bonus.
	/// </summary>
	public void Equip (bool iEquip = true)
	{
		hidden = false;
		equipped = iEquip;
		Singleton<EquipmentModel>.instance.ApplyEquipmentBonus(this, iEquip);
	}//Equip
	
	/// <summary>
	/// Applies the bonus again with the current equipped state, for example after the boost values
	/// change.
	/// </summary>
	public void RefreshEquipmentBonus()
	{
		Singleton<EquipmentModel>.instance.ApplyEquipmentBonus(this, equipped);
	}//RefreshEquipmentBonus
	
	public void Feeding (bool iFeed)
	{
		feeding = iFeed;
	}//Feeding
	
	public int GetDiamondsForFeeding()
	{
		// The payout is the rarity value itself: 3 for an item of rarity 3, and -1 for an item not
		// found in the catalog.
		return rarity;
	}//GetDiamondsForFeeding
	
	public void SetLook(EquipmentID iNewLook)
	{
		lookID = iNewLook;
	}//SetLook
	
	public void MarkAsSeen()
	{
		isNew = false;
	}//MarkAsSeen
}//EquipmentInfo
