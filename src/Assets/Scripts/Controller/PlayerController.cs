using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The hero on the stage: turns taps (and swipes, shadow clone and heavenly strike) into attacks on the current stage logic.
/// </summary>
public class PlayerController : Singleton<PlayerController>
{
    public PlayerLWFSprite playerSprite;
    public PlayerAnimationStateHandler stateHandler;
    public SwipingController swipingController;
    public GameObject burstSkillPS1;
    public LimitInputScript limitInputScript;

    public Action PlayerTapDelegate;

    private bool canAttack = true;
    private bool isShadowCloneAttacking = false;
    private float shadowCloneCooldown = 0f;
    private Action prestigeFinishedAction;

    private void Awake()
    {
        Singleton<TouchController>.instance.touchEvent += TouchEventHandler;
        Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate += SkillStatusChangedHandler;
        stateHandler.OnCallbackTriggered += StateCallbackHandler;
        Singleton<StageLogicController>.instance.MonsterSpawnDelegate += MonsterSpawnHandler;
        Singleton<StageLogicController>.instance.MonsterDeathMomentDelegate += MonsterDeathMomentHandler;
    }

    private void OnDestroy()
    {
        Singleton<TouchController>.instance.touchEvent -= TouchEventHandler;
        Singleton<ActiveSkillModel>.instance.skillStatusChangedDelegate -= SkillStatusChangedHandler;
        stateHandler.OnCallbackTriggered -= StateCallbackHandler;
        Singleton<StageLogicController>.instance.MonsterSpawnDelegate -= MonsterSpawnHandler;
        Singleton<StageLogicController>.instance.MonsterDeathMomentDelegate -= MonsterDeathMomentHandler;
    }

    private void Update()
    {
        if (isShadowCloneAttacking && canAttack)
        {
            shadowCloneCooldown -= Time.deltaTime;
            if (shadowCloneCooldown <= 0)
            {
                double attacksPerSecond = Math.Max(1, Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(ActiveSkillID.ShadowClone));
                shadowCloneCooldown = (float)(1 / attacksPerSecond);
                AttackCurrentMonster(Singleton<PlayerModel>.instance.currentDamage, DamageType.ActiveSkillShadowClone);
            }
        }
    }

    public void SetCanAttack(bool iCanAttack)
    {
        canAttack = iCanAttack;
    }

    private void TouchEventHandler(int iTouchIndex, TouchType iTouchType, Vector3 iPosition)
    {
        if (iTouchType != TouchType.Began)
        {
            return;
        }

        if (!limitInputScript.InputAllowed())
        {
            return;
        }
        limitInputScript.IncrementTapCount();

        TapAttack();
    }

