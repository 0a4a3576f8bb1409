/*
 * Covers the game's start-up, the config sheets, scene loading through LevelLoader, and the
 * progress PlayerData stores on the device. Each test begins with TestGame.Reset and ends with
 * TestGame.Finish, which fails the test if any script threw. Tests drive the engine frame by frame
 * with RunUntil and a frame limit. The persistence tests save data, reset everything except the
 * persistent data folder, and read the data back as a second run.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The start, the configs, scene loading and saved progress.
/// </summary>
public class StartTests : IDisposable
{
    public StartTests()
    {
        TestGame.Reset();
    }

    public void Dispose()
    {
        TestGame.Finish();
    }

    [Fact]
    public void TheFirstSceneLoadsTheConfigsAndOpensTheMainMenuWithoutAFade()
    {
        // A server for this test alone; the finally block stops it even if the wait below fails.
        CN_WebServer.ServerAddress = GameServer.Start(0);
        bool sceneLoadedRaised = false;
        // Stays false unless OnSceneLoaded fires, which the first opening of the main menu must
        // not do.
        LevelLoader.OnSceneLoaded += () => sceneLoadedRaised = true;
        try
        {
            LandingSceneController landing = new GameObject("LandingSceneController").AddComponent<LandingSceneController>();
            // The landing controller gets at most 100 frames to load configs, sign in and open the
            // main menu.
            Assert.True(EngineHost.RunUntil(() => landing.isInit, 100));
        }
        finally
        {
            GameServer.Stop();
        }

        // These counts come from the test's config sheets and show that each sheet was read during
        // start-up.
        Assert.Equal(4, EnemiesConfig.Instance.EnemiesCount);
        Assert.Equal(2, CharactersConfig.Instance.GetCountOFCharacters());
        Assert.Equal(10, RanksConfig.Instance.Ranks.Count);
        Assert.Equal("LevelScene1", ScenesConfig.Instance.GetSceneName("Level1"));
        Assert.NotNull(PlayerData.Instance.Player);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopUpsController>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<AdsController>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UAnalytics>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ST_AdMediationController>());
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<ST_CharityCampaignController>());
        Assert.True(UM_GameServiceManager.Instance.IsConnected);
        // The main menu opens directly, with no loader screen left behind and no OnSceneLoaded
        // event.
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.False(sceneLoadedRaised);
        Assert.Null(UnityEngine.Object.FindObjectOfType<LoaderScreen>());
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TheConfigClassesReadLevelsChallengesDropsRanksWordsScenesAndTemplates()
    {
        // The sheets read the same on a device whose numbers use a decimal comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        // The German culture formats numbers with a decimal comma; the original culture is put
        // back right after loading.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        TestGame.LoadConfigs();
        CultureInfo.CurrentCulture = culture;
        DaysConfig days = DaysConfig.Instance;

        // Level 2 plays day 1; the Days sheet counts days from 0.
        Assert.Equal(3, days.GetEnemiesCountInDay(1));
        Assert.Equal(0, days.GetWavesInDay(1)[0].spawns[0].enemyID);
        Assert.Equal(30f, days.GetTimeOfWaveInDay(1, 0));
        Assert.True(days.IsDayConfigValid(GameConfig.LEVELS_COUNT - 1));
        // Day 1's daily challenge plays scene 16.
        Assert.Equal(16, days.GetSceneIDOfDailyChallenge(1));
        Assert.Equal(5, days.GetEnemiesCountInDailyChallenge(0));
        Assert.Equal(1, days.GetWavesIDsInDailyChallenge(0)[0]);

        DropSettingTemplate health = DropConfig.Instance.GetDropSetting(DropType.HealthRegain);
        // Level 5 gives 20, levels 6 through 40 give 30, and level 0 gives 0.
        Assert.Equal(20f, health.GetValue(5));
        Assert.Equal(30f, health.GetValue(6));
        Assert.Equal(30f, health.GetValue(40));
        Assert.Equal(0f, health.GetValue(0));
        // At level 8 both the value and the parameter are 30.
        Assert.Equal(new Vector2(30, 30), health.GetValueAndParameter(8));
        // The drop check passes at 20 and fails at 21, so 20 is the last value that drops.
        Assert.True(DropConfig.Instance.GetDropTemplate(0).isDrops(20));
        Assert.False(DropConfig.Instance.GetDropTemplate(0).isDrops(21));

        // 299 stays at rank 1 and 300 reaches rank 2; the optional second argument is the rank the
        // player already has.
        Assert.Equal(1, RanksConfig.Instance.UpdateLevel(299));
        Assert.Equal(2, RanksConfig.Instance.UpdateLevel(300));
        Assert.Equal(2, RanksConfig.Instance.UpdateLevel(799, 2));
        // From rank 2, 1500 points jump straight to rank 4, passing more than one threshold in one
        // call.
        Assert.Equal(4, RanksConfig.Instance.UpdateLevel(1500, 2));
        // Rank 10 is the highest, whatever the starting rank or the surplus of points.
        Assert.Equal(10, RanksConfig.Instance.UpdateLevel(15000));
        Assert.Equal(10, RanksConfig.Instance.UpdateLevel(15000, 9));
        Assert.Equal(10, RanksConfig.Instance.UpdateLevel(20000, 10));
        // At rank 3 a stat of 100 becomes 110.
        Assert.Equal(110, RanksConfig.Instance.GetStatsIncrease(3, 100));

        Assert.Equal("Rate us", LocalizationConfig.Instance.GetWordByCurrentLocalization("rateus_title"));
        // A token with no entry gives a single space rather than null or an empty string.
        Assert.Equal(" ", LocalizationConfig.Instance.GetWordByCurrentLocalization("no_such_token"));

        Assert.Equal("LevelScene2", ScenesConfig.Instance.GetSceneName("Level16"));
        // A level with no scene entry gives an empty string.
        Assert.Equal(string.Empty, ScenesConfig.Instance.GetSceneName("Level76"));

        Assert.Equal(120, WeaponsConfig.Instance.GetWeapon(1).fireRate);
        Assert.Equal(1, BulletsConfig.Instance.GetBullet(BulletType.Fire).ID);
        Assert.Equal("Warrior", CharactersConfig.Instance.GetCharacterTemplate(2).id);
        Assert.Equal(0.2f, CharactersConfig.Instance.GetCharacterTemplate(2).armor);
        Assert.Equal(60, EnemiesConfig.Instance.GetEnemyTemplate(2).health);
    }

    [Fact]
    public void LoadingALevelFadesTheLoaderInLoadsTheSceneFadesOutAndTellsListeners()
    {
        TestGame.LoadConfigs();
        LandingSceneController landing = new GameObject("Landing").AddComponent<LandingSceneController>();
        EngineHost.RunUntil(() => landing.isInit, 100);
        int loaded = 0;
        LevelLoader.OnSceneLoaded += () => loaded++;

        // The second request arrives while the first is still loading and is ignored, so levelID
        // 16 and sceneID 2 remain.
        LevelLoader.Instance.StartLoadLevel("Level16");
        LevelLoader.Instance.StartLoadLevel("Level3");

        Assert.Equal(16, LevelLoader.Instance.levelID);
        Assert.Equal(2, LevelLoader.Instance.sceneID);
        Assert.True(UnityEngine.Object.FindObjectOfType<LoaderScreen>().isActiveAndEnabled);
        // Passes once OnSceneLoaded has fired exactly once, after the fade-out, within 200 frames.
        Assert.True(EngineHost.RunUntil(() => loaded == 1, 200));
        Assert.Equal("LevelScene2", Application.loadedLevelName);
        Assert.False(LevelLoader.Instance.IsLevelLoading);
        // The loader screen is removed after fading out, not just hidden.
        Assert.Null(UnityEngine.Object.FindObjectOfType<LoaderScreen>());

        // Loading again after an earlier load works, so no loading flag is left set.
        LevelLoader.Instance.StartLoadLevel("LevelMap");
        Assert.True(EngineHost.RunUntil(() => !LevelLoader.Instance.IsLevelLoading, 200));
        TestGame.Run(0.2f);
        LevelLoader.Instance.StartLoadLevel("Level3");
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelScene1" && !LevelLoader.Instance.IsLevelLoading, 200));
    }

    [Fact]
    public void ProgressBoostsAndPlayerStatsSavedInOneRunAreReadInTheNext()
    {
        // The folder is kept because Reset sets up a fresh engine; it is restored below so the
        // second run reads the same files.
        string saveFolder = EngineHost.PersistentDataPath;
        PlayerData data = PlayerData.Instance;
        data.SaveProgress(3, 500, 4, 10, 60);
        // The stats read back are those of the first save, not this later one with the higher
        // score.
        data.SaveProgress(3, 900, 2, 12, 50);
        data.TryAddStaticBoost(DropType.DamagePerHitP, 2f, DateTime.Now, true);
        data.Player.UpdateStats(0, 7, 3, 90);
        data.Player.UnlockCharacter(2);
        data.Player.SavePlayerStats();

        TestGame.Reset();
        EngineHost.PersistentDataPath = saveFolder;
        data = PlayerData.Instance;
        data.ReanimateBoosts(true);

        LevelStatsTemplate level = data.LevelStats[3];
        Assert.Equal(new[] { 500, 4, 10, 60 }, new[] { level.Score, level.Bees, level.Kills, level.Time });
        // With no server answering, the level is still marked as cached locally after the reload.
        Assert.True(level.CachedLocally);
        Assert.True(data.Boosts[DropType.DamagePerHitP][0].isPurchased);
        Assert.Equal(7, data.Player.Bees);
        Assert.Equal(3, data.Player.Kills);
        Assert.Equal(90, data.Player.TotalTime.TotalSeconds);
        Assert.Equal(2, data.Player.CharactersTemplates[2].Level);
        // The value stored under this key isn't the plain number 7.
        Assert.NotEqual("7", PlayerPrefs.GetString("___PLAYER_BEES"));

        // For both loaders, setting an empty array after a non-empty one must clear it, leaving no
        // earlier values behind.
        foreach (IPlayerDataLoader loader in new IPlayerDataLoader[] { new ObfuscatedPrefs(), new AntiCheatToolkitPrefs() })
        {
            loader.SetIntArray("Types", new[] { 1, 2 });
            loader.SetIntArray("Types", new int[0]);
            Assert.Empty(loader.GetIntArray("Types"));
        }
    }

    [Fact]
    public void TheOldestBoostIsTheOneDisabledOrRemoved()
    {
        PlayerData data = PlayerData.Instance;
        // HealthRegain is dated 2 hours and 30 seconds ago, MoveSpeedP 5 seconds ago, so
        // HealthRegain is the oldest.
        data.TryAddStaticBoost(DropType.HealthRegain, 1f, DateTime.Now.AddHours(-2).AddSeconds(-30), false);
        data.TryAddStaticBoost(DropType.MoveSpeedP, 1f, DateTime.Now.AddSeconds(-5), false);
        data.ReanimateBoosts(true);

        // Disabling takes the oldest boost out of Boosts, leaving only MoveSpeedP.
        data.DisableOldestBoost();
        Assert.Equal(new[] { DropType.MoveSpeedP }, data.Boosts.Keys);
        data.RemoveOldestBoost();
        // After reanimating from storage, only MoveSpeedP is still there, so the removal was
        // saved.
        data.ReanimateBoosts(true);
        Assert.Equal(new[] { DropType.MoveSpeedP }, data.Boosts.Keys);
    }
}
