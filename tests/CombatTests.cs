using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 2 (tap to attack, gold, waves, boss), 3 (hero level-up), 16 (offline gold) and 29 (anti-cheat).
[Collection("game")]
public class CombatTests
{
    readonly GameFixture game;

    public CombatTests(GameFixture game)
    {
        this.game = game;
    }

    static StageLogicController Stage { get { return Singleton<StageLogicController>.instance; } }
    static PlayerModel Player { get { return Singleton<PlayerModel>.instance; } }
    static MonsterModel Monster { get { return Singleton<MonsterModel>.instance; } }

    // One finger tap in the middle of the screen: Began on the first frame, Ended on the second.
    static void Tap()
    {
        Engine.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Engine.Frames(2);
    }

    // A fresh wave on the current main stage, out of any boss fight.
    static void FreshWave()
    {
        if (Stage.isBossBattle)
        {
            Stage.currentStageLogic.ForfitBoss();
        }
        GameFixture.FramesUntil(() => !Stage.currentStageLogic.isPlayingDeathAnimation, 300);
        Stage.currentStageLogic.SetStage(Stage.currentStage);
    }

    // Levels the hero up with the game's own gold until a tap deals iDamage.
    static void HeroDealing(double iDamage)
    {
        while (Player.currentDamage < iDamage)
        {
            Player.AddGold(Player.GetUpgradeCost(10));
            Assert.True(Player.UpgradePlayer(10));
        }
    }

    // Taps the current monster to death (a new monster takes taps only after the kill animation time, real time),
    // then waits for its death animation.
    static void TapToDeath()
    {
        for (int i = 0; i < 3000 && Monster.GetMonsterCurrentHP() > 0; i++)
        {
            Tap();
            Thread.Sleep(2);
        }
        Assert.Equal(0, Monster.GetMonsterCurrentHP());
        Assert.True(GameFixture.FramesUntil(() => !Stage.currentStageLogic.isPlayingDeathAnimation, 300));
    }

    [Fact]
    public void TapsKillTheWaveDropGoldAndTheBossAdvancesTheStage()
    {
        FreshWave();
        HeroDealing(Monster.GetMonsterHP(Stage.currentStage, MonsterClass.Boss));
        int stage = Stage.currentStage;
        double gold = Player.gold;
        Thread.Sleep(350);

        double hp = Monster.GetMonsterCurrentHP();
        List<double> tapDamage = new List<double>();
        Action<double, DamageType> damageDealt = (damage, type) => { if (type == DamageType.Tap) tapDamage.Add(damage); };
        Stage.DamageDealtToMonsterDelegate += damageDealt;
        Tap();
        Stage.DamageDealtToMonsterDelegate -= damageDealt;
        Assert.Equal(new[] { Player.currentDamage }, tapDamage);
        Assert.Equal(Math.Max(0, hp - Player.currentDamage), Monster.GetMonsterCurrentHP());

        TapToDeath();
        Engine.Frames(10);
        Assert.Equal(1, Stage.enemyKillCount);
        Assert.Equal("1/" + Stage.GetMonsterCount(), Singleton<WaveDisplay>.instance.waveText.text);

        // the coins on the ground are collected after a while
        Engine.Frames(100, 0.2f);
        Assert.True(Player.gold > gold);
        Assert.Equal(GHTool.ShowDoubleInShortString(Math.Floor(Player.gold)), Singleton<HUD>.instance.coinText.text);

        while (Stage.enemyKillCount < Stage.GetMonsterCount())
        {
            TapToDeath();
        }

        // the full wave brings the boss on at once, against the clock
        Assert.True(Stage.isBossBattle);
        Assert.Equal(MonsterClass.Boss, Monster.GetCurrentMonsterClass());
        Assert.True(Singleton<BossTimerScript>.instance.gameObject.activeSelf);
        Assert.True(Singleton<BossTimerScript>.instance.timer > 0);

        TapToDeath();
        Assert.True(GameFixture.FramesUntil(() => Stage.currentStage == stage + 1, 300));
        Assert.Equal(0, Stage.enemyKillCount);
        Assert.False(Stage.isBossBattle);
        Assert.False(Singleton<BossTimerScript>.instance.gameObject.activeSelf);
    }

    [Fact]
    public void ATapIsSometimesCriticalAndHitsHarder()
    {
        int crits = 0;
        for (int i = 0; i < 5000; i++)
        {
            bool isCrit;
            double damage = Player.GetPlayerDamage(out isCrit);
            if (isCrit)
            {
                crits++;
                Assert.InRange(damage, Player.currentDamage * Player.critMinMult * 0.999, Player.currentDamage * Player.critMaxMult * 1.001);
            }
            else
            {
                Assert.Equal(Player.currentDamage, damage);
            }
        }
        Assert.True(Player.critMinMult > 1);
        Assert.InRange(crits, 5000 * Player.critChance / 2, 5000 * Player.critChance * 2);
    }

