using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class RewardShopTests : IClassFixture<GameFixture>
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

    static T Find<T>() where T : Object
    {
        return (T)Object.FindObjectOfType(typeof(T));
    }

    // How many answers to this endpoint the game received so far.
    static int Responses(string iPath)
    {
        return Debug.logLines.Count(l => l.Contains("[ServerResponse:") && l.Contains(iPath + "?"));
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
        tk2dUIItem button = Singleton<HUD>.instance.dailyRewardButtonScript.dailyRewardButton;
        Assert.True(button.SimulateClick());
        Engine.Frames(2);
        DailyRewardPanelScript panel = Find<DailyRewardPanelScript>();
        Assert.NotNull(panel);
        Assert.True(panel.collectButton.SimulateClick());
        Assert.True(SeeRewards(() => player.Diamonds >= diamonds + 10));
        Engine.Frames(30);
        Assert.Equal(diamonds + 10, player.Diamonds);
        Assert.Equal(DailyRewardState.COLLECTED_TODAY, Singleton<DailyRewardModel>.instance.GetCollected());
        Assert.Equal(1, Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected);
        Assert.False(button.GetComponent<UILocationInfo>().isIn);

        // collected today: the button is off, and the handler asks the server nothing more
        Assert.False(panel.collectButton.SimulateClick());
        panel.CollectButtonHandler();
        Engine.Frames(60);
        Assert.Equal(diamonds + 10, player.Diamonds);
        Assert.Equal(1, Singleton<DailyRewardModel>.instance.dailyRewardDayNumberLastCollected);
        panel.smallCloseButton.SimulateClick();
        Engine.Frames(2);
        Assert.Null(Find<DailyRewardPanelScript>());
    }

    [Fact]
    public void AchievementPaysItsTierOnceComplete()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        AchievementModel achievements = Singleton<AchievementModel>.instance;
        AchievementInfo info = achievements.GetAchievmentInfo(AchievementType.Chesterson);
        if (info.status == AchievementStatus.ToBeCollected)
            achievements.CollectAchievement(AchievementType.Chesterson);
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
        AchievementDailyListItem item = Find<AchievementDailyListItem>();
        Assert.NotNull(item);

        // not done yet: nothing is asked of the server
        int diamonds = player.Diamonds;
        int requests = GameFixture.Requests("/rewards/daily_achievement");
        int left = (int)(achievements.currentDailyAchievementTotal - achievements.currentDailyAchievementProgress);
        if (left > 1)
        {
            achievements.AddToDailyAchievement(today, left - 1);
            item.collectButton.SimulateClick();
            Engine.Frames(30);
            Assert.Equal(requests, GameFixture.Requests("/rewards/daily_achievement"));
        }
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
    // The shop opens once its tutorial ran (when the player reaches ServerVarsModel.unlockStageShop).
    static ShopPanelScript OpenShop()
    {
        Singleton<TutorialModel>.instance.ActivateTutorial(TutorialID.Shop);
        Assert.True(Singleton<HUD>.instance.shopButton.SimulateClick());
        ShopPanelScript shop = Find<ShopPanelScript>();
        Assert.True(GameFixture.FramesUntil(() => Singleton<ShopModel>.instance.shopItemInfoList.Count == 6 && shop.shopContentGO.activeSelf, 600));
        Engine.Frames(2);
        return shop;
    }

    [Fact]
    public void ShopChestIsBoughtWithDiamondsOnce()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        ShopPanelScript shop = OpenShop();
        Assert.Equal("Shop", shop.title.text);
        Assert.Equal("New items every day!", shop.description.text);
        ShopItemInfo offer = Singleton<ShopModel>.instance.shopItemInfoList[0];
        Assert.Equal(ShopItemID.Chests, offer.shopItemID);
        Assert.Equal(1, offer.itemsLeft);
        Assert.Equal(Vector3.one * 0.8f, shop.shopPanelItems[0].chest.transform.localScale);
        player.AddDiamonds(offer.cost, DiamondTransactionType.Local);
        int diamonds = player.Diamonds;
        int equipment = Singleton<EquipmentModel>.instance.GetBackpackCount();

        shop.shopPanelItems[0].itemBuyButton.SimulateClick();
        Engine.Frames(2);
        ShopChestInfoPanelScript chest = Find<ShopChestInfoPanelScript>();
        Assert.NotNull(chest);
        chest.buyButton.SimulateClick();
        Assert.Equal(diamonds - offer.cost, player.Diamonds);
        Assert.True(SeeRewards(() => Singleton<ShopModel>.instance.shopItemInfoList[0].itemsLeft == 0 && Object.FindObjectsOfType<MultiAnimationScreen>().Length == 0));
        Assert.Equal(diamonds - offer.cost, player.Diamonds);
        Assert.Null(Find<ShopChestInfoPanelScript>());
        Assert.True(Singleton<EquipmentModel>.instance.GetBackpackCount() > equipment);
        Assert.Equal("Sold Out", shop.shopPanelItems[0].costText.text);
        Assert.False(shop.shopPanelItems[0].itemBuyButton.enabled);
        CloseAll<PanelScript>();
    }

    [Fact]
    public void ShopItemNeedsTheDiamondsThenSellsOut()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        ShopPanelScript shop = OpenShop();
        ShopItemInfo offer = Singleton<ShopModel>.instance.shopItemInfoList[3];
        Assert.NotEqual(ShopItemID.Chests, offer.shopItemID);
        player.SpendDiamonds(player.Diamonds, DiamondTransactionType.Local);
        player.AddDiamonds(offer.cost - 1, DiamondTransactionType.Local);
        int purchases = GameFixture.Requests("/shop/purchase");

        // one diamond short: no purchase, the panel to buy diamonds instead
        shop.shopPanelItems[3].itemBuyButton.SimulateClick();
        Engine.Frames(2);
        ShopItemInfoPanelScript info = Find<ShopItemInfoPanelScript>();
        info.itemBuyButton.SimulateClick();
        Engine.Frames(30);
        Assert.NotNull(Find<FundingPanelScript>());
        Assert.Equal(offer.cost - 1, player.Diamonds);
        Assert.Equal(purchases, GameFixture.Requests("/shop/purchase"));
        Assert.Equal(1, Singleton<ShopModel>.instance.shopItemInfoList[3].itemsLeft);
        CloseAll<FundingPanelScript>();

        player.AddDiamonds(1, DiamondTransactionType.Local);
        info.itemBuyButton.SimulateClick();
        Assert.Equal(0, player.Diamonds);
        Assert.True(SeeRewards(() => Singleton<ShopModel>.instance.shopItemInfoList[3].itemsLeft == 0 && Object.FindObjectsOfType<MultiAnimationScreen>().Length == 0));
        Assert.Equal(0, player.Diamonds);
        Engine.Frames(2);
        Assert.Null(Find<ShopItemInfoPanelScript>());
        Assert.Equal("Sold Out", shop.shopPanelItems[3].costText.text);
        CloseAll<PanelScript>();
    }

    // Buys a pack on the panel's button and returns the alert the game shows when it did not go through.
    static AlertPanelScript BuyPackAndSeeAlert(tk2dUIItem buyButton)
    {
        int alerts = Object.FindObjectsOfType<AlertPanelScript>().Length;
        buyButton.SimulateClick();
        GameFixture.FramesUntil(() => Object.FindObjectsOfType<AlertPanelScript>().Length > alerts && !Singleton<ScreenBlocker>.instance.dimBlocker.activeSelf, 600);
        return Object.FindObjectsOfType<AlertPanelScript>().LastOrDefault();
    }

    [Fact]
    public void BankPackIsNotBoughtUnpaidNorOnARefusedReceipt()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        int diamonds = player.Diamonds;
        Singleton<HUD>.instance.optionsButton.SimulateClick();
        Engine.Frames(2);
        Find<OptionsPanelScript>().bankButton.SimulateClick();
        Engine.Frames(2);
        IAPPanelSlotScript[] packs = Object.FindObjectsOfType<IAPPanelSlotScript>();
        Assert.Equal(6, packs.Length);
        IAPPanelSlotScript pack = packs[0];
        string product = GHTool.GetEnumString(pack.iapItem);

        // the store answers that nothing was paid
        int validations = GameFixture.Requests("/purchase/validate");
        AlertPanelScript alert = BuyPackAndSeeAlert(pack.buyButton);
        Assert.NotNull(alert);
        Assert.False(Stores.StoreBilling.purchases.Last().paid);
        Assert.Equal(validations, GameFixture.Requests("/purchase/validate"));
        Assert.Equal(diamonds, player.Diamonds);
        alert.yesButton.SimulateClick();

        // paid, but the server does not accept the receipt
        Stores.StoreBilling.AnswerPaidFor(product);
        alert = BuyPackAndSeeAlert(pack.buyButton);
        Assert.NotNull(alert);
        Assert.True(Stores.StoreBilling.purchases.Last().paid);
        Assert.Equal(validations + 1, GameFixture.Requests("/purchase/validate"));
        Assert.Equal(diamonds, player.Diamonds);
        Assert.Equal(PayerStatus.Cheap, Singleton<IAPModel>.instance.payerStatus);
        Assert.False(Singleton<ScreenBlocker>.instance.dimBlocker.activeSelf);
        CloseAll<PanelScript>();
    }
    // What the server holds of this player, asked as the game asks it.
    static ServerResponse Profile()
    {
        ServerResponse profile = null;
        ServerAPI.PlayerProfile(r => profile = r, true);
        Assert.True(GameFixture.FramesUntil(() => profile != null, 600));
        return profile;
    }

    static tk2dUIItem AvatarSlot(AvatarID avatar)
    {
        return Object.FindObjectsOfType<AvatarSelectRowScript>().SelectMany(r => r.GetComponentsInChildren<tk2dUIItem>())
            .First(i => i.GetComponent<tk2dSprite>().GetCurrentSpriteDef().name == GHTool.GetEnumString(avatar));
    }

    [Fact]
    public void EditPlayerSavesTheNameAndAvatarOnTheServer()
    {
        EditPlayerPanelScript panel = Singleton<PanelModel>.instance.CreateEditPlayerPanel();
        Engine.Frames(2);
        AvatarID avatar = AvatarModel.instance.currentAvatar == AvatarID.Avatar3 ? AvatarID.Avatar4 : AvatarID.Avatar3;
        panel.avatarSelectButton.SimulateClick();
        Assert.True(panel.avatarSelectPanel.activeSelf);
        AvatarSlot(avatar).SimulateClick();
        Assert.Equal(avatar, AvatarModel.instance.currentAvatar);
        panel.avatarCloseButton.SimulateClick();
        panel.displayNameInputField.Text = "Tapper";
        panel.saveButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => Find<EditPlayerPanelScript>() == null, 600));
        Engine.Frames(30);
        Assert.Equal("Tapper", AccountModel.instance.displayName);
        Assert.Equal(avatar, AvatarModel.instance.currentAvatar);
        ServerResponse profile = Profile();
        Assert.Equal("Tapper", profile.GetString("name"));
        Assert.Equal(GHTool.GetEnumString(avatar), profile.GetString("current_avatar"));
    }

    [Fact]
    public void EditPlayerRefusesABadNameAndForgetsAnUnsavedAvatar()
    {
        string name = AccountModel.instance.displayName;
        AvatarID avatar = AvatarModel.instance.currentAvatar;
        EditPlayerPanelScript panel = Singleton<PanelModel>.instance.CreateEditPlayerPanel();
        Engine.Frames(2);
        int renames = GameFixture.Requests("/player/change_name");
        foreach (string bad in new[] { "A", "   ", "ABCDEFGHIJKLMNOPQ" })
        {
            int alerts = Object.FindObjectsOfType<AlertPanelScript>().Length;
            panel.displayNameInputField.Text = bad;
            panel.saveButton.SimulateClick();
            Engine.Frames(2);
            Assert.Equal(alerts + 1, Object.FindObjectsOfType<AlertPanelScript>().Length);
            Assert.Equal(name, AccountModel.instance.displayName);
            CloseAll<AlertPanelScript>();
        }
        Assert.Equal(renames, GameFixture.Requests("/player/change_name"));
        Assert.NotNull(Find<EditPlayerPanelScript>());

        panel.avatarSelectButton.SimulateClick();
        AvatarSlot(avatar == AvatarID.Avatar5 ? AvatarID.Avatar6 : AvatarID.Avatar5).SimulateClick();
        Assert.NotEqual(avatar, AvatarModel.instance.currentAvatar);
        panel.smallCloseButton.SimulateClick();
        Engine.Frames(2);
        Assert.Null(Find<EditPlayerPanelScript>());
        Assert.Equal(avatar, AvatarModel.instance.currentAvatar);
    }

    [Fact]
    public void BundleIsNotBoughtUnpaid()
    {
        // the perk tab's holiday bundle item is gone once the game has loaded after the offer's end (2016)
        Singleton<MenuBar>.instance.SwitchTab(Tab.TabPerk, false);
        Assert.Null(Find<HolidayBundleListItemScript>());
        // while the offer runs (the server's newer server vars move its end, read at the next start), the item asks the server,
        // which knows no bundle purchase of this player: the bundle is offered
        string serverVars = InfoDocs.LoadAsText("ServerVarsInfo");
        game.server.OfferInfoFile("ServerVarsInfo", serverVars.Replace("holidayBundleEndDate\t2016-01-15\t2016-01-15\t2016-01-15", "holidayBundleEndDate\t2100-01-15\t2100-01-15\t2100-01-15"));
        Engine.Quit();
        game.Boot();
        int diamonds = Singleton<PlayerModel>.instance.Diamonds;
        Singleton<MenuBar>.instance.SwitchTab(Tab.TabPerk, false);
        Assert.True(Find<HolidayBundleListItemScript>().button.SimulateClick());
        Assert.True(GameFixture.FramesUntil(() => Find<BundlePanelScript>() != null, 600));
        BundlePanelScript bundle = Find<BundlePanelScript>();
        Engine.Frames(2);
        Assert.Equal("$99.99", bundle.priceText.text);
        Assert.NotNull(BuyPackAndSeeAlert(bundle.buyButton));
        Assert.Equal("special1", Stores.StoreBilling.purchases.Last().productId);
        Assert.False(Stores.StoreBilling.purchases.Last().paid);
        Assert.Equal(diamonds, Singleton<PlayerModel>.instance.Diamonds);
        Assert.NotNull(Find<BundlePanelScript>());
        CloseAll<PanelScript>();
        Singleton<MenuBar>.instance.SwitchTab(Tab.Closed, false);
        game.server.OfferInfoFile("ServerVarsInfo", serverVars);
        InfoDocsUpdater.ClearFiles();
    }

    [Fact]
    public void ChestTokensClaimNoChestTheServerDoesNotCount()
    {
        ChestTokenModel tokens = Singleton<ChestTokenModel>.instance;
        int equipment = Singleton<EquipmentModel>.instance.GetBackpackCount();
        int claims = Responses("/rewards/collect_chest");

        // enough tokens here, none on the server: the chest is refused
        tokens.SetNumberOfTokens(ServerVarsModel.dailyRewardChestTokenCost);
        Assert.True(GameFixture.FramesUntil(() => Responses("/rewards/collect_chest") > claims, 600));
        Assert.Contains("error_code=409", Debug.logLines.Last(l => l.Contains("[ServerResponse:") && l.Contains("/rewards/collect_chest?")));
        Engine.Frames(60);
        Assert.Empty(Object.FindObjectsOfType<MultiAnimationScreen>());
        Assert.Equal(equipment, Singleton<EquipmentModel>.instance.GetBackpackCount());

        // the next sync brings the server's count
        AccountModel.instance.SyncPlayer(true);
        Assert.True(GameFixture.FramesUntil(() => tokens.numChestTokens == 0, 600));
    }
}
