// The start: does the Unity player's part and no more. It starts the game-server stand-in on 127.0.0.1
// and points the game at it, creates the first scene's GameController through the game's own
// Singleton<T>.instance, runs frames, feeds the input it reads as typed lines, and prints what the game shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        GameServer.Server server = new GameServer.Server();
        server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);

        GameController game = Singleton<GameController>.instance;
        Engine.Frames(2);
        Report();

        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }

            switch (words[0])
            {
                case "tap":
                    Engine.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
                    Engine.Frames(2);
                    break;
                case "click":
                    Click(words.Length > 1 ? words[1] : string.Empty);
                    Engine.Frames(1);
                    break;
                case "key":
                    Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                    Engine.Frames(1);
                    break;
                case "frames":
                    Engine.Frames(words.Length > 1 ? int.Parse(words[1]) : 1);
                    break;
                case "pause":
                    Engine.Pause(true);
                    break;
                case "resume":
                    Engine.Pause(false);
                    Engine.Frames(1);
                    break;
                case "quit":
                    Engine.quitRequested = true;
                    break;
                default:
                    Console.WriteLine("host: commands are tap, click NAME, key KEYCODE, frames N, pause, resume, quit");
                    break;
            }
            Report();
        }

        Engine.Quit();
        Report();
        server.Stop();
        return 0;
    }

    // Clicks the first active tk2dUIItem whose object has that name.
    static void Click(string name)
    {
        tk2dUIItem item = UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().FirstOrDefault(i => i.gameObject.name == name && i.gameObject.activeInHierarchy);
        if (item == null)
        {
            Console.WriteLine("host: no active button named " + name);
            return;
        }
        item.SimulateClick();
    }

    static int logLinesShown = 0;

    static void Report()
    {
        List<string> log = Debug.logLines;
        for (; logLinesShown < log.Count; logLinesShown++)
        {
            Console.WriteLine("log: " + log[logLinesShown]);
        }

        if (!GameController.isGameLoaded)
        {
            Console.WriteLine("status: loading");
            return;
        }

        PlayerModel player = Singleton<PlayerModel>.instance;
        StageLogicController stage = Singleton<StageLogicController>.instance;
        Console.WriteLine("status: stage " + (int)stage.currentStage + ", kills " + stage.enemyKillCount + "/" + stage.GetMonsterCount()
            + ", gold " + GHTool.ShowDoubleInShortString(player.gold) + ", diamonds " + player.Diamonds + ", hero level " + player.level);
    }
}
