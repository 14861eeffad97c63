using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

[Collection("game")]
public class RewardShopTests
{
    readonly GameFixture game;
    readonly ITestOutputHelper output;

    public RewardShopTests(GameFixture game, ITestOutputHelper output)
    {
        this.game = game;
        this.output = output;
    }

    void Log(int from)
    {
        foreach (string line in Debug.logLines.Skip(from)) output.WriteLine(line);
    }

    // Runs frames while the reward screens show, tapping each one's dark screen as the player does, until done.
    static bool SeeRewards(System.Func<bool> done)
    {
        return GameFixture.FramesUntil(() =>
        {
            foreach (MultiAnimationScreen screen in Object.FindObjectsOfType<MultiAnimationScreen>())
                screen.darkScreen.SimulateClick();
            return done();
        }, 1200);
    }

    [Fact]
    public void DailyRewardCollectsTheDaysDiamondsOnceADay()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        int diamonds = player.Diamonds;
        Singleton<HUD>.instance.dailyRewardButtonScript.dailyRewardButton.SimulateClick();
        Engine.Frames(2);
        DailyRewardPanelScript panel = Object.FindObjectOfType<DailyRewardPanelScript>();
        Assert.NotNull(panel);
        Assert.True(panel.collectButton.SimulateClick());
        Assert.True(SeeRewards(() => player.Diamonds >= diamonds + 10));
        Engine.Frames(30);
        Assert.Equal(diamonds + 10, player.Diamonds);
        Assert.Equal(DailyRewardState.COLLECTED_TODAY, Singleton<DailyRewardModel>.instance.GetCollected());
        Assert.Equal(1, Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected);

