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

    // Where a world position shows on the screen, through the (orthographic, unturned) main camera.
    public static Vector2 ScreenPoint(Vector3 iWorld)
    {
        Camera camera = Camera.main;
        Vector3 offset = iWorld - camera.transform.position;
        return new Vector2((offset.x / (camera.orthographicSize * camera.aspect) + 1) / 2 * Screen.width, (offset.y / camera.orthographicSize + 1) / 2 * Screen.height);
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
