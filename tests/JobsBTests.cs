using System.Linq;
using UnityEngine;
using Xunit;

// Helpers (job 4), active skills (job 5), the skill tree (job 6) and perks (job 15), played through the game's
// own buttons and model methods in the shared running game.
public class JobsBTests : IClassFixture<GameFixture>
{
    readonly GameFixture game;

    public JobsBTests(GameFixture game)
    {
        this.game = game;
    }

    static PlayerModel player { get { return Singleton<PlayerModel>.instance; } }
    static HelperModel helpers { get { return Singleton<HelperModel>.instance; } }
    static ActiveSkillModel skills { get { return Singleton<ActiveSkillModel>.instance; } }

    static void HeroToLevel(int level)
    {
        if (player.level < level)
        {
            player.AddGold(player.GetUpgradeCost(level - player.level));
            Assert.True(player.UpgradePlayer(level - player.level));
        }
    }

    [Fact]
    public void HireHelperFromItsListItem()
    {
        HelperID id = helpers.GetHelperIDFromUnlockOrder(1);
        HelperInfo info = helpers.GetHelperInfo(id);
        HelperPanelListItem item = Singleton<HelperTabScript>.instance.GetHelperListItem(id);
        Assert.NotNull(item);
        int level = info.level;
        player.AddGold(info.upgradeCost * 10);
        double gold = player.gold;
        // (the cost now: a bonus won since the list item last showed it, e.g. from helpers' kills, may have changed it)
        double cost = info.GetUpgradeCost(info.upgradeLevel);
        Assert.True(item.buyButton.SimulateClick());
        Assert.Equal(level + 1, (int)info.level);
        Assert.Contains(">" + (level + 1) + "<", item.levelText.text);
        Assert.Equal(gold - cost, player.gold, 3);
        Engine.Frames(2);
        Assert.True(helpers.GetAllHelperDPS() > 0);
    }

    // Unlocks a skill with gold through its list item, as the player tab's buy button does.
    static ActiveSkillInfo UnlockSkill(ActiveSkillID id)
    {
        ActiveSkillInfo info = skills.GetSkillInfo(id);
        if (info.level == 0)
        {
            HeroToLevel(info.unlockLevel);
            player.AddGold(info.cost);
            double gold = player.gold, cost = info.cost;
            Assert.True(Object.FindObjectsOfType<ActiveSkillListItemScript>().First(i => i.id == id).buyButton.SimulateClick());
            Assert.Equal(1, info.level);
            Assert.Equal(gold - cost, player.gold, 3);
        }
        return info;
    }

    [Fact]
    public void CastSkillFromHudSpendsManaThenCoolsDown()
    {
        UnlockSkill(ActiveSkillID.HelperBoost);
        ActiveSkillInfo info = UnlockSkill(ActiveSkillID.BurstDamage);
        Assert.Equal(SkillStatus.Ready, info.status);
        player.RefillMana();
        float mana = player.currentMana;
        float manaCost = skills.GetCurrentManaCost(ActiveSkillID.BurstDamage);
        ActiveSkillButton button = Singleton<HUD>.instance.GetActiveSkillButton(ActiveSkillID.BurstDamage);
        Assert.True(button.button.SimulateClick());
        Assert.Equal(SkillStatus.Active, info.status);
        Assert.Equal(mana - manaCost, player.currentMana, 1);
        // No upgrade while the skill is active.
        player.AddGold(info.cost);
        Object.FindObjectsOfType<ActiveSkillListItemScript>().First(i => i.id == ActiveSkillID.BurstDamage).buyButton.SimulateClick();
        Assert.Equal(1, info.level);
        Assert.True(GameFixture.FramesUntil(() => info.status == SkillStatus.OnCooldown, 600));
        Assert.True(GameFixture.FramesUntil(() => info.status == SkillStatus.Ready, 600));

        // The list item opens the skill's details.
        Object.FindObjectsOfType<ActiveSkillListItemScript>().First(i => i.id == ActiveSkillID.BurstDamage).listItemButton.SimulateClick();
        ActiveSkillPanelScript panel = Object.FindObjectsOfType<ActiveSkillPanelScript>().Single();
        Assert.StartsWith(GHTool.ShowDoubleInShortString(manaCost, true) + " ", panel.manaCostText.text);
        panel.DestroyPanel();
        Engine.Frames(2);
    }

