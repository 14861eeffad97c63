using System.Linq;
using Xunit;

// Helpers attack on their own (job 4): a hired helper appears after its spawn effect, plays its attack and
// throws its projectile at the monster, with no tap.
public class HelperAttackTests : IClassFixture<GameFixture>
{
    readonly GameFixture game;

    public HelperAttackTests(GameFixture game)
    {
        this.game = game;
    }

    [Fact]
    public void HiredHelperAttacksTheMonsterOnItsOwn()
    {
        HelperModel helpers = Singleton<HelperModel>.instance;
        HelperController controller = Singleton<HelperController>.instance;
        HelperInfo info = helpers.GetAllHelperInfosSorted().First(h => h.level == 0 && !controller.GetHelper(h.ID).gameObject.activeSelf);
        Helper helper = controller.GetHelper(info.ID);

        Singleton<PlayerModel>.instance.AddGold(info.GetUpgradeCost(1));
        Assert.True(helpers.UpgradeHelper(info.ID, 1));
        Assert.True(GameFixture.FramesUntil(() => helper.gameObject.activeSelf, 120));

        MonsterModel monster = Singleton<MonsterModel>.instance;
        StageLogicController stage = Singleton<StageLogicController>.instance;
        GameFixture.FramesUntil(() => !stage.currentStageLogic.isPlayingDeathAnimation, 300);
        double hp = monster.GetMonsterCurrentHP();
        int kills = stage.enemyKillCount;
        Assert.True(GameFixture.FramesUntil(() => monster.GetMonsterCurrentHP() < hp || stage.enemyKillCount != kills, 600));
    }
}
