/*
 * Holds one active skill's runtime state: its level and its active and cooldown timers. Amount,
 * cost, mana cost and duration are not stored but looked up by ID from the ActiveSkillModel
 * singleton. Level and both timers round-trip through a string-keyed dictionary, and loading
 * rebuilds the status from them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveSkillInfo
{
    public ActiveSkillID ID;

    public SkillStatus status;
    public int level;

    public float activeTimer;
    public float cooldownTimer;

    public float cooldown;

    public bool runWhileInactive;

    public bool isFairy;

    public int unlockLevel;

    /// <summary>
    /// Read from the model on each access, so it is never saved.
    /// </summary>
    public double amount
    {
        get
        {
            return Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(this.ID);
        }
    }

    public double cost
    {
        get
        {
            return Singleton<ActiveSkillModel>.instance.GetCurrentSkillCost(this.ID);
        }
    }

    public double manaCost
    {
        get
        {
            return Singleton<ActiveSkillModel>.instance.GetCurrentManaCost(this.ID);
        }
    }

    public Dictionary<string, object> GetSaveDict()
    {
        Dictionary<string, object> vars = new Dictionary<string, object>();
        vars["level"] = this.level;

        vars["activeTime"] = this.activeTimer;
        vars["cooldownTime"] = this.cooldownTimer;

        return vars;
    }

    public void LoadSaveDict(Dictionary<string, object> saveDict)
    {
        // A missing key keeps the current field value, and each cast needs an exactly boxed int or
        // float.
        if (saveDict.ContainsKey("level"))
            this.level = (int)saveDict["level"];

        if (saveDict.ContainsKey("activeTime"))
            this.activeTimer = (float)saveDict["activeTime"];

        if (saveDict.ContainsKey("cooldownTime"))
            this.cooldownTimer = (float)saveDict["cooldownTime"];

        // Order decides status: a cooldown of 10 with an active timer of 5 gives OnCooldown when
        // runWhileInactive is false. With level 0 and both timers at 0, status stays unchanged.
        if (this.activeTimer > 0 && this.runWhileInactive)
            this.status = SkillStatus.Active;

        else if (this.cooldownTimer > 0)
        {
            this.status = SkillStatus.OnCooldown;
            this.activeTimer = 0;
        }

        else if (this.level > 0)
        {
            this.status = SkillStatus.Ready;
            this.activeTimer = 0;
            this.cooldownTimer = 0;
        }
    }

    /// <summary>
    /// Uses the isFairy argument rather than the field of the same name.
    /// </summary>
    public float GetDuration(bool isFairy)
    {
        return Singleton<ActiveSkillModel>.instance.GetSkillParsedInfo(this.ID).GetDuration(isFairy);
    }

    public override string ToString()
    {
        return string.Format("ID: {0} Status: {1} Level {2} activeTimer: {3} cooldownTimer: {4}", this.ID, this.status, this.level, this.activeTimer, this.cooldownTimer);
    }
}
