using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Save and load, accounts, clans, clan dungeon, tournaments and announcements, against the game-server stand-in.
[Collection("game")]
public class OnlineTests
{
    readonly GameFixture game;
    readonly ITestOutputHelper output;

    public OnlineTests(GameFixture game, ITestOutputHelper output)
    {
        this.game = game;
        this.output = output;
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

    void Dump()
    {
        foreach (string line in Debug.logLines.Where(l => !l.Contains("animation info"))) output.WriteLine(line);
    }

    [Fact]
    public void ProgressIsSavedOnPauseAndQuitAndRestoredOnNextStart()
    {
        PlayerModel.instance.AddGold(12345);
        double gold = PlayerModel.instance.gold;
        Engine.Pause(true);
        Assert.True(File.Exists(Path.Combine(game.dataPath, "ISavableGlobal.adat")));
        game.Boot();
        Assert.True(GameController.isGameLoaded);
        Assert.False(GameController.isNewGame);
        Assert.Equal(gold, PlayerModel.instance.gold);

        PlayerModel.instance.AddGold(1000);
        gold = PlayerModel.instance.gold;
        Engine.Quit();
        game.Boot();
        Dump();
        Assert.Equal(gold, PlayerModel.instance.gold);
        Assert.DoesNotContain(Debug.logLines, l => l.Contains("hash check failed") || l.Contains("Failed to load save"));
    }

    [Fact]
    public void SaveEditedOutsideTheGameIsRefused()
    {
        PlayerModel.instance.AddGold(500);
        Engine.Pause(true);
        string path = Path.Combine(game.dataPath, "ISavableGlobal.adat");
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
        CloseAllPanels();
        AccountModel.instance.SetAccountStatus(AccountStatus.None);
        AccountModel.instance.SetEmail(string.Empty);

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
        Dump();
        Assert.Equal("Other Device", AccountModel.instance.displayName);
        Assert.Equal(other["player_code"], AccountModel.instance.supportCode);
        Assert.Equal(AccountStatus.Created, AccountModel.instance.accountStatus);
        CloseAllPanels();
    }
}
