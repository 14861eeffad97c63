/// <summary>
/// Holds one pet's level and cached stats on top of its tuning values, and computes damage and
/// bonus for any level. Active values apply to the current pet, and passive values scale them by a
/// percentage that rises in level steps. RefreshBonus picks active or passive by comparing ID with
/// PetModel's current pet, caches the pair and passes it to BonusModel. It needs to run again after
/// a level change or a pet switch.
/// </summary>
public class PetInfo : ParsedPetInfo
{
    public int level { get; private set; }
    /// <summary>
    /// These stay 0 until RefreshBonus first runs, and list rows hide their stat lines while either
    /// is 0.
    /// </summary>
    public double statsDamage = 0;
    public double statsBonus = 0;
    public bool isNew = true;

    public PetInfo(){}

    /// <summary>
    /// Level and the cached stats keep their defaults of 0.
    /// </summary>
    public PetInfo(ParsedPetInfo parsedInfo)
    {
        ID = parsedInfo.ID;
        damageBase = parsedInfo.damageBase;
        damageInc1 = parsedInfo.damageInc1;
        damageInc2 = parsedInfo.damageInc2;
        damageInc3 = parsedInfo.damageInc3;
        bonusType = parsedInfo.bonusType;
        bonusBase = parsedInfo.bonusBase;
        bonusInc = parsedInfo.bonusInc;
    }

    public bool IsUnlocked
    {
        get
        {
            return level > 0;
        }
    }

    /// <summary>
    /// Passing false leaves the RefreshBonus call to the caller.
    /// </summary>
    public void SetLevel( int _level, bool refreshBonus = true)
    {
        level = _level;
        if ( refreshBonus )
        {
            RefreshBonus();
        }
    }

    public void RefreshBonus()
    {
        if ( Singleton<PetModel>.instance.currentPet == ID)
        {
            statsDamage = GetActiveDamage();
            statsBonus = GetActiveBonus();
        }
        else
        {
            statsDamage = GetPassiveDamage();
            statsBonus = GetPassiveBonus();
        }

        // The keys include the ID, so each pet has its own entries.
        Singleton<BonusModel>.instance.ModifyOrRemoveBonus(BonusType.PetDamage, statsDamage, "PetDamage" + ID, true);
        Singleton<BonusModel>.instance.ModifyOrRemoveBonus(bonusType, statsBonus, "PetBonus" + ID, true);
    }

    public float GetPassivePercentage()
    {
        return GetPassivePercentage(level);
    }

    public float GetPassivePercentage(int _level)
    {
        // Integer division floors the level to a multiple of the gap. With a gap of 10 and an
        // increment of 0.02, level 25 gives 2 * 10 * 0.02 = 0.4.
        float percentage = ((float)(_level / ServerVarsModel.petPassiveLevelGap)) * ServerVarsModel.petPassiveLevelGap * ServerVarsModel.petPassiveLevelIncrement;
        if ( percentage > 1 )
        {
            percentage = 1;
        }

        return percentage;
    }

    public void GetNextLevelPassiveBonusMilestone(out int nextLevel, out float passivePercent)
    {
        // This is the next multiple of the gap above the level: with a gap of 10, level 25 gives
        // 30 and level 30 gives 40.
        nextLevel = (level / ServerVarsModel.petPassiveLevelGap + 1) * ServerVarsModel.petPassiveLevelGap;
        passivePercent = GetPassivePercentage(nextLevel);
    }

    public double GetActiveDamage()
    {
        return GetActiveDamage(level);
    }

    /// <summary>
    /// Each damage increment applies per level within its band. With thresholds 10 and 20, level 25
    /// gives damageBase + 10 * damageInc1 + 10 * damageInc2 + 5 * damageInc3.
    /// </summary>
    public double GetActiveDamage(int _level)
    {
        double stats = 0;
        if (_level <= ServerVarsModel.petDamageIncLevel1)
        {
            stats = damageBase + _level * damageInc1;
        }
        else if (_level <= ServerVarsModel.petDamageIncLevel2)
        {
            stats = damageBase + ServerVarsModel.petDamageIncLevel1 * damageInc1 + (_level - ServerVarsModel.petDamageIncLevel1) * damageInc2;
        }
        else
        {
            stats = damageBase + ServerVarsModel.petDamageIncLevel1 * damageInc1 + (ServerVarsModel.petDamageIncLevel2 - ServerVarsModel.petDamageIncLevel1) * damageInc2 + (_level - ServerVarsModel.petDamageIncLevel2) * damageInc3;
        }

        return stats;
    }

    public double GetActiveBonus()
    {
        return GetActiveBonus(level);
    }

    public double GetActiveBonus(int _level)
    {
        return bonusBase + bonusInc * _level;
    }

    public double GetPassiveDamage()
    {
        return GetPassiveDamage(level);
    }

    public double GetPassiveDamage(int _level)
    {
        return GetActiveDamage(_level) * GetPassivePercentage(_level);
    }

    public double GetPassiveBonus()
    {
        return GetPassiveBonus(level);
    }

    public double GetPassiveBonus(int _level)
    {
        // Percentage bonuses treat 1 as no bonus, so only the excess is scaled: 1.5 at a
        // percentage of 0.4 gives 0.5 * 0.4 + 1 = 1.2.
        if ( Singleton<BonusModel>.instance.IsBonusTypePercentage(bonusType) )
        {
            return ((GetActiveBonus(_level) - 1) * GetPassivePercentage(_level)) + 1;
        }

        return GetActiveBonus(_level) * GetPassivePercentage(_level);
    }

    public void MarkAsSeen()
    {
        isNew = false;
    }
}
