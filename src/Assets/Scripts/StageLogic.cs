/*
 * Base stage flow. It spawns normal, special and boss monsters, applies damage, rewards kills with
 * gold, splash overkill and achievements, and moves between stages and background themes. Stage,
 * kill count, auto-advance and boss flags are stored on StageLogicController through the wrapper
 * properties, so every StageLogic instance reads and writes the same progress. A kill runs
 * OnMonsterDeath, whose death-animation callback either advances the stage after a boss or spawns
 * the next monster or boss. SetStage resets progress and spawns, going through ChangeTheme first
 * when the background theme changes.
 */
using UnityEngine;
using System;

public class StageLogic
{
	public StageType stageType;
	/// <summary>
	/// Stays None until the first SetStage on this instance. None means no background is loaded
	/// yet, so SetStage loads one directly without the theme animation.
	/// </summary>
	private BackgroundType currentBackgroundType = BackgroundType.None;
	/// <summary>
	/// True from a kill until the death animation callback runs; SpawnMonster clears it.
	/// </summary>
	public bool isPlayingDeathAnimation { get; private set; }

	// splash damage
	public double splashDamage = 0;

	// helper vars
	public int currentStage
	{
		get{ return (int)StageLogicController.instance.currentStage; }
		set{ StageLogicController.instance.currentStage = value; }
	}
	public int enemyKillCount
	{
		get{ return StageLogicController.instance.enemyKillCount; }
		set{ StageLogicController.instance.enemyKillCount = value; }
	}
	public bool autoAdvance
	{
		get{ return StageLogicController.instance.autoAdvance; }
		set{ StageLogicController.instance.autoAdvance = value; }
	}
	public bool isBossBattle
	{
		get{ return StageLogicController.instance.isBossBattle; }
		set{ StageLogicController.instance.isBossBattle = value; }
	}
	public bool bossDefeated
	{
		get{ return StageLogicController.instance.bossDefeated; }
		set{ StageLogicController.instance.bossDefeated = value; }
	}

	/// <summary>
	/// While a tournament is active, this hands over to Tournament logic without setting up a
	/// stage. Otherwise it re-enters the current stage with resetProgress false, keeping the kill
	/// count and boss flags.
	/// </summary>
	public virtual void Activate()
	{
		if (TournamentModel.instance.tournamentStatus == TournamentStatus.Active) {
			StageLogicController.instance.SetStageLogic (StageType.Tournament);
			return;
		} else {
			SetStage (currentStage, false);
		}
	}

	/// <summary>
	/// Overrides call this to clear the wave display, boss button and boss timer when switching
	/// logic.
	/// </summary>
	public virtual void Deactivate()
	{
		WaveDisplay.instance.DisableDisplay();
		BossButtonScript.instance.HideButton ();
		BossTimerScript.instance.StopTimer ();
	}

	public virtual void SpawnMonster(bool canBeSpecial = true)
	{
		isPlayingDeathAnimation = false;
		MonsterClass monsterClass = MonsterClass.Normal;
		if (canBeSpecial)
		{
			// spawn Chesterson
			float chestersonChance = BonusModel.instance.GetChestersonChance();
			// Random.value lies in 0 to 1, so a chance of 0.05 gives a Chesterson about one spawn
			// in twenty.
			if (UnityEngine.Random.value < chestersonChance)
				monsterClass = MonsterClass.Chesterson;

			// spawn mana monster
			if (SkillTreeModel.instance.GetTalentLevel(TalentID.ManaMonster) > 0)
			{
				// The mana roll comes second, so when both rolls succeed the monster becomes a
				// mana monster rather than a Chesterson.
				if (UnityEngine.Random.value <= ServerVarsModel.manaMonsterChance)
					monsterClass = MonsterClass.ManaMonster;
			}
		}
		isBossBattle = false;
		MonsterController.instance.SpawnMonster (currentStage, monsterClass);

		// There are three UI states. After the boss is beaten, both the wave display and the
		// button are hidden. Once enough kills are made, the engage button is shown. Otherwise the
		// wave counter is shown.
		if (bossDefeated) {
			WaveDisplay.instance.DisableDisplay ();
			BossButtonScript.instance.HideButton ();
		} else {
			if (CanSpawnBoss ()) {
				WaveDisplay.instance.DisableDisplay ();
				BossButtonScript.instance.ShowEngageButton ();
			} else {
				WaveDisplay.instance.EnableDisplay ();
				BossButtonScript.instance.HideButton ();
			}
		}
	}

