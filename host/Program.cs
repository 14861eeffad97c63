// The start: does the Unity player's part and no more. It starts the game-server stand-in on 127.0.0.1
// and points the game at it, builds each scene's objects when the game loads that scene (there is no
// scene data: a scene's objects are its singletons, made through the game's own InstanceController),
// runs frames, feeds the input it reads as typed lines, and prints what the game shows.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

public static class Program
{
    public static int Main(string[] args)
    {
        GameServer.Server server = new GameServer.Server();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Start());

        Run(Console.In, Console.Out);

        server.Stop();
        return 0;
    }

    // Boots the game from its first scene, then plays the typed lines until "quit", the end of the input,
    // or the game quitting itself.
    public static void Run(TextReader input, TextWriter output)
    {
        paused = false;
        Boot();
        Frames(2);
        Report(output);

        string line;
        while (!Engine.quitRequested && (line = input.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }

            switch (words[0])
            {
                case "tap":
                    Tap(words.Length > 1 ? words[1] : null, output);
                    Frames(2);
                    break;
                case "click":
                    Click(words.Length > 1 ? words[1] : string.Empty, output);
                    Frames(1);
                    break;
                case "type":
                    Type(words.Length > 1 ? words[1] : string.Empty, output);
                    Frames(1);
                    break;
                case "look":
                    Look(output);
                    break;
                case "key":
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Frames(1);
                    break;
                case "frames":
                    Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                    break;
                case "pause":
                    Engine.Pause(true);
                    paused = true;
                    break;
                case "resume":
                    Engine.Pause(false);
                    paused = false;
                    Frames(1);
                    break;
                case "quit":
                    Engine.quitRequested = true;
                    break;
                default:
                    output.WriteLine("host: commands are tap [PATH], look, click PATH [N], type [PATH] TEXT, key KEYCODE, frames N, pause, resume, quit");
                    break;
            }
            Report(output);
        }

        Engine.Quit();
        Report(output);
    }

    // A paused application runs no frames: its frames' time passes without the game.
    static bool paused;

    // The player's frames come at its frame rate: each takes at least 1/60 s of wall time, so that what the game
    // waits for in real time (the server's answers) comes between them as it would.
    static void Frames(int count)
    {
        for (int i = 0; i < count && !Engine.quitRequested; i++)
        {
            Stopwatch frameTime = Stopwatch.StartNew();
            if (!paused)
            {
                Engine.Frame();
            }
            TimeSpan left = TimeSpan.FromSeconds(1f / 60f) - frameTime.Elapsed;
            if (left > TimeSpan.Zero)
            {
                Thread.Sleep(left);
            }
        }
    }

    // The game's first scene, as the Unity player loads it at a start of the program (no instance is registered yet);
    // each later scene is built when the game asks for it.
    public static void Boot()
    {
        InstanceController.Clear();
        Engine.sceneLoaded -= BuildScene;
        Engine.sceneLoaded += BuildScene;
        SetPrefabData();
        BuildScene(Engine.sceneNames[0]);
    }

    // LoadingScene holds the loading screen; PlayScene every other singleton of the game.
    static void BuildScene(string sceneName)
    {
        Type loadingScene = typeof(LoadingScene);
        IEnumerable<Type> singletons = typeof(GameController).Assembly.GetTypes()
            .Where(t => !t.IsAbstract && t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>));
        List<Type> sceneTypes = sceneName == "LoadingScene" ? new List<Type> { loadingScene } : singletons.Where(t => t != loadingScene).Concat(sceneQueues).ToList();

        // the first scene (at the start, or loaded again by GameController.RestartGame) starts the game over
        if (sceneName == "LoadingScene")
        {
            InstanceController.Clear();
        }

        List<GameObject> sceneObjects = new List<GameObject>();
        foreach (Type type in sceneTypes)
        {
            GameObject go = new GameObject(type.Name);
            go.SetActive(false);
            MonoBehaviour singleton = (MonoBehaviour)go.AddComponent(type);
            SetSceneData(singleton);
            InstanceController.RegisterInstance(singleton);
            sceneObjects.Add(go);
        }
        // the list whose rows the equipment controller animates is the equipment tab's, a scene object of its own
        if (sceneName != "LoadingScene")
        {
            EquipmentController equipmentController = (EquipmentController)InstanceController.GetInstance(typeof(EquipmentController));
            UnityEngine.Object.Destroy(equipmentController.scrollList.gameObject);
            equipmentController.scrollList = (EquipmentScrollListScript)InstanceController.GetInstance(typeof(EquipmentScrollListScript));
        }
        foreach (GameObject go in sceneObjects)
        {
            go.SetActive(true);
        }
    }

    // Objects of the play scene that are no Singleton<T> (they find themselves through InstanceController) but hold scene
    // data, and the pet tab, which nothing asks for but its own buttons.
    static readonly Type[] sceneQueues = { typeof(CoinsQueue), typeof(DiamondsQueue), typeof(PetTabScript) };

    // The lists that the scene holds and that the game's code cannot go without: the serialized-field wiring
    // leaves lists empty (DESIGN.md), so the player puts in as many entries as the code indexes; and the scene's
    // scripts that nothing else creates, each where the code that uses it implies.
    static void SetSceneData(MonoBehaviour singleton)
    {
        int tabs = Enum.GetValues(typeof(Tab)).Length - 1;
        if (singleton is MenuBar menuBar)
        {
            menuBar.notificationCircles = Children<CircleCountScript>(menuBar, "notificationCircle", tabs);
            menuBar.tabButtonSprites = Children<tk2dSlicedSprite>(menuBar, "tabButton", tabs);
            menuBar.tabButtonIcons = Children<tk2dSprite>(menuBar, "tabButtonIcon", tabs);
            // the tutorials dim and lock the tab buttons: each has a collider, a sprite and an icon
            foreach (tk2dUIItem tabButton in new[] { menuBar.tab1TabButton, menuBar.tab2TabButton, menuBar.tab3TabButton, menuBar.tab4TabButton, menuBar.tab5TabButton, menuBar.tab6TabButton })
            {
                tabButton.gameObject.AddComponent<BoxCollider>();
                tabButton.gameObject.AddComponent<tk2dSlicedSprite>();
                Child<tk2dSprite>(tabButton.transform, "Icon");
            }
            // The perk tab's content, inside its scroll list: its tab script and one list item per perk.
            menuBar.content6.SetParent(menuBar.scrollList6.transform, false);
            PerkTabScript perkTab = menuBar.content6.gameObject.AddComponent<PerkTabScript>();
            foreach (PerkID id in Enum.GetValues(typeof(PerkID)).Cast<PerkID>().Where(p => p != PerkID.None))
            {
                PerkListItemScript perk = Child<PerkListItemScript>(menuBar.content6, "PerkListItem" + id);
                perk.perkID = id;
                perk.perkTab = perkTab;
            }
            // and beside them the items that give diamonds for a like or a follow
            foreach (SocialMediaEnum site in Enum.GetValues(typeof(SocialMediaEnum)))
            {
                Child<SocialMediaPerkListItem>(menuBar.content6, "SocialMediaPerkListItem" + site).perk = site;
            }
            // and the holiday bundle's item, which takes itself off when the game loads after the offer's end
            Child<HolidayBundleListItemScript>(menuBar.content6, "HolidayBundleListItem");
        }
        else if (singleton is RewardAnimationController rewardAnimation)
        {
            rewardAnimation.multiAnimationScreenPrefab = Resources.Load<GameObject>("Prefabs/MultiAnimationScreen");
        }
        else if (singleton is FairyController fairyController)
        {
            // the fairy, a prefab of its own, and its animation, whose Exit's end lets it fly away
            fairyController.fairyPrefab = Resources.Load<GameObject>("Prefabs/FairyPrefab");
            fairyController.fairyPrefab.GetComponent<FairyScript>().fairyLWFSprite.animationFlagsAsset.assetPath = "Assets/Resources/LWF/Fairy/Fairy_flags.txt";
        }
        else if (singleton is GameController gameController)
        {
            // The device's part of push notifications: once the game has loaded its options, with notifications on, the
            // platform hands the game the device's push token.
            gameController.GameLoadedDelegate += () =>
            {
                if (Singleton<OptionsController>.instance.optionNotification)
                {
                    Singleton<PushNotificationModel>.instance.deviceToken = pushToken;
                }
            };
        }
        else if (singleton is HUD hud)
        {
            // the daily reward button that the HUD scales and places is the DailyRewardButton's own
            UnityEngine.Object.Destroy(hud.dailyRewardButton.gameObject);
            hud.dailyRewardButton = hud.dailyRewardButtonScript.dailyRewardButton;
            // the buttons that the HUD slides in and out; the offline and cheater gold buttons wait outside
            foreach (tk2dUIItem button in new[] { hud.tournamentButton, hud.dailyRewardButton, hud.inactiveGoldButton, hud.cheaterGoldButton, hud.eggsButton, hud.announcementButton })
            {
                button.gameObject.AddComponent<UILocationInfo>().moveInOnStart = button != hud.inactiveGoldButton && button != hud.cheaterGoldButton;
            }
            hud.cheaterGoldButton.gameObject.AddComponent<CheaterGoldButtonScript>();
            // shown by ShowCheaterGoldButton only
            hud.cheaterGoldButton.gameObject.SetActive(false);
            // the script of the eggs button, which hatches the waiting eggs, and the Valentine's event's button
            hud.eggsButton.gameObject.AddComponent<EggsButton>();
            Child<ValentinesButtonScript>(hud.transform, "ValentinesButton");
            foreach (ActiveSkillID id in CastSkills())
            {
                Child<ActiveSkillButton>(hud.activeSkillButtonsGO.transform, "ActiveSkillButton" + id).activeSkillID = id;
            }
        }
        else if (singleton is ArtifactListScript artifactList)
        {
            // an artifact's multi-buy button, shown after quick upgrades
            artifactList.listItemPrefab.GetComponent<ArtifactListItemScript>().multiBuyButton.gameObject.SetActive(false);
        }
        else if (singleton is BossButtonScript bossButton)
        {
            // the boss button slides in when a boss can be fought or left, and waits outside till then
            bossButton.gameObject.AddComponent<UILocationInfo>().moveInOnStart = false;
        }
        else if (singleton is DiamondsQueue diamondsQueue)
        {
            diamondsQueue.prefab.gameObject.AddComponent<DiamondType>();
        }
        else if (singleton is StageProgressionScript stageProgression)
        {
            stageProgression.stageFillerColors = Enumerable.Repeat(Color.white, Enum.GetValues(typeof(BackgroundType)).Length - 1).ToList();
        }
        else if (singleton is PlayerController playerController)
        {
            // the hero's effect pools: their templates hold an animation, below the depth that the wiring reaches
            foreach (LWFQueue queue in playerController.GetComponentsInChildren<LWFQueue>(true))
            {
                queue.prefab.sprite = Child<LWFSprite>(queue.prefab.transform, "sprite");
            }
            // the hero's animation, which its state handler plays, and the shadow clone's (the hero's LWF too)
            playerController.stateHandler.playerSprite = playerController.playerSprite;
            playerController.playerSprite.animationFlagsAsset.assetPath = "Assets/Resources/LWF/Player/Player_flags.txt";
            playerController.stateHandler.shadowCloneSprite.animationFlagsAsset.assetPath = "Assets/Resources/LWF/Player/Player_flags.txt";
        }
        else if (singleton is CoinsQueue coinsQueue)
        {
            UnityEngine.Object.Destroy(coinsQueue.prefab.gameObject);
            coinsQueue.prefab = Child<CoinDroppedItem>(coinsQueue.transform, "prefab");
        }
        else if (singleton is StatsDisplayScript statsDisplay)
        {
            CircleSkillFiller filler = statsDisplay.petAttackProgressFiller;
            foreach (GameObject semiCircle in new[] { filler.skillSemiCircle1, filler.skillSemiCircle2, filler.blockerSemiCircle })
            {
                Child<tk2dSprite>(semiCircle.transform, "sprite");
            }
        }
        else if (singleton is PlayerTabScript playerTab)
        {
            foreach (ActiveSkillID id in CastSkills())
            {
                Child<ActiveSkillListItemScript>(playerTab.transform, "ActiveSkillListItem" + id).id = id;
            }
            // the hero tab's list item whose button opens the prestige panel
            Child<PrestigeListItem>(playerTab.transform, "PrestigeListItem");
        }
        else if (singleton is PanelModel panelModel)
        {
            // Not a scene object: the panel is kept here once CreateSkillTreePanel has made it.
            UnityEngine.Object.Destroy(panelModel.skillTreePanel.gameObject);
            panelModel.skillTreePanel = null;
        }
        else if (singleton is HelperTabScript helperTab)
        {
            // The list item prefab holds one skill slot per skill of the helper that has the most.
            InfoDoc skills = InfoDocs.GetInfoDoc("HelperSkillInfo");
            int slots = Enumerable.Range(0, skills.GetRowCount()).GroupBy(row => skills.GetCellString(row, "Owner")).Max(g => g.Count());
            helperTab.listItemPrefab = (GameObject)Resources.Load("Prefabs/HelperPanelListItem");
            HelperPanelListItem item = helperTab.listItemPrefab.GetComponent<HelperPanelListItem>();
            item.helperSkillSlots = Children<HelperSkillSlot>(item, "HelperSkillSlot", slots);
        }
        else if (singleton is HelperController helperController)
        {
            // The spawn effect that shows a hired helper, and the helpers standing on the ground, each with its
            // animation (one LWF for all helpers) and its touch box, and beside it the projectile its attacks throw.
            helperController.spawnLwfQueue.prefab.sprite = Child<LWFSprite>(helperController.spawnLwfQueue.prefab.transform, "sprite");
            helperController.spawnLwfQueue.prefab.sprite.animationFlagsAsset.assetPath = "Assets/Resources/LWF/HelperSpawn/HelperSpawn_flags.txt";
            InfoDoc helperInfo = InfoDocs.GetInfoDoc("HelperInfo");
            for (int row = 0; row < helperInfo.GetRowCount(); row++)
            {
                HelperLWFSprite sprite = Child<HelperLWFSprite>(helperController.helperLWFBaseGO.transform, helperInfo.GetCellString(row, "HelperID"));
                sprite.helperID = (HelperID)Enum.Parse(typeof(HelperID), sprite.name);
                sprite.animationFlagsAsset.assetPath = "Assets/Resources/LWF/Helpers/Helpers_flags.txt";
                sprite.UseCombinedMeshRenderer();
                // its mesh, whose texture its level's parts are painted on (blank: the art is not here)
                sprite.gameObject.AddComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D();
                sprite.transform.localPosition = new Vector3((row % 2 == 0 ? -1f : 1f) * (1.2f + 0.3f * (row / 2)), 0.4f * (row / 2), 0f);
                sprite.gameObject.AddComponent<BoxCollider>();
                sprite.gameObject.AddComponent<TouchableButton>();
                Helper helper = sprite.gameObject.AddComponent<Helper>();
                UnityEngine.Object.Destroy(helper.helperProjectile.gameObject);
                Type projectileType = helperInfo.GetCellString(row, "HelperType") == "Melee" ? typeof(HelperProjectileMelee) : helperInfo.GetCellString(row, "HelperType") == "Ranged" ? typeof(HelperProjectileRange) : typeof(HelperProjectileMagic);
                GameObject projectile = new GameObject(sprite.name + "Projectile");
                projectile.transform.SetParent(helperController.helperLWFBaseGO.transform, false);
                projectile.transform.localPosition = sprite.transform.localPosition;
                projectile.SetActive(false);
                projectile.AddComponent<BoxCollider>().isTrigger = true;
                projectile.AddComponent<Rigidbody>().isKinematic = true;
                helper.helperProjectile = (HelperProjectile)projectile.AddComponent(projectileType);
            }
        }
        else if (singleton is MonsterController monsterController)
        {
            // the monster's hit box, which the helpers' projectiles fly to
            monsterController.monsterContainer.tag = "enemy";
            monsterController.monsterContainer.AddComponent<BoxCollider>().isTrigger = true;
            // Hand of Midas's pot, which the skill shows over the monster (no flags: nothing waits for its animations)
            monsterController.midasPotList.Add(Child<LWFSprite>(monsterController.transform, "midasPot"));
            monsterController.midasPotList[0].gameObject.SetActive(false);
            // Not a scene object: the current pot is the one the skill took from the list.
            UnityEngine.Object.Destroy(monsterController.currentMidasPot.gameObject);
            monsterController.currentMidasPot = null;
        }
    }

    // The device's push token, the same for the program's run.
    static readonly string pushToken = Guid.NewGuid().ToString("N");

    // The skills cast from the HUD's buttons; DoubleDamage and PowerOfSwipe come from perks.
    static IEnumerable<ActiveSkillID> CastSkills()
    {
        return Enum.GetValues(typeof(ActiveSkillID)).Cast<ActiveSkillID>().Where(id => id != ActiveSkillID.None && id != ActiveSkillID.DoubleDamage && id != ActiveSkillID.PowerOfSwipe);
    }

    // What the panels' prefabs hold and their code cannot go without (lists, a component on a child), put in the
    // prefab as loaded by path, so that every panel made from it has them. The shop shows its six offers of the day.
    static void SetPrefabData()
    {
        DailyRewardPanelScript dailyReward = Resources.Load<GameObject>("Prefabs/DailyRewardPanelPrefab").GetComponent<DailyRewardPanelScript>();
        dailyReward.DailyRewardSlots = Children<DailyRewardSlot>(dailyReward, "dailyRewardSlot", dailyReward.numDailySlots).Select(s => s.gameObject).ToArray();

        ShopPanelScript shop = Resources.Load<GameObject>("Prefabs/ShopPanelPrefab").GetComponent<ShopPanelScript>();
        shop.shopPanelItems = Children<ShopPanelItemScript>(shop, "shopPanelItem", 6);

        ShopChestInfoPanelScript chestInfo = Resources.Load<GameObject>("Prefabs/ShopChestInfoPanelPrefab").GetComponent<ShopChestInfoPanelScript>();
        chestInfo.itemGOs = Children<Transform>(chestInfo, "item", 4).Select(t => t.gameObject).ToArray();
        chestInfo.itemDescTexts = Children<TMPro.TextMeshPro>(chestInfo, "itemDesc", 4);
        chestInfo.itemCountTexts = Children<TMPro.TextMeshPro>(chestInfo, "itemCount", 4);
        chestInfo.itemIcons = Children<tk2dSprite>(chestInfo, "itemIcon", 4);

        BundlePanelScript bundle = Resources.Load<GameObject>("Prefabs/BundlePanelPrefab").GetComponent<BundlePanelScript>();
        bundle.textArray = Children<TMPro.TextMeshPro>(bundle, "text", 7);

        RewardPS rewardPS = Resources.Load<GameObject>("Prefabs/MultiAnimationScreen").GetComponent<MultiAnimationScreen>().rewardPSPrefab.GetComponent<RewardPS>();
        rewardPS.whiteImageSprite.gameObject.AddComponent<CircleCropScript>();
        rewardPS.spriteCollections = Children<tk2dSpriteCollectionData>(rewardPS, "spriteCollection", typeof(RewardPS).GetNestedType("SpriteCollection", System.Reflection.BindingFlags.NonPublic).GetEnumValues().Length);

        // a talent button for each talent, at the talent's index; a button for each language the game offers; the Valentine's
        // panel's three task boxes (clan message, Chesterson, clan crates); the lore book's row that its helper buttons go in
        SkillTreePanelScript skillTree = Resources.Load<SkillTreePanelScript>("Prefabs/SkillTreePanel");
        skillTree.skillTreeButtons = Enum.GetValues(typeof(TalentID)).Cast<TalentID>().Where(t => t != TalentID.None).Select(t =>
        {
            TalentItemScript talent = Child<TalentItemScript>(skillTree.mainContainer.transform, "Talent" + t);
            talent.skillTreeID = t;
            talent.localizationTextHeader = "TALENT_" + t;
            return talent.gameObject.AddComponent<tk2dUIItem>();
        }).ToArray();
        LanguageSelectPanelScript languages = Resources.Load<LanguageSelectPanelScript>("Prefabs/LanguageSelectPanelPrefab");
        languages.buttons = Enum.GetValues(typeof(Language)).Cast<Language>().Where(l => l != Language.MaxLanguageSize).Select(l =>
        {
            LanguageButtonUIItem button = Child<LanguageButtonUIItem>(languages.transform, l.ToString());
            button.language = l;
            return button;
        }).ToArray();
        ValentinesPanelScript valentines = Resources.Load<ValentinesPanelScript>("Prefabs/ValentinesPanelPrefab");
        valentines.rewardBoxes = Children<ValentinesRewardBoxScript>(valentines, "rewardBox", 3);
        LoreBookScript loreBook = Resources.Load<LoreBookScript>("Prefabs/LoreBookPanelPrefab");
        Child<Transform>(loreBook.HelperButtonRowPrefab.transform, "buttons");
        // the prestige panel's info button, which sends its click to the panel by message (its InfoButtonHandler)
        PrestigePanelScript prestige = Resources.Load<PrestigePanelScript>("Prefabs/PrestigePanelPrefab");
        prestige.infoButton.sendMessageTarget = prestige.gameObject;
        prestige.infoButton.SendMessageOnClickMethodName = "InfoButtonHandler";

        // the fairy's video panel stays open through the video: its code closes it on No or on Collect (FairyScript), its
        // only ways out, so it has no close buttons
        FairyPanelScript fairyPanel = Resources.Load<FairyPanelScript>("Prefabs/FairyPanelPrefab");
        fairyPanel.pressButtonDestroyPanel = false;
        UnityEngine.Object.Destroy(fairyPanel.smallCloseButton.gameObject);
        UnityEngine.Object.Destroy(fairyPanel.bigCloseButton.gameObject);
        fairyPanel.smallCloseButton = fairyPanel.bigCloseButton = null;

        // the script a prefab holds where the code makes the panel from its path and never asks for it by its type
        Resources.Load<AccountVerifyPanelScript>("Prefabs/AccountVerifyPanelPrefab");
        Resources.Load<AccountDetailsPanelScript>("Prefabs/AccountDetailsPanelPrefab");
        Resources.Load<AccountCreatePanelScript>("Prefabs/AccountCreatePanelPrefab");
        // a new player's intro, its animation and its tap text (in a box of its own, which the intro hides)
        GameIntroScript intro = Resources.Load<GameIntroScript>("Prefabs/GameIntro");
        intro.introLWF.animationFlagsAsset.assetPath = "Assets/Resources/LWF/GameIntro/GameIntro_flags.txt";
        GameObject tapTextBox = new GameObject("tapTextBox");
        tapTextBox.transform.SetParent(intro.transform, false);
        intro.translatedTapText.transform.SetParent(tapTextBox.transform, false);
        // the animations that the game waits for: the equipment chest's and the skill point's drop, Doom's
        Resources.Load<EquipmentDropScript>("Prefabs/EquipmentDropPrefab").lwfSprite.animationFlagsAsset.assetPath = "Assets/Resources/LWF/EquipmentDrop/EquipmentDrop_flags.txt";
        Resources.Load<SkillPointDroppedItem>("Prefabs/SkillPointDropPrefab").lwfSprite.animationFlagsAsset.assetPath = "Assets/Resources/LWF/SkillPointDrop/SkillPointDrop_flags.txt";
        Resources.Load<LWFSprite>("Prefabs/DoomLWF").animationFlagsAsset.assetPath = "Assets/Resources/LWF/Doom/Doom_flags.txt";
        // the pet tutorial's: its intro panel, and the tutorial monster's (its death brings the first pet)
        Resources.Load<PetIntroPanelScript>("Prefabs/PetIntroPanel").petIntroPanelLwfSprite.animationFlagsAsset.assetPath = "Assets/Resources/LWF/PetIntro/PetIntro_flags.txt";
        Resources.Load<LWFSprite>("Prefabs/MonsterPrefabs/TutorialMonsterPrefab").animationFlagsAsset.assetPath = "Assets/Resources/LWF/TutorialMonster/TutorialMonster_flags.txt";
        // a sailor for every five members after the first (ClanShipController.SetNumSailorsFromNumClanMembers)
        ClanShipScript clanShip = Resources.Load<ClanShipScript>("Prefabs/ClanShip");
        clanShip.sailors = Children<LWFSprite>(clanShip, "sailor", Mathf.CeilToInt((ServerVarsModel.clanMaxMembers - 1) / 5f));
        // its cannon, which fires the clan's crates and its shots at the monster (from a template inside the ship, as the
        // helpers' are), and the crate, a prefab of its own
        clanShip.cannon.animationFlagsAsset.assetPath = "Assets/Resources/LWF/ClanShipCannon/ClanShipCannon_flags.txt";
        clanShip.shipProjectile.gameObject.SetActive(false);
        clanShip.shipProjectile.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        clanShip.shipProjectile.gameObject.AddComponent<Rigidbody>().isKinematic = true;
        clanShip.cratePrefab = Resources.Load<GameObject>("Prefabs/ClanCratePrefab");
        clanShip.cratePrefab.GetComponent<CrateButtonScript>().lwf.animationFlagsAsset.assetPath = "Assets/Resources/LWF/ClanCrate/ClanCrate_flags.txt";
        // the news tab and the clan tab (AnnouncementTab)
        AnnouncementPanelScript announcements = Resources.Load<AnnouncementPanelScript>("Prefabs/AnnouncementPanel");
        announcements.tabBackground = Children<tk2dSlicedSprite>(announcements, "tabBackground", 2);
        announcements.tabButton = Children<tk2dUIItem>(announcements, "tabButton", 2);
        announcements.scrollRect = Children<RectTransform>(announcements, "scrollRect", 2);
        announcements.contentParent = Children<RectTransform>(announcements, "contentParent", 2);
        announcements.newCounterText = Children<TMPro.TextMeshPro>(announcements, "newCounterText", 2);
        announcements.tabTitleText = Children<TextMesh>(announcements, "tabTitleText", 2);
        // the clan panels: the create panel's one text that shows the stage requirement (the panel writes the chosen stage
        // into the one field and reads it from the other), and the box collider of a chat message's view-profile button
        ClanCreatePanel clanCreate = Resources.Load<ClanCreatePanel>("Prefabs/ClanPrefabs/ClanCreatePanel");
        clanCreate.stageRequirementText = clanCreate.selectedStageText;
        ClanMessageListItem clanMessage = Resources.Load<ClanChatPanel>("Prefabs/ClanPrefabs/ClanChatPanel").messageListItemPrefab.GetComponent<ClanMessageListItem>();
        clanMessage.clanChatViewProfilePanelButtonBoxCollider = clanMessage.clanChatViewProfilePanelButton.gameObject.AddComponent<BoxCollider>();
        // the create panel's two switches, public or private and global or country; the pass code's text, button and icon,
        // shown for a private clan, and with them the clan code's text, shown in the settings
        clanCreate.privacyToggle.selectionCount = clanCreate.visibilityToggle.selectionCount = 2;
        foreach (Component part in new Component[] { clanCreate.passCodeText, clanCreate.refreshPassCodeButton, clanCreate.refreshPassCodeIcon })
        {
            part.transform.SetParent(clanCreate.passCode.transform, false);
        }
        clanCreate.passCode.transform.SetParent(clanCreate.codes.transform, false);
        clanCreate.clanCodeText.transform.SetParent(clanCreate.codes.transform, false);
        // the icon chooser's icon holds no create panel (the create panel is a panel of its own)
        ClanChooseIconListItem clanIcon = Resources.Load<ClanChooseIconPanelScript>("Prefabs/ClanPrefabs/ClanChooseIconPanel").listItemPrefab.GetComponent<ClanChooseIconListItem>();
        UnityEngine.Object.Destroy(clanIcon.clanCreatePanel.gameObject);
        clanIcon.clanCreatePanel = null;
        // the clan boss fight: its two health bars, a shadow hero for each sailor, and the heroes' texture that their equipment
        // is drawn on; the clan member info's hero is one of them
        ClanMemberInfoPanel memberInfo = Resources.Load<ClanMemberInfoPanel>("Prefabs/ClanPrefabs/ClanMemberInfoPanel");
        ClanDungeonScript dungeon = Resources.Load<ClanDungeonScript>("Prefabs/ClanPrefabs/ClanDungeonPrefab");
        dungeon.progressBars = Children<tk2dSlicedSprite>(dungeon, "progressBar", 2);
        dungeon.underProgressBars = Children<tk2dSlicedSprite>(dungeon, "underProgressBar", 2);
        dungeon.shadowHero = Children<ShadowHeroLWFSprite>(dungeon, "shadowHero", clanShip.sailors.Length);
        foreach (PlayerLWFSprite hero in new[] { dungeon.player, dungeon.hero2, dungeon.hero3, memberInfo.clanPlayer })
        {
            hero.GetComponentInChildren<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D();
        }
        // and their slashes, whose texture takes the weapon's slash
        foreach (DungeonPlayerAnimationStateHandler heroState in new[] { dungeon.playerStateHandler, dungeon.hero2StateHandler, dungeon.hero3StateHandler, memberInfo.clanPlayerStateHandler })
        {
            heroState.swipesQueue.prefab.sprite = Child<LWFSprite>(heroState.swipesQueue.prefab.transform, "sprite");
            heroState.swipesQueue.prefab.sprite.gameObject.AddComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D();
        }
        // the monster's texture, painted with its parts and erased where they break, on the last of its meshes
        dungeon.monster.gameObject.AddComponent<MeshRenderer>().sharedMaterial.mainTexture = new Texture2D();

        // each pet's orbs of its mash quick-time event: a charged orb's lightning runs from its own start object to its
        // end object, which it moves to the next orb
        foreach (PetID pet in Enum.GetValues(typeof(PetID)).Cast<PetID>().Where(p => p != PetID.None))
        {
            DigitalRuby.LightningBolt.LightningBoltScript lightning = Resources.Load<PetCustomizationPrefab>("Prefabs/PetPrefabs/Pets/" + pet).mashQTEOrbPrefab.GetComponent<PetOrb>().lightningPS;
            lightning.StartObject = Child<Transform>(lightning.transform, "StartObject").gameObject;
            lightning.EndObject = Child<Transform>(lightning.transform, "EndObject").gameObject;
        }

        // the equipment salvage panel's own parts, under its body, which InitLookPanel hides while the looks are shown
        EquipmentSalvagePanel salvagePanel = Resources.Load<EquipmentSalvagePanel>("Prefabs/EquipmentSalvagePanel");
        foreach (Component part in new Component[] { salvagePanel.title, salvagePanel.description, salvagePanel.yesButtonText, salvagePanel.noButtonText, salvagePanel.levelText, salvagePanel.bonusText, salvagePanel.diamondText, salvagePanel.yesButton, salvagePanel.noButton, salvagePanel.morphButton, salvagePanel.smallCloseButton, salvagePanel.bigCloseButton })
        {
            part.transform.SetParent(salvagePanel.panelGO.transform, false);
        }
        // beside them the look panel, shown by InitLookPanel, whose container of looks and closing blocker ClosePanel hides;
        // its rows, of eight looks each
        EquipmentInfoPanel lookPanel = salvagePanel.lookPanel;
        lookPanel.lookPanel.SetActive(false);
        lookPanel.panelContainer.transform.SetParent(lookPanel.lookPanel.transform, false);
        lookPanel.closingBlocker.transform.SetParent(lookPanel.panelContainer.transform, false);
        lookPanel.container.SetParent(lookPanel.panelContainer.transform, false);
        EquipmentLookRowScript lookRow = lookPanel.lookRowPrefab.GetComponent<EquipmentLookRowScript>();
        lookRow.iconList = Children<EquipmentLookIconScript>(lookRow, "icon", 8).ToList();
    }

    static T[] Children<T>(MonoBehaviour parent, string name, int count) where T : Component
    {
        T[] children = new T[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = Child<T>(parent.transform, name + (i + 1));
        }
        return children;
    }

    // A child that the scene's object holds and that the code finds by name.
    static T Child<T>(Transform parent, string name) where T : Component
    {
        GameObject child = new GameObject(name);
        child.transform.SetParent(parent, false);
        return child.AddComponent<T>();
    }

    // An object's path: the names from its scene's root down, joined by '/'.
    static string PathOf(Transform transform)
    {
        return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
    }

    static bool PathEndsWith(Component component, string path)
    {
        string whole = PathOf(component.transform);
        return whole == path || whole.EndsWith("/" + path);
    }

    // The active buttons, in the order look prints them and click counts them.
    static IEnumerable<tk2dUIItem> Buttons()
    {
        return UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Where(item => item.enabled);
    }

    // The active objects on the ground that take a tap: each touchable button with a click handler, which the game's
    // TouchController clicks when a touch begins and ends on its collider.
    static IEnumerable<TouchableButton> Touchables()
    {
        return UnityEngine.Object.FindObjectsOfType<TouchableButton>().Where(touchable => touchable.enabled && touchable.OnClick != null);
    }

    // The active text inputs of both kinds.
    static IEnumerable<Component> TextInputs()
    {
        return UnityEngine.Object.FindObjectsOfType<tk2dUITextInput>().Cast<Component>().Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.InputField>());
    }

    // Taps the middle of the screen (the monster), or, given a PATH, the screen where the object that takes a tap at
    // PATH shows, through the main camera.
    static void Tap(string path, TextWriter output)
    {
        if (path == null)
        {
            Engine.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
            return;
        }
        TouchableButton touchable = Touchables().FirstOrDefault(t => PathEndsWith(t, path));
        if (touchable == null)
        {
            output.WriteLine("host: nothing that takes a tap at " + path);
            return;
        }
        Engine.Tap(Camera.main.WorldToScreenPoint(touchable.transform.position));
    }

    // Clicks the Nth (1 by default) active button whose object path ends with PATH. What its handler throws is logged,
    // as the Unity player logs an exception thrown in a frame, and the host goes on.
    static void Click(string arguments, TextWriter output)
    {
        string[] words = arguments.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int number = words.Length > 1 ? int.Parse(words[1]) : 1;
        tk2dUIItem item = Buttons().Where(button => words.Length > 0 && PathEndsWith(button, words[0])).Skip(number - 1).FirstOrDefault();
        if (item == null)
        {
            output.WriteLine("host: no active button at " + arguments);
            return;
        }
        try
        {
            item.SimulateClick();
        }
        catch (Exception exception)
        {
            Debug.LogException(exception, item);
        }
    }

    // "PATH TEXT" enters TEXT into the active text input at PATH; "TEXT" types into the open on-screen keyboard and
    // ends it as done.
    static void Type(string arguments, TextWriter output)
    {
        string[] words = arguments.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        Component input = TextInputs().FirstOrDefault(i => words.Length > 1 && PathEndsWith(i, words[0]));
        if (input is tk2dUITextInput textInput)
        {
            textInput.Text = words[1];
        }
        else if (input is UnityEngine.UI.InputField inputField && inputField.interactable)
        {
            inputField.text = words[1];
        }
        else if (input == null && TouchScreenKeyboard.visible)
        {
            TouchScreenKeyboard.current.text = arguments;
            TouchScreenKeyboard.current.active = false;
            TouchScreenKeyboard.current.done = true;
        }
        else
        {
            output.WriteLine("host: no text input at " + arguments);
        }
    }

    // What the screen shows: the open panels with their title and description texts, the active buttons by path, the
    // objects on the ground that take a tap by path, the active text inputs with their texts, and whether the on-screen
    // keyboard is open.
    static void Look(TextWriter output)
    {
        foreach (PanelScript panel in UnityEngine.Object.FindObjectsOfType<PanelScript>())
        {
            IEnumerable<string> texts = panel.GetType().GetFields()
                .Where(field => typeof(TMPro.TMP_Text).IsAssignableFrom(field.FieldType) && (field.Name.Contains("title", StringComparison.OrdinalIgnoreCase) || field.Name.Contains("desc", StringComparison.OrdinalIgnoreCase)))
                .Select(field => (TMPro.TMP_Text)field.GetValue(panel)).Where(text => text != null && text.gameObject.activeInHierarchy && text.text.Length > 0).Select(text => text.text);
            output.WriteLine("panel: " + panel.GetType().Name + string.Concat(texts.Select(text => " | " + text.Replace('\n', ' '))));
        }
        foreach (tk2dUIItem button in Buttons())
        {
            output.WriteLine("button: " + PathOf(button.transform));
        }
        foreach (TouchableButton touchable in Touchables())
        {
            output.WriteLine("tappable: " + PathOf(touchable.transform));
        }
        foreach (Component input in TextInputs())
        {
            output.WriteLine("input: " + PathOf(input.transform) + " \"" + (input is tk2dUITextInput textInput ? textInput.Text : ((UnityEngine.UI.InputField)input).text) + "\"");
        }
        output.WriteLine("keyboard: " + (TouchScreenKeyboard.visible ? "open" : "closed"));
    }

    // Asked without making a GameController: before the play scene there is none.
    public static bool IsGameLoaded()
    {
        return UnityEngine.Object.FindObjectOfType(typeof(GameController)) != null && GameController.isGameLoaded;
    }

    static int logLinesShown = 0;

    static void Report(TextWriter output)
    {
        List<string> log = Debug.logLines;
        for (logLinesShown = Math.Min(logLinesShown, log.Count); logLinesShown < log.Count; logLinesShown++)
        {
            output.WriteLine("log: " + log[logLinesShown]);
        }

        if (!IsGameLoaded())
        {
            output.WriteLine("status: loading");
            return;
        }

        PlayerModel player = Singleton<PlayerModel>.instance;
        StageLogicController stage = Singleton<StageLogicController>.instance;
        output.WriteLine("status: stage " + (int)stage.currentStage + ", kills " + stage.enemyKillCount + "/" + stage.GetMonsterCount()
            + ", gold " + GHTool.ShowDoubleInShortString(player.gold) + ", diamonds " + player.Diamonds + ", hero level " + player.level);
    }
}
