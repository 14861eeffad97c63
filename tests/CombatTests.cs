using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// Jobs 2 (tap to attack, gold, waves, boss), 3 (hero level-up), 16 (offline gold) and 29 (anti-cheat).
public class CombatTests : IClassFixture<GameFixture>
{
    readonly GameFixture game;

    public CombatTests(GameFixture game)
    {
        this.game = game;
    }

    static StageLogicController Stage { get { return Singleton<StageLogicController>.instance; } }
    static PlayerModel Player { get { return Singleton<PlayerModel>.instance; } }
    static MonsterModel Monster { get { return Singleton<MonsterModel>.instance; } }

    // A fresh wave on the current main stage, out of any boss fight.
    static void FreshWave()
    {
        StageLogicController.CollectAll(false);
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
            GameFixture.TapScreen();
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

        // (helpers hired by other tests may strike too)
        List<double> tapDamage = new List<double>();
        Action<double, DamageType> damageDealt = (damage, type) => { if (type == DamageType.Tap || type == DamageType.TapCrit) tapDamage.Add(type == DamageType.Tap ? damage : Player.currentDamage); };
        Stage.DamageDealtToMonsterDelegate += damageDealt;
        for (int i = 0; i < 300 && tapDamage.Count == 0; i++)
        {
            GameFixture.TapScreen();
            Thread.Sleep(2);
        }
        Stage.DamageDealtToMonsterDelegate -= damageDealt;
        Assert.Equal(new[] { Player.currentDamage }, tapDamage);

        TapToDeath();
        Assert.True(Stage.enemyKillCount >= 1);
        Assert.True(GameFixture.FramesUntil(() => Singleton<WaveDisplay>.instance.waveText.text == Stage.enemyKillCount + "/" + Stage.GetMonsterCount(), 60));

        // a coin on the ground is collected with a tap on it (with any coin lying under the finger), the others after a while
        Engine.Frames(60);
        Dictionary<CoinDroppedItem, double> onGround = UnityEngine.Object.FindObjectsOfType(typeof(CoinDroppedItem)).Cast<CoinDroppedItem>().Where(c => c.IsOnGround()).ToDictionary(c => c, c => c.value);
        CoinDroppedItem coin = onGround.Keys.First();
        Engine.Tap(Camera.main.WorldToScreenPoint(coin.transform.position));
        Engine.Frames(2);
        Assert.False(coin.IsOnGround());
        double collected = onGround.Where(c => !c.Key.IsOnGround()).Sum(c => c.Value);
        Engine.Frames(30, 0.1f);
        Assert.Equal(gold + collected, Player.gold, 6);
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
        for (int i = 0; i < 200000; i++)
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
        Assert.InRange(crits, 200000 * Player.critChance / 2, 200000 * Player.critChance * 2);

        // the hero's attack on a tap: a critical one plays its own animation and counts as critical
        AchievementInfo critCount = Singleton<AchievementModel>.instance.GetAchievmentInfo(AchievementType.CriticalCount);
        double critsBefore = critCount.progress;
        for (int i = 0; i < 10000; i++)
        {
            Singleton<PlayerController>.instance.TapAttack();
        }
        Assert.InRange(critCount.progress - critsBefore, 1, 10000 * Player.critChance * 3);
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
        Assert.Equal(Singleton<BossTimerScript>.instance.timer.ToString("0.0"), Singleton<BossTimerScript>.instance.timerText.text);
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
            Assert.StartsWith(GHTool.ShowDoubleInShortString(Player.currentDamage) + " ", Singleton<PlayerTabScript>.instance.playerTabHeader.text);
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

    // Time away: the application is paused for iMilliseconds of real time, as the clock counts it, then resumes.
    static void Away(int iMilliseconds)
    {
        Engine.Pause(true);
        Thread.Sleep(iMilliseconds);
        Engine.Pause(false);
        Engine.Frames(2);
    }

    [Fact]
    public void GoldEarnedAwayIsCollectedOnReturn()
    {
        FreshWave();
        HelperModel helpers = Singleton<HelperModel>.instance;
        HelperID helper = helpers.GetHelperIDFromUnlockOrder(1);
        Player.AddGold(helpers.GetHelperInfo(helper).GetUpgradeCost(50));
        Assert.True(helpers.UpgradeHelper(helper, 50));
        Engine.Frames(2);
        InactiveGameplayModel inactive = Singleton<InactiveGameplayModel>.instance;
        UILocationInfo button = Singleton<HUD>.instance.inactiveGoldButton.GetComponent<UILocationInfo>();
        inactive.CollectInactiveGold();
        Engine.Frames(20, 0.2f);
        Assert.False(button.isIn);
        StageLogicController.CollectAll(false);
        double gold = Player.gold;

        Away(1000);
        double inactiveGold = inactive.inactiveGold;
        Assert.True(inactiveGold > 0);
        Assert.True(button.isIn);
        Assert.Equal(gold, Player.gold);

        Singleton<HUD>.instance.inactiveGoldButton.SimulateClick();
        Assert.Equal(0, inactive.inactiveGold);
        Assert.False(button.isIn);
        Engine.Frames(20, 0.2f);
        // (five gold or less flies as that many whole coins)
        Assert.Equal(gold + (inactiveGold > 5 ? inactiveGold : Math.Round(inactiveGold)), Player.gold, 6);

        // what is earned away is capped in time and in monsters
        Dictionary<string, object> capped = inactive.CalculateStageAdvance(ServerVarsModel.offlineCapInSeconds);
        Assert.Equal((double)capped["goldAccumulated"], (double)inactive.CalculateStageAdvance(ServerVarsModel.offlineCapInSeconds * 10)["goldAccumulated"]);
        Assert.True((int)capped["monstersKilled"] <= ServerVarsModel.inactiveGoldMonsterCap);

        // from the host (its next start), a paused game plays no frames: the stage, the kills and the gold stand still
        // while the frames' time passes
        string shown = GameFixture.PlayFromHost("frames 180\npause\nframes 180\nresume\nquit\n");
        string[] status = shown.Split('\n').Where(l => l.StartsWith("status: ")).ToArray();
        Assert.StartsWith("status: stage ", status[2]);
        Assert.Equal(status[2], status[3]);
    }

    [Fact]
    public void AClockTurnedBackEarnsNoGoldAwayUntilItHasCaughtUp()
    {
        InactiveGameplayModel inactive = Singleton<InactiveGameplayModel>.instance;
        CheaterGoldButtonScript cheaterButton = Singleton<HUD>.instance.cheaterGoldButton.GetComponent<CheaterGoldButtonScript>();
        double inactiveGold = inactive.inactiveGold;

        // the save was made with the clock two seconds ahead of now
        SaveDict<ISavableGlobal> save = new SaveDict<ISavableGlobal>();
        Singleton<GHTime>.instance.SaveToSaveDict(save);
        save["maxDateTime"] = DateTime.UtcNow.AddSeconds(2);
        Singleton<GHTime>.instance.LoadFromSaveDict(save);

        Away(200);
        Assert.True(GHTime.GetPenaltyTime() > TimeSpan.Zero);
        Assert.Equal(inactiveGold, inactive.inactiveGold);
        Assert.True(cheaterButton.isShowing);
        Assert.True(cheaterButton.gameObject.activeSelf);
        Assert.Matches("^00:00:0[0-2]$", cheaterButton.timerText.text);

        // the button tells why
        Singleton<HUD>.instance.cheaterGoldButton.SimulateClick();
        AlertPanelScript panel = (AlertPanelScript)UnityEngine.Object.FindObjectOfType(typeof(AlertPanelScript));
        Assert.Equal(LocalizationModel.GetLocalizedString("CHEATER_INACTIVE_GOLD"), panel.description.text);
        panel.smallCloseButton.SimulateClick();
        Engine.Frames(2);
        Assert.Null((AlertPanelScript)UnityEngine.Object.FindObjectOfType(typeof(AlertPanelScript)));

        Thread.Sleep((int)GHTime.GetPenaltyTime().TotalMilliseconds + 50);
        Engine.Frames(30);
        Assert.Equal(TimeSpan.Zero, GHTime.GetPenaltyTime());
        Assert.False(cheaterButton.isShowing);
        Assert.False(cheaterButton.gameObject.activeSelf);
    }

    [Fact]
    public void TapsPastTheLimitsDoNotAttack()
    {
        FreshWave();
        HeroDealing(1);
        Thread.Sleep(350);
        int taps = 0, hits = 0;
        Action counter = () => taps++;
        Action<double, DamageType> hitCounter = (damage, type) => { if (type == DamageType.Tap || type == DamageType.TapCrit) hits++; };
        Singleton<PlayerController>.instance.PlayerTapDelegate += counter;
        Stage.DamageDealtToMonsterDelegate += hitCounter;
        float maxTapCount = ServerVarsModel.antiCheatMaxTapCount;
        try
        {
            // no more than tapsPerSecondLimit taps a second get through
            for (int i = 0; i < 100; i++)
            {
                Engine.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
                Engine.Frames(2, 0.005f);
            }
            Assert.InRange(taps, ServerVarsModel.tapsPerSecondLimit, 2 * ServerVarsModel.tapsPerSecondLimit);

            // past the most taps allowed in the anti-cheat period, a tap does nothing
            ServerVarsModel.antiCheatMaxTapCount = 0;
            FreshWave();
            Thread.Sleep(350);
            taps = hits = 0;
            GameFixture.TapScreen();
            Assert.Equal(0, taps);
            Assert.Equal(0, hits);

            // the count starts again when the period is over
            // (hired helpers strike on their own: one may fell the monster just before the tap lands, then try again)
            for (int i = 0; i < 3 && hits == 0; i++)
            {
                SaveDict<ISavableGlobal> save = new SaveDict<ISavableGlobal>();
                save["antiCheatRefreshTime"] = GHTime.currentTimeUTC.AddMinutes(-1);
                save["totalPlayerTaps"] = 1000;
                Singleton<AntiCheatModelScript>.instance.LoadFromSaveDict(save);
                Engine.Frames(61, 1f);
                Engine.Frames(2);
                FreshWave();
                Thread.Sleep(350);
                taps = hits = 0;
                GameFixture.TapScreen();
            }
            Assert.Equal(1, taps);
            Assert.Equal(1, hits);
        }
        finally
        {
            ServerVarsModel.antiCheatMaxTapCount = maxTapCount;
            Singleton<PlayerController>.instance.PlayerTapDelegate -= counter;
            Stage.DamageDealtToMonsterDelegate -= hitCounter;
        }
    }

    // A background's animation shakes its object around where it stands and moves another target on from that target's place.
    [Fact]
    public void BackgroundAnimationMovesEachTargetFromItsOwnPlace()
    {
        GameObject holder = new GameObject("backgroundAnimation");
        holder.SetActive(false);
        holder.transform.position = new Vector3(5f, 5f, 0f);
        GameObject other = new GameObject("cloud");
        other.transform.position = new Vector3(-5f, 0f, 0f);
        GHAnimScript animation = holder.AddComponent<GHAnimScript>();
        // as the scene holds them: every operation's parts are there, the ones of other types unused
        Func<float, GHAnimation.GHTranslation, GHAnimation.GHAnimationOperation> translation = (time, op) => new GHAnimation.GHAnimationOperation
        {
            animationType = GHAnimation.GHAnimationType.Translation, animationTime = time, translationOp = op,
            scaleOp = new GHAnimation.GHScale(), colorOp = new GHAnimation.GHColor(), rotateOp = new GHAnimation.GHRotate()
        };
        animation.animationOperations = new[]
        {
            translation(0.1f, new GHAnimation.GHTranslation { randomShake = true, translateDist_X = 0.1f, translateDist_Y = 0.1f }),
            translation(0.5f, new GHAnimation.GHTranslation { targetGO = other, translateDist_X = 1f, translateTime = 0.1f }),
        };
        holder.SetActive(true);
        Assert.True((new Vector3(5f, 5f, 0f) - holder.transform.position).magnitude <= 0.15f);
        Engine.Frames(30);
        Assert.True((new Vector3(-4f, 0f, 0f) - other.transform.position).magnitude < 0.01f);
        UnityEngine.Object.Destroy(holder);
        UnityEngine.Object.Destroy(other);
    }
}
