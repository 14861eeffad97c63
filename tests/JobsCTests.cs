using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Artifacts, prestige, pets, equipment and fairies, played through the game's own buttons and models.
public class JobsCTests : IClassFixture<GameFixture>
{
    readonly GameFixture game;

    public JobsCTests(GameFixture game)
    {
        this.game = game;
    }

    static T Find<T>() where T : UnityEngine.Object
    {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    // The hero reaches the prestige level and the stage, then prestiges through the hero tab's prestige item, the prestige
    // panel and its warning.
    static void PrestigeAt(int stage)
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        int levels = Math.Max(0, ServerVarsModel.prestigeLevelReq - player.level);
        player.AddGold(player.GetUpgradeCost(player.level, levels));
        player.UpgradePlayer(levels);
        Singleton<StageLogicController>.instance.currentStage = stage;

        Assert.True(Find<PrestigeListItem>().buyButton.SimulateClick());
        // the panel's info button shows the prestige help
        Assert.True(Find<PrestigePanelScript>().infoButton.SimulateClick());
        AlertPanelScript help = Find<AlertPanelScript>();
        Assert.Equal(LocalizationModel.GetLocalizedString("PRESTIGE_HELP"), help.description.text);
        help.yesButton.SimulateClick();
        Find<PrestigePanelScript>().yesButton.SimulateClick();
        Engine.Frame();
        Find<PrestigeWarningPanelScript>().yesButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => !Singleton<PrestigeModel>.instance.isPrestiging, 600));
        GameFixture.FramesUntil(() => GameController.isGameLoaded && RelicsQueue.instance.GetComponentsInChildren<DroppedItem>().Length == 0, 600);
        // the reload syncs the skill points and helpers the prestige brought: let it land
        GameFixture.FramesUntil(() => false, 300);
    }

    // The player taps the reward screen: once to reveal each reward, then again to collect it.
    static void CollectRewards()
    {
        Assert.True(GameFixture.FramesUntil(() =>
        {
            MultiAnimationScreen screen = Find<MultiAnimationScreen>();
            if (screen != null)
            {
                screen.darkScreen.SimulateClick();
            }
            return screen == null;
        }, 1200));
    }

    [Fact]
    public void PrestigeResetsTheRunForRelics()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        double relics = player.relics;
        int prestiges = Singleton<PrestigeModel>.instance.GetPrestigeCount();

        PrestigeAt(200);

        Assert.Equal(1, (int)Singleton<StageLogicController>.instance.currentStage);
        Assert.Equal(1, player.level);
        Assert.Equal(prestiges + 1, Singleton<PrestigeModel>.instance.GetPrestigeCount());
        Assert.Equal(200, Singleton<PrestigeModel>.instance.maxPrestigeStageCount);
        Assert.Equal(relics + 46, Math.Round(player.relics));
        Assert.Null(Find<PrestigePanelScript>());
        Assert.Null(Find<PrestigeWarningPanelScript>());
    }

    [Fact]
    public void PrestigeBelowTheLevelRequirementDoesNothing()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        Assert.True(player.level < ServerVarsModel.prestigeLevelReq);
        Singleton<StageLogicController>.instance.currentStage = 150;
        Singleton<PrestigeModel>.instance.Prestige();
        Assert.False(Singleton<PrestigeModel>.instance.isPrestiging);
        Engine.Frames(30);
        Assert.Equal(150, (int)Singleton<StageLogicController>.instance.currentStage);
        Singleton<StageLogicController>.instance.currentStage = 1;
    }

    [Fact]
    public void ArtifactIsDiscoveredAndUpgradedWithRelics()
    {
        ArtifactModel artifacts = Singleton<ArtifactModel>.instance;
        PlayerModel player = Singleton<PlayerModel>.instance;
        if (player.relics < 20)
        {
            PrestigeAt(200);
        }
        int owned = artifacts.unlockedArtifactCount;
        double relics = Math.Round(player.relics);
        double cost = artifacts.nextArtifactCost;

        Singleton<ArtifactListScript>.instance.buyButton.SimulateClick();
        Engine.Frame();
        ConfirmDiscoverArtifactPanelScript confirm = Find<ConfirmDiscoverArtifactPanelScript>();
        Assert.NotNull(confirm);
        confirm.discoverButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => artifacts.unlockedArtifactCount == owned + 1, 300));
        Engine.Frames(2);
        Assert.Null(Find<ConfirmDiscoverArtifactPanelScript>());
        Assert.Equal(relics - cost, player.relics);
        CollectRewards();
        Assert.Equal(owned + 1, UnityEngine.Object.FindObjectsOfType<ArtifactListItemScript>().Length);

        ArtifactInfo artifact = artifacts.GetAllUnlockedArtifactInfos().First(a => a.level == 1);
        double upgradeCost = Math.Ceiling(artifact.upgradeCost);
        relics = Math.Floor(player.relics);
        artifacts.UpgradeArtifact(artifact.artifactID);
        Assert.Equal(2, (int)artifact.level);
        Assert.Equal(relics - upgradeCost, Math.Floor(player.relics));
        Assert.True(GameFixture.FramesUntil(() => artifact.savedLevel == 2, 600));

        // Without the relics the upgrade is refused.
        player.SpendRelics(Math.Floor(player.relics));
        artifacts.UpgradeArtifact(artifact.artifactID);
        Assert.Equal(2, (int)artifact.level);
        Assert.Equal(0, Math.Floor(player.relics));
    }

    // The equipment chest drops at the stage (as a boss win drops it: it rises, falls, then waits): tapping it collects
    // the pieces dropped since the last collection.
    [Fact]
    public void EquipmentIsCollectedEquippedAndSalvaged()
    {
        EquipmentModel equipment = Singleton<EquipmentModel>.instance;
        PlayerModel player = Singleton<PlayerModel>.instance;
        int before = equipment.GetBackpackCount();
        Singleton<StageLogicController>.instance.currentStage = Math.Max(player.GetMaxStageReached(), ServerVarsModel.equipmentStageMin) + 2 * ServerVarsModel.equipmentStageDelta;
        Assert.True(equipment.GetUncollectedEquipments() >= 2);

        EquipmentDropScript.DropEquipment(true);
        EquipmentDropScript chest = Find<EquipmentDropScript>();
        Assert.True(GameFixture.FramesUntil(() => chest.lwfSprite.currentAnimation == EquipmentDropAnimations.Idle, 300));
        // the player taps it from the host, whose next start drops it again at the stage
        string shown = GameFixture.PlayFromHost("frames 60\nlook\ntap EquipmentDropPrefab(Clone)/touchableButton\nquit\n");
        Assert.Contains("tappable: EquipmentDropPrefab(Clone)/touchableButton", shown);
        equipment = Singleton<EquipmentModel>.instance;
        player = Singleton<PlayerModel>.instance;
        Assert.True(GameFixture.FramesUntil(() => equipment.GetBackpackCount() > before, 300));
        CollectRewards();
        Assert.Equal(0, equipment.GetUncollectedEquipments());
        // the equipment tab shows a row for each piece
        Assert.Equal(equipment.GetBackpackCount(), UnityEngine.Object.FindObjectsOfType<EquipmentListItemScript>().Count(i => i.currentEquipment != null));

        EquipmentInfo worn = equipment.GetBackpackEquipment().Last();
        Singleton<EquipmentController>.instance.EquipEquipment(worn);
        Assert.True(worn.equipped);
        Assert.Same(worn, equipment.GetEquippedInfo(worn.category));

        EquipmentInfo spare = equipment.GetBackpackEquipment().First(e => !e.equipped);
        int count = equipment.GetBackpackCount();
        int diamonds = player.Diamonds;
        EquipmentSalvagePanel panel = Singleton<PanelModel>.instance.CreateEquipmentSalvagePanel();
        panel.InitPanel(spare);
        panel.yesButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => equipment.GetBackpackCount() == count - 1, 300));
        Assert.True(GameFixture.FramesUntil(() => player.Diamonds == diamonds + spare.GetDiamondsForFeeding(), 300));
        Assert.Equal(-1, equipment.GetBackpackIndex(spare.uniqueID));

        // What is worn cannot be salvaged: the panel offers no salvage and the call does nothing.
        panel = Singleton<PanelModel>.instance.CreateEquipmentSalvagePanel();
        panel.InitPanel(worn);
        Assert.False(panel.yesButton.gameObject.activeSelf);
        // its morph button opens the looks to choose for it; closed, they give the panel back
        Assert.False(panel.lookPanel.closingBlocker.gameObject.activeInHierarchy);
        panel.morphButton.SimulateClick();
        Assert.Contains(panel.lookPanel.container.GetComponentsInChildren<EquipmentLookIconScript>(), i => i.applyButton.enabled);
        Assert.False(panel.morphButton.gameObject.activeInHierarchy || panel.smallCloseButton.gameObject.activeInHierarchy);
        panel.lookPanel.closingBlocker.SimulateClick();
        Assert.True(panel.morphButton.gameObject.activeInHierarchy && panel.smallCloseButton.gameObject.activeInHierarchy);
        Assert.False(panel.lookPanel.closingBlocker.gameObject.activeInHierarchy);
        // a look chosen is sent as the looks close, and so is the first look, chosen back once they are open again
        int sent = GameFixture.Requests("/equipment/customize");
        for (int change = 1; change <= 2; change++)
        {
            panel.morphButton.SimulateClick();
            Engine.Frame();
            EquipmentLookIconScript[] looks = panel.lookPanel.container.GetComponentsInChildren<EquipmentLookIconScript>().Where(i => i.applyButton.enabled).ToArray();
            looks.First(i => !i.current.activeSelf && (i == looks[0] || i.original.activeSelf)).applyButton.SimulateClick();
            panel.lookPanel.closingBlocker.SimulateClick();
            Assert.True(GameFixture.FramesUntil(() => GameFixture.Requests("/equipment/customize") == sent + change, 60));
        }
        panel.bigCloseButton.SimulateClick();
        Singleton<EquipmentController>.instance.FeedEquipment(worn);
        Engine.Frames(30);
        Assert.Equal(count - 1, equipment.GetBackpackCount());
        Assert.NotEqual(-1, equipment.GetBackpackIndex(worn.uniqueID));
        Singleton<StageLogicController>.instance.currentStage = 1;
    }

    // A fairy of the FairyController's, bringing that reward.
    static FairyScript SpawnFairy(FairyReward reward)
    {
        FairyScript[] before = UnityEngine.Object.FindObjectsOfType<FairyScript>();
        Singleton<FairyController>.instance.SpawnFairy(reward, 60f);
        return UnityEngine.Object.FindObjectsOfType<FairyScript>().Single(f => !before.Contains(f));
    }

    // A fairy flies in; tapping it drops a chest that opens on the ground and spills its coins.
    [Fact]
    public void TappedFairyDropsItsCoins()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        FairyController fairies = Singleton<FairyController>.instance;
        FairyScript fairy = SpawnFairy(FairyReward.DropCoins);
        double gold = player.gold;
        double reward = fairies.GetFairyGoldAmount();
        Assert.True(reward > 0);

        Assert.True(GameFixture.FramesUntil(() => { fairy.fairyButton.SimulateClick(); return fairy.fairyLWFSprite == null || !fairy.fairyButton.enabled || Find<FairyRewardBarScript>() != null; }, 600));
        Assert.True(GameFixture.FramesUntil(() => Math.Round(player.gold - gold) >= Math.Round(reward) - 1, 1200), "gold " + (player.gold - gold) + " of " + reward);
        // its reward given, it flies away once its Exit animation has ended
        Assert.True(GameFixture.FramesUntil(() => fairy == null, 600));

        // a skill fairy's chest lands, casts its skill and shows its icon; then the fairy and its chest are gone, with
        // nothing thrown on the way
        GameFixture.AssertNoExceptionLogged(() =>
        {
            fairy = SpawnFairy(FairyReward.ActiveSkillCritBoost);
            ChestLWFSprite chest = fairy.chestLWFSprite;
            Assert.True(GameFixture.FramesUntil(() => { fairy.fairyButton.SimulateClick(); return chest.gameObject.activeSelf; }, 600));
            Assert.True(GameFixture.FramesUntil(() => Singleton<ActiveSkillModel>.instance.IsSkillActive(ActiveSkillID.CritBoost), 600));
            Assert.True(GameFixture.FramesUntil(() => fairy == null && chest == null, 600));
        });
    }

    // Eggs come every few hours: the server's clock runs nine more hours ahead for two, and the pet model counts them
    // from a collection nine hours ago. The HUD's eggs button hatches both and the reward screen levels the pets.
    static int hatches;

    static void HatchEggs(GameFixture game)
    {
        PetModel pets = Singleton<PetModel>.instance;
        if (!pets.StartedGivingPets())
        {
            pets.StartGivingPets();
        }
        game.server.clockShift = TimeSpan.FromHours(9 * ++hatches);
        try
        {
            pets.Test_SetSetLastEggCollectionTime(GHTime.currentTimeUTC.AddHours(-9));
            Assert.True(GameFixture.FramesUntil(() => pets.NumberOfEggs == PetModel.MAX_NUMBER_OF_EGGS, 180));
            Singleton<HUD>.instance.eggsButton.SimulateClick();
            Assert.True(GameFixture.FramesUntil(() => pets.NumberOfEggs == 0, 300));
            CollectRewards();
        }
        finally
        {
            game.server.clockShift = TimeSpan.Zero;
        }
    }

    [Fact]
    public void EggsHatchIntoPetsThatAreUsed()
    {
        PetModel pets = Singleton<PetModel>.instance;
        int levels = pets.GetUnlockedPetsInfoListByLevel().Sum(p => p.level);
        HatchEggs(game);
        Assert.Equal(levels + PetModel.MAX_NUMBER_OF_EGGS, pets.GetUnlockedPetsInfoListByLevel().Sum(p => p.level));

        PetInfo pet = pets.GetUnlockedPetsInfoListByLevel().First();
        pets.SetCurrentPet(pet.ID);
        Assert.Equal(pet.ID, pets.currentPet);
        Assert.True(pets.currentDamage > 0);
        PetInfoPanelScript info = Singleton<PanelModel>.instance.CreatePetInfoPanel(pet.ID);
        Assert.Contains(">" + pet.level + "<", info.petLevel.text);
        Assert.False(info.passiveBackground.gameObject.activeSelf);
        info.bigCloseButton.SimulateClick();

        // No egg is waiting now: the button collects nothing.
        pets.Test_SetSetLastEggCollectionTime(GHTime.currentTimeUTC);
        Engine.Frames(70);
        Assert.Equal(0, pets.NumberOfEggs);
        Find<PetTabScript>().eggSlotsButton.SimulateClick();
        Engine.Frames(30);
        Assert.Equal(levels + PetModel.MAX_NUMBER_OF_EGGS, pets.GetUnlockedPetsInfoListByLevel().Sum(p => p.level));

        // the player switches to the first pet, which every player owns; after a restart the server's pet list sets the
        // pets: the current pet is still owned, and the tab lists only owned pets
        Singleton<PetController>.instance.SetPet(PetID.Pet1);
        Engine.Pause(true);
        game.Boot();
        GameFixture.Sync();
        Engine.Frames(60);
        pets = Singleton<PetModel>.instance;
        Assert.Equal(PetID.Pet1, pets.currentPet);
        Assert.True(pets.GetPetInfo(PetID.Pet1).level > 0);
        Singleton<MenuBar>.instance.SwitchTab(Tab.TabPet, false);
        Engine.Frames(2);
        string[] owned = pets.GetUnlockedPetsInfoListByLevel().Select(p => LocalizationModel.GetLocalizedString("PET_NAME_" + p.ID)).OrderBy(n => n).ToArray();
        Assert.Equal(owned, UnityEngine.Object.FindObjectsOfType<PetListItemScript>().Select(i => i.petName.text).OrderBy(n => n).ToArray());
        Singleton<MenuBar>.instance.SwitchTab(Tab.Closed, false);
    }

    // The panel made by the last click of a button, among those already open.
    static T NewPanel<T>(Action click) where T : PanelScript
    {
        T[] before = UnityEngine.Object.FindObjectsOfType<T>();
        click();
        Engine.Frame();
        return UnityEngine.Object.FindObjectsOfType<T>().Single(p => !before.Contains(p));
    }

    // Salvaging an artifact costs diamonds: without them the player is offered diamonds and keeps the artifact;
    // with them the artifact goes and its relics come back.
    [Fact]
    public void ArtifactSalvageNeedsDiamondsAndGivesRelicsBack()
    {
        ArtifactModel artifacts = Singleton<ArtifactModel>.instance;
        PlayerModel player = Singleton<PlayerModel>.instance;
        if (artifacts.unlockedArtifactCount == 0)
        {
            if (player.relics < 2)
            {
                PrestigeAt(200);
            }
            artifacts.BuyArtifact();
            Assert.True(GameFixture.FramesUntil(() => artifacts.unlockedArtifactCount == 1, 300));
            CollectRewards();
        }
        ArtifactInfo artifact = artifacts.GetAllUnlockedArtifactInfos().First();
        int cost = artifacts.GetSalvageCost(artifact.artifactID);
        double back = artifacts.GetSalvageAmount(artifact.artifactID);
        double relics = Math.Round(player.relics);
        player.SpendDiamonds(player.Diamonds, DiamondTransactionType.Local);

        ArtifactInfoPanel info = Singleton<PanelModel>.instance.CreateArtifactInfoPanel(artifact.artifactID);
        Assert.Equal(cost.ToString(), info.salvageButtonCostText.text);
        AlertPanelScript confirm = NewPanel<AlertPanelScript>(() => info.salvageButton.SimulateClick());
        PanelScript funding = NewPanel<PanelScript>(() => confirm.yesButton.SimulateClick());
        Engine.Frames(30);
        Assert.True(artifact.isUnlocked);
        Assert.Equal(relics, Math.Round(player.relics));
        Assert.Equal(0, player.Diamonds);
        funding.smallCloseButton.SimulateClick();

        player.AddDiamonds(cost, DiamondTransactionType.Local);
        confirm = NewPanel<AlertPanelScript>(() => info.salvageButton.SimulateClick());
        confirm.yesButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => !artifact.isUnlocked, 300));
        Engine.Frames(2);
        Assert.Equal(relics + back, Math.Round(player.relics));
        Assert.Equal(0, player.Diamonds);
        Assert.Null(Find<ArtifactInfoPanel>());
    }

    // A pet of the player's is out (the pet tutorial done) and a fresh monster of the wave can take blows.
    static void PetOnAFreshWave(GameFixture game)
    {
        PetModel pets = Singleton<PetModel>.instance;
        StageLogicController stage = Singleton<StageLogicController>.instance;
        MonsterModel monster = Singleton<MonsterModel>.instance;
        if (pets.GetUnlockedPetsInfoListByLevel().Count == 0)
        {
            HatchEggs(game);
        }
        Singleton<TutorialModel>.instance.CompleteTutorial(TutorialID.PetTab);
        // as the pet tab's switch button does: the pet's own look and quick-time effects come with it
        Singleton<PetController>.instance.SetPet(pets.GetUnlockedPetsInfoListByLevel().First().ID);
        if (stage.isBossBattle)
        {
            stage.currentStageLogic.ForfitBoss();
        }
        GameFixture.FramesUntil(() => !stage.currentStageLogic.isPlayingDeathAnimation, 300);
        stage.currentStageLogic.SetStage(stage.currentStage);
        // a new monster takes blows only once its kill animation time (real time) has passed
        GameFixture.FramesUntil(() => (DateTime.Now - monster.GetCurrentMonsterSpawnTime()).TotalSeconds > ServerVarsModel.killAnimationTime, 600);
    }

    // The pet strikes the monster once every so many taps; the hero is held back so that only the pet's blows count.
    [Fact]
    public void PetStrikesAfterTaps()
    {
        PetModel pets = Singleton<PetModel>.instance;
        StageLogicController stage = Singleton<StageLogicController>.instance;
        MonsterModel monster = Singleton<MonsterModel>.instance;
        PetOnAFreshWave(game);

        // only the pet's own blows count: a clan ship or hired helpers may hit the same monster meanwhile
        double petDamage = 0;
        Action<double, DamageType> damageHandler = (damage, type) => { if (type == DamageType.Pet) petDamage += damage; };
        stage.DamageDealtToMonsterDelegate += damageHandler;
        Singleton<PlayerController>.instance.SetCanAttack(false);
        try
        {
            for (int i = 0; i < pets.GetTapCountToAttack() - 1; i++)
            {
                GameFixture.TapScreen();
            }
            Assert.Equal(0, petDamage);
            GameFixture.TapScreen();
            Assert.Equal(pets.GetNormalAttack(), petDamage, 6);
        }
        finally
        {
            Singleton<PlayerController>.instance.SetCanAttack(true);
            stage.DamageDealtToMonsterDelegate -= damageHandler;
        }
    }

    // The pet's quick-time event comes after its cooldown: taps charge the pet, then a tap on the pet unleashes its
    // big blow. Once the event has expired, a tap on the pet does nothing.
    [Fact]
    public void PetQuickTimeEventChargesThenStrikes()
    {
        PetModel pets = Singleton<PetModel>.instance;
        MonsterModel monster = Singleton<MonsterModel>.instance;
        PetController petController = Singleton<PetController>.instance;
        PetOnAFreshWave(game);
        QTEInfo qte = Singleton<QTEModel>.instance.allQTEInfo[QTEType.PetAttack];
        Singleton<PlayerController>.instance.SetCanAttack(false);
        try
        {
            bool ready = false;
            Singleton<QTEController>.instance.OnQTEReady += type => ready |= type == QTEType.PetAttack;
            // at the latest one cooldown and one expiry from now, in quarter-second frames
            for (int i = 0; i < (qte.cooldownTime * (1 + qte.randomness) + qte.expireTime + 1) * 4 && !ready; i++)
            {
                Engine.Frame(0.25f);
            }
            Assert.True(ready);
            for (int i = 0; i < petController.mashQTENumTaps; i++)
            {
                GameFixture.TapScreen();
            }
            // charged, the pet flies up with its orbs and waits for its finishing tap
            PetObject pet = petController.petObject;
            Assert.True(GameFixture.FramesUntil(() => !pet.isMoving, 60));
            Assert.NotEmpty(pet.mashQTEPetOrbList);
            Assert.All(pet.mashQTEPetOrbList, o => Assert.True(o.orbIndicator.activeSelf));
            GameFixture.FramesUntil(() => (DateTime.Now - monster.GetCurrentMonsterSpawnTime()).TotalSeconds > ServerVarsModel.killAnimationTime, 600);
            double hp = monster.GetMonsterCurrentHP();
            Vector3 onPet = petController.petButton.transform.position;
            petController.petButton.TouchAction(0, TouchType.Began, onPet);
            petController.petButton.TouchAction(0, TouchType.Ended, onPet);
            Assert.Equal(Math.Max(0, hp - pets.GetQTEBigAttack()), monster.GetMonsterCurrentHP(), 6);
            // its burst ends the event: the orbs go out and the pet comes back
            Assert.True(GameFixture.FramesUntil(() => pet.mashQTEPetOrbList.All(o => !o.orbIndicator.activeSelf) && !pet.isMoving, 300));
        }
        finally
        {
            Singleton<PlayerController>.instance.SetCanAttack(true);
        }
    }

    // A video fairy's chest offers its reward for watching a video: the player who says no thanks gets nothing.
    [Fact]
    public void VideoFairyDeclinedGivesNothing()
    {
        FairyController fairies = Singleton<FairyController>.instance;
        FairyScript fairy = SpawnFairy(FairyReward.VideoAdsCoins);
        Assert.True(GameFixture.FramesUntil(() => { fairy.fairyButton.SimulateClick(); return Find<FairyPanelScript>() != null; }, 600));
        Assert.True(fairies.isVideo);

        int coins = UnityEngine.Object.FindObjectsOfType<CoinDroppedItem>().Length;
        Find<FairyPanelScript>().noButton.SimulateClick();
        Engine.Frames(2);
        Assert.Null(Find<FairyPanelScript>());
        Assert.False(fairies.isVideo);
        Assert.True(UnityEngine.Object.FindObjectsOfType<CoinDroppedItem>().Length <= coins);
    }

    // Watch Video keeps the panel open for the video's 30 s, then turns its button to Collect, which gives the reward: a
    // gold pot's gold, or the server's diamonds, which the fairies give while the server's limit is not reached.
    [Fact]
    public void VideoFairyGivesItsRewardAfterTheVideo()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        FairyController fairies = Singleton<FairyController>.instance;
        // once the game has synced with the server (its sync loop), the fairies offer diamonds
        Singleton<AccountModel>.instance.SyncPlayer(true);
        Assert.True(GameFixture.FramesUntil(() => player.diamondReceivedFairy < player.diamondMaxFairy, 300));
        foreach (FairyReward reward in new[] { FairyReward.VideoAdsCoins, FairyReward.VideoAdsDiamonds })
        {
            // a video fairy, as FairyController.GenerateReward makes one
            fairies.isVideo = true;
            FairyScript fairy = SpawnFairy(reward);
            Assert.True(GameFixture.FramesUntil(() => { fairy.fairyButton.SimulateClick(); return Find<FairyPanelScript>() != null; }, 600));
            FairyPanelScript panel = Find<FairyPanelScript>();
            double gold = player.gold;
            int diamonds = player.Diamonds;
            panel.yesButton.SimulateClick();
            Assert.True(GameFixture.FramesUntil(() => !panel.noButton.gameObject.activeSelf, 2400));
            Assert.Equal(LocalizationModel.GetLocalizedString("COLLECT"), panel.yesButtonText.text);
            panel.yesButton.SimulateClick();
            Assert.True(GameFixture.FramesUntil(() => reward == FairyReward.VideoAdsCoins ? player.gold > gold : player.Diamonds > diamonds, 1200));
            Assert.Null(Find<FairyPanelScript>());
            Assert.False(fairies.isVideo);
            Assert.True(GameFixture.FramesUntil(() => Find<FairyRewardBarScript>() == null && fairy == null, 1200));
        }
    }
}
