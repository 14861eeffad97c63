/*
 * Holds the monster now on screen and works out monster stats for any stage. HP grows
 * geometrically with the stage, gold drop is derived from that HP, and bosses and other classes
 * get extra multipliers. NewMonster builds a MonsterInfo from these formulas, raises
 * MonsterSpawnDelegate, then applies carried-over splash damage. DealDamage lowers HP and raises
 * DamageDealtToMonsterDelegate on StageLogicController. Several getters read currentMonster
 * directly and so need NewMonster to have run first. The HP and spawn-time getters instead return
 * 0 or DateTime.MinValue when there is no monster.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterModel : Singleton<MonsterModel> {
	public MonsterInfo currentMonster {get;private set;}
    public Vector3 MONSTER_POS = new Vector3(0, 1.8f, 3f);
    public bool canBeDamaged = true;

	void Awake() {
	}

	public double GetMonsterTotalHP() {
		if (currentMonster == null) {
			return 0;
		}

		return currentMonster.originalHP;
	}

    public int GetMonsterCount() {
        return currentMonster.monsterCount;
    }

	private double GetMonsterHP() {
		return GetMonsterHP((int)StageLogicController.instance.currentStage, currentMonster.monsterClass);
	}
	public double GetMonsterHP(int stageNum, MonsterClass monsterClass) {
		double health = 1;

        // HP = multiplier × base1^min(stage, levelOff) × base2^max(stage − levelOff, 0) × the
        // MonsterHP bonus. So base1 applies up to the level-off stage and base2 beyond it; stage
        // 10 with levelOff 6 uses base1^6 × base2^4.
        health = ServerVarsModel.monsterHPMultiplier * 
            Math.Pow(ServerVarsModel.monsterHPBase1, Math.Min(stageNum, ServerVarsModel.monsterHPLevelOff)) *
            Math.Pow(ServerVarsModel.monsterHPBase2, Math.Max(stageNum - ServerVarsModel.monsterHPLevelOff, 0)) * 
            BonusModel.instance.GetBonus(BonusType.MonsterHP);
        
        if (monsterClass == MonsterClass.Boss) {
            if (stageNum >= 1) {
                // The theme factor cycles every five stages, so stage 7 uses index 1. stageNum /
                // 200 is integer division, so the boss exponent steps up only every 200 stages,
                // and that factor is capped at 2.5.
                health *= ServerVarsModel.themeMultiplierSequence[(stageNum-1) % 5] * Math.Min(2.5, Math.Pow(ServerVarsModel.bossHPModBase, stageNum / 200));
            }
        }
        else if (monsterClass == MonsterClass.Tutorial) {
            health *= ServerVarsModel.petCageHPMultiplier;
        }
		
		return health;
	}

	public double GetInactiveMonsterGoldDrop() {
		return GetInactiveMonsterGoldDrop((int)StageLogicController.instance.currentStage);
	}
	public double GetInactiveMonsterGoldDrop(int stageNum) {
		double gold = GetMonsterGoldDrop(stageNum, MonsterClass.Normal);
        // Each factor is one plus a chance times the extra payout, which gives an average drop. A
        // 0.1 chance of 10x gold gives 1 + 0.1 × 9 = 1.9.
        gold = GetMonsterGoldDrop(stageNum, MonsterClass.Normal) * (1 + BonusModel.instance.Get10xGoldChance() * 9) * (1 + BonusModel.instance.GetChestersonChance() * (BonusModel.instance.GetChestersonMultiplier() - 1)) * (1 + BonusModel.instance.GetMultiMonsterChance() * 2.5f);

		return gold;
	}
	
	public double GetMonsterGoldDrop(int stageNum, MonsterClass monsterClass) {
        // Gold scales with the monster's HP, plus a linear slope term that stops growing at
        // noMoreMonsterGoldSlope, all multiplied by the GoldAll bonus.
        double gold = (GetMonsterHP(stageNum, monsterClass) * ServerVarsModel.monsterGoldMultiplier + ServerVarsModel.monsterGoldSlope * Math.Min(stageNum, ServerVarsModel.noMoreMonsterGoldSlope))
            * BonusModel.instance.GetBonus(BonusType.GoldAll);
		
        if (monsterClass == MonsterClass.Chesterson) {
            gold *= BonusModel.instance.GetChestersonMultiplier();
        }
        else if (monsterClass == MonsterClass.Boss) {
            gold *= Math.Max(ServerVarsModel.maxBossGoldMultiplier, Math.Min(1, Math.Ceiling((double)((stageNum-5)/5)) * ServerVarsModel.bossGoldMultiplierSlope)) * BonusModel.instance.GetBonus(BonusType.GoldBoss);
        }
        else {
            gold *= BonusModel.instance.GetBonus(BonusType.GoldMonster);
        }
        // Only amounts under 100 are rounded up to whole coins; larger ones keep their fraction.
        if (gold < 100) {
            gold = Math.Ceiling(gold);
        }

        // The GoldAll bonus value also serves as the floor for any drop.
        gold = Math.Max(BonusModel.instance.GetBonus(BonusType.GoldAll), gold);

		return gold;
	}
	
	public double GetMonsterMana() {
		return SkillTreeModel.instance.GetCurrentTalentAmount(TalentID.ManaMonster);
	}

    public string GetMonsterCurrentName() {
        return LocalizationModel.GetLocalizedString(string.Format("MONSTER_{0}_{1}", currentMonster.monsterType.ToString().ToUpper(), currentMonster.ID));
    }

    public DateTime GetCurrentMonsterSpawnTime() {
        if (currentMonster != null) {
            return currentMonster.spawnTime;
        }

        return DateTime.MinValue;
    }

	public double GetMonsterCurrentHP() {
		if (currentMonster != null) {
			return currentMonster.currentHP;
		}

		return 0;
	}

	public double GetMonsterCurrentGold() {
		return currentMonster.goldDrop;
	}

	public double GetMonsterBaseGold() {
		return currentMonster.baseGoldDrop;
	}

    public double GetChestersonGold() {
        return GetMonsterGoldDrop((int)StageLogicController.instance.currentStage, MonsterClass.Chesterson);
    }
	
	public List<LWFSprite> GetMonsterLWFSprite() {
		return currentMonster.lwfSpriteList;
	}

    public int GetMonsterID() {
		return currentMonster.ID;
	}
	
	public MonsterClass GetCurrentMonsterClass() {
		return currentMonster.monsterClass;
	}
	
	public MonsterInfo DealDamage(double damage, DamageType damageType) {
		// Damage is ignored on a dead monster, during prestige, or while canBeDamaged is false.
		// The monster is still returned in those cases.
		if (currentMonster.currentHP > 0 && !PrestigeModel.instance.isPrestiging && this.canBeDamaged == true) {
			currentMonster.currentHP -= damage;
			
			if (currentMonster.currentHP < 0) {
				currentMonster.currentHP = 0;
			}

            if (StageLogicController.instance.DamageDealtToMonsterDelegate != null) {
                // Listeners and the damage text receive the requested damage, not the amount
                // actually removed after clamping at 0.
                StageLogicController.instance.DamageDealtToMonsterDelegate(damage, damageType);
            }

            MonsterController.instance.ShowDamageText(damage, damageType);
		}

		return currentMonster;
	}

    public MonsterInfo NewMonster(MonsterType monsterType, int ID, int monsterCount, List<LWFSprite> lwfSpriteList, MonsterClass monsterClass = MonsterClass.Normal) {
        StageLogic stageLogic = StageLogicController.instance.currentStageLogic;
        double splashDamage = 0;
        // Splash damage stored on the stage logic carries into the next monster only outside boss
        // battles, but it is reset in both cases.
        if (!StageLogicController.instance.isBossBattle) {
            splashDamage += stageLogic.splashDamage;
        }
        stageLogic.ResetSplashDamage();

		currentMonster = new MonsterInfo(ID, GetMonsterHP((int)StageLogicController.instance.currentStage, monsterClass), GetMonsterGoldDrop((int)StageLogicController.instance.currentStage, monsterClass), GetMonsterGoldDrop((int)StageLogicController.instance.currentStage, MonsterClass.Normal), monsterType, lwfSpriteList, monsterClass, monsterCount, GetMonsterMana());

        // Spawn listeners run before the splash is applied, so the HP bar first shows full HP and
        // then redraws from the splash damage event.
        if (StageLogicController.instance.MonsterSpawnDelegate != null) {
            StageLogicController.instance.MonsterSpawnDelegate(currentMonster);
        }

        // Splash damage below 1 is dropped.
        if (splashDamage >= 1) {
            DealDamage(splashDamage, DamageType.Splash);
        }
        // A monster brought to 0 by carried-over splash is left at 1 HP, so the carried splash
        // alone never kills it.
        if (currentMonster.currentHP <= 0) {
            currentMonster.currentHP = 1;
        }
        
		return currentMonster;
	}
}

/// <summary>
/// Plain data for one monster. currentHP starts at originalHP and is lowered by
/// MonsterModel.DealDamage.
/// </summary>
public class MonsterInfo {
	public double originalHP;
	public double currentHP;
	public double goldDrop;
	public double baseGoldDrop;            // base gold amount for monster
    public MonsterPosition monsterPosition;
	public List<LWFSprite> lwfSpriteList;
	public MonsterType monsterType;
	public int ID;
	public MonsterClass monsterClass;
    public int monsterCount;
	public double manaReturn;
    public DateTime spawnTime;

    /// <summary>
    /// Defaults: 100 HP, no gold, ID 1, spawn time set to now.
    /// </summary>
    public MonsterInfo() {
        this.originalHP = 100;
		this.currentHP = this.originalHP;
		this.goldDrop = 0;
        this.baseGoldDrop = 0;
		this.monsterType = MonsterType.Animal;
		this.ID = 1;
        this.monsterPosition = MonsterPosition.Main;
        this.lwfSpriteList = new List<LWFSprite>();
        this.monsterCount = 1;
        this.manaReturn = 0;
        this.spawnTime = System.DateTime.Now;
    }

    public MonsterInfo(int id, double health, double goldDrop, double baseGoldDrop, MonsterType monsterType, List<LWFSprite> lwfSpriteList, MonsterClass _monsterClass, int monsterCount, double manaReturn) {
        this.ID = id;
		this.originalHP = health;
		this.currentHP = this.originalHP;
		this.goldDrop = goldDrop;
        this.baseGoldDrop = baseGoldDrop;
		this.monsterType = monsterType;
		this.monsterPosition = monsterPosition;
		this.lwfSpriteList = lwfSpriteList;
		this.monsterClass = _monsterClass;
        this.monsterCount = monsterCount;
        this.manaReturn = manaReturn;
        this.spawnTime = System.DateTime.Now;

	}
}