	public virtual void SpawnBoss()
	{
		// can't spawn boss if don't have enough kill count
		if (enemyKillCount < GetEnemyCount ())
			return;

		// Nothing happens before this point unless the kill count has reached GetEnemyCount.
		isBossBattle = true;
		// Cleared so that kills after a forfeit do not respawn the boss automatically; only
		// SetStage with resetProgress sets it true again.
		autoAdvance = false;
		MonsterController.instance.SpawnBoss (currentStage);

		// With a BossTimer bonus of 5, the boss must be beaten within 35 seconds or ForfitBoss
		// runs.
		BossTimerScript.instance.StartTimer (30f + (float)BonusModel.instance.GetBonus(BonusType.BossTimer), () =>
		{
			ForfitBoss();
		});

		WaveDisplay.instance.DisableDisplay ();
		BossButtonScript.instance.ShowLeaveButton ();
		AudioController.instance.PlaySound(SoundEnum.BossSpawned);

		PetController.instance.BossStarted();
	}

	/// <summary>
	/// Returns to normal monsters without special spawns. Because autoAdvance stays false, the
	/// player must press the engage button, which SpawnMonster shows since the kill count is still
	/// enough.
	/// </summary>
	public virtual void ForfitBoss()
	{
		BossTimerScript.instance.StopTimer ();

		if (StageLogicController.instance.LeaveBossDelegate != null)
			StageLogicController.instance.LeaveBossDelegate(MonsterModel.instance.currentMonster);

		SpawnMonster(false);
	}

	public virtual bool AttackMonster(double damage, DamageType damageType)
	{
		// A monster already at zero HP takes no more hits, so OnMonsterDeath runs only once per
		// kill.
		if (MonsterModel.instance.GetMonsterCurrentHP() <= 0)
			return false;

        // make sure we don't attack a monster that is currently playing kill animation
        if(damageType != DamageType.Doom && damageType != DamageType.ActiveSkillHeavenlyStrike)
        {
            // Wall-clock seconds since the current monster spawned. With a killAnimationTime of
            // 0.5, a hit 0.3 seconds after a spawn is rejected. Math.Abs makes a spawn time
            // slightly in the future reject hits as well.
            double difference = (System.DateTime.Now - MonsterModel.instance.GetCurrentMonsterSpawnTime()).TotalSeconds;
            if (Math.Abs(difference) < ServerVarsModel.killAnimationTime)
                return false;
        }

		MonsterModel.instance.DealDamage(damage, damageType);

		// Only these damage types play the hit animation; for example, pet and other damage types
		// do not.
		if (damageType == DamageType.ActiveSkillHeavenlyStrike || damageType == DamageType.Doom || damageType == DamageType.Tap || damageType == DamageType.TapCrit || damageType == DamageType.ActiveSkillFireGolem || damageType == DamageType.ActiveSkillMegaCoin || damageType == DamageType.ActiveSkillShadowClone)
			MonsterController.instance.StartDamagedAnimation();

		// Splash damage builds up only outside boss battles.
		if (!isBossBattle)
			AddSplashDamage(damage);

		if (MonsterModel.instance.GetMonsterCurrentHP() <= 0)
			OnMonsterDeath ();

		// Counted only for accepted pet hits, including the killing one.
		if (damageType == DamageType.Pet)
			AchievementModel.instance.AddToDailyAchievement( DailyAchievementType.PetLightning, 1 );

		return true;
	}

	/// <summary>
	/// Doom deals a multiple of the remaining HP: 200 HP with a multiplier of 1.5 gives 300 damage.
	/// Doom also skips the spawn-time check in AttackMonster.
	/// </summary>
	public virtual void AttackMonsterWithDoom()
	{
		double damage = MonsterModel.instance.GetMonsterCurrentHP()*ServerVarsModel.doomMultiplier;
		AttackMonster (damage, DamageType.Doom);
	}

