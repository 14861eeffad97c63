using System;
using System.IO;
using System.Linq;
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
        TapThroughIntro();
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

    // A new player's intro waits for a tap, then plays, brings the hero in and starts the game: the player taps until it has.
    static void TapThroughIntro()
    {
        for (int i = 0; i < 20 && UnityEngine.Object.FindObjectOfType(typeof(GameIntroScript)) != null; i++)
        {
            Engine.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
            FramesUntil(() => UnityEngine.Object.FindObjectOfType(typeof(GameIntroScript)) == null, 60);
        }
        Engine.Frames(2);
    }

    // One finger tap in the middle of the screen (the monster): Began on the first frame, Ended on the second.
    public static void TapScreen()
    {
        Engine.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
        Engine.Frames(2);
    }

    // A sync with the server, as the game's sync loop makes it: whether it succeeded, once it has answered.
    public static bool Sync()
    {
        bool? synced = null;
        AccountModel.instance.SyncPlayer(true, r => synced = r.IsSuccess);
        Assert.True(FramesUntil(() => synced != null, 300));
        return synced == true;
    }

    // How many requests the game sent to this endpoint so far.
    public static int Requests(string iPath)
    {
        return Debug.logLines.Count(l => l.StartsWith("[Server Request:") && l.Contains(iPath + "?"));
    }

    // The game started again from the host, which plays the script's lines; what the host printed.
    public static string PlayFromHost(string script)
    {
        Engine.Quit();
        Engine.Reset();
        StringWriter shown = new StringWriter();
        Program.Run(new StringReader(script), shown);
        Engine.quitRequested = false;
        return shown.ToString();
    }

    // The player's steps, with no exception logged on the way.
    public static void AssertNoExceptionLogged(Action steps)
    {
        int exceptions = 0;
        Application.LogCallback count = (condition, stackTrace, type) => exceptions += type == LogType.Exception ? 1 : 0;
        Application.logMessageReceived += count;
        try
        {
            steps();
        }
        finally
        {
            Application.logMessageReceived -= count;
        }
        Assert.Equal(0, exceptions);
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