    // The gold that five taps on the monster bring in, once their coins are collected.
    static double GoldFromTaps()
    {
        double gold = player.gold;
        for (int i = 0; i < 5; i++)
        {
            GameFixture.TapScreen();
        }
        Engine.Frames(100, 0.2f);
        return player.gold - gold;
    }

    [Fact]
    public void HandOfMidasMakesTapsDropGold()
    {
        // (a second skill: each adds 35 to the mana pool, and Hand of Midas costs 50)
        UnlockSkill(ActiveSkillID.BurstDamage);
        UnlockSkill(ActiveSkillID.HandOfMidas);
        // on a stage whose monster outlasts the taps and whose gold gives a tap's share a coin (taps hit once its spawn is past)
        StageLogic stageLogic = Singleton<StageLogicController>.instance.currentStageLogic;
        int stage = Singleton<StageLogicController>.instance.currentStage;
        stageLogic.SetStage(25);
        System.Threading.Thread.Sleep(300);
        double without = GoldFromTaps();
        player.RefillMana();
        Assert.True(Singleton<HUD>.instance.GetActiveSkillButton(ActiveSkillID.HandOfMidas).button.SimulateClick());
        Assert.True(Singleton<MonsterController>.instance.currentMidasPot.gameObject.activeSelf);
        Assert.True(GoldFromTaps() > without);
        // the pot leaves when the skill ends
        Assert.True(GameFixture.FramesUntil(() => Singleton<MonsterController>.instance.currentMidasPot == null, 1200));
        stageLogic.SetStage(stage);
    }

    // The server's own record of the game's player (the stand-in keeps it private): a test's own set-up call.
    GameServer.Player ServerPlayer()
    {
        var players = (System.Collections.Generic.Dictionary<string, GameServer.Player>)typeof(GameServer.Server)
            .GetField("players", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game.server);
        return players[Singleton<AccountModel>.instance.playerID];
    }

    [Fact]
    public void SpendSkillPointOnTalent()
    {
        int before = player.skillPoints;
        ServerPlayer().skillPointsReceived += 3;
        Singleton<SkillTreeModel>.instance.SyncSkillTree();
        Assert.True(GameFixture.FramesUntil(() => player.skillPoints >= before + 3, 300));
        int points = player.skillPoints;
        Assert.True(Singleton<PlayerTabScript>.instance.skillTreeButton.SimulateClick());
        SkillTreePanelScript panel = Singleton<PanelModel>.instance.skillTreePanel;
        Assert.NotNull(panel);
        double bonus = Singleton<BonusModel>.instance.GetBonus(BonusType.MeleeHelperDamage);
        panel.ClickAtIndex((int)TalentID.MeleeHelperDmg);
        Assert.True(panel.upgradeButton.SimulateClick());
        Assert.Equal(points - 1, player.skillPoints);
        Assert.True(GameFixture.FramesUntil(() => Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.MeleeHelperDmg) == 1, 600));
        Assert.Equal(1, ServerPlayer().skillLevels["MeleeHelperDmg"]);
        Assert.Equal(bonus * 1.1, Singleton<BonusModel>.instance.GetBonus(BonusType.MeleeHelperDamage), 6);
        Assert.Equal(points - 1, player.skillPoints);