    [Fact]
    public void TheBossComesOnlyAfterAFullWaveAndIsForfeitedByTimeOrByLeaving()
    {
        FreshWave();
        int stage = Stage.currentStage;
        BossButtonScript bossButton = Singleton<BossButtonScript>.instance;

        bossButton.button.SimulateClick();
        Stage.currentStageLogic.SpawnBoss();
        Assert.False(Stage.isBossBattle);

        // a full wave (as a save brings it back): the button engages the boss
        Stage.currentStageLogic.SetKillCount(Stage.GetMonsterCount());
        Assert.True(bossButton.button.SimulateClick());
        Assert.True(Stage.isBossBattle);
        Assert.Equal(MonsterClass.Boss, Monster.GetCurrentMonsterClass());
        float duration = Singleton<BossTimerScript>.instance.duration;
        Assert.Equal(30 + Singleton<BonusModel>.instance.GetBonus(BonusType.BossTimer), duration, 3);

        // time runs out: the boss is forfeited, the stage stays, the wave stays full
        Engine.Frames((int)duration - 1, 1f);
        Assert.True(Stage.isBossBattle);
        Engine.Frames(3, 1f);
        Assert.False(Stage.isBossBattle);
        Assert.False(Singleton<BossTimerScript>.instance.gameObject.activeSelf);
        Assert.Equal(stage, (int)Stage.currentStage);
        Assert.Equal(MonsterClass.Normal, Monster.GetCurrentMonsterClass());
        Assert.True(Stage.currentStageLogic.CanSpawnBoss());

        // after a forfeit the next kill brings no boss on its own
        Thread.Sleep(350);
        TapToDeath();
        Assert.False(Stage.isBossBattle);

        // engaged again and left with the same button
        Assert.True(bossButton.button.SimulateClick());
        Assert.True(Stage.isBossBattle);
        Assert.True(bossButton.button.SimulateClick());
        Assert.False(Stage.isBossBattle);
        Assert.Equal(stage, (int)Stage.currentStage);
    }

    [Fact]
    public void TheHeroLevelsUpWithGoldAndNotWithout()
    {
        OptionsController options = Singleton<OptionsController>.instance;
        UpgradeAmount upgradeAmount = options.upgradeAmount;
        SwordMasterListItemScript hero = Singleton<PlayerTabScript>.instance.playerListItem;
        try
        {
            options.SetNumUpgrades(UpgradeAmount.Upgrade1);
            Player.SpendGold(Player.gold);
            int level = Player.level;
            double damage = Player.currentDamage;
            double cost = Player.GetUpgradeCost(1);

            Assert.Equal("grayButtonBig", hero.buttonSprite.GetCurrentSpriteDef().name);
            hero.buyButton.SimulateClick();
            Assert.Equal(level, Player.level);

            Player.AddGold(cost + 5);
            Assert.Equal("buttonBlueBig", hero.buttonSprite.GetCurrentSpriteDef().name);
            hero.buyButton.SimulateClick();
            Assert.Equal(level + 1, Player.level);
            Assert.Equal(5, Player.gold, 6);
            Assert.True(Player.currentDamage > damage);
            Assert.Contains(">" + (level + 1) + "<", hero.levelText.text);
            Assert.Equal("grayButtonBig", hero.buttonSprite.GetCurrentSpriteDef().name);

            // ten at a time: the gold for nine buys nothing, for ten it buys ten
            options.SetNumUpgrades(UpgradeAmount.Upgrade10);
            Player.SpendGold(Player.gold);
            Player.AddGold(Player.GetUpgradeCost(9));
            hero.buyButton.SimulateClick();
            Assert.Equal(level + 1, Player.level);
            Player.AddGold(Player.GetUpgradeCost(10) - Player.gold);
            hero.buyButton.SimulateClick();
            Assert.Equal(level + 11, Player.level);
            Assert.Equal(0, Player.gold, 6);

            // as many as the gold pays for
            options.SetNumUpgrades(UpgradeAmount.UpgradeMax);
            Player.AddGold(Player.GetUpgradeCost(3));
            hero.buyButton.SimulateClick();
            Assert.Equal(level + 14, Player.level);
        }
        finally
        {
            options.SetNumUpgrades(upgradeAmount);
        }
    }
}