	/// <summary>
	/// Rewards and flags are applied right away; the next spawn waits for the death animation
	/// callback. Kill progress adds the monster count and is capped: with 10 needed, 9 done and a
	/// family of 3, the count becomes 10, not 12.
	/// </summary>
	protected virtual void OnMonsterDeath()
	{
        // play sound
		AudioController.instance.PlaySound(SoundEnum.MonsterDeath);

		// get monster count( is boss or not )
		int monsterCount = MonsterModel.instance.GetMonsterCount ();

		// update progress
		enemyKillCount += monsterCount;

		// make sure there are no overflow
		if (enemyKillCount > GetEnemyCount()) { enemyKillCount = GetEnemyCount(); }

		// if it is boss battle, then the boss has been defeated
		if (isBossBattle)
		{
			bossDefeated = true;
			BossTimerScript.instance.StopTimer ();

			PetController.instance.EndBossQTE();
		}

		// drop gold
		// max of 3 per monster + 10x bonus
		int goldDrop = 1;
		float gold10XChance = BonusModel.instance.Get10xGoldChance();

		if (UnityEngine.Random.value < gold10XChance)
		{
			// On the 10x roll, the total gold is current gold × 10 × monsterCount, passed with 10
			// × monsterCount as goldDrop.
			goldDrop = 10 * monsterCount;
			CoinsQueue.DropInGame(MonsterModel.instance.GetMonsterCurrentGold()*10*monsterCount, goldDrop);

			string displayStr = LocalizationModel.GetLocalizedString("GOLD") + "x10";

			// change font if necessary
			GHtk2dFont font = GHtk2dFont.TitanOrange;
			// These languages use a different font for the 10x text.
			if (LocalizationModel.currentLanguage == Language.ChineseSimp || LocalizationModel.currentLanguage == Language.ChineseTrad || 
				LocalizationModel.currentLanguage == Language.Japanese || LocalizationModel.currentLanguage == Language.Korean || 
				LocalizationModel.currentLanguage == Language.Russian)
			{
				font = GHtk2dFont.Gold10XAsian;
			}
			FadingTextQueue.ShowText(displayStr, new Vector3(0f, 1, -29.1f), font, 1.7f);
		}
		else
		{
			// Random.Range with ints excludes the upper bound, so each monster gives 3 or 4. A
			// family of 2 gives 6 or 8, and a Chesterson is raised to at least 10.
			goldDrop = UnityEngine.Random.Range(3,5) * monsterCount;
			if(MonsterModel.instance.GetCurrentMonsterClass() == MonsterClass.Chesterson && goldDrop < 10)
				goldDrop = 10;
			
			CoinsQueue.DropInGame (MonsterModel.instance.GetMonsterCurrentGold() * monsterCount, goldDrop);

			if (monsterCount > 1)
				FadingTextQueue.ShowFamilyCountText(monsterCount);
		}

		if (MonsterModel.instance.currentMonster.monsterType == MonsterType.ManaMonster) {
			HUD.instance.SpawnManaStrips (Vector3.up * 105, (float)MonsterModel.instance.GetMonsterMana ());
		}
		
		// MonsterDeathMomentDelegate fires at the moment of the kill, and MonsterDeathDelegate
		// fires after the animation finishes.
		isPlayingDeathAnimation = true;
		if (StageLogicController.instance.MonsterDeathMomentDelegate != null)
		{
			StageLogicController.instance.MonsterDeathMomentDelegate(MonsterModel.instance.currentMonster);
		}
		MonsterController.instance.PlayDeathAnimation( delegate 
		{
			isPlayingDeathAnimation = false;
			if (StageLogicController.instance.MonsterDeathDelegate != null)
			{
				StageLogicController.instance.MonsterDeathDelegate(MonsterModel.instance.currentMonster);
			}
			// After a boss, the stage advances after 0.5 seconds if equipment or a skill point
			// drops, otherwise at once.
			if (bossDefeated)
			{
				BossButtonScript.instance.HideButton();
				float advanceDelay = 0f;

				// check equipment drop
				if (EquipmentModel.instance.GetUncollectedEquipments() > 0)
				{
					EquipmentDropScript.DropEquipment(true);
					advanceDelay = 0.5f;
				}

                // check skill point drop
                if (PlayerModel.instance.GetUncollectedSkillPoints() > 0)
				{
					SkillPointDroppedItem.DropItem(true);
					advanceDelay = 0.5f;
				}

				GHTool.ScheduleCallback (() => {  AdvanceStage(); }, advanceDelay);
			}
			else // not boss
			{
				// Leftover splash damage kills whole extra monsters. With 2500 splash against 1000
				// HP, the ratio is 2.5, which gives 2 kills and leaves 500. Above
				// maxSplashSkillCount, the kills are capped and all splash damage is reset to
				// zero.
				if (splashDamage > 0)
				{
					// Any positive splash below 1 is raised to 1 before dividing.
					if (splashDamage < 1)
						splashDamage = 1;

					double enoughToKill = 0;
					double newMonsterHp = MonsterModel.instance.GetMonsterTotalHP();

					if (newMonsterHp > 0)
					{
						enoughToKill = splashDamage / newMonsterHp;

						if (enoughToKill > ServerVarsModel.maxSplashSkillCount)
						{
							enoughToKill = ServerVarsModel.maxSplashSkillCount;
							ResetSplashDamage();
						}
						else
						{
							enoughToKill = (int)enoughToKill;
							splashDamage -= (enoughToKill * newMonsterHp);
						}

						if (enoughToKill > 0)
							ApllySplashDamageOverKill((int)enoughToKill);
					}
				}

				// With enough kills and auto-advance on, the boss spawns straight away; otherwise
				// a normal monster spawns that may be special.
				if (CanSpawnBoss() && autoAdvance)
					SpawnBoss ();
				else
					SpawnMonster (true);
			}
		});

		// events
		if (MonsterModel.instance.GetCurrentMonsterClass() == MonsterClass.Boss)
		{
			// Only one of these branches runs, chosen by the current monster class; other classes
			// add no achievement progress.
			AchievementModel.instance.AddProgress(AchievementType.BossKill, 1);
			AchievementModel.instance.AddToDailyAchievement( DailyAchievementType.KillTitanBoss, 1 );
		}
		else if ( MonsterModel.instance.GetCurrentMonsterClass() == MonsterClass.Normal )
		{
			AchievementModel.instance.AddProgress(AchievementType.MonsterKill, 1);
			AchievementModel.instance.AddToDailyAchievement( DailyAchievementType.KillTitan, 1 );
		}
		else if (MonsterModel.instance.GetCurrentMonsterClass() == MonsterClass.Chesterson)
		{
			AchievementModel.instance.AddProgress(AchievementType.Chesterson, 1);
			AchievementModel.instance.AddToDailyAchievement( DailyAchievementType.KillChesterson, 1 );
		}
		else if (MonsterModel.instance.GetCurrentMonsterClass() == MonsterClass.ManaMonster)
		{
			AchievementModel.instance.AddProgress(AchievementType.Manny, 1);
		}
	}
	
