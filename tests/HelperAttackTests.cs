using System.Collections.Generic;
using System.Linq;
using UnityEngine;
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

    // A melee projectile that hit nothing in its travel time is hidden and queued again; thrown again, it shows.
    [Fact]
    public void MeleeProjectileThatMissedShowsWhenThrownAgain()
    {
        GameObject go = new GameObject("meleeProjectile");
        HelperProjectileMelee melee = go.AddComponent<HelperProjectileMelee>();
        melee.projectileSprite = new GameObject("sprite").AddComponent<tk2dSprite>();
        melee.projectileSprite.transform.SetParent(go.transform, false);
        melee.travelTime = 0.1f;
        melee.requeueTime = 0.1f;
        Queue<HelperProjectile> queue = new Queue<HelperProjectile>();
        melee.DoAttack(1, queue);
        Assert.True(GameFixture.FramesUntil(() => queue.Count == 1, 60));
        Assert.False(melee.projectileSprite.gameObject.activeSelf);

        HelperProjectile reused = queue.Dequeue();
        reused.gameObject.SetActive(true);
        reused.DoAttack(1, queue);
        Assert.True(melee.projectileSprite.gameObject.activeSelf);
        Object.Destroy(go);
    }
}
