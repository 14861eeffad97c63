using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

// Runs in the order written: the host's run, last, starts the game again from its save.
[TestCaseOrderer("StartTests+AsWritten", "Game.Tests")]
public class StartTests : IClassFixture<GameFixture>
{
    public class AsWritten : ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : ITestCase
        {
            return testCases.OrderBy(t => ((IReflectionMethodInfo)t.TestMethod.Method).MethodInfo.MetadataToken);
        }
    }

    readonly GameFixture game;
    readonly ITestOutputHelper output;

    public StartTests(GameFixture game, ITestOutputHelper output)
    {
        this.game = game;
        this.output = output;
    }

    static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();
    }

    // The intro prefab's copy
    static GameObject Intro()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name.StartsWith("GameIntro"));
    }

    static void Close(PanelScript panel)
    {
        if (panel != null)
        {
            panel.DestroyPanel();
        }
        Engine.Frames(2);
    }

    // Job 1: a new game loads on stage 1 with the game data, the localisation and the server vars read; the intro shows.
    [Fact]
    public void NewGameLoadsOnStageOne()
    {
        foreach (string line in Debug.logLines.Take(200)) output.WriteLine(line);
        Assert.True(GameController.isGameLoaded);
        Assert.True(GameController.isNewGame);
        Assert.Equal(1, (int)Singleton<StageLogicController>.instance.currentStage);
        Assert.True(InfoDocs.GetInfoDoc("HelperInfo").GetRowCount() > 0);
        Assert.Equal("Loading...", LocalizationModel.GetLocalizedString("LOADING"));
        Assert.Equal("1", ServerVarsModel.serverVarsVersion);
        // the intro ended on the fixture's tap: the hero came in, asking the new player's name, and the monster with him
        Assert.Null(Intro());
        Assert.NotNull(Find<PlayerPanelScript>());
        Assert.True(MonsterController.instance.monsterContainer.activeSelf);
        Assert.True(MonsterModel.instance.GetMonsterCurrentHP() > 0);
        Assert.True(GameFixture.FramesUntil(() => Find<LoadingScene>() == null, 60));
    }

    // Job 31: analytics events are kept by the stand-ins; a new install logs its version.
    [Fact]
    public void AnalyticsEventsAreKept()
    {
        Assert.Contains(UnityEngine.Analytics.Analytics.events, e => e.StartsWith("GameVersion." + GameModel.appVersion));
        Assert.Contains("Design:GameVersion:" + GameModel.appVersion.Replace('.', ':'), GameAnalyticsSDK.GameAnalytics.Events);
        AnalyticsModel.instance.LogFairyClicked();
        Assert.Equal("Design:Fairy:Clicked", GameAnalyticsSDK.GameAnalytics.Events.Last());
        Assert.StartsWith("Fairy.Clicked", UnityEngine.Analytics.Analytics.events.Last());

        // a flagged cheater's events are not logged
        CheaterState state = AccountModel.instance.cheaterState;
        int count = UnityEngine.Analytics.Analytics.events.Count;
        AccountModel.instance.SetCheaterState(CheaterState.Flagged);
        AnalyticsModel.instance.LogFairyShown();
        AccountModel.instance.SetCheaterState(state);
        Assert.Equal(count, UnityEngine.Analytics.Analytics.events.Count);
        AnalyticsModel.instance.LogFairyShown();
        Assert.Equal(count + 1, UnityEngine.Analytics.Analytics.events.Count);
    }

    // Job 24: options: sound, music, notifications and upgrade amount through the options panel; language choice.
    [Fact]
    public void OptionsAndLanguage()
    {
        OptionsController options = OptionsController.instance;
        OptionsPanelScript panel = PanelModel.instance.CreateOptionsPanel();
        Engine.Frames(2);
        int volume = options.optionVolume;
        int music = options.optionMusic;
        bool notification = options.optionNotification;
        panel.soundButton.SimulateClick();
        Assert.Equal((volume + 1) % Enum.GetNames(typeof(SoundLevel)).Length, options.optionVolume);
        while (options.optionVolume != 0)
        {
            panel.soundButton.SimulateClick();
        }
        Assert.True(panel.soundMuteIcon.activeSelf);
        Assert.Equal(0f, AudioController.instance.GetGroupVolume(AudioGroupEnum.SoundEffects));
        panel.soundButton.SimulateClick();
        Assert.False(panel.soundMuteIcon.activeSelf);
        Assert.True(AudioController.instance.GetGroupVolume(AudioGroupEnum.SoundEffects) > 0f);
        panel.notificationsButton.SimulateClick();
        Assert.Equal(!notification, options.optionNotification);
        panel.notificationsButton.SimulateClick();
        Assert.Equal(notification, options.optionNotification);
        panel.musicButton.SimulateClick();
        Assert.StartsWith(LocalizationModel.GetLocalizedString("MUSIC"), panel.musicButtonText.text);
        while (options.optionVolume != volume)
        {
            panel.soundButton.SimulateClick();
        }
        while (options.optionMusic != music)
        {
            panel.musicButton.SimulateClick();
        }

        // the upgrade amount, chosen on the hero tab's multiplier bar
        UpgradeAmount amount = options.upgradeAmount;
        PlayerTabScript tab = PlayerTabScript.instance;
        tab.multiplierButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => { tab.x100Button.SimulateClick(); return options.upgradeAmount == UpgradeAmount.Upgrade100; }, 120));
        Assert.EndsWith(" x100", tab.mulitplierText.text);
        Assert.Equal(UpgradeAmount.UpgradeMax, options.ChangeUpgradeAmount());
        Assert.Equal(UpgradeAmount.Upgrade1, options.ChangeUpgradeAmount());
        options.SetNumUpgrades(amount);
        Engine.Frames(60);

        // the language panel: a button for each language, the current one marked
        panel.languageButton.SimulateClick();
        LanguageSelectPanelScript languages = Find<LanguageSelectPanelScript>();
        Assert.Equal((int)Language.MaxLanguageSize, languages.buttons.Length);
        Assert.Equal(new Color(0.23f, 0.23f, 0.3f), languages.buttons[(int)Language.English].background.color);
        languages.buttons[(int)Language.French].SimulateClick();
        Engine.Frames(1);
        Assert.Equal(Language.French, LocalizationModel.currentLanguage);
        Assert.Equal("French", PlayerPrefs.GetString("current_language"));
        Assert.Null(Find<LanguageSelectPanelScript>());
        LocalizationModel.instance.SetLanguage(Language.English);
        Close(panel);
    }

    // Job 25: local notifications are scheduled when the game pauses and cleared on resume; push token to the server.
    [Fact]
    public void NotificationsOnPauseAndResume()
    {
        GHPlugin.scheduledNotifications.Clear();
        Assert.True(OptionsController.instance.optionNotification);

        // at a start with notifications on, the device gives the game its push token, which goes to the server with the
        // player's language when the language changes
        GameController.instance.RestartGame();
        Engine.Frame();
        Assert.True(GameFixture.FramesUntil(Program.IsGameLoaded, 600));
        string token = PushNotificationModel.instance.deviceToken;
        Assert.False(string.IsNullOrEmpty(token));
        LocalizationModel.instance.SetLanguage(Language.German);
        GameServer.Player player = game.server.FindPlayer(AccountModel.instance.playerID);
        Assert.True(GameFixture.FramesUntil(() => player.deviceToken == token, 300));
        Assert.Equal("German", player.deviceLanguage);
        Assert.Equal("google", player.devicePlatform);
        LocalizationModel.instance.SetLanguage(Language.English);

        Engine.Pause(true);
        foreach (int days in new[] { 2, 7, 10 })
        {
            Assert.Contains(GHPlugin.scheduledNotifications, n => n.delaySeconds == days * 24 * 60 * 60 && n.title.Length > 0);
        }
        Engine.Pause(false);
        Engine.Frames(1);
        Assert.Empty(GHPlugin.scheduledNotifications);

        // with notifications off the game forgets the push token too
        OptionsController.instance.ToggleLocalNotifications();
        Assert.Equal(string.Empty, PushNotificationModel.instance.deviceToken);
        Engine.Pause(true);
        Assert.Empty(GHPlugin.scheduledNotifications);
        Engine.Pause(false);
        OptionsController.instance.ToggleLocalNotifications();
        Engine.Frames(1);
    }

    // Job 26: the support panel sends a request to Zendesk.
    [Fact]
    public void SupportRequestIsSent()
    {
        SupportPanelScript support = PanelModel.instance.CreateSupportPanel();
        Engine.Frames(1);
        support.requestSupportButton.SimulateClick();
        RequestSupportPanelScript request = Find<RequestSupportPanelScript>();
        Assert.NotNull(request);
        request.emailInputField.Text = "player@example.com ";
        request.subjectInputField.Text = "Lost my sword";
        request.descriptionInputField.Text = "It vanished";
        int before = ZendeskSDK.ZDKRequestProvider.CreatedRequests.Count;
        request.yesButton.SimulateClick();
        Engine.Frames(3);
        ZendeskSDK.ZDKCreateRequest sent = ZendeskSDK.ZDKRequestProvider.CreatedRequests.Last();
        Assert.Equal(before + 1, ZendeskSDK.ZDKRequestProvider.CreatedRequests.Count);
        Assert.Equal("player@example.com", sent.Email);
        Assert.Contains("It vanished", sent.Description);
        Assert.Contains("App version: " + GameModel.appVersion, sent.Description);
        Assert.Null(Find<RequestSupportPanelScript>());
        Close(support);
    }

    // Job 30: a newer table listed by the server's /info_files is downloaded once and read in place of the shipped one.
    [Fact]
    public void InfoDocUpdateIsDownloaded()
    {
        string shipped = InfoDocs.LoadAsText("PerkInfo");
        string newer = shipped.Replace("MakeItRain\t1\t50", "MakeItRain\t1\t45");
        Assert.NotEqual(shipped, newer);
        game.server.OfferInfoFile("PerkInfo", newer);
        RunInfoDocsUpdater();
        Assert.Equal(newer, InfoDocs.LoadAsText("PerkInfo"));
        Assert.Equal("45", InfoDocs.GetInfoDoc("PerkInfo").GetCellString(0, "BaseCost"));
        RunInfoDocsUpdater();
        Assert.Single(Debug.logLines, l => l.Contains("PerkInfo info file downloaded"));

        game.server.OfferInfoFile("PerkInfo", shipped);
        InfoDocsUpdater.ClearFiles();
        Assert.Equal("50", InfoDocs.GetInfoDoc("PerkInfo").GetCellString(0, "BaseCost"));
    }

    static void RunInfoDocsUpdater()
    {
        bool done = false;
        InfoDocsUpdater.Run(() => done = true);
        Assert.True(GameFixture.FramesUntil(() => done, 600));
    }

    // Job 30: the game's asset bundle, shipped in StreamingAssets, is cached at loading and loads again from there.
    [Fact]
    public void AssetBundleLoadsFromStreamingAssets()
    {
        Assert.Equal(new[] { "lwf" }, AssetBundleModel.GetAllAssetBundleIDs());
        Assert.True(AssetBundleController.IsBundleCached("lwf"));
        AssetBundle bundle = null;
        bool done = false;
        AssetBundleController.instance.DownloadAssetBundle("lwf", b => { bundle = b; done = true; });
        Assert.True(GameFixture.FramesUntil(() => done, 300));
        Assert.NotNull(bundle);
        AssetBundleController.instance.UnloadAssetBundle(bundle, false, true);

        done = false;
        AssetBundleController.instance.DownloadAssetBundle("nothing", b => { bundle = b; done = true; });
        Assert.True(done);
        Assert.Null(bundle);
        Assert.Contains("Error: nothing does not exist", Debug.logLines);
    }

    // Job 22: the Valentine's event: a task is completed, its reward collected from the panel for diamonds, once a day.
    [Fact]
    public void ValentinesTaskRewardIsCollectedOncePerDay()
    {
        GlobalEventsModel events = GlobalEventsModel.instance;
        GlobalEventType valentines = GlobalEventType.Valentines;
        GlobalEventTaskType chesterson = GlobalEventTaskType.ChestersonDefeated;
        Assert.Contains(valentines, events.GetActiveInEffectGlobalEvents());
        events.UpdateEventRefreshTime(events.timeTilNextDay.AddDays(1));
        Assert.Equal(0, events.GetGlobalEventProgress(valentines, chesterson));
        Assert.True(GlobalEventsController.instance.GlobalEventTaskAddProgress(valentines, chesterson, 9));
        Assert.True(events.HasUncompletedTasks(valentines));
        Assert.True(GlobalEventsController.instance.GlobalEventTaskAddProgress(valentines, chesterson, 5));
        Assert.Equal(10, events.GetGlobalEventProgress(valentines, chesterson));
        Assert.False(GlobalEventsController.instance.GlobalEventTaskAddProgress(valentines, chesterson, 1));

        ValentinesPanelScript panel = OpenValentinesPanel();
        ValentinesRewardBoxScript box = panel.rewardBoxes[1];
        Assert.True(box.collectButton.gameObject.activeSelf);
        int diamonds = PlayerModel.instance.Diamonds;
        GameServer.Player player = game.server.FindPlayer(AccountModel.instance.playerID);
        int serverDiamonds = player.diamondReceivedServer;
        box.collectButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => PlayerModel.instance.Diamonds == diamonds + 10, 300));
        Assert.Equal(serverDiamonds + 10, player.diamondReceivedServer);
        Assert.DoesNotContain(Debug.logLines, l => l.Contains("Somehow reward amount is different on server and local"));
        Assert.True(events.GetGlobalEventTaskCollected(valentines, chesterson));
        Assert.True(box.fullHeart.gameObject.activeSelf);
        Close(panel);

        // a new day: the task again, but the server takes one collection a day
        events.UpdateEventRefreshTime(events.timeTilNextDay.AddDays(1));
        GlobalEventsController.instance.GlobalEventTaskAddProgress(valentines, chesterson, 10);
        panel = OpenValentinesPanel();
        panel.rewardBoxes[1].collectButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => Find<AlertPanelScript>() != null, 300));
        Assert.True(panel.rewardBoxes[1].collectButton.gameObject.activeSelf);
        Assert.Equal(diamonds + 10, PlayerModel.instance.Diamonds);
        Close(Find<AlertPanelScript>());
        Close(panel);

        // at the end, a player who took part collects the prize, once
        ValentinesEndedPanelScript ended = PanelModel.instance.CreateValentinesEndPanel();
        Assert.True(GameFixture.FramesUntil(() => ended.collectButtonText.text.Length > 0, 300));
        Assert.True(ended.collectPrizeButton.gameObject.activeSelf);
        Assert.False(ended.betterLuckNextTimeText.gameObject.activeSelf);
        Assert.False(events.IsRewardClaimed(valentines));
        ended.collectPrizeButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => events.IsRewardClaimed(valentines), 300));
        events.ClaimReward(valentines);
        Assert.True(GameFixture.FramesUntil(() => Find<AlertPanelScript>() != null, 300));
        Close(Find<AlertPanelScript>());
    }

    // Opened with the event's button on the HUD.
    static ValentinesPanelScript OpenValentinesPanel()
    {
        Assert.True(Find<ValentinesButtonScript>().valentinesButton.SimulateClick());
        Engine.Frames(2);
        return Find<ValentinesPanelScript>();
    }

    // Job 28: the first tutorial: with gold for a hero level, the hero tab is shown; a level up completes it.
    [Fact]
    public void PlayerTabTutorialCompletes()
    {
        TutorialModel tutorials = TutorialModel.instance;
        if (tutorials.GetTutorialStatus(TutorialID.PlayerTab) != TutorialStatus.Completed)
        {
            PlayerModel.instance.AddGold(PlayerModel.instance.GetUpgradeCost(1));
            Assert.Equal(TutorialStatus.Active, tutorials.GetTutorialStatus(TutorialID.PlayerTab));
            Assert.NotNull(Find<TutorialFingerScript>());
            MenuBar.instance.tab1TabButton.SimulateClick();
            Engine.Frames(1);
            Assert.True(PlayerModel.instance.UpgradePlayer(1));
            Engine.Frames(1);
            Assert.Null(Find<TutorialFingerScript>());
        }
        Assert.Equal(TutorialStatus.Completed, tutorials.GetTutorialStatus(TutorialID.PlayerTab));
        Assert.Contains(UnityEngine.Analytics.Analytics.events, e => e.StartsWith("Tutorial.PlayerTab.Finished"));
        Assert.NotEqual(TutorialStatus.Completed, tutorials.GetTutorialStatus(TutorialID.Transmorph));
        if (tutorials.GetTutorialStatus(TutorialID.HelperTab) == TutorialStatus.Incomplete)
        {
            PlayerModel.instance.AddGold(HelperModel.instance.GetHelperInfoFromUnlockOrder(0).GetUpgradeCost(1));
            Assert.Equal(TutorialStatus.Active, tutorials.GetTutorialStatus(TutorialID.HelperTab));
        }
        Assert.False(tutorials.CompleteTutorial(TutorialID.PlayerTab));

        // the tutorial pages, from the options
        OptionsPanelScript options = PanelModel.instance.CreateOptionsPanel();
        Engine.Frames(1);
        options.tutorialButton.SimulateClick();
        Engine.Frames(1);
        Find<TutorialPanelScript>().bigButtonTop.SimulateClick();
        Engine.Frames(1);
        Assert.Null(Find<TutorialPanelScript>());
        Close(options);
    }

    // Job 27: the stats display, the lore book, the update history and the startup message.
    [Fact]
    public void StatsLoreUpdatesAndStartupMessage()
    {
        PlayerModel.instance.AddGold(PlayerModel.instance.GetUpgradeCost(5));
        Assert.True(PlayerModel.instance.UpgradePlayer(5));
        string damage = GHTool.ShowDoubleInShortString(PlayerModel.instance.currentDamage, false);
        Assert.True(GameFixture.FramesUntil(() => StatsDisplayScript.instance.tapDamageText.text == damage, 60));

        // the lore book, from the helper tab's button
        Assert.True(HelperTabScript.instance.loreBookButton.SimulateClick());
        Engine.Frames(2);
        LoreBookScript lore = Find<LoreBookScript>();
        Assert.True(lore.scrollListParent.childCount > 0);
        Close(lore);

        PanelModel.instance.CreateUpdateHistoryPanel();
        UpdateHistoryPanelScript updates = Find<UpdateHistoryPanelScript>();
        Assert.Equal(UpdateHistoryModel.instance.allUpdates.Count, updates.contentParent.childCount);
        Assert.True(updates.contentParent.childCount > 0);
        Close(updates);

        ServerVarsModel.needToShowStartMessage = true;
        ServerVarsModel.startMessageCanClose = true;
        ServerVarsModel.startMessageId = "message-1";
        ServerVarsModel.instance.CheckStartMessage();
        StartupMessagePanelScript message = Find<StartupMessagePanelScript>();
        Assert.NotNull(message);
        Engine.Frames(1);
        message.checkButton.SimulateClick();
        message.yesButton.SimulateClick();
        Engine.Frames(1);
        Assert.Null(Find<StartupMessagePanelScript>());
        Assert.True(GameModel.instance.StartupMessageIgnored("message-1"));
        ServerVarsModel.needToShowStartMessage = false;
    }

    // Host: its frames come at the frame rate (the loading's server answers arrive within the first second); its
    // commands print the status lines; it starts the game again from its save; it clicks buttons by path, goes on
    // after a handler's exception (the skill tree panel, whose prefab's talent buttons are not here), types into a
    // text input and shows the screen.
    [Fact]
    public void HostCommandsPrintStatus()
    {
        int level = PlayerModel.instance.level;
        double gold = PlayerModel.instance.gold;
        OptionsController.instance.SetNumUpgrades(UpgradeAmount.Upgrade1);
        PlayerModel.instance.AddGold(PlayerModel.instance.GetUpgradeCost(1));
        int diamonds = PlayerModel.instance.Diamonds;
        while (OptionsController.instance.optionVolume != 0)
        {
            OptionsController.instance.ChangeSFXVolume();
        }
        LocalizationModel.instance.SetLanguage(Language.Spanish);
        // the server's newer server vars ask for a startup message, shown at the next start
        string serverVars = InfoDocs.LoadAsText("ServerVarsInfo");
        game.server.OfferInfoFile("ServerVarsInfo", serverVars.Replace("needToShowStartMessage\tfalse\tfalse\tfalse", "needToShowStartMessage\ttrue\ttrue\ttrue")
            .Replace("startMessageCanClose\tfalse\tfalse\tfalse", "startMessageCanClose\ttrue\ttrue\ttrue").TrimEnd('\n') + "\nstartMessageId\tmessage-2\tmessage-2\tmessage-2\n");
        StringWriter text = new StringWriter();
        // the next run meets a new server on the same data folder, which remembers the player
        string code = game.server.FindPlayer(AccountModel.instance.playerID).code;
        Engine.Quit();
        Engine.Reset();
        game.server.Stop();
        game.server = new GameServer.Server();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", game.server.Start());
        Program.Run(new StringReader("frames 60\nclick skillTreeButton\nclick playerListItem/buyButton\ntap\npause\nresume\nclick nothing\n"
            + "click optionsButton\nclick supportButton\ntype descriptionInputField My sword vanished\nlook\nclick RequestSupportPanelPrefab(Clone)/yesButton\nquit\n"), text);
        Engine.quitRequested = false;
        string shown = text.ToString();
        output.WriteLine(shown);
        string[] lines = shown.Split('\n');
        Assert.StartsWith("status: stage ", lines.Where(l => l.StartsWith("status: ")).ElementAt(1));
        Assert.True(lines.Count(l => l.StartsWith("status: stage ")) >= 12);
        Assert.Contains("panel: SkillTreePanelScript", shown);
        Assert.Contains("host: no active button at nothing", shown);
        Assert.Contains("panel: RequestSupportPanelScript | Request Support", shown);
        Assert.Contains("input: HUD/RequestSupportPanelPrefab(Clone)/descriptionInputField \"My sword vanished\"", shown);
        Assert.Contains("button: HUD/RequestSupportPanelPrefab(Clone)/yesButton", shown);
        Assert.Contains("keyboard: closed", shown);
        Assert.Contains("My sword vanished", ZendeskSDK.ZDKRequestProvider.CreatedRequests.Last().Description);
        Assert.True(GameController.isGameLoaded);
        Assert.False(GameController.isNewGame);
        Assert.Null(Intro());
        Assert.NotNull(Find<StartupMessagePanelScript>());
        Assert.Equal(level + 1, PlayerModel.instance.level);
        Assert.Equal(gold, PlayerModel.instance.gold);
        Assert.Equal(diamonds, PlayerModel.instance.Diamonds);
        Assert.Equal(code, game.server.FindPlayer(AccountModel.instance.playerID).code);
        Assert.Equal(0, OptionsController.instance.optionVolume);
        Assert.True(AudioController.instance.PlaySound(SoundEnum.TapButton1).mute);
        while (OptionsController.instance.optionVolume != (int)SoundLevel.Medium)
        {
            OptionsController.instance.ChangeSFXVolume();
        }
        Assert.Equal(Language.Spanish, LocalizationModel.currentLanguage);
        LocalizationModel.instance.SetLanguage(Language.English);
        Assert.True(ServerVarsModel.needToShowStartMessage);
        Assert.Equal("message-2", ServerVarsModel.startMessageId);
        Close(Find<StartupMessagePanelScript>());
        game.server.OfferInfoFile("ServerVarsInfo", serverVars);
        InfoDocsUpdater.ClearFiles();
        ServerVarsModel.needToShowStartMessage = false;
    }
}