	/// <summary>
	/// Credits extra kills from splash damage. The gold is the inactive monster's gold drop per
	/// kill, with 3 drops per kill. The text counts the killed monster too, so 2 extra kills show
	/// 3. Unlike OnMonsterDeath, the kill count is not capped here.
	/// </summary>
	public void ApllySplashDamageOverKill(int _killCount)
	{
		CoinsQueue.DropInGame(MonsterModel.instance.GetInactiveMonsterGoldDrop() * _killCount, 3 * _killCount);
		FadingTextQueue.ShowMultiMonsterText(_killCount + 1);
		enemyKillCount += _killCount;
	}

	public virtual void AdvanceStage()
	{
		int nextStage = GetNextStage ();
		SetStage (nextStage);
	}

	/// <summary>
	/// At maxStage, the next stage is the same stage, so AdvanceStage re-enters it with its
	/// progress reset.
	/// </summary>
	public virtual int GetNextStage()
	{
		int nextStage = currentStage + 1;
		if (nextStage > ServerVarsModel.maxStage)
			nextStage = ServerVarsModel.maxStage;

		return nextStage;
	}

	/// <summary>
	/// When a background is loaded and the new level's theme differs, all setup waits for the theme
	/// animation to finish. Until then, currentStage still holds the old stage. Setting
	/// resetProgress to false keeps the kill count, auto-advance and boss flags.
	/// </summary>
	public virtual void SetStage(int stageNum, bool resetProgress = true)
	{
		// check background
		BackgroundType newBackgroundType = BackgroundModel.instance.GetBackgroundThemeByLevel (stageNum, CharacterType.SwordMaster);

		if (currentBackgroundType != BackgroundType.None && currentBackgroundType != newBackgroundType)
		{
			ChangeTheme(newBackgroundType, () =>
			{
				currentStage = stageNum;
				currentBackgroundType = newBackgroundType;

				if (resetProgress)
				{
					enemyKillCount = 0;
					autoAdvance = true;
					bossDefeated = false;
				}

				SpawnMonster();
				BackgroundController.instance.LoadCreateBackgroundByStageLevel(currentStage, CharacterType.SwordMaster);
				AchievementModel.instance.SetProgress(AchievementType.ReachStage, currentStage);

				// check equipment drop
				if (EquipmentModel.instance.GetUncollectedEquipments() > 0)
				{
					EquipmentDropScript.DropEquipment(false);
				}

				// check skill points
				if (PlayerModel.instance.GetUncollectedSkillPoints() > 0)
				{
					SkillPointDroppedItem.DropItem(false);
				}

				if (StageLogicController.instance.StageChangedDelegate != null)
				{
					StageLogicController.instance.StageChangedDelegate(StageLogicController.instance.currentStageType);
				}

				Resources.UnloadUnusedAssets();
			});
		}
		else
		{
            // Only the first SetStage on an instance loads a background here; a later call with
            // the same theme keeps the current background.
            if (currentBackgroundType == BackgroundType.None)
				BackgroundController.instance.LoadAndCreateBackground(newBackgroundType);
			
            
			currentStage = stageNum;
			currentBackgroundType = newBackgroundType;

			if (resetProgress)
			{
				enemyKillCount = 0;
				autoAdvance = true;
				bossDefeated = false;
			}

			SpawnMonster();
			AchievementModel.instance.SetProgress(AchievementType.ReachStage, currentStage);

			// check equipment drop
			if (EquipmentModel.instance.GetUncollectedEquipments() > 0)
			{
				EquipmentDropScript.DropEquipment(false);
			}

			// check skill points
			if (PlayerModel.instance.GetUncollectedSkillPoints() > 0)
			{
				SkillPointDroppedItem.DropItem(false);
			}

			if (StageLogicController.instance.StageChangedDelegate != null)
			{
				StageLogicController.instance.StageChangedDelegate(StageLogicController.instance.currentStageType);
			}

		}
	}