        // Reset: costs diamonds, the talents go back to 0 and the points come back.
        int resetCost = Singleton<SkillTreeModel>.instance.GetCurrentResetCost();
        player.AddDiamonds(resetCost, DiamondTransactionType.Local);
        int diamonds = player.Diamonds;
        Assert.True(panel.resetButton.SimulateClick());
        AlertPanelScript confirm = Object.FindObjectsOfType<AlertPanelScript>().Single();
        Assert.True(confirm.yesButton.SimulateClick());
        Assert.True(GameFixture.FramesUntil(() => Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.MeleeHelperDmg) == 0, 600));
        Assert.Equal(bonus, Singleton<BonusModel>.instance.GetBonus(BonusType.MeleeHelperDamage), 6);
        Assert.Equal(diamonds - resetCost, player.Diamonds);
        Assert.Equal(points, player.skillPoints);
        Assert.Empty(ServerPlayer().skillLevels);
        panel.DestroyPanel();
        Assert.True(GameFixture.FramesUntil(() => Singleton<PanelModel>.instance.skillTreePanel == null, 600));
    }

    // The perk tab's list item for a perk: its button asks to confirm, and yes uses the perk.
    static void BuyPerkFromTab(PerkID id)
    {
        // What the perk tab button does (the tutorial keeps the button itself hidden from a new player).
        Singleton<MenuBar>.instance.SwitchTab(Tab.TabPerk, false);
        PerkListItemScript item = Object.FindObjectsOfType<PerkListItemScript>().Single(p => p.perkID == id);
        Assert.Contains(Singleton<PerkModel>.instance.GetPerkCost(id).ToString(), item.perkCostText.text);
        Assert.True(item.perkButton.SimulateClick());
        AlertPanelScript prompt = Object.FindObjectsOfType<AlertPanelScript>().Single();
        Assert.Equal("Buy and use <#acff30>" + LocalizationModel.GetLocalizedString("PERK_TITLE_" + id) + "</color> for <sprite=\"textSprites\" index=0>"
            + Singleton<PerkModel>.instance.GetPerkCost(id) + "?", prompt.description.text);
        Assert.True(prompt.yesButton.SimulateClick());
    }

    [Fact]
    public void MakeItRainBoughtWithDiamondsRainsGold()
    {
        PerkModel perks = Singleton<PerkModel>.instance;
        int cost = perks.GetPerkCost(PerkID.MakeItRain);
        player.AddDiamonds(cost, DiamondTransactionType.Local);
        int diamonds = player.Diamonds;
        double gold = player.gold;
        double rain = perks.GetTotalMakeItRainAmount();
        BuyPerkFromTab(PerkID.MakeItRain);
        Assert.Equal(diamonds - cost, player.Diamonds);
        Assert.EndsWith(" " + player.Diamonds, Object.FindObjectsOfType<PerkTabScript>().Single().diamondText.text);
        Singleton<MenuBar>.instance.SwitchTab(Tab.Closed, false);
        Assert.True(GameFixture.FramesUntil(() => player.gold >= gold + rain * 0.99, 2400));

        // Beside the perks, the Facebook item opens the page and gives the server var's diamonds, once: it leaves the list.
        Singleton<MenuBar>.instance.SwitchTab(Tab.TabPerk, false);
        Engine.Frames(1);
        SocialMediaPerkListItem facebook = Object.FindObjectsOfType<SocialMediaPerkListItem>().Single(i => i.perk == SocialMediaEnum.FACEBOOK);
        diamonds = player.Diamonds;
        Assert.True(facebook.button.SimulateClick());
        Assert.Equal("https://facebook.example/game", Engine.openedUrls.Last());
        Assert.True(GameFixture.FramesUntil(() => player.Diamonds == diamonds + ServerVarsModel.facebookLikeDiamonds, 600));
        Assert.True(Singleton<AchievementModel>.instance.facebookLike);
        Assert.DoesNotContain(Object.FindObjectsOfType<SocialMediaPerkListItem>(), i => i.perk == SocialMediaEnum.FACEBOOK);
        Singleton<MenuBar>.instance.SwitchTab(Tab.Closed, false);
    }

    static void NoGold()
    {
        player.SpendGold(player.gold, true);
    }

    [Fact]
    public void HelperHireAndSkillNeedGold()
    {
        HelperInfo info = helpers.GetAllHelperInfosSorted().First(h => h.level == 0 && h.GetWeaponLevel() == 0);
        HelperID id = info.ID;
        HelperPanelListItem item = Singleton<HelperTabScript>.instance.GetHelperListItem(id);
        NoGold();
        item.buyButton.SimulateClick();
        Assert.Equal(0, (int)info.level);
        Assert.Equal(0, player.gold);

        HelperSkillInfo skill = info.helperSkills.OrderBy(k => k.requiredLevel).First();
        player.AddGold(info.GetUpgradeCost(skill.requiredLevel));
        Assert.True(helpers.UpgradeHelper(id, skill.requiredLevel));
        Assert.Equal(skill, info.GetListOfBuyableSkills().First());
        NoGold();
        item.buyButton.SimulateClick();
        Assert.False(skill.isUnlocked);
        Assert.Equal(skill.requiredLevel, (int)info.level);

        double cost = skill.GetUnlockCost();
        double bonus = Singleton<BonusModel>.instance.GetBonus(skill.bonusType);
        double dps = info.currentDPS;
        player.AddGold(cost);
        item.buyButton.SimulateClick();
        Assert.True(skill.isUnlocked);
        Assert.Equal(0, player.gold, 3);
        Assert.NotEqual(bonus, Singleton<BonusModel>.instance.GetBonus(skill.bonusType));
        // The skill raises the helper's DPS by its magnitude, and the list item shows it.
        Assert.Equal(skill.magnitude, info.currentDPS / dps, 6);
        Assert.StartsWith("<#FFFFFF>" + GHTool.ShowDoubleInShortString(info.currentDPS) + " ", item.dpsText.text);

        item.listItemButton.SimulateClick();
        HelperInfoPanel panel = Object.FindObjectsOfType<HelperInfoPanel>().Single();
        Assert.Contains(skill.requiredLevel.ToString(), panel.levelText.text);
        panel.DestroyPanel();
        Engine.Frames(2);
    }

    [Fact]
    public void HelperWeaponFromServerMakesSkillsFree()
    {
        HelperID id = helpers.GetAllHelperInfosSorted().Last(h => h.GetWeaponLevel() == 0).ID;
        HelperSkillInfo skill = helpers.GetHelperInfo(id).helperSkills.First();
        double dps = helpers.GetHelperInfo(id).GetDPS(1);
        Assert.True(skill.GetUnlockCost() > 0);
        ServerPlayer().helperWeapons[id.ToString()] = 1;
        helpers.SyncToServer(new System.Collections.Generic.Dictionary<string, object> { { "helper_weapon_sync_sum", helpers.allHelperWeaponLevels.Values.Sum() + 1 } });
        Assert.True(GameFixture.FramesUntil(() => helpers.GetHelperWeaponLevel(id) == 1, 300));
        Assert.Equal(0, skill.GetUnlockCost());
        Assert.True(helpers.GetHelperInfo(id).GetDPS(1) > dps);
    }

    [Fact]
    public void SkillRefusedWithoutManaAndManaRegenerates()
    {
        ActiveSkillInfo info = UnlockSkill(ActiveSkillID.BurstDamage);
        skills.ResetSkillCooldown(ActiveSkillID.BurstDamage);
        GameFixture.FramesUntil(() => info.status == SkillStatus.Ready, 600);
        player.UseMana(player.currentMana);
        Assert.True(player.currentManaRegen > 0);
        Singleton<HUD>.instance.GetActiveSkillButton(ActiveSkillID.BurstDamage).button.SimulateClick();
        Assert.Equal(SkillStatus.Ready, info.status);
        Engine.Frames(60);
        Assert.Equal(player.currentManaRegen, player.currentMana, 2);
    }

    [Fact]
    public void ManaPotionRefillsManaAndResetsCooldowns()
    {
        ActiveSkillInfo info = UnlockSkill(ActiveSkillID.HelperBoost);
        PerkModel perks = Singleton<PerkModel>.instance;
        player.RefillMana();
        perks.AddPerkCredit(PerkID.ManaPotion);
        int potions = perks.GetPerkCredits(PerkID.ManaPotion);
        Assert.False(perks.UsePerk(PerkID.ManaPotion));
        Assert.Equal(potions, perks.GetPerkCredits(PerkID.ManaPotion));

        // While Helper Boost is active the helpers deal more damage.
        double helperDamage = Singleton<BonusModel>.instance.GetBonus(BonusType.AllHelperDamage);
        Assert.True(skills.ActivateSkill(ActiveSkillID.HelperBoost));
        Assert.True(Singleton<BonusModel>.instance.GetBonus(BonusType.AllHelperDamage) > helperDamage);
        info.activeTimer = 0;
        Assert.True(GameFixture.FramesUntil(() => info.status == SkillStatus.OnCooldown, 60));
        Assert.Equal(helperDamage, Singleton<BonusModel>.instance.GetBonus(BonusType.AllHelperDamage), 6);
        player.UseMana(10);
        int diamonds = player.Diamonds;
        Assert.True(perks.UsePerk(PerkID.ManaPotion));
        Assert.Equal(potions - 1, perks.GetPerkCredits(PerkID.ManaPotion));
        Assert.Equal(diamonds, player.Diamonds);
        Assert.Equal(player.currentManaCap, player.currentMana);
        Assert.Equal(SkillStatus.Ready, info.status);
    }

    [Fact]
    public void TalentNeedsItsRequirementAndServerRefusalRefunds()
    {
        Singleton<PlayerTabScript>.instance.skillTreeButton.SimulateClick();
        SkillTreePanelScript panel = Singleton<PanelModel>.instance.skillTreePanel;
        panel.ClickAtIndex((int)TalentID.PetGoldQTE);
        Assert.False(panel.upgradeButton.SimulateClick());

        // Points the game counts that the server never gave: the server refuses, the game gives them back.
        GameServer.Player server = ServerPlayer();
        int received = server.skillPointsReceived;
        server.skillPointsReceived = server.skillPointsSpent;
        player.AddSkillPoints(1);
        int points = player.skillPoints;
        panel.ClickAtIndex((int)TalentID.BurstSkillBoost);
        int level = Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.BurstSkillBoost);
        int spent = server.skillPointsSpent;
        panel.upgradeButton.SimulateClick();
        Assert.Equal(points - 1, player.skillPoints);
        Assert.True(GameFixture.FramesUntil(() => player.skillPoints == points, 600));
        Assert.Equal(level, Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.BurstSkillBoost));
        Assert.Equal(spent, server.skillPointsSpent);
        AlertPanelScript alert = Object.FindObjectsOfType<AlertPanelScript>().Single();
        Assert.Equal(LocalizationModel.GetLocalizedString("SKILL_TREE_SERVER_ERROR1"), alert.description.text);
        alert.DestroyPanel();
        panel.DestroyPanel();
        Assert.True(GameFixture.FramesUntil(() => Singleton<PanelModel>.instance.skillTreePanel == null, 600));
        server.skillPointsReceived = received;
        Singleton<SkillTreeModel>.instance.SyncSkillTree();
        Engine.Frames(10);
    }

    [Fact]
    public void PerkCreditIsUsedBeforeDiamondsAndNothingWithoutEither()
    {
        PerkModel perks = Singleton<PerkModel>.instance;
        player.SpendDiamonds(player.Diamonds, DiamondTransactionType.Local);
        Assert.Equal(0, perks.GetPerkCredits(PerkID.DoubleDamage));
        Assert.False(perks.UsePerk(PerkID.DoubleDamage));
        Assert.Equal(SkillStatus.Ready, skills.GetSkillInfo(ActiveSkillID.DoubleDamage).status);

        perks.AddPerkCredit(PerkID.DoubleDamage);
        double damage = Singleton<BonusModel>.instance.GetBonus(BonusType.AllDamage);
        Assert.True(perks.UsePerk(PerkID.DoubleDamage));
        Assert.Equal(0, perks.GetPerkCredits(PerkID.DoubleDamage));
        Assert.Equal(SkillStatus.Active, skills.GetSkillInfo(ActiveSkillID.DoubleDamage).status);
        Assert.Equal(damage * 2, Singleton<BonusModel>.instance.GetBonus(BonusType.AllDamage), 6);
        player.AddDiamonds(perks.GetPerkCost(PerkID.DoubleDamage), DiamondTransactionType.Local);
        Assert.False(perks.UsePerk(PerkID.DoubleDamage));
        Assert.Equal(perks.GetPerkCost(PerkID.DoubleDamage), player.Diamonds);

        // When it runs out the damage is back as it was.
        skills.GetSkillInfo(ActiveSkillID.DoubleDamage).activeTimer = 0;
        Assert.True(GameFixture.FramesUntil(() => skills.GetSkillInfo(ActiveSkillID.DoubleDamage).status != SkillStatus.Active, 60));
        Assert.Equal(damage, Singleton<BonusModel>.instance.GetBonus(BonusType.AllDamage), 6);

        // Doom on a fresh boss (which the helpers cannot fell first): the hero calls it down, and its strike, at the end of
        // their animations, deals many times the boss's health.
        StageLogicController stage = Singleton<StageLogicController>.instance;
        GameFixture.FramesUntil(() => !stage.currentStageLogic.isPlayingDeathAnimation, 300);
        stage.currentStageLogic.SetKillCount(stage.GetMonsterCount());
        stage.currentStageLogic.SpawnBoss();
        double hp = Singleton<MonsterModel>.instance.GetMonsterCurrentHP();
        double doom = 0;
        System.Action<double, DamageType> doomHandler = (dealt, type) => { if (type == DamageType.Doom) doom = dealt; };
        stage.DamageDealtToMonsterDelegate += doomHandler;
        perks.AddPerkCredit(PerkID.Doom);
        Assert.True(perks.UsePerk(PerkID.Doom));
        Assert.True(GameFixture.FramesUntil(() => doom > 0, 900));
        stage.DamageDealtToMonsterDelegate -= doomHandler;
        Assert.True(doom > hp);
    }

    [Fact]
    public void SkillLockedBelowItsHeroLevel()
    {
        ActiveSkillInfo info = skills.GetSkillInfo(ActiveSkillID.ShadowClone);
        Assert.True(player.level < info.unlockLevel);
        player.AddGold(info.cost);
        double gold = player.gold;
        Object.FindObjectsOfType<ActiveSkillListItemScript>().First(i => i.id == ActiveSkillID.ShadowClone).buyButton.SimulateClick();
        Assert.Equal(0, info.level);
        Assert.Equal(gold, player.gold);
        player.RefillMana();
        float mana = player.currentMana;
        Singleton<HUD>.instance.GetActiveSkillButton(ActiveSkillID.ShadowClone).button.SimulateClick();
        Assert.Equal(SkillStatus.Locked, info.status);
        Assert.Equal(mana, player.currentMana);
    }

    [Fact]
    public void PowerOfSwipeSwipesWhileActive()
    {
        PerkModel perks = Singleton<PerkModel>.instance;
        ActiveSkillInfo info = skills.GetSkillInfo(ActiveSkillID.PowerOfSwipe);
        perks.AddPerkCredit(PerkID.PowerOfSwipe);
        Assert.True(perks.UsePerk(PerkID.PowerOfSwipe));
        Assert.Equal(0, perks.GetPerkCredits(PerkID.PowerOfSwipe));
        Assert.Equal(SkillStatus.Active, info.status);
        Assert.True(Singleton<PlayerController>.instance.swipingController.canDoSwiping);
        Assert.False(perks.UsePerk(PerkID.PowerOfSwipe));
        Assert.True(GameFixture.FramesUntil(() => info.status != SkillStatus.Active, 2400));
        Assert.False(Singleton<PlayerController>.instance.swipingController.canDoSwiping);
    }
}