        // collected today: the button is off, and the handler asks the server nothing more
        Assert.False(panel.collectButton.SimulateClick());
        panel.CollectButtonHandler();
        Engine.Frames(60);
        Assert.Equal(diamonds + 10, player.Diamonds);
        Assert.Equal(1, Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected);
        panel.smallCloseButton.SimulateClick();
        Engine.Frames(2);
        Assert.Null(Object.FindObjectOfType<DailyRewardPanelScript>());
    }

    [Fact]
    public void AchievementPaysItsTierOnceComplete()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        AchievementModel achievements = Singleton<AchievementModel>.instance;
        AchievementInfo info = achievements.GetAchievmentInfo(AchievementType.Chesterson);
        int tier = info.tier;
        int reward = info.GetCurrentTierDiamondReward();
        Singleton<PlayerTabScript>.instance.achievementsButton.SimulateClick();
        Engine.Frames(2);
        AchievementListItem item = Object.FindObjectsOfType<AchievementListItem>().Single(i => i.mainIcon.GetCurrentSpriteDef().name == "achievementChesterson");

        // not complete yet: collecting gives nothing
        int diamonds = player.Diamonds;
        achievements.AddProgress(AchievementType.Chesterson, info.GetCurrentTierRequirement() - info.progress - 1);
        Assert.Equal(AchievementStatus.InProgress, info.status);
        item.collectButton.SimulateClick();
        Engine.Frames(60);
        Assert.Equal(diamonds, player.Diamonds);
        Assert.Equal(tier, (int)info.tier);

        achievements.AddProgress(AchievementType.Chesterson);
        Assert.Equal(AchievementStatus.ToBeCollected, info.status);
        Assert.Equal("Collect", item.rewardText.text);
        item.collectButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => player.Diamonds >= diamonds + reward, 600));
        Engine.Frames(30);
        Assert.Equal(diamonds + reward, player.Diamonds);
        Assert.Equal(tier + 1, (int)info.tier);
        Assert.Equal(AchievementStatus.InProgress, info.status);

        // the tier is paid once
        item.collectButton.SimulateClick();
        Engine.Frames(60);
        Assert.Equal(diamonds + reward, player.Diamonds);
        CloseAll<PanelScript>();
    }

    [Fact]
    public void DailyAchievementPaysTheServersDiamondsOnceDone()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        AchievementModel achievements = Singleton<AchievementModel>.instance;
        DailyAchievementType today = achievements.currentDailyAchievement;
        Singleton<PlayerTabScript>.instance.achievementsButton.SimulateClick();
        Engine.Frames(2);
        AchievementDailyListItem item = Object.FindObjectOfType<AchievementDailyListItem>();
        Assert.NotNull(item);

        // not done yet: nothing is asked of the server
        int diamonds = player.Diamonds;
        int requests = Debug.logLines.Count(l => l.Contains("/rewards/daily_achievement"));
        achievements.AddToDailyAchievement(today, (int)achievements.currentDailyAchievementTotal - 1);
        item.collectButton.SimulateClick();
        Engine.Frames(30);
        Assert.Equal(requests, Debug.logLines.Count(l => l.Contains("/rewards/daily_achievement")));
        Assert.False(achievements.dailyAchievementCollected);

        achievements.AddToDailyAchievement(today, 5);
        Assert.Equal(achievements.currentDailyAchievementTotal, achievements.currentDailyAchievementProgress);
        Assert.Equal(CountToBeCollected(achievements) + 1, achievements.GetCollectableCount());
        item.collectButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => player.Diamonds >= diamonds + achievements.GetDailyRewardAmount(), 600));
        Engine.Frames(30);
        Assert.Equal(diamonds + achievements.GetDailyRewardAmount(), player.Diamonds);
        Assert.True(achievements.dailyAchievementCollected);
        Assert.False(item.collectButton.gameObject.activeSelf);
        CloseAll<PanelScript>();
    }

    static int CountToBeCollected(AchievementModel achievements)
    {
        return System.Enum.GetValues(typeof(AchievementType)).Cast<AchievementType>().Count(t => achievements.GetAchievmentInfo(t).status == AchievementStatus.ToBeCollected);
    }

    // Closes the open panels of this kind as the player does, with their close button.
    static void CloseAll<T>() where T : PanelScript
    {
        foreach (T panel in Object.FindObjectsOfType<T>())
            panel.smallCloseButton.SimulateClick();
        Engine.Frames(2);
    }

    // Opens the shop from the HUD and waits for the day's offers.
    static ShopPanelScript OpenShop()
    {
        Singleton<HUD>.instance.shopButton.SimulateClick();
        ShopPanelScript shop = Object.FindObjectOfType<ShopPanelScript>();
        Assert.True(GameFixture.FramesUntil(() => Singleton<ShopModel>.instance.shopItemInfoList.Count == 6 && shop.shopContentGO.activeSelf, 600));
        Engine.Frames(2);
        return shop;
    }

    [Fact]
    public void ShopChestIsBoughtWithDiamondsOnce()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        ShopPanelScript shop = OpenShop();
        ShopItemInfo offer = Singleton<ShopModel>.instance.shopItemInfoList[0];
        Assert.Equal(ShopItemID.Chests, offer.shopItemID);
        Assert.Equal(1, offer.itemsLeft);
        player.AddDiamonds(offer.cost, DiamondTransactionType.Local);
        int diamonds = player.Diamonds;
        int equipment = Singleton<EquipmentModel>.instance.GetBackpackCount();

        shop.shopPanelItems[0].itemBuyButton.SimulateClick();
        Engine.Frames(2);
        ShopChestInfoPanelScript chest = Object.FindObjectOfType<ShopChestInfoPanelScript>();
        Assert.NotNull(chest);
        chest.buyButton.SimulateClick();
        Assert.Equal(diamonds - offer.cost, player.Diamonds);
        Assert.True(SeeRewards(() => Singleton<ShopModel>.instance.shopItemInfoList[0].itemsLeft == 0 && Object.FindObjectsOfType<MultiAnimationScreen>().Length == 0));
        Assert.Equal(diamonds - offer.cost, player.Diamonds);
        Assert.Null(Object.FindObjectOfType<ShopChestInfoPanelScript>());
        Assert.True(Singleton<EquipmentModel>.instance.GetBackpackCount() > equipment);
        Assert.Equal("Sold Out", shop.shopPanelItems[0].costText.text);
        Assert.False(shop.shopPanelItems[0].itemBuyButton.enabled);
        CloseAll<PanelScript>();
    }
}
