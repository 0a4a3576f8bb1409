/*
 * Runs the game's web client against a local GameServer that each test starts in its constructor
 * and stops in Dispose. Each test points CN_WebServer.ServerAddress at that server, calls into the
 * game, and then uses TestGame.WaitFor to step frames in real time until the answers arrive. It
 * then checks what GameServer.Received recorded, what the ST_WebServerManager events reported, and
 * what PlayerData holds. Handlers added to static events rely on TestGame.Reset restoring static
 * delegate fields, so they don't carry over into the next test.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// The client, the server stand-in and the sync of progress.
/// </summary>
public class ServerTests : IDisposable
{
    /// <summary>
    /// Address returned by GameServer.Start; every test assigns it again because TestGame.Reset
    /// points the client at a different fixed address.
    /// </summary>
    private readonly string _address;

    public ServerTests()
    {
        // Reset comes first so the server starts on restored statics; GameServer's own statics are
        // left out of that restore, so it keeps its state until Stop.
        TestGame.Reset();
        _address = GameServer.Start(0);
    }

    public void Dispose()
    {
        // The server stops before Finish, because Finish resets the engine again and then fails
        // the test if any script threw.
        GameServer.Stop();
        TestGame.Finish();
    }

    [Fact]
    public void SavesOfOneDeviceComeBackToASecondDeviceWhenSignInConnects()
    {
        CN_WebServer.ServerAddress = _address;
        List<int> progressSaved = new List<int>();
        int statsSaved = 0;
        // Only successful saves count, so a failed request can't satisfy the wait below.
        ST_WebServerManager.OnProgressSaved += (success, id) => { if (success) progressSaved.Add(id); };
        ST_WebServerManager.OnPlayerStatsSaved += success => { if (success) statsSaved++; };
        UM_GameServiceManager.Instance.Connect();
        PlayerData.Instance.SaveProgress(2, 300, 5, 10, 40);
        PlayerData.Instance.Player.UnlockCharacter(2);
        PlayerData.Instance.Player.SavePlayerStats();

        // At least two stats saves are required, so extra saves triggered by UnlockCharacter or
        // SavePlayerStats still pass.
        Assert.True(TestGame.WaitFor(() => progressSaved.Count == 1 && statsSaved >= 2));
        Assert.Equal(2, progressSaved[0]);
        // A cleared CachedLocally flag shows that level 2 reached the server instead of staying in
        // the local cache.
        Assert.False(PlayerData.Instance.LevelStats[2].CachedLocally);
        // Runs one more second so requests still in flight finish before the second reset.
        TestGame.Run(1f);

        // A second reset stands for another device: fresh engine and statics, while GameServer
        // keeps what the first run sent it.
        TestGame.Reset();
        CN_WebServer.ServerAddress = _address;
        // Level 6 is saved before sign-in, so it sits in the local cache until the landing scene
        // connects.
        PlayerData.Instance.SaveProgress(6, 80, 2, 4, 30);
        new GameObject("Landing").AddComponent<LandingSceneController>();

        // Passes only once level 6 has been uploaded and level 2 and character 2 have come back
        // from the server.
        Assert.True(TestGame.WaitFor(() => ST_WebServerManager.PlayerSavesPlayable && !PlayerData.Instance.LevelStats[6].CachedLocally
            && PlayerData.Instance.Player.CharactersTemplates.ContainsKey(2)));
        LevelStatsTemplate level = PlayerData.Instance.LevelStats[2];
        Assert.Equal(new[] { 300, 5, 10, 40 }, new[] { level.Score, level.Bees, level.Kills, level.Time });
        Assert.Equal(2, PlayerData.Instance.Player.CharactersTemplates[2].Level);
        // No more than three GetPlayerData requests within a second, so loading the saves doesn't
        // keep repeating the request.
        Assert.False(TestGame.WaitFor(() => GameServer.Received.FindAll(p => p.Key == "GetPlayerData").Count > 3, 1f));
    }

    [Fact]
    public void OfflineTheEventsSayFalseAndFinishedLevelsStayCachedUntilALaterSubmit()
    {
        // Listener accepts connections on a free port but never answers, so requests sent to it
        // can only end by timing out.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        List<bool> progressSaved = new List<bool>();
        List<bool> statsLoaded = new List<bool>();
        ST_WebServerManager.OnProgressSaved += (success, id) => progressSaved.Add(success);
        ST_WebServerManager.OnPlayerStatsLoaded += success => statsLoaded.Add(success);

        // This save goes to the address Reset set, where nothing answers, so the event reports
        // false and the level stays cached.
        PlayerData.Instance.SaveProgress(4, 100, 3, 5, 20);
        Assert.True(TestGame.WaitFor(() => progressSaved.Count == 1));
        CN_WebServer.ServerAddress = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";
        float sent = Time.realtimeSinceStartup;
        NonMonoSingleton<ST_WebServerManager>.Instance.GetCharactersTypes();
        Assert.True(TestGame.WaitFor(() => statsLoaded.Count == 1, 15f));
        silent.Stop();

        Assert.False(progressSaved[0]);
        Assert.False(statsLoaded[0]);
        // The elapsed time between 5 and 10 seconds shows the request gave up on its own timeout,
        // well before the 15-second wait ran out.
        Assert.InRange(Time.realtimeSinceStartup - sent, 5f, 10f);
        Assert.True(PlayerData.Instance.LevelStats[4].CachedLocally);

        CN_WebServer.ServerAddress = _address;
        // Once the real server is reachable again, SubmitLocalCache resends the cached level and
        // clears its flag.
        PlayerData.Instance.SubmitLocalCache();
        Assert.True(TestGame.WaitFor(() => !PlayerData.Instance.LevelStats[4].CachedLocally));
    }

    [Fact]
    public void TheCharityCampaignFillsTheLoaderScreenAndOpensItsLink()
    {
        CN_WebServer.ServerAddress = _address;
        // Passing true includes inactive screens, since the loader screen is hidden until a load
        // starts.
        LoaderScreen screen = LevelLoader.Instance.GetComponentsInChildren<LoaderScreen>(true)[0];

        ST_CharityCampaignController.Instance.Initialize();

        // A sprite appears only after the campaign image has been downloaded and assigned.
        Assert.True(TestGame.WaitFor(() => screen.campaignImage.sprite != null));
        Assert.Equal("Every swarm you stop helps Bright Futures Trust\nsend a child to school.", screen.bigText.text);
        Assert.Equal(screen.bigText.text, screen.bigTextShadow.text);
        Assert.StartsWith("Tap the image", screen.shortTextShadow.text);
        // The campaign splash replaces the initial splash once its data is in.
        Assert.True(screen.SplashScreen.activeSelf);
        Assert.False(screen.InitSplashScreen.activeSelf);
        screen.ForwardToCharityCampaignPage();
        // EngineHost.Log records OpenURL calls, so the link can be checked without opening a
        // browser.
        Assert.Contains("OpenURL https://brightfutures.example/campaign", EngineHost.Log);
    }

    [Fact]
    public void EveryOtherPackageReachesTheServerWithTheDataItBuilds()
    {
        CN_WebServer.ServerAddress = _address;
        // This race result is sent before Connect; it doesn't reach the server, because UserRace
        // below holds only the 62000 result.
        new WS_TrackFinished(61000, 3).Send();
        UM_GameServiceManager.Instance.Connect();
        new WS_TrackFinished(62000, 4).Send();
        new WS_Feedback("Great game").Send();
        new WS_SocialAction(WS_SocialAction.N_TWITTER, WS_SocialAction.ACTION_SHARE).Send();
        new WS_AdWatch(WS_AdWatch.VIDEO_ADS_TYPE, "mediation").Send();
        new WS_AdFailed(WS_AdFailed.INTERSTISIAL_ADS_TYPE, "mediation").Send();
        new WS_ConfirmRefunds(new List<int> { 3, 4 }).Send();
        new WS_Purchase(new GooglePurchaseTemplate { SKU = "NoAds", orderId = "order-1" }).Send();
        new WS_GetConfig().Send();
        new WS_GetConfigVersion().Send();
        new WS_GetAds().Send();
        // The second GetAds request runs as Android with country de, where the first request sent
        // ua.
        EngineHost.Platform = RuntimePlatform.Android;
        PluginHost.CountryCode = "de";
        new WS_GetAds().Send();

        // 12 Send calls yield 11 packages, with the first race result missing; HasSavedConfig
        // waits for the GetConfig answer.
        Assert.True(TestGame.WaitFor(() => GameServer.Received.Count == 11 && PlayerData.Instance.HasSavedConfig));
        TestGame.Run(0.5f);
        // Half a second later the count is still 11, so no late or repeated package arrived.
        Assert.Equal(11, GameServer.Received.Count);
        Dictionary<string, string> received = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> package in GameServer.Received)
        {
            // Bodies under the same key are joined, so GetAdds holds both country requests.
            received[package.Key] = received.ContainsKey(package.Key) ? received[package.Key] + package.Value : package.Value;
        }
        Assert.Equal("{\"user_id\":\"LocalPlayer\",\"race_id\":4,\"time\":62000}", received["UserRace"]);
        Assert.Equal("{\"message\":\"Great game\"}", received["Feedback"]);
        Assert.Equal("{\"network\":3,\"type\":1}", received["SocialAction"]);
        Assert.Equal("{\"ads\":\"mediation\",\"type\":1}", received["AdsWatch"]);
        Assert.Equal("{\"ads\":\"mediation\",\"type\":2}", received["AdsFailed"]);
        Assert.Equal("{\"ids\":[3,4]}", received["ConfirmRefunds"]);
        Assert.Contains("\"order_id\":\"order-1\"", received["GooglePurchase"]);
        // Price and currency come from the game side, since the template sets only SKU and order
        // id.
        Assert.Contains("\"price\":1990000,\"currency_code\":\"USD\"", received["GooglePurchase"]);
        Assert.Contains("{\"country\":\"ua\"}", received["GetAdds"]);
        Assert.Contains("{\"country\":\"de\"}", received["GetAdds"]);
        Assert.EndsWith("ZomBees Config, version 1", PlayerData.Instance.LastReceivedConfig);
    }
}
