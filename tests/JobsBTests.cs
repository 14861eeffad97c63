using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Helpers (job 4), active skills (job 5), the skill tree (job 6) and perks (job 15), played through the game's
// own buttons and model methods in the shared running game.
[Collection("game")]
public class JobsBTests
{
    readonly GameFixture game;
    readonly ITestOutputHelper output;

    public JobsBTests(GameFixture game, ITestOutputHelper output)
    {
        this.game = game;
        this.output = output;
    }

    static PlayerModel player { get { return Singleton<PlayerModel>.instance; } }
    static HelperModel helpers { get { return Singleton<HelperModel>.instance; } }
    static ActiveSkillModel skills { get { return Singleton<ActiveSkillModel>.instance; } }

    void Dump()
    {
        foreach (string line in Debug.logLines.Skip(System.Math.Max(0, Debug.logLines.Count - 40))) output.WriteLine(line);
    }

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
        Dump();
        Assert.NotNull(item);
        int level = info.level;
        player.AddGold(info.upgradeCost * 10);
        double gold = player.gold;
        double cost = info.upgradeCost;
        Assert.True(item.buyButton.SimulateClick());
        Engine.Frames(3);
        Dump();
        Assert.Equal(level + 1, (int)info.level);
        Assert.Equal(gold - cost, player.gold, 3);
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
        Assert.True(GameFixture.FramesUntil(() => info.status == SkillStatus.OnCooldown, 600));
        Assert.True(GameFixture.FramesUntil(() => info.status == SkillStatus.Ready, 600));
        Dump();
    }

    // The server's own record of the game's player (the stand-in keeps it private): a test's own set-up call.
    GameServer.Player ServerPlayer()
    {
        var players = (System.Collections.Generic.Dictionary<string, GameServer.Player>)typeof(GameServer.Server)
            .GetField("players", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(game.server);
        lock (players) return players.Values.Single();
    }

    // The skill tree panel prefab holds one talent button per talent.
    static void BuildSkillTreePrefab()
    {
        SkillTreePanelScript prefab = ((GameObject)Resources.Load("Prefabs/SkillTreePanel")).GetComponent<SkillTreePanelScript>();
        if (prefab.skillTreeButtons.Length > 0) return;
        prefab.skillTreeButtons = System.Enum.GetValues(typeof(TalentID)).Cast<TalentID>().Where(t => t != TalentID.None).Select(t =>
        {
            GameObject button = new GameObject("Talent" + t);
            button.transform.SetParent(prefab.mainContainer.transform, false);
            button.AddComponent<TalentItemScript>().skillTreeID = t;
            return button.AddComponent<tk2dUIItem>();
        }).ToArray();
    }

    [Fact]
    public void SpendSkillPointOnTalent()
    {
        ServerPlayer().skillPointsReceived += 3;
        Singleton<SkillTreeModel>.instance.SyncSkillTree();
        Assert.True(GameFixture.FramesUntil(() => player.skillPoints >= 3, 300));
        int points = player.skillPoints;
        BuildSkillTreePrefab();
        Assert.True(Singleton<PlayerTabScript>.instance.skillTreeButton.SimulateClick());
        SkillTreePanelScript panel = Singleton<PanelModel>.instance.skillTreePanel;
        Assert.NotNull(panel);
        panel.ClickAtIndex((int)TalentID.PetQTE);
        Assert.True(panel.upgradeButton.SimulateClick());
        Dump();
        Assert.Equal(points - 1, player.skillPoints);
        Assert.True(GameFixture.FramesUntil(() => Singleton<SkillTreeModel>.instance.GetTalentLevel(TalentID.PetQTE) == 1, 600));
        Assert.Equal(1, ServerPlayer().skillLevels["PetQTE"]);
        Assert.Equal(points - 1, player.skillPoints);
        panel.DestroyPanel();
        Engine.Frames(2);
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
        Assert.True(perks.UsePerk(PerkID.MakeItRain));
        Assert.Equal(diamonds - cost, player.Diamonds);
        bool rained = GameFixture.FramesUntil(() => player.gold >= gold + rain * 0.99, 2400);
        Dump();
        Assert.True(rained);
    }
}
