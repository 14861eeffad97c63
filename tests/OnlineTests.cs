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
}