    /// <summary>
    /// One tap of the hero: damage with a chance of a critical hit, dealt to the current monster.
    /// </summary>
    public bool TapAttack()
    {
        if (!canAttack || !GameController.isGameLoaded || Singleton<PrestigeModel>.instance.isPrestiging
            || !Singleton<AntiCheatModelScript>.instance.CanPlayerAttack())
        {
            return false;
        }

        if (PlayerTapDelegate != null)
        {
            PlayerTapDelegate();
        }

        bool isCrit;
        double damage = Singleton<PlayerModel>.instance.GetPlayerDamage(out isCrit);

        Singleton<AudioController>.instance.PlaySound(SoundEnum.BladeSlice5, AudioGroupEnum.SoundEffects);
        stateHandler.DoState(PlayerAnimationStateHandler.States.Attacking, true);

        Singleton<AchievementModel>.instance.AddProgress(AchievementType.TapCount, 1);
        if (isCrit)
        {
            stateHandler.DoState(PlayerAnimationStateHandler.States.CriticalAttack, true);
            Singleton<AchievementModel>.instance.AddProgress(AchievementType.CriticalCount, 1);
            Singleton<AchievementModel>.instance.AddToDailyAchievement(DailyAchievementType.CriticalStrike, 1);
        }

        if (UnityEngine.Random.value < Singleton<BonusModel>.instance.GetBonus(BonusType.ManaTapRegen))
        {
            Singleton<PlayerModel>.instance.AddMana(1);
        }

        bool hit = AttackCurrentMonster(damage, isCrit ? DamageType.TapCrit : DamageType.Tap);
        if (hit && Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.HandOfMidas))
        {
            // Hand of Midas: the tap drops a share of the monster's gold (base or current, as the server says), by the
            // skill's amount and the multiplier of the monster's class
            MonsterModel monsterModel = Singleton<MonsterModel>.instance;
            double gold = ServerVarsModel.midasUseBaseGold ? monsterModel.GetMonsterBaseGold() : monsterModel.GetMonsterCurrentGold();
            MonsterClass monsterClass = monsterModel.GetCurrentMonsterClass();
            double multiplier = monsterClass == MonsterClass.Chesterson ? ServerVarsModel.midasMultiplierChesterson
                                : monsterClass == MonsterClass.Boss ? ServerVarsModel.midasMultiplierBoss : ServerVarsModel.midasMultiplierNormal;
            CoinsQueue.DropInGame(gold * Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(ActiveSkillID.HandOfMidas) * multiplier * ServerVarsModel.midasSkillCoinMult);
        }
        return hit;
    }

    /// <summary>
    /// A swipe with Power of Swipe on attacks like a tap at the swiped position.
    /// </summary>
    public void SwipeAttack(Vector3 iPosition)
    {
        if (TapAttack())
        {
            Singleton<TouchController>.instance.SwipeAttacked(iPosition);
        }
    }

    private bool AttackCurrentMonster(double iDamage, DamageType iDamageType)
    {
        StageLogic stageLogic = Singleton<StageLogicController>.instance.currentStageLogic;
        if (stageLogic == null)
        {
            return false;
        }

        return stageLogic.AttackMonster(iDamage, iDamageType);
    }

    /// <summary>
    /// Plays the prestige animation, then calls iOnFinished.
    /// </summary>
    public void Prestige(Action iOnFinished)
    {
        prestigeFinishedAction = iOnFinished;
        SetCanAttack(false);
        stateHandler.TutorialClear();
        stateHandler.DoState(PlayerAnimationStateHandler.States.Prestige, true);
    }

    /// <summary>
    /// Clan members join the fight: iAttackCount attacks spread over iDuration seconds.
    /// </summary>
    public void ShowClanPlayer(int iAttackCount, float iDuration)
    {
        StartCoroutine(ClanPlayerAttacks(iAttackCount, iDuration));
    }

    private IEnumerator ClanPlayerAttacks(int iAttackCount, float iDuration)
    {
        WaitForSeconds wait = new WaitForSeconds(iDuration / Mathf.Max(1, iAttackCount));
        for (int i = 0; i < iAttackCount; i++)
        {
            yield return wait;
            double damage = Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit() * Singleton<BonusModel>.instance.GetBonus(BonusType.ClanQTEDamage);
            AttackCurrentMonster(damage, DamageType.Tap);
        }
    }

    private void SkillStatusChangedHandler(ActiveSkillID iSkillID, SkillStatus iStatus)
    {
        if (iSkillID == ActiveSkillID.BurstDamage && iStatus == SkillStatus.Active)
        {
            stateHandler.DoState(PlayerAnimationStateHandler.States.HeavenlyStrike, true);
        }
        else if (iSkillID == ActiveSkillID.ShadowClone)
        {
            if (iStatus == SkillStatus.Active && !stateHandler.ShadowCloneEnabled)
            {
                stateHandler.DoState(PlayerAnimationStateHandler.States.StartShadowClone, true);
            }
            else if (iStatus != SkillStatus.Active && stateHandler.ShadowCloneEnabled)
            {
                stateHandler.DoState(PlayerAnimationStateHandler.States.EndShadowClone, true);
            }
        }
        else if (iSkillID == ActiveSkillID.HandOfMidas)
        {
            if (iStatus == SkillStatus.Active)
            {
                Singleton<MonsterController>.instance.PlayMidasPotEnter();
            }
            else
            {
                Singleton<MonsterController>.instance.PlayMidasPotExit();
            }
        }
    }

    // Hand of Midas's pot enters over each new monster while the skill is active, and shatters when its monster dies.
    private void MonsterSpawnHandler(MonsterInfo iMonster)
    {
        Singleton<MonsterController>.instance.PlayMidasPotEnter();
    }

    private void MonsterDeathMomentHandler(MonsterInfo iMonster)
    {
        Singleton<MonsterController>.instance.PlayMidasPotShatter();
    }

    private void StateCallbackHandler(string iCallbackAction)
    {
        switch (iCallbackAction)
        {
            case PlayerAnimationStateHandler.CallbackActions.HeavenlyStrikeAttack:
            case PlayerAnimationStateHandler.CallbackActions.HeavenlyStrikeAttackEnh:
                double damage = Singleton<PlayerModel>.instance.GetPlayerDamageWithAverageCrit()
                                * Singleton<ActiveSkillModel>.instance.GetCurrentSkillAmount(ActiveSkillID.BurstDamage)
                                * Singleton<BonusModel>.instance.GetBonus(BonusType.SkillDamage);
                AttackCurrentMonster(damage, DamageType.ActiveSkillHeavenlyStrike);
                break;
            case PlayerAnimationStateHandler.CallbackActions.ShadowCloneBegin:
                isShadowCloneAttacking = true;
                shadowCloneCooldown = 0f;
                break;
            case PlayerAnimationStateHandler.CallbackActions.ShadowCloneEnd:
                isShadowCloneAttacking = false;
                break;
            case PlayerAnimationStateHandler.CallbackActions.Prestige:
                SetCanAttack(true);
                if (prestigeFinishedAction != null)
                {
                    Action onFinished = prestigeFinishedAction;
                    prestigeFinishedAction = null;
                    onFinished();
                }
                break;
        }
    }
}
