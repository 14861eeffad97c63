using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots a new game for the tests of one class, as the host does, on a game-server stand-in of its own
// and a save folder of its own. The game's package check (LoadingScene.CheckIdentifier) stays in force for
// the host; the tests begin behind it, as a genuine install would stand, by giving the Unity stand-in the
// game's own package name.
public class GameFixture : IDisposable
{
    public GameServer.Server server = new GameServer.Server();
    // One save folder for the test run, as a device has one: each test class starts a new game in it, emptied (the
    // server's state file too, so each class's server starts with nothing).
    public static readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    public GameFixture()
    {
        Directory.CreateDirectory(dataPath);
        foreach (string file in Directory.GetFiles(dataPath, "*", SearchOption.AllDirectories))
        {
            File.Delete(file);
        }
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Start());
                Boot();
    }

    public void Boot()
    {
        string stacks = Environment.GetEnvironmentVariable("GAME_TEST_STACKS");
        if (stacks != null)
        {
            Application.logMessageReceived += (condition, stackTrace, type) => { if (type == LogType.Exception) File.AppendAllText(stacks, condition + "\n" + stackTrace + "\n"); };
        }
        Engine.Reset();
        Application.identifier = GameModel.bundleIdentifier;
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
    }
}
