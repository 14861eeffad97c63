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
        Tap();
        Assert.True(Monster.GetMonsterCurrentHP() < hp);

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
}
