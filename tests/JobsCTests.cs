using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Artifacts, prestige, pets, equipment and fairies, played through the game's own buttons and models.
[Collection("game")]
public class JobsCTests
{
    readonly GameFixture game;

    public JobsCTests(GameFixture game)
    {
        this.game = game;
    }

    static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    // The hero reaches the prestige level and the stage, then prestiges through the prestige panel and its warning.
    // The art is missing, so the hero's prestige animation never ends: the test brings the end it would bring.
    static void PrestigeAt(int stage)
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        int levels = Math.Max(0, ServerVarsModel.prestigeLevelReq - player.level);
        player.AddGold(player.GetUpgradeCost(player.level, levels));
        player.UpgradePlayer(levels);
        Singleton<StageLogicController>.instance.currentStage = stage;

        Singleton<PanelModel>.instance.CreatePrestigePanel().yesButton.SimulateClick();
        Engine.Frame();
        Find<PrestigeWarningPanelScript>().yesButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() =>
        {
            Singleton<PlayerController>.instance.stateHandler.OnCallbackTriggered(PlayerAnimationStateHandler.CallbackActions.Prestige);
            return !Singleton<PrestigeModel>.instance.isPrestiging;
        }, 600));
        GameFixture.FramesUntil(() => GameController.isGameLoaded && RelicsQueue.instance.GetComponentsInChildren<DroppedItem>().Length == 0, 600);
        Engine.Frames(120);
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
    }

    // The equipment chest waits at the stage: tapping it collects the pieces dropped since the last collection
    // (its drop animation has no art, so the test makes the call the tap makes).
    [Fact]
    public void EquipmentIsCollectedEquippedAndSalvaged()
    {
        EquipmentModel equipment = Singleton<EquipmentModel>.instance;
        PlayerModel player = Singleton<PlayerModel>.instance;
        int before = equipment.GetBackpackCount();
        Singleton<StageLogicController>.instance.currentStage = Math.Max(player.GetMaxStageReached(), ServerVarsModel.equipmentStageMin) + 2 * ServerVarsModel.equipmentStageDelta;
        Assert.True(equipment.GetUncollectedEquipments() >= 2);

        Singleton<EquipmentController>.instance.AddEquipment();
        Assert.True(GameFixture.FramesUntil(() => equipment.GetBackpackCount() > before, 300));
        CollectRewards();
        Assert.Equal(0, equipment.GetUncollectedEquipments());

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
        panel.bigCloseButton.SimulateClick();
        Singleton<EquipmentController>.instance.FeedEquipment(worn);
        Engine.Frames(30);
        Assert.Equal(count - 1, equipment.GetBackpackCount());
        Assert.NotEqual(-1, equipment.GetBackpackIndex(worn.uniqueID));
        Singleton<StageLogicController>.instance.currentStage = 1;
    }

    // A fairy flies in; tapping it drops a chest that opens on the ground and spills its coins.
    [Fact]
    public void TappedFairyDropsItsCoins()
    {
        PlayerModel player = Singleton<PlayerModel>.instance;
        FairyController fairies = Singleton<FairyController>.instance;
        fairies.SpawnFairy(FairyReward.DropCoins, 60f);
        FairyScript fairy = Find<FairyScript>();
        double gold = player.gold;
        double reward = fairies.GetFairyGoldAmount();
        Assert.True(reward > 0);

        Assert.True(GameFixture.FramesUntil(() => { fairy.fairyButton.SimulateClick(); return fairy.fairyLWFSprite == null || !fairy.fairyButton.enabled || Find<FairyRewardBarScript>() != null; }, 600));
        Assert.True(GameFixture.FramesUntil(() => Math.Round(player.gold - gold) >= Math.Round(reward) - 1, 1200), "gold " + (player.gold - gold) + " of " + reward);
    }

    // Eggs come every few hours: the server's clock runs nine hours ahead for two, and the pet model counts them
    // from a collection nine hours ago. The egg button hatches both; the reward screen levels the pets; one is used.
    [Fact]
    public void EggsHatchIntoPetsThatAreUsed()
    {
        PetModel pets = Singleton<PetModel>.instance;
        if (!pets.StartedGivingPets())
        {
            pets.StartGivingPets();
        }
        int levels = pets.GetUnlockedPetsInfoListByLevel().Sum(p => p.level);
        game.server.clockShift = TimeSpan.FromHours(9);
        try
        {
            pets.Test_SetSetLastEggCollectionTime(GHTime.currentTimeUTC.AddHours(-9));
            Assert.True(GameFixture.FramesUntil(() => pets.NumberOfEggs == PetModel.MAX_NUMBER_OF_EGGS, 180));
            Find<PetTabScript>().eggSlotsButton.SimulateClick();
            Assert.True(GameFixture.FramesUntil(() => pets.NumberOfEggs == 0, 300));
            CollectRewards();
        }
        finally
        {
            game.server.clockShift = TimeSpan.Zero;
        }
        Assert.Equal(levels + PetModel.MAX_NUMBER_OF_EGGS, pets.GetUnlockedPetsInfoListByLevel().Sum(p => p.level));

        PetInfo pet = pets.GetUnlockedPetsInfoListByLevel().First();
        pets.SetCurrentPet(pet.ID);
        Assert.Equal(pet.ID, pets.currentPet);
        Assert.True(pets.currentDamage > 0);

        // No egg is waiting now: the button collects nothing.
        pets.Test_SetSetLastEggCollectionTime(GHTime.currentTimeUTC);
        Engine.Frames(70);
        Assert.Equal(0, pets.NumberOfEggs);
        Find<PetTabScript>().eggSlotsButton.SimulateClick();
        Engine.Frames(30);
        Assert.Equal(levels + PetModel.MAX_NUMBER_OF_EGGS, pets.GetUnlockedPetsInfoListByLevel().Sum(p => p.level));
    }
}
