using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Save and load, accounts, clans, clan dungeon, tournaments and announcements, against the game-server stand-in.
// Runs in the order written: the account reward comes once per player, before the later tests make accounts for it.
[TestCaseOrderer("StartTests+AsWritten", "Game.Tests")]
public class OnlineTests : IClassFixture<GameFixture>
{
    readonly GameFixture game;

    public OnlineTests(GameFixture game)
    {
        this.game = game;
    }

    static readonly System.Net.Http.HttpClient http = new System.Net.Http.HttpClient();

    // Another device: a request straight to the game-server stand-in, as ServerRequest sends it (JSON body).
    Dictionary<string, object> Call(string path, Dictionary<string, object> data, string token = null)
    {
        var message = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, game.server.Url + path);
        message.Content = new System.Net.Http.StringContent(System.Text.Json.JsonSerializer.Serialize(data), System.Text.Encoding.UTF8, "application/json");
        if (token != null) message.Headers.TryAddWithoutValidation("Authorization", "token " + token);
        string body = http.Send(message).Content.ReadAsStringAsync().Result;
        using (var doc = System.Text.Json.JsonDocument.Parse(body))
            return (Dictionary<string, object>)GameServer.Server.FromJson(doc.RootElement);
    }

    // A second player registered from another device, with an email account.
    Dictionary<string, object> OtherPlayer(string email = null)
    {
        var other = Call("/player/register", new Dictionary<string, object> { { "ad_id", "other-" + Guid.NewGuid().ToString("N") } });
        if (email != null)
            Call("/account/create", new Dictionary<string, object> { { "player_id", other["player_id"] }, { "email", email }, { "password", "secret99" } }, (string)other["auth_token"]);
        return other;
    }

    static T Panel<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(p => p.gameObject.activeInHierarchy);
    }

    static bool AlertShown(string key)
    {
        string text = LocalizationModel.GetLocalizedString(key);
        return UnityEngine.Object.FindObjectsOfType<PanelScript>().Any(p => p.description != null && p.description.text == text);
    }

    static void CloseAllPanels()
    {
        foreach (PanelScript panel in UnityEngine.Object.FindObjectsOfType<PanelScript>()) panel.DestroyPanel();
        Engine.Frame();
    }

    static void Submit(AccountLoginPanelScript panel, string email, string password)
    {
        panel.emailInputField.Text = email;
        panel.passwordInputField.Text = password;
        panel.yesButton.SimulateClick();
    }

    [Fact]
    public void ProgressIsSavedOnPauseAndQuitAndRestoredOnNextStart()
    {
        // a hired helper is saved with the game, and the game loads with it
        HelperID helper = HelperModel.instance.GetHelperIDFromUnlockOrder(1);
        PlayerModel.instance.AddGold(HelperModel.instance.GetHelperInfo(helper).upgradeCost * 10);
        Assert.True(Singleton<HelperTabScript>.instance.GetHelperListItem(helper).buyButton.SimulateClick());
        int level = HelperModel.instance.GetHelperInfo(helper).level;
        PlayerModel.instance.AddGold(12345);
        double gold = PlayerModel.instance.gold;
        Engine.Pause(true);
        Assert.True(File.Exists(Path.Combine(GameFixture.dataPath, "ISavableGlobal.adat")));
        game.Boot();
        Assert.True(GameController.isGameLoaded);
        Assert.False(GameController.isNewGame);
        Assert.Equal(gold, PlayerModel.instance.gold);
        Assert.Equal(level, (int)HelperModel.instance.GetHelperInfo(helper).level);
        Assert.True(GameFixture.FramesUntil(() => Singleton<HelperController>.instance.GetHelper(helper).gameObject.activeSelf, 120));

        PlayerModel.instance.AddGold(1000);
        gold = PlayerModel.instance.gold;
        Engine.Quit();
        game.Boot();
        Assert.Equal(gold, PlayerModel.instance.gold);
        Assert.DoesNotContain(Debug.logLines, l => l.Contains("hash check failed") || l.Contains("Failed to load save"));

        // a save asked for within the minimum interval after the last one is written once the interval is over
        string path = Path.Combine(GameFixture.dataPath, "ISavableGlobal.adat");
        Singleton<SaveModel>.instance.Save(true);
        byte[] saved = File.ReadAllBytes(path);
        PlayerModel.instance.AddGold(777);
        Singleton<SaveModel>.instance.Save();
        Assert.Equal(saved, File.ReadAllBytes(path));
        Assert.True(GameFixture.FramesUntil(() => !saved.SequenceEqual(File.ReadAllBytes(path)), 300));
    }

    [Fact]
    public void SaveEditedOutsideTheGameIsRefused()
    {
        PlayerModel.instance.AddGold(500);
        Engine.Pause(true);
        string path = Path.Combine(GameFixture.dataPath, "ISavableGlobal.adat");
        string json = CryptoController.instance.DecryptFromBytes(File.ReadAllBytes(path));
        string edited = System.Text.RegularExpressions.Regex.Replace(json, @"(\\""gold\\"":\{\\""\$type\\"":\\""System.Double\\"",\\""\$content\\"":)[0-9.E+]+", "${1}99999999.0");
        Assert.NotEqual(json, edited);
        File.WriteAllBytes(path, CryptoController.instance.EncryptToBytes(edited));
        File.Delete(path + ".bak");
        game.Boot();
        Assert.Contains(Debug.logLines, l => l.Contains("Save file hash check failed"));
        Assert.NotEqual(99999999, PlayerModel.instance.gold);
    }

    [Fact]
    public void PlayerIsRegisteredAtStartThenCreatesAndVerifiesAnEmailAccount()
    {
        Assert.True(GameFixture.FramesUntil(() => AccountModel.instance.IsPlayerRegistered, 300));
        Assert.False(string.IsNullOrEmpty(AccountModel.instance.supportCode));
        var profile = Call("/player/profile", new Dictionary<string, object> { { "player_id", AccountModel.instance.playerID } }, AccountModel.instance.authToken);
        Assert.Equal(AccountModel.instance.supportCode, profile["player_code"]);
        CloseAllPanels();
        AccountModel.instance.SetAccountStatus(AccountStatus.None);
        AccountModel.instance.SetEmail(string.Empty);

        int diamonds = PlayerModel.instance.Diamonds;
        string email = "me" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        AccountModel.instance.CreateAccountWithEmail();
        Submit(Panel<AccountLoginPanelScript>(), email, "secret99");
        Assert.True(GameFixture.FramesUntil(() => AccountModel.instance.accountStatus == AccountStatus.Verifying, 300));
        Assert.True(AlertShown("EMAIL_VERIFICATION_SENT"));
        CloseAllPanels();

        AccountModel.instance.ShowAccountPanel();
        Assert.NotNull(Panel<AccountVerifyPanelScript>());
        Assert.True(GameFixture.FramesUntil(() => Panel<AccountDetailsPanelScript>() != null, 300));
        Assert.Equal(AccountStatus.Created, AccountModel.instance.accountStatus);
        Assert.Equal(email, AccountModel.instance.email);
        Assert.Equal(diamonds + 50, PlayerModel.instance.Diamonds);
        CloseAllPanels();

        // another email account of the same player brings no second reward
        AccountModel.instance.SetAccountStatus(AccountStatus.None);
        AccountModel.instance.CreateAccountWithEmail();
        Submit(Panel<AccountLoginPanelScript>(), "again" + email, "secret99");
        Assert.True(GameFixture.FramesUntil(() => AccountModel.instance.accountStatus == AccountStatus.Verifying, 300));
        CloseAllPanels();
        AccountModel.instance.ShowAccountPanel();
        Assert.True(GameFixture.FramesUntil(() => Panel<AccountDetailsPanelScript>() != null, 300));
        Assert.Equal(diamonds + 50, PlayerModel.instance.Diamonds);
        CloseAllPanels();
    }

    [Fact]
    public void AccountCreationRefusesShortPasswordAndTakenEmail()
    {
        CloseAllPanels();
        AccountModel.instance.SetAccountStatus(AccountStatus.None);
        AccountModel.instance.SetEmail(string.Empty);
        AccountModel.instance.CreateAccountWithEmail();
        AccountLoginPanelScript login = Panel<AccountLoginPanelScript>();
        Submit(login, "short@example.com", "abc");
        Assert.True(AlertShown("PASSWORD_TOO_SHORT"));

        string taken = "taken" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        OtherPlayer(taken);
        Submit(login, taken, "secret99");
        Assert.True(GameFixture.FramesUntil(() => AlertShown("EMAIL_EXIST"), 300));
        Assert.Equal(AccountStatus.None, AccountModel.instance.accountStatus);
        CloseAllPanels();
    }

    [Fact]
    public void ProgressOfAnotherDevicesAccountIsImportedAfterTheRightPassword()
    {
        CloseAllPanels();
        string email = "other" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        var other = OtherPlayer(email);
        string token = (string)other["auth_token"];
        Call("/player/change_name", new Dictionary<string, object> { { "player_id", other["player_id"] }, { "display_name", "Other Device" } }, token);
        Call("/prestige/prestige", new Dictionary<string, object> { { "player_id", other["player_id"] }, { "stage", 1 }, { "prestige_count", 0 }, { "save_string", "{\"PlayerModel\":{\"level\":7}}" } }, token);

        AccountModel.instance.CreateImportProgressPanel();
        Panel<AccountImportPanelScript>().emailButton.SimulateClick();
        Panel<AlertPanelScript>().yesButton.SimulateClick();
        AccountLoginPanelScript login = Panel<AccountLoginPanelScript>();
        Submit(login, email, "wrong99");
        Assert.True(GameFixture.FramesUntil(() => AlertShown("INVALID_PASSWORD"), 300));
        Assert.NotEqual(other["player_id"], AccountModel.instance.playerID);

        Submit(login, email, "secret99");
        Assert.True(GameFixture.FramesUntil(() => Panel<AlertPanelScript>() != null && Panel<AlertPanelScript>().description.text.StartsWith(email), 300));
        Panel<AlertPanelScript>().yesButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => Program.IsGameLoaded() && AccountModel.instance.playerID == (string)other["player_id"], 900));
        Assert.Equal("Other Device", AccountModel.instance.displayName);
        Assert.Equal(other["player_code"], AccountModel.instance.supportCode);
        Assert.Equal(AccountStatus.Created, AccountModel.instance.accountStatus);
        // its progress: the hero's level from its save and the prestige the server counted, which the next sync agrees with
        Assert.Equal(7, PlayerModel.instance.level);
        Assert.Equal(1, PlayerModel.instance.GetPrestigeCount());
        GameFixture.Sync();
        Engine.Frames(10);
        Assert.DoesNotContain(Debug.logLines, l => l.Contains("Prestige count off sync"));
        CloseAllPanels();
    }

    // The game's own player out of any clan (the clan's bonus goes with it), as the other tests expect.
    static void LeaveClan()
    {
        CloseAllPanels();
        if (ClanModel.instance.myClan != null)
        {
            bool left = false;
            ClanController.instance.ClanLeave(ok => left = true);
            Assert.True(GameFixture.FramesUntil(() => left, 300));
        }
    }

    // Out of any clan, with enough diamonds to found one.
    void LeaveClanAndGetDiamonds()
    {
        LeaveClan();
        PlayerModel.instance.AddDiamonds(ServerVarsModel.createClanCost, DiamondTransactionType.Local);
    }

    Dictionary<string, object> OtherPlayerCall(Dictionary<string, object> other, string path, Dictionary<string, object> data)
    {
        data["player_id"] = other["player_id"];
        return Call(path, data, (string)other["auth_token"]);
    }

    [Fact]
    public void ClanIsCreatedFoundJoinedAndChattedIn()
    {
        LeaveClanAndGetDiamonds();
        // out of a clan, the clan panel's search lists the clans the player may join
        string listed = "Listed" + Guid.NewGuid().ToString("N").Substring(0, 8);
        var listedClan = OtherPlayerCall(OtherPlayer(), "/clan/create", new Dictionary<string, object> { { "name", listed }, { "description", "" } });
        ClanMainPanelScript main = PanelModel.instance.CreateClanMainPanel();
        Engine.Frame();
        main.clanSearchButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => UnityEngine.Object.FindObjectsOfType<ClanSearchListItem>().Any(i => i.clanNameText.text == listed), 300));
        // and the find panel finds it by its code
        main.clanFindButton.SimulateClick();
        ClanFindPanel find = Panel<ClanFindPanel>();
        find.inputField.text = ((string)listedClan["clan_code"]).ToLowerInvariant();
        find.searchButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => Panel<ClanInfoPanel>() != null, 300));
        Assert.Equal(listed, Panel<ClanInfoPanel>().clanNameText.text);
        CloseAllPanels();

        // the create panel founds the clan for the diamonds, with the stage requirement shown on it, and opens its chat
        int diamonds = PlayerModel.instance.Diamonds;
        string name = "Clan" + Guid.NewGuid().ToString("N").Substring(0, 8);
        main = PanelModel.instance.CreateClanMainPanel();
        Engine.Frame();
        main.clanCreateButton.SimulateClick();
        ClanCreatePanel create = Panel<ClanCreatePanel>();
        // the player's country, as the server answered it, by its name
        Assert.DoesNotContain("COUNTRY_NAME_", create.countryText.text);
        create.clanNameInputField.text = name;
        create.descriptionInputField.text = "ours";
        // switched to private and to the player's country; the clan's codes show only in its settings
        Assert.False(create.refreshPassCodeButton.gameObject.activeInHierarchy);
        create.privateButton.SimulateClick();
        create.countryButton.SimulateClick();
        create.createButton.SimulateClick();
        Panel<AlertPanelScript>().yesButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => ClanModel.instance.myClan != null, 300));
        Clan mine = ClanModel.instance.myClan;
        Assert.Equal(name, mine.name);
        Assert.Equal(0, mine.stageRequirement);
        Assert.NotEmpty(mine.passCode);
        var founded = OtherPlayerCall(OtherPlayer(), "/clan/info", new Dictionary<string, object> { { "clan_code", mine.clanID } });
        Assert.True((bool)founded["private"]);
        Assert.Equal(AccountModel.instance.countryCode, founded["country_code"]);
        Assert.Equal(diamonds - ServerVarsModel.createClanCost, PlayerModel.instance.Diamonds);
        Assert.True(GameFixture.FramesUntil(() => Panel<ClanChatPanel>() != null, 60));

        // another device founds a clan the game finds by search, and joins ours
        var other = OtherPlayer();
        OtherPlayerCall(other, "/player/change_name", new Dictionary<string, object> { { "display_name", "Friend" } });
        string otherClan = "Other" + Guid.NewGuid().ToString("N").Substring(0, 8);
        var founder = OtherPlayer();
        string otherCode = (string)OtherPlayerCall(founder, "/clan/create", new Dictionary<string, object> { { "name", otherClan }, { "description", "theirs" } })["clan_code"];
        List<Clan> found = null;
        ClanController.instance.ClanSearch(list => found = list);
        Assert.True(GameFixture.FramesUntil(() => found != null, 300));
        Assert.Contains(found, c => c.name == otherClan);
        Assert.DoesNotContain(found, c => c.clanID == mine.clanID);

        OtherPlayerCall(other, "/clan/join", new Dictionary<string, object> { { "clan_code", mine.clanID }, { "password", mine.passCode } });
        OtherPlayerCall(other, "/clan/forum/post_message", new Dictionary<string, object> { { "message", "hi from friend" } });
        bool? posted = null;
        ClanController.instance.ClanPostMessage("hello clan", ok => posted = ok);
        Assert.True(GameFixture.FramesUntil(() => posted != null, 300));
        Assert.True(posted);
        List<ClanMessage> messages = null;
        ClanController.instance.ClanGetNewMessages(list => messages = list);
        Assert.True(GameFixture.FramesUntil(() => messages != null, 300));
        Assert.Contains(ClanModel.instance.cachedClanMessages, m => m.message == "hi from friend" && m.memberName == "Friend");
        Assert.Contains(ClanModel.instance.cachedClanMessages, m => m.message == "hello clan" && m.isMe);
        // the chat panel shows the friend's message
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<ClanMessageListItem>(), i => i.chatMsgText.text == "hi from friend" && i.memberNameText.text == "Friend");

        // member list, member info, promote and kick
        Dictionary<string, ClanMember> members = null;
        ClanController.instance.ClanGetMyMembers(m => members = m, true);
        Assert.True(GameFixture.FramesUntil(() => members != null, 300));
        string friend = (string)other["player_code"];
        Assert.Equal(ClanRole.Member, members[friend].clanRole);
        // the clan ship sails in with a sailor for the friend
        Assert.Equal(1, ClanShipController.instance.GetNumSailorsOnShip());
        // between two of its cannon's shots at the monster it fires the crate the player sends the clan (a perk bought
        // with diamonds); a tap on the crate rains the clan's gold
        ClanShipScript ship = (ClanShipScript)UnityEngine.Object.FindObjectOfType(typeof(ClanShipScript));
        Assert.True(GameFixture.FramesUntil(() => ship.cannon.currentAnimationClip?.animInfo.animation == "CannonShootEnd", 900));
        PlayerModel.instance.AddDiamonds(PerkModel.instance.GetPerkCost(PerkID.ClanMakeItRain), DiamondTransactionType.Local);
        diamonds = PlayerModel.instance.Diamonds;
        Assert.True(PerkModel.instance.UsePerk(PerkID.ClanMakeItRain));
        CrateButtonScript crate = null;
        Assert.True(GameFixture.FramesUntil(() => (crate = (CrateButtonScript)UnityEngine.Object.FindObjectOfType(typeof(CrateButtonScript))) != null, 300));
        Assert.Equal(diamonds - PerkModel.instance.GetPerkCost(PerkID.ClanMakeItRain), PlayerModel.instance.Diamonds);
        double gold = PlayerModel.instance.gold;
        Engine.Tap(Camera.main.WorldToScreenPoint(crate.button.transform.position));
        Assert.True(GameFixture.FramesUntil(() => PlayerModel.instance.gold >= gold + PerkModel.instance.GetTotalClanMakeItRainAmount() * 0.99, 2400));
        ClanMember info = null;
        ClanController.instance.GetClanMemberInfoNonClan(friend, m => info = m);
        Assert.True(GameFixture.FramesUntil(() => info != null, 300));
        Assert.Equal("Friend", info.playerName);
        // the chat's member button lists the members: the friend's info offers the leader promote and kick
        Panel<ClanChatPanel>().clanMemberButton.SimulateClick();
        Func<ClanMemberInfoPanel> friendInfo = () =>
        {
            // (a row takes clicks from its Start, a frame after it is made: the list may be made again meanwhile)
            Assert.True(GameFixture.FramesUntil(() =>
            {
                if (Panel<ClanMemberInfoPanel>() == null)
                {
                    UnityEngine.Object.FindObjectsOfType<ClanMemberListItemScript>().FirstOrDefault(i => i.nameText.text == "Friend")?.infoButton.SimulateClick();
                }
                return Panel<ClanMemberInfoPanel>() != null;
            }, 300));
            return Panel<ClanMemberInfoPanel>();
        };
        ClanMemberInfoPanel memberInfo = friendInfo();
        Assert.Equal("Friend", memberInfo.playerNameText.text);
        Assert.True(memberInfo.promoteButton.gameObject.activeSelf);
        Assert.True(memberInfo.kickButton.gameObject.activeSelf);
        // the promotion closes the info: opened again, it kicks
        memberInfo.promoteButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => Panel<ClanMemberInfoPanel>() == null, 300));
        Assert.NotEqual("Member", OtherPlayerCall(other, "/player/profile", new Dictionary<string, object>())["role"]);
        friendInfo().kickButton.SimulateClick();
        Panel<AlertPanelScript>().yesButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => !OtherPlayerCall(other, "/player/profile", new Dictionary<string, object>()).ContainsKey("clan_code"), 300));

        // leaderboard
        List<Clan> top = null;
        ClanController.instance.ClanLeaderboard((above, same, below, topTen) => top = topTen, true);
        Assert.True(GameFixture.FramesUntil(() => top != null, 300));
        Assert.Contains(top, c => c.name == name);

        // the member list, opened from the chat, leaves the clan: the chat is still open
        GameFixture.AssertNoExceptionLogged(() =>
        {
            // (the list opened before is still open) a new list, whose leave button takes clicks from its Start
            ClanMemberListPanelScript[] opened = UnityEngine.Object.FindObjectsOfType<ClanMemberListPanelScript>();
            Panel<ClanChatPanel>().clanMemberButton.SimulateClick();
            Assert.True(GameFixture.FramesUntil(() => !opened.Contains(Panel<ClanMemberListPanelScript>()), 300));
            Engine.Frame();
            Panel<ClanMemberListPanelScript>().leaveClanButton.SimulateClick();
            Panel<AlertPanelScript>().yesButton.SimulateClick();
            Assert.True(GameFixture.FramesUntil(() => AlertShown("CLAN_MEMBER_LIST_SUCCESSFUL_LEAVE"), 300));
        });
        Assert.Null(ClanModel.instance.myClan);
        CloseAllPanels();
        // the next clan's chat holds its own messages only
        OtherPlayerCall(founder, "/clan/forum/post_message", new Dictionary<string, object> { { "message", "welcome" } });
        bool? joined = null;
        ClanController.instance.ClanJoin(otherCode, ok => joined = ok, found.First(c => c.name == otherClan));
        Assert.True(GameFixture.FramesUntil(() => joined != null, 300));
        messages = null;
        ClanController.instance.ClanGetNewMessages(list => messages = list);
        Assert.True(GameFixture.FramesUntil(() => messages != null, 300));
        PanelModel.instance.CreateClanChatPanel(false, DateTime.MinValue, DateTime.MinValue);
        Engine.Frames(2);
        List<string> shown = UnityEngine.Object.FindObjectsOfType<ClanMessageListItem>().Select(i => i.chatMsgText.text).ToList();
        Assert.Contains("welcome", shown);
        Assert.DoesNotContain(shown, t => t == "hello clan" || t == "hi from friend");
        LeaveClan();
    }

    [Fact]
    public void ClanCreationAndJoiningAreRefusedWhenTheyMayNot()
    {
        LeaveClanAndGetDiamonds();
        PlayerModel.instance.SpendDiamonds(PlayerModel.instance.Diamonds, DiamondTransactionType.Local);
        bool? created = null;
        ClanController.instance.ClanCreate("Poor" + Guid.NewGuid().ToString("N").Substring(0, 8), "", false, false, 0, ClanIconID.ClanIcon1, ok => created = ok);
        Engine.Frames(30);
        Assert.Null(created);
        Assert.Null(ClanModel.instance.myClan);
        Assert.NotNull(Panel<FundingPanelScript>());
        CloseAllPanels();

        // a name already taken: refused by the server, the diamonds come back
        var founder = OtherPlayer();
        string taken = "Taken" + Guid.NewGuid().ToString("N").Substring(0, 8);
        var theirs = OtherPlayerCall(founder, "/clan/create", new Dictionary<string, object> { { "name", taken }, { "description", "" }, { "private", true } });
        PlayerModel.instance.AddDiamonds(ServerVarsModel.createClanCost, DiamondTransactionType.Local);
        int diamonds = PlayerModel.instance.Diamonds;
        ClanController.instance.ClanCreate(taken, "", false, false, 0, ClanIconID.ClanIcon1, ok => created = ok);
        Assert.True(GameFixture.FramesUntil(() => created != null, 300));
        Assert.False(created);
        Assert.True(AlertShown("CLAN_CREATE_ERROR_UNIQUE_NAME"));
        Assert.Equal(diamonds, PlayerModel.instance.Diamonds);
        CloseAllPanels();

        // a private clan with a wrong password
        bool? joined = null;
        ClanController.instance.ClanJoin((string)theirs["clan_code"], ok => joined = ok, new Clan(), "WRONG");
        Assert.True(GameFixture.FramesUntil(() => joined != null, 300));
        Assert.False(joined);
        Assert.True(AlertShown("CLAN_JOIN_ERROR"));
        Assert.Null(ClanModel.instance.myClan);
        CloseAllPanels();
    }

    [Fact]
    public void NewsAndClanAnnouncementsArePulledShownAndCollected()
    {
        CloseAllPanels();
        int news = game.server.PostNews("Big update", "New things", "diamonds:50");
        AnnouncementModel.instance.PullFromServer();
        Assert.True(GameFixture.FramesUntil(() => AnnouncementModel.instance.allAnnoucements.Any(a => a.announcementID == news), 300));
        Assert.True(AnnouncementModel.instance.GetNewAnnouncementCount(AnnouncementTab.News) > 0);

        AnnouncementPanelScript panel = AnnouncementModel.instance.CreateAnnouncementPanel();
        Assert.NotNull(panel);
        AnnouncementListItem item = panel.contentParent[0].GetComponentsInChildren<AnnouncementListItem>().FirstOrDefault();
        Assert.NotNull(item);
        int diamonds = PlayerModel.instance.Diamonds;
        // a collect that finds no server leaves the reward to collect
        string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://localhost:1");
        AnnouncementModel.instance.CollectAnnouncementReward(news, item);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", serverUrl);
        Assert.True(GameFixture.FramesUntil(() => Debug.logLines.Any(l => l.Contains("ServerResponse: url=http://localhost:1/announcements/collect")), 300));
        Assert.DoesNotContain(news, AnnouncementModel.instance.allNewsCollected);
        AnnouncementModel.instance.CollectAnnouncementReward(news, item);
        Assert.True(GameFixture.FramesUntil(() => AnnouncementModel.instance.allNewsCollected.Contains(news), 300));
        // the player taps through the reward screen
        Assert.True(GameFixture.FramesUntil(() =>
        {
            foreach (MultiAnimationScreen screen in UnityEngine.Object.FindObjectsOfType<MultiAnimationScreen>()) screen.darkScreen.SimulateClick();
            return PlayerModel.instance.Diamonds == diamonds + 50;
        }, 1200));
        CloseAllPanels();

        // a clan leader posts to the clan tab; a member reads it on the next pull
        if (ClanModel.instance.myClan == null)
        {
            PlayerModel.instance.AddDiamonds(ServerVarsModel.createClanCost, DiamondTransactionType.Local);
            bool? created = null;
            ClanController.instance.ClanCreate("News" + Guid.NewGuid().ToString("N").Substring(0, 8), "", false, false, 0, ClanIconID.ClanIcon1, ok => created = ok);
            Assert.True(GameFixture.FramesUntil(() => created != null, 300));
        }
        var member = OtherPlayer();
        OtherPlayerCall(member, "/clan/join", new Dictionary<string, object> { { "clan_code", ClanModel.instance.myClan.clanID } });
        panel = AnnouncementModel.instance.CreateAnnouncementPanel();
        panel.postButton.SimulateClick();
        TouchScreenKeyboard.current.text = "Raid at noon";
        TouchScreenKeyboard.current.done = true;
        Assert.True(GameFixture.FramesUntil(() => panel.contentParent[1].GetComponentsInChildren<AnnouncementListItem>().Length > 0, 300));
        var got = OtherPlayerCall(member, "/announcements/get", new Dictionary<string, object>());
        Assert.Contains((List<object>)got["announcements"], a => (string)((Dictionary<string, object>)a)["Description"] == "Raid at noon");
        // the panel opened again from the HUD pulls first, and opens with no new news too
        CloseAllPanels();
        HUD.instance.announcementButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => Panel<AnnouncementPanelScript>() != null, 300));
        LeaveClan();
    }

    [Fact]
    public void TournamentIsJoinedPlayedRankedAndRewarded()
    {
        CloseAllPanels();
        TournamentModel tournaments = TournamentModel.instance;
        // the player's periodic sync brings the next tournament's date
        AccountModel.instance.SyncPlayer(true);
        Assert.True(GameFixture.FramesUntil(() => tournaments.tournamentStatus == TournamentStatus.Available || tournaments.tournamentStatus == TournamentStatus.Active, 600));
        if (tournaments.tournamentStatus == TournamentStatus.Available)
        {
            Assert.True(HUD.instance.tournamentButton.SimulateClick());
            TournamentJoinPanelScript join = UnityEngine.Object.FindObjectOfType(typeof(TournamentJoinPanelScript)) as TournamentJoinPanelScript;
            Assert.False(string.IsNullOrEmpty(join.description.text));
            join.yesButton.SimulateClick();
            // joining prestiges into the tournament
            Assert.True(GameFixture.FramesUntil(() => tournaments.currentTournament != null && !PrestigeModel.instance.isPrestiging, 900));
        }
        Assert.True(GameFixture.FramesUntil(() => Program.IsGameLoaded() && tournaments.tournamentStatus == TournamentStatus.Active, 900));
        Assert.Equal(StageType.Tournament, StageLogicController.instance.currentStageType);

        // another player in the same tournament: both on the leaderboard the panel shows
        var other = OtherPlayer();
        OtherPlayerCall(other, "/player/change_name", new Dictionary<string, object> { { "display_name", "Rival" } });
        OtherPlayerCall(other, "/tournament/join", new Dictionary<string, object> { { "stage", 1 } });
        OtherPlayerCall(other, "/tournament/save_score", new Dictionary<string, object> { { "stage", 2 } });
        CloseAllPanels();
        Assert.True(HUD.instance.tournamentButton.SimulateClick());
        TournamentLeaderboardPanelScript board = UnityEngine.Object.FindObjectOfType(typeof(TournamentLeaderboardPanelScript)) as TournamentLeaderboardPanelScript;
        Assert.True(GameFixture.FramesUntil(() => board.leaderboardText.text.Contains("Rival"), 300));

        // the prizes of every rank range
        Assert.True(board.allRewardsButton.SimulateClick());
        TournamentAllRewardsPanelScript prizes = UnityEngine.Object.FindObjectOfType(typeof(TournamentAllRewardsPanelScript)) as TournamentAllRewardsPanelScript;
        Assert.NotEmpty(tournaments.GetAllTournamentPrizes());
        Assert.Equal(tournaments.GetAllTournamentPrizes().Count, prizes.rewardItemContainer.transform.childCount);
        CloseAllPanels();

        // rewards are refused while the tournament runs; the player stays in it
        bool failed = false;
        tournaments.CollectReward(null, () => failed = true);
        Assert.True(GameFixture.FramesUntil(() => failed, 300));
        Assert.NotNull(tournaments.currentTournament);
        Assert.Equal(TournamentStatus.Active, tournaments.tournamentStatus);
        CloseAllPanels();

        // a day later the tournament has ended: the rewards are collected and the player is back on the main stages
        game.server.clockShift = TimeSpan.FromDays(1);
        try
        {
            bool collected = false;
            tournaments.CollectReward(() => collected = true, null);
            Assert.True(GameFixture.FramesUntil(() =>
            {
                foreach (MultiAnimationScreen screen in UnityEngine.Object.FindObjectsOfType<MultiAnimationScreen>()) screen.darkScreen.SimulateClick();
                return collected && UnityEngine.Object.FindObjectsOfType<MultiAnimationScreen>().Length == 0;
            }, 1200));
        }
        finally
        {
            game.server.clockShift = TimeSpan.Zero;
        }
        Assert.Null(tournaments.currentTournament);
        Assert.Equal(StageType.Main, StageLogicController.instance.currentStageType);
        CloseAllPanels();
    }

    [Fact]
    public void ClanBossIsFoughtWithTapsAndTheClanSeesTheContribution()
    {
        LeaveClanAndGetDiamonds();
        bool? created = null;
        ClanController.instance.ClanCreate("Boss" + Guid.NewGuid().ToString("N").Substring(0, 8), "", false, false, 0, ClanIconID.ClanIcon1, ok => created = ok);
        Assert.True(GameFixture.FramesUntil(() => created != null, 300));

        // the clan ship's panel, from the contributions the server sends
        ClanDungeonPanel OpenPanel(out long health)
        {
            CloseAllPanels();
            ServerResponse response = null;
            ServerAPI.DungeonContributions(r => response = r);
            Assert.True(GameFixture.FramesUntil(() => response != null, 300));
            health = response.GetValueOrDefault<int>("current_hp");
            ClanDungeonPanel panel = PanelModel.instance.CreateClanDungeonPanel(response);
            Engine.Frame();
            return panel;
        }
        OpenPanel(out long health).attackButton.SimulateClick();

        // the player taps twice once the fight's timer runs, waits until its time is up, then taps on to leave; no exception
        // is logged on the way (the boss's texture, its parts painted on it and erased as they break)
        string Fight()
        {
            Assert.Equal(StageType.ClanDungeon, StageLogicController.instance.currentStageType);
            ClanDungeonScript dungeon = UnityEngine.Object.FindObjectsOfType<ClanDungeonScript>().Single();
            string dealt = null;
            int taps = 2;
            GameFixture.AssertNoExceptionLogged(() => Assert.True(GameFixture.FramesUntil(() =>
            {
                if (dungeon == null) return true;
                dealt = dungeon.didXDamageText.text;
                bool ended = !string.IsNullOrEmpty(dealt) && dungeon.continueText.gameObject.activeSelf;
                bool running = int.TryParse(dungeon.timerText.text, out int left) && left < ServerVarsModel.clanDungoenPlayTime;
                if (ended || running && taps-- > 0) GameFixture.TapScreen();
                return false;
            }, 60 * (int)(ServerVarsModel.clanDungoenPlayTime + 20))));
            Assert.Equal(StageType.Main, StageLogicController.instance.currentStageType);
            Assert.True(GameFixture.FramesUntil(() => Panel<ClanDungeonPanel>() != null, 300));
            return dealt;
        }
        string dealt = Fight();

        // a member who joins the clan sees the boss hurt by the player's taps
        var member = OtherPlayer();
        OtherPlayerCall(member, "/clan/join", new Dictionary<string, object> { { "clan_code", ClanModel.instance.myClan.clanID } });
        var after = OtherPlayerCall(member, "/dungeon/contributions", new Dictionary<string, object>());
        Assert.True((long)after["current_hp"] < health);
        var mine = ((List<object>)after["contributions"]).Cast<Dictionary<string, object>>().Single(c => (string)c["player_code"] == AccountModel.instance.supportCode);
        Assert.Equal(health - (long)after["current_hp"], (long)mine["contribution"]);
        Assert.Equal(GHTool.Format(LocalizationModel.GetLocalizedString("AND_DID"), (long)mine["contribution"]), dealt);

        // before the next free fight, the panel, opened again with the clan's members, plays for the diamonds it shows, with
        // the member's hero beside the player: the two taps and the hero's play finish the boss; the diamonds stay spent
        // after a restart
        // (the counts first settled with the server's: a sync drops a reward's diamonds that an earlier test's reward
        // animation added after the server had counted them)
        GameFixture.Sync();
        int cost = (int)(long)after["dungeon_diamond_cost"];
        PlayerModel.instance.AddDiamonds(cost, DiamondTransactionType.Local);
        int diamonds = PlayerModel.instance.Diamonds;
        bool? members = null;
        ClanController.instance.ClanGetMyMembers(m => members = m != null, true);
        Assert.True(GameFixture.FramesUntil(() => members == true, 300));
        OpenPanel(out health).diamondButton.SimulateClick();
        Panel<AlertPanelScript>().yesButton.SimulateClick();
        Assert.Equal(GHTool.Format(LocalizationModel.GetLocalizedString("AND_DID"), health), Fight());
        Assert.True(GameFixture.FramesUntil(() => PlayerModel.instance.Diamonds == diamonds - cost, 300));
        Engine.Pause(true);
        game.Boot();
        GameFixture.Sync();
        Assert.Equal(diamonds - cost, PlayerModel.instance.Diamonds);
        LeaveClan();
    }

    [Fact]
    public void AfterALoginElsewhereTheGameAsksToLogInAgain()
    {
        CloseAllPanels();
        Assert.True(GameFixture.FramesUntil(() => AccountModel.instance.IsPlayerRegistered, 300));
        string playerID = AccountModel.instance.playerID;
        string email = "again" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        Call("/account/create", new Dictionary<string, object> { { "player_id", playerID }, { "email", email }, { "password", "secret99" } }, AccountModel.instance.authToken);

        // the account logs in on another device: the game's token is no longer valid
        Call("/account/login", new Dictionary<string, object> { { "player_id", playerID }, { "password", "secret99" } });
        AccountModel.instance.SyncPlayer(true);
        Assert.True(GameFixture.FramesUntil(() => Panel<AccountLoginPanelScript>() != null, 300));
        AccountLoginPanelScript login = Panel<AccountLoginPanelScript>();
        Submit(login, email, "wrong99");
        Panel<AlertPanelScript>().yesButton.SimulateClick();
        Assert.True(GameFixture.FramesUntil(() => AlertShown("INVALID_PASSWORD"), 300));

        Submit(login, email, "secret99");
        int logged = Debug.logLines.Count;
        Panel<AlertPanelScript>().yesButton.SimulateClick();
        string oldToken = AccountModel.instance.authToken;
        Assert.True(GameFixture.FramesUntil(() => Program.IsGameLoaded() && AccountModel.instance.authToken != oldToken, 900));
        // the game restarts: the old scene's OnDestroy handlers unsubscribe from the singletons destroyed before them
        Assert.DoesNotContain(Debug.logLines.Skip(logged), l => l.Contains("NullReferenceException"));
        Assert.Equal(playerID, AccountModel.instance.playerID);
        Assert.True(GameFixture.Sync());
        CloseAllPanels();
    }
}
