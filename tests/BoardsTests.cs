/*
 * Drives the leaderboards screen, the popups queued per scene, the native dialogs and preloader,
 * the analytics plugin and several scene components. Each is checked through what shows on screen,
 * what lands in PlayerPrefs, or what the host records in its dialog and request lists. xUnit
 * builds a new instance for every test, so each test starts from a game reset in the constructor
 * and finished in Dispose. UI objects are reached by path through Get, and Row reads one
 * leaderboard row as rank, name and score. Time moves only through EngineHost.Step and
 * TestGame.Run, so every timed check depends on how many frames or seconds those calls play.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The leaderboards screen, the popups between scenes, the analytics and the small
/// components.
/// </summary>
public class BoardsTests : IDisposable
{
    public BoardsTests()
    {
        TestGame.Reset();
    }

    public void Dispose()
    {
        TestGame.Finish();
    }

    /// <summary>
    /// Splits at the first slash only. The part before it names a root found with GameObject.Find,
    /// and the rest goes to Transform.Find under that root; a path with no slash reads the
    /// component on the root itself. A child missing under the root makes Find return null, so
    /// GetComponent then throws instead of giving null.
    /// </summary>
    private static T Get<T>(string path)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject root = GameObject.Find(parts[0]);
        return (parts.Length == 1 ? root.transform : root.transform.Find(parts[1])).GetComponent<T>();
    }

    /// <summary>
    /// Rows are numbered from 1 as Row1, Row2 and so on, and the three texts come back in the order
    /// rank, name, score.
    /// </summary>
    private static string[] Row(int row)
    {
        string path = "Leaderboards(Clone)/Rows/Row" + row + "/";
        return new[] { Get<Text>(path + "Rank").text, Get<Text>(path + "Name").text, Get<Text>(path + "Score").text };
    }

    [Fact]
    public void TheLeaderboardsScreenLoadsTheChosenBoardsAndSubmitsScores()
    {
        TestGame.LoadConfigs();
        UM_GameServiceManager service = UM_GameServiceManager.Instance;
        LeaderboardsController.Instance.Show();
        // Before any connection the Android connect button is expected to be visible, and its
        // click is what connects the service.
        Assert.True(Get<Transform>("Leaderboards(Clone)/AndroidConnect").gameObject.activeSelf);
        Get<Button>("Leaderboards(Clone)/AndroidConnect").onClick.Invoke();
        Assert.True(service.IsConnected);
        Get<Toggle>("Leaderboards(Clone)/Filters/People/All").isOn = true;
        service.SubmitScore("All Time Score", 1500000);
        service.SubmitScore("All Time Kills", 2345);
        service.SubmitScore("Daily Challenge Time", 61000);
        // The four daily numbers are the ones the filters read back below: 730 under the default
        // type, 8 under Bees, and 61000 under Time, where it shows as 61.
        LeaderboardsController.Instance.SubmitDailyChallengeScore(730, 8, 20, 61000);
        // Hiding and showing again makes the screen read the submitted scores; the connect button
        // is now expected to be gone because the service is connected.
        LeaderboardsController.Instance.Hide();
        LeaderboardsController.Instance.Show();
        Assert.False(Get<Transform>("Leaderboards(Clone)/AndroidConnect").gameObject.activeSelf);

        // Only the player has a daily score, so the first row holds it and the second row stays
        // hidden.
        Assert.Equal(new[] { "1", "Player", "730" }, Row(1));
        Assert.False(Get<Transform>("Leaderboards(Clone)/Rows/Row2").gameObject.activeSelf);
        Get<Toggle>("Leaderboards(Clone)/Filters/People/Friends").isOn = true;
        Assert.Equal("730", Row(1)[2]);
        Get<Toggle>("Leaderboards(Clone)/Filters/Type/Bees").isOn = true;
        Assert.Equal("8", Row(1)[2]);
        Get<Toggle>("Leaderboards(Clone)/Filters/Type/Time").isOn = true;
        Assert.Equal("61", Row(1)[2]);
        // All Time is chosen first so that Score and Kills read the all-time boards, where 1500000
        // shows as 1.5M and 2345 as 2.35K.
        Get<Toggle>("Leaderboards(Clone)/Filters/Time/AllTime").isOn = true;
        Get<Toggle>("Leaderboards(Clone)/Filters/Type/Score").isOn = true;
        Assert.Equal("1.5M", Row(1)[2]);
        Get<Toggle>("Leaderboards(Clone)/Filters/Type/Kills").isOn = true;
        Assert.Equal("2.35K", Row(1)[2]);

        // The row is expected to keep 1.5M, so choosing the Score filter again does not pick up a
        // score sent while the screen is open.
        service.SubmitScore("All Time Score", 2000000);
        Get<Toggle>("Leaderboards(Clone)/Filters/Type/Score").isOn = true;
        Assert.Equal("1.5M", Row(1)[2]);
        UM_Player ann = new UM_Player("ann", "Ann");
        LeaderboardsUI ui = Get<LeaderboardsUI>("Leaderboards(Clone)");
        // The list mixes a null entry and a score with no player in with Ann's; the third row must
        // still show her rank, name and score.
        ui.SetScores(new List<UM_Score> { null, new UM_Score(null, "All Time Score", 50, 2), new UM_Score(ann, "All Time Score", 40, 3) }, LeaderboardFilter_OverType.Score);
        Assert.Equal(new[] { "3", "Ann", "40" }, Row(3));
        // The photo is set after the row is filled, and one frame later the row's avatar is
        // expected to use it at its 96-pixel width.
        ann.SmallPhoto = new Texture2D(96, 96);
        EngineHost.Step();
        Assert.Equal(96f, Get<Image>("Leaderboards(Clone)/Rows/Row3/Avatar").sprite.rect.width);
        // Row4's avatar is read with no frame in between, so the photo Ann already has must be
        // used at once.
        ui.SetScore(new UM_Score(ann, "All Time Score", 30, 20), 10, LeaderboardFilter_OverType.Score);
        Assert.Equal(96f, Get<Image>("Leaderboards(Clone)/Rows/Row4/Avatar").sprite.rect.width);
        LeaderboardsController.Instance.Hide();
        // Two Show and Hide pairs over the whole test give two FadeIn and FadeOut triggers, in
        // that order.
        Assert.Equal(new[] { "FadeIn", "FadeOut", "FadeIn", "FadeOut" }, Get<Animator>("Leaderboards(Clone)").Triggers.ToArray());

        // The expected totals are the stats plus the submitted amounts: 12 + 3 = 15 bees and 200 +
        // 5 = 205 time, while the kills board keeps its earlier 2345. The boards are read after
        // Application.Quit, so these totals must have been sent by then.
        PlayerData.Instance.Player.UpdateStats(0, 12, 30, 200);
        LeaderboardsController.Instance.SubmitAllTimeScore(100, 3, 4, 5);
        Application.Quit();
        Assert.Equal(new long[] { 15, 2345, 205 }, Array.ConvertAll(new[] { "All Time Bees", "All Time Kills", "All Time Time" }, board =>
            service.GetLeaderboard(board).GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL).LongScore));
    }

    [Fact]
    public void ScheduledPopupsShowOneAtATimeWhenTheirSceneLoadsAndKeepTheirAnswers()
    {
        // Both keys are set before the game starts; from then on the dialog list is expected to
        // hold only the scheduled popups.
        PlayerPrefs.SetInt("LevelMapInfo", 1);
        PlayerPrefs.SetInt("LevelMapJournalIntro", 1);
        TestGame.StartGame();
        PopUpsController popups = PopUpsController.Instance;
        // LevelMap gets two popups and MainMenu one, but only one dialog is open at a time, so
        // after both scenes load the list holds just Rate us.
        popups.AddPopupShow("LevelMap", PopUpType.RateUs);
        popups.AddPopupShow("LevelMap", PopUpType.InviteFriends);
        popups.AddPopupShow("MainMenu", PopUpType.InviteFriends);

        TestGame.LoadScene("LevelMap");
        TestGame.LoadScene("MainMenu");
        Assert.Equal(new[] { "Rate us" }, PluginHost.Dialogs.ConvertAll(d => d.title).ToArray());
        // Answering RATED stores RateUsDone and opens a thank-you dialog as the second entry,
        // which the YES then closes.
        PluginHost.AnswerDialog(MNDialogResult.RATED);
        Assert.True(PlayerPrefs.HasKey("RateUsDone"));
        Assert.Equal("Thank you!", PluginHost.Dialogs[1].message);
        PluginHost.AnswerDialog(MNDialogResult.YES);

        // Rate us is queued again after RateUsDone is stored, and the third dialog is expected to
        // be the invite, not Rate us.
        popups.AddPopupShow("LevelMap", PopUpType.RateUs);
        popups.AddPopupShow("LevelMap", PopUpType.Share);
        TestGame.LoadScene("LevelMap");
        TestGame.LoadScene("MainMenu");
        Assert.Equal("Invite friends", PluginHost.Dialogs[2].title);
        // YES on the invite stores InviteAllFriendsDone and sends the app-invites request with the
        // game's message; the next YES answers the dialog that follows.
        PluginHost.AnswerDialog(MNDialogResult.YES);
        Assert.True(PlayerPrefs.HasKey("InviteAllFriendsDone"));
        Assert.Contains("GP_AppInvitesController.StartInvitationDialog(Invite friends, Take a look at Zombees for Charity! www.ralmelor.example/zombees)", PluginHost.Requests);
        PluginHost.AnswerDialog(MNDialogResult.YES);

        // The share roll made when the popups controller woke, with the tests' seed, is a winning one.
        popups.AddPopupShow("LevelMap", PopUpType.Share);
        TestGame.LoadScene("LevelMap");
        Assert.Equal("Share", PluginHost.Dialogs[4].title);
        PluginHost.AnswerDialog(MNDialogResult.YES);
        Assert.Contains("UM_ShareUtility.ShareMedia(ZomBees, I fight the ZomBees, join me!\nwww.ralmelor.example/zombees)", PluginHost.Requests);

        // 300 points are expected to reach level 2 and bring up the level-up popup showing that
        // level.
        PlayerData.Instance.Player.SetPoints(300);
        Assert.Equal("2", Get<Text>("LevelupPopup(Clone)/Level").text);
    }

    [Fact]
    public void NativeDialogsAndThePreloaderShowAndPassTheAnswerOn()
    {
        List<MNDialogResult> answers = new List<MNDialogResult>();
        bool read = false;
        // Both dialogs are created before either is answered, and the answers reach them in the
        // order they were shown.
        new MobileNativeDialog("Leave?", "Are you sure?").OnComplete += answers.Add;
        new MobileNativeMessage("Saved", "Your game is saved.").OnComplete += () => read = true;
        MNP.ShowPreloader("Wait", "Loading");
        MNP.HidePreloader();

        // The dialog offers Yes and No. NO reaches its handler, and the following YES closes the
        // message, whose handler takes no result.
        Assert.Equal(new[] { "Yes", "No" }, PluginHost.Dialogs[0].buttons);
        PluginHost.AnswerDialog(MNDialogResult.NO);
        PluginHost.AnswerDialog(MNDialogResult.YES);
        Assert.Equal(new[] { MNDialogResult.NO }, answers.ToArray());
        Assert.True(read);
        // Only the two preloader calls are expected as requests, because the dialogs are recorded
        // in the dialog list instead.
        Assert.Equal(new[] { "MNAndroidNative.ShowPreloader(Wait, Loading)", "MNAndroidNative.HidePreloader()" }, PluginHost.Requests.ToArray());
    }

    [Fact]
    public void AnalyticsReachTheBackEndOfThePlatformAndTheExampleScenesSwitch()
    {
        // On the default platform these calls are expected to send nothing; the Android platform
        // is set only after this check.
        LocalyticsUnity.Instance.Init();
        LocalyticsUnity.Instance.TagEvent("Editor");
        Assert.Empty(PluginHost.Requests);

        // Both example scenes are registered by name, so the scene loads the buttons trigger are
        // built from these descriptions.
        TestGame.Reset("LA_UseExamples");
        EngineHost.Platform = RuntimePlatform.Android;
        TestGame.OnScene("LA_UseExamples", "{'name':'Examples','components':[{'type':'LocalyticsUnity_UseExamples'}]}");
        TestGame.OnScene("LA_UseExamples2", "{'name':'Examples2','components':[{'type':'LocalyticsUnity_UseExamples2'}]}");
        TestGame.Build("{'name':'Examples','components':[{'type':'LocalyticsUnity_UseExamples'}]}");
        EngineHost.Step();
        // Two steps after the click let the level load finish before its name is checked.
        GUI.Click("Open Scene2");
        EngineHost.Step(2);
        Assert.Equal("LA_UseExamples2", Application.loadedLevelName);
        // Pausing and resuming are expected to send appPause and appResume between the two scenes'
        // calls.
        EngineHost.Pause(true);
        EngineHost.Pause(false);
        GUI.Click("Go Back");
        EngineHost.Step(2);

        Assert.Equal("LA_UseExamples", Application.loadedLevelName);
        // Every call is logged with the plugin's class prefix, which is stripped here. Attribute
        // keys and values are each joined with %%%, as in age%%%sex and 16%%%male, and only the
        // first ten calls are compared.
        Assert.Equal(new[] { "init()", "tagScreen(MainMenu)", "tagEvent(MyEvent, , )", "tagEvent(LoginEvent, age%%%sex, 16%%%male)", "tagScreen(GamePlay)",
            "tagEvent(Scene2Opended, , )", "tagEvent(Scene2OpendedWithAttributes, age%%%sex, 16%%%male)", "appPause()", "appResume()", "tagScreen(MainMenu)" },
            PluginHost.Requests.ConvertAll(call => call.Substring("com.alvitro.la.core.LA_Proxy.".Length)).GetRange(0, 10).ToArray());
    }

    [Fact]
    public void TheSmallComponentsDoWhatTheirCodeSays()
    {
        int changes = 0;
        // The handler counts both changes, the stop and the restore, so the count ends at 2 while
        // the time scale is back at 1.
        TimeManager.OnTimeScaleChanged += scale => changes++;
        SA_Singleton<TimeManager>.Instance.StopTime();
        Assert.Equal(0f, Time.timeScale);
        SA_Singleton<TimeManager>.Instance.RestoreTime();
        Assert.Equal(new[] { 1f, 2f }, new[] { Time.timeScale, changes });

        // The scene object carries most of the components under test, and its children are the
        // faded, destroyed, timed and pooled objects they act on.
        GameObject target = TestGame.Build("{'name':'Target','position':[0,0,10]}");
        Transform camera = TestGame.Build("{'name':'Camera','components':[{'type':'Camera'},{'type':'ThirdPersonCameraFollow','smoothTime':1}]}").transform;
        GameObject scene = TestGame.Build("{'name':'Scene','components':[{'type':'ActRotatorExample','speed':90},{'type':'ProfilerManager'},{'type':'StatsManager','writeStats':true}," +
            "{'type':'FadeOut','objectToFade':'Faded','duration':1},{'type':'AudioSource'},{'type':'PlayClipOneShot','clip':'Click'}],'children':[" +
            "{'name':'Faded','components':[{'type':'MeshRenderer'}]},{'name':'Doomed','components':[{'type':'WaitAndDestroy','delay':1}]}," +
            "{'name':'Spark','components':[{'type':'ParticleSystem'},{'type':'WaitAndDisable','enableDelay':0.5,'disableDelay':1}]}," +
            "{'name':'Dust','active':false,'components':[{'type':'ParticleSystem'},{'type':'PooledParticle'}]}]}");
        ThirdPersonCameraFollow.Instance.SetTarget(target.transform);
        EngineHost.Step();
        // Turning StatsManager off and on must leave it writing; its files are checked once the
        // scene is gone.
        scene.GetComponent<StatsManager>().enabled = false;
        scene.GetComponent<StatsManager>().enabled = true;
        scene.GetComponent<PlayClipOneShot>().Play();
        // The pooled particle is read right after activation, before any frame runs, so it must
        // start playing as soon as it is enabled.
        scene.transform.Find("Dust").gameObject.SetActive(true);
        bool dustPlaying = scene.transform.Find("Dust").GetComponent<ParticleSystem>().isPlaying;
        // At 0.6 s the spark's 0.5 s enable delay has passed and the one-second fade is part way
        // through, so its alpha is expected between 0.3 and 0.7.
        TestGame.Run(0.6f);
        Assert.True(scene.transform.Find("Spark").GetComponent<ParticleSystem>().isPlaying);
        Color faded = scene.transform.Find("Faded").GetComponent<MeshRenderer>().material.color;
        // By 1.2 s the one-second fade and destroy delays and the spark's one-second disable delay
        // have all run out.
        TestGame.Run(0.6f);

        Assert.True(dustPlaying);
        Assert.InRange(faded.a, 0.3f, 0.7f);
        Assert.Null(GameObject.Find("Faded"));
        Assert.Null(GameObject.Find("Doomed"));
        Assert.False(scene.transform.Find("Spark").gameObject.activeSelf);
        // About 1.2 seconds at 90 degrees a second turns the scene about 108 degrees, inside the
        // 100 to 115 allowed.
        Assert.InRange(scene.transform.eulerAngles.y, 100f, 115f);
        Assert.Equal("Click", scene.GetComponent<AudioSource>().Played[0].name);
        Assert.True(Profiler.enabled && Profiler.enableBinaryLog);
        Assert.Equal(Application.persistentDataPath + "/profilerLogInstantiate.txt", Profiler.logFile);
        Assert.True((camera.position - new Vector3(0f, 3.8f, 0f)).magnitude < 0.01f);
        // The stats files are read only after the scene is destroyed and a frame has passed, and
        // each must hold more than 30 lines.
        UnityEngine.Object.Destroy(scene);
        EngineHost.Step();
        Assert.True(File.ReadAllLines(Path.Combine(Application.persistentDataPath, "FPS.txt")).Length > 30);
        Assert.True(File.ReadAllLines(Path.Combine(Application.persistentDataPath, "POOL.txt")).Length > 30);

        // The back button is made before the Preview level loads, and clicking it is expected to
        // lead to the Start level.
        IOSNativePreviewBackButton.Create();
        Application.LoadLevel("Preview");
        EngineHost.Step();
        GUI.Click("Back");
        EngineHost.Step(2);
        Assert.Equal("Start", Application.loadedLevelName);
    }
}