	/// <summary>
	/// ThemeChangedDelegate fires before onComplete, both after the screen animation ends.
	/// </summary>
	public virtual void ChangeTheme(BackgroundType backgroundType, Action onComplete = null)
	{
		ScreenBlocker.PlayThemeChangeAnimation (backgroundType, () =>
		{
			if (StageLogicController.instance.ThemeChangedDelegate != null)
			{
				StageLogicController.instance.ThemeChangedDelegate(StageLogicController.instance.currentStageType);
			}
			if (onComplete != null)
				onComplete();
		});
	}

	// stage related calculation functions
	public virtual int GetEnemyCount()
	{
		return GetEnemyCount (currentStage);
	}

	public virtual int GetEnemyCount(int stageNum)
	{
		// Integer division raises the count every 1000 stages. With a base of 10 and an increment
		// of 1, stage 2500 needs 12 kills, capped at maxMonsterCount.
		int enemyCount = ServerVarsModel.monsterCountBase + (stageNum/1000) * ServerVarsModel.monsterCountInc;
		if (enemyCount > ServerVarsModel.maxMonsterCount)
			enemyCount = ServerVarsModel.maxMonsterCount;

		// The bonus is truncated to an int and subtracted; the result never drops below 1. For
		// example, 12 minus a bonus of 3.7 gives 9.
		int finalCount = enemyCount - (int)BonusModel.instance.GetBonus(BonusType.MonsterCountPerStage);
		if (finalCount < 1)
			finalCount = 1;

		return finalCount;
	}
	
	/// <summary>
	/// Sets the count without capping it and refreshes the wave display and boss button to match.
	/// </summary>
	public virtual void SetKillCount(int count)
	{
		enemyKillCount = count;
		if (CanSpawnBoss ())
		{
			WaveDisplay.instance.DisableDisplay ();
			BossButtonScript.instance.ShowEngageButton ();
		}
		else
		{
			WaveDisplay.instance.EnableDisplay ();
			BossButtonScript.instance.HideButton ();
		}
	}

	public virtual bool CanSpawnBoss()
	{
		if (bossDefeated)
			return false;

		if (enemyKillCount < GetEnemyCount())
			return false;

		return true;
	}

	public virtual void AddSplashDamage(double originalDamage)
	{
		// Bonuses of 0.001 or less add nothing. With a bonus of 0.05, 1000 damage adds 50 splash.
		if (BonusModel.instance.GetBonus(BonusType.SplashDamage) > 0.001)
			splashDamage += originalDamage * BonusModel.instance.GetBonus(BonusType.SplashDamage);
	}
	
	public virtual void ResetSplashDamage()
	{
		splashDamage = 0;
	}
}
