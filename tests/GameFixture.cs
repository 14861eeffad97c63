using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the game once for the tests that share it, as the host does, on a game-server stand-in of its own
// and a save folder of its own. The game's package check (LoadingScene.CheckIdentifier) stays in force for
// the host; the tests begin behind it, as a genuine install would stand, by giving the Unity stand-in the
// game's own package name.
public class GameFixture : IDisposable
{
    public GameServer.Server server = new GameServer.Server();
    public string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public GameFixture()
    {
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Start());
        Environment.SetEnvironmentVariable("ASSET_BUNDLE_URL", server.Url + "/assetbundles/");
        Boot();
    }

    public void Boot()
    {
        Engine.Reset();
        Application.identifier = GameModel.bundleIdentifier;
        Application.logMessageReceived += (c, s, t) => { if (t == LogType.Exception) System.IO.File.AppendAllText("/tmp/stacks.txt", c + "\n" + s + "\n"); }; // DEBUG
        Program.Boot();
        FramesUntil(Program.IsGameLoaded, 600);
    }

    public static bool FramesUntil(Func<bool> done, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !done(); i++)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(1);
        }
        return done();
    }

    public void Dispose()
    {
        server.Stop();
        Engine.Reset();
        try { Directory.Delete(dataPath, true); } catch (IOException) { }
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
