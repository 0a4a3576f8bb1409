// The start: does the engine's part and no more. It sets the stand-ins' settings (a save folder,
// the game server stand-in on 127.0.0.1), creates the first scene's one object, steps frames until
// the game has reached its main menu and settled, prints what happened and quits.
using System;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        EngineHost.Reset("Start");
        EngineHost.EchoLog = Environment.GetEnvironmentVariable("ECHO_LOG") != null;
        EngineHost.PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "save");
        CN_WebServer.ServerAddress = GameServer.Start(0);
        GameServer.Answered += (id, data) => Console.WriteLine("Server answered " + id + ": " + data);
        bool savesLoaded = false;
        ST_WebServerManager.OnGameSavesLoaded += success => savesLoaded = success;

        new GameObject("LandingSceneController").AddComponent<LandingSceneController>();
        // Frames are paced in real time, so that the server's answers come in while the game runs.
        for (int frame = 0; frame < 1000 && !(Application.loadedLevelName == "MainMenu" && !LevelLoader.Instance.IsLevelLoading && savesLoaded); frame++)
        {
            EngineHost.Step();
            Thread.Sleep(10);
        }
        bool reached = Application.loadedLevelName == "MainMenu" && savesLoaded;
        EngineHost.Step(30);

        Console.WriteLine("Enemies: " + EnemiesConfig.Instance.EnemiesCount);
        Console.WriteLine("Characters: " + CharactersConfig.Instance.GetCountOFCharacters());
        Console.WriteLine("Days with waves: " + Count(GameConfig.LEVELS_COUNT, day => DaysConfig.Instance.IsDayConfigValid(day)));
        Console.WriteLine("Daily challenges: " + Count(31, day => DaysConfig.Instance.IsDailyChallengeConfigValid(day)));
        Console.WriteLine("Enemy drops: " + Count(EnemiesConfig.Instance.EnemiesCount, id => DropConfig.Instance.GetDropTemplate(id) != null));
        Console.WriteLine("Drop settings: " + Count(Enum.GetValues(typeof(DropType)).Length, type => DropConfig.Instance.GetDropSetting((DropType)type) != null));
        Console.WriteLine("Weapons: " + WeaponsConfig.Instance.Enemies.Count);
        Console.WriteLine("Bullets: " + BulletsConfig.Instance.Enemies.Count);
        Console.WriteLine("Ranks: " + RanksConfig.Instance.Ranks.Count);
        Console.WriteLine("Languages: " + LocalizationConfig.Instance.Dictionary.Count + ", words: " + LocalizationConfig.Instance.GetLanguageLocalization(LocalizationConfig.Instance.currentLocalization).Count);
        Console.WriteLine("Level scenes: " + Count(GameConfig.LEVELS_COUNT, level => ScenesConfig.Instance.GetSceneName("Level" + (level + 1)) != string.Empty));
        Console.WriteLine("Levels saved: " + Count(GameConfig.LEVELS_COUNT, level => PlayerData.Instance.LevelStats[level + 1].Bees > 0));
        Console.WriteLine("Active scene: " + Application.loadedLevelName);
        Console.WriteLine("Errors: " + EngineHost.Errors.Count);

        Application.Quit();
        GameServer.Stop();
        return reached && EngineHost.HasQuit && EngineHost.Errors.Count == 0 ? 0 : 1;
    }

    private static int Count(int count, Func<int, bool> match)
    {
        int found = 0;
        for (int i = 0; i < count; i++)
        {
            if (match(i)) found++;
        }
        return found;
    }
}
