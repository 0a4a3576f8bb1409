/*
 * Checks the menu-side game code through xUnit facts, which build scenes or objects from
 * single-quoted JSON-like descriptions and drive them through TestGame and EngineHost. Each fact
 * then asserts on component state, PlayerPrefs and singleton instances. xUnit creates a new
 * instance for every fact, so the constructor's Reset runs before each one and Dispose's Finish
 * runs after it. Some facts keep the persistent data path across a second Reset to check what was
 * saved. Components are read back through Get, which resolves a root object name plus an optional
 * child path.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu, the shop, ads, the level map, the character stats screen, the messages
/// on the map, localization and the player's stats.
/// </summary>
public class MenuTests : IDisposable
{
    /// <summary>
    /// A single camera object tagged MainCamera, passed with the map description to
    /// TestGame.OnScene in the level-map facts.
    /// </summary>
    private const string Camera = "{'name':'Camera','tag':'MainCamera','position':[0,0,-10],'components':[{'type':'Camera'}]}";

    /// <summary>
    /// One root, Menu, carries MainMenuController, an Animator and CharacterManager, whose fields
    /// name children by paths relative to Menu. Buy starts inactive, so the facts can check that an
    /// unowned character shows it. Each Bar string ends with a comma, so Left and Right follow the
    /// last bar without one of their own.
    /// </summary>
    private static readonly string MainMenu = "{'name':'Menu','components':[" +
        "{'type':'MainMenuController','volumeSlider':'Volume','inputField':'Score','dropDown':'Board'},{'type':'Animator'}," +
        "{'type':'CharacterManager','playerName':'Name','playerLevel':'Level','_shopButtonControllerForCharacter':'Buy','damage':'Damage','moveSpeed':'Speed'," +
        "'health':'Health','fireRate':'FireRate','dps':'Dps','_leftArrowGameObject':'Left','_rightArrowGameObject':'Right'}],'children':[" +
        "{'name':'Volume','components':[{'type':'Slider'}]},{'name':'Score','components':[{'type':'InputField'}]}," +
        "{'name':'Board','components':[{'type':'Dropdown','captionText':'Board/Caption'}],'children':[{'name':'Caption','components':[{'type':'Text'}]}]}," +
        "{'name':'Name','components':[{'type':'Text'}]},{'name':'Level','components':[{'type':'Text'}]}," +
        "{'name':'Buy','active':false,'components':[{'type':'ShopButtonController'}]}," +
        Bar("Damage") + Bar("Speed") + Bar("Health") + Bar("FireRate") + Bar("Dps") + "{'name':'Left'},{'name':'Right'}]}";

    /// <summary>
    /// A billing manager whose purchase answer is built with true for every product; the purchase
    /// fact swaps it in for the existing manager to reach the paid path.
    /// </summary>
    private class PaidBilling : UM_InAppPurchaseManager
    {
        protected override UM_PurchaseResult PurchaseAnswer(UM_InAppProduct product)
        {
            return new UM_PurchaseResult(product, true);
        }
    }

    /// <summary>
    /// Runs before every fact, because xUnit builds a fresh instance of the class for each one.
    /// </summary>
    public MenuTests()
    {
        TestGame.Reset();
    }

    /// <summary>
    /// Runs after every fact, pairing with the Reset in the constructor.
    /// </summary>
    public void Dispose()
    {
        TestGame.Finish();
    }

    /// <summary>
    /// Describes one stat bar: a SetLevel component pointing at the bar's Fill image and Value text
    /// children by full path. For "Damage" these paths are Damage/Fill and Damage/Value. The
    /// trailing comma lets calls be concatenated, but the caller must append another element after
    /// the last bar.
    /// </summary>
    private static string Bar(string name)
    {
        return "{'name':'" + name + "','components':[{'type':'SetLevel','_fillImage':'" + name + "/Fill','_valueText':'" + name + "/Value'}]," +
            "'children':[{'name':'Fill','components':[{'type':'Image'}]},{'name':'Value','components':[{'type':'Text'}]}]},";
    }

    /// <summary>
    /// Splits on the first '/' only, so "Map/Panel/Levels/L1" gives root Map and child path
    /// Panel/Levels/L1. GameObject.Find only finds active objects, so the root must be active.
    /// Transform.Find also reaches inactive children, which is how Menu/Buy is read while hidden. A
    /// missing root or child throws NullReferenceException rather than returning null.
    /// </summary>
    private static T Get<T>(string path)
    {
        string[] parts = path.Split(new[] { '/' }, 2);
        GameObject root = GameObject.Find(parts[0]);
        return (parts.Length == 1 ? root.transform : root.transform.Find(parts[1])).GetComponent<T>();
    }

    /// <summary>
    /// Unity appends "(Clone)" to instantiated prefabs, so an open message is found at scene root
    /// by its prefab name plus that suffix.
    /// </summary>
    private static ScreenMessage Shown(string prefab)
    {
        return Get<ScreenMessage>(prefab + "(Clone)");
    }

    [Fact]
    public void TheMainMenuShowsTheCharactersAndStartsOnlyWithAnOwnedOne()
    {
        // Run lets the menu start, after which the character models are read as children of Menu,
        // for example Menu/Worker.
        TestGame.OnScene("MainMenu", MainMenu);
        TestGame.StartGame();
        TestGame.Run(0.2f);
        CharacterManager manager = Get<CharacterManager>("Menu");

        Assert.True(Get<Transform>("Menu/Worker").gameObject.activeSelf);
        Assert.Equal("Worker", Get<Text>("Menu/Name").text);
        Assert.Equal("Level 1", Get<Text>("Menu/Level").text);
        // Fills are compared to three decimal places. Damage expects 10/14 with text "10", and
        // health expects 100/150 with an empty text.
        Assert.Equal(10f / 14f, Get<Image>("Menu/Damage/Fill").fillAmount, 3);
        Assert.Equal("10", Get<Text>("Menu/Damage/Value").text);
        Assert.Equal(100f / 150f, Get<Image>("Menu/Health/Fill").fillAmount, 3);
        Assert.Equal(string.Empty, Get<Text>("Menu/Health/Value").text);
        // On the first character the left arrow is hidden.
        Assert.False(Get<Transform>("Menu/Left").gameObject.activeSelf);

        // Stepping to character index 1 and pressing Start must not load a level, because that
        // character is not owned. Its name, level and Buy button show instead.
        manager.ChangeCharacterInstantly(1);
        Get<MainMenuController>("Menu").OnStartClick();

        Assert.False(LevelLoader.Instance.IsLevelLoading);
        Assert.Equal("Warrior", Get<Text>("Menu/Name").text);
        Assert.Equal("Level 2", Get<Text>("Menu/Level").text);
        Assert.True(Get<Transform>("Menu/Buy").gameObject.activeSelf);
        Assert.False(Get<Transform>("Menu/Worker").gameObject.activeSelf);
        Assert.True(Get<Transform>("Menu/Left").gameObject.activeSelf);
        Assert.False(Get<Transform>("Menu/Right").gameObject.activeSelf);

        // The first step back shows the right arrow again, and the second brings the list back to
        // Worker.
        manager.ChangeCharacterInstantly(-1);
        Assert.True(Get<Transform>("Menu/Right").gameObject.activeSelf);
        manager.ChangeCharacterInstantly(-1);
        Assert.Equal("Worker", Get<Text>("Menu/Name").text);
        // Character 2 is unlocked, then the selection steps forward and back. After Run, Worker's
        // model is active and Warrior's is not.
        PlayerData.Instance.Player.UnlockCharacter(2);
        manager.ChangeCharacterInstantly(1);
        manager.ChangeCharacterInstantly(-1);
        TestGame.Run(0.2f);
        Assert.True(Get<Transform>("Menu/Worker").gameObject.activeSelf);
        Assert.False(Get<Transform>("Menu/Warrior").gameObject.activeSelf);
        // Starting with the owned Worker must reach LevelMap within 200 engine steps and store its
        // ID, 1, under PlayerCharacterID.
        Get<MainMenuController>("Menu").OnStartClick();
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelMap", 200));
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerCharacterID"));
    }

    [Fact]
    public void TheMainMenuButtonsSetTheVolumeShowBoardsOpenTheShopSubmitAScoreAndQuit()
    {
        TestGame.OnScene("MainMenu", MainMenu);
        TestGame.StartGame();
        MainMenuController menu = Get<MainMenuController>("Menu");
        Animator animator = Get<Animator>("Menu");

        // Only the slider value is set here, yet AudioListener.volume and PlayerPrefs are both
        // expected to read 0.25 below.
        Get<Slider>("Menu/Volume").value = 0.25f;
        menu.ShowLeaderboards();
        menu.ShowPurchases();
        // These calls, including the click on the opened Shop message's button, must leave exactly
        // the triggers Leaderboard and then MainMenu on the animator.
        Shown("Shop").button.onClick.Invoke();
        // The score goes to the board named by the caption text, so setting the caption selects
        // "All Time Kills" and 42 is submitted there.
        Get<Text>("Menu/Board/Caption").text = "All Time Kills";
        Get<InputField>("Menu/Score").text = "42";
        menu.SubmitScore();
        menu.ExitApplication();

        Assert.Equal(0.25f, AudioListener.volume);
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("Volume"));
        // ShowLeaderboards is checked only through the host log, which must name the Daily
        // Challenge Score board.
        Assert.Contains("ShowLeaderBoardUI Daily Challenge Score", EngineHost.Log);
        Assert.Equal(new[] { "Leaderboard", "MainMenu" }, animator.Triggers.ToArray());
        Assert.Equal(42, UM_GameServiceManager.Instance.GetLeaderboard("All Time Kills").GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL).LongScore);
        Assert.True(EngineHost.HasQuit);

        // Keeping the save folder across Reset acts as a restart over the same saved data. A new
        // AudioManager must exist and the stored volume must be applied again.
        string saveFolder = EngineHost.PersistentDataPath;
        TestGame.Reset();
        EngineHost.PersistentDataPath = saveFolder;
        Assert.NotNull(AudioManager.Instance);
        Assert.Equal(0.25f, AudioListener.volume);
    }

    [Fact]
    public void APurchaseUnlocksNothingUnpaidAndItsProductWhenPaid()
    {
        TestGame.LoadConfigs();
        PlayerData data = PlayerData.Instance;
        List<string> finished = new List<string>();
        // Each finished flow is recorded as its type followed by its parameter, so Character with
        // 2 gives "Character2".
        ShopButtonController.OnPurchaseFlowFinished += (type, parameter) => finished.Add(type.ToString() + parameter);
        ShopButtonController button = new GameObject("Buy").AddComponent<ShopButtonController>();
        button.Init(InAppPurchaseType.Character, 2);
        // With the existing billing manager, Buy grants nothing and raises no finished event.
        button.Buy();
        Assert.False(data.Player.CharactersTemplates.ContainsKey(2));
        Assert.Empty(finished);

        // Destroy takes effect at the end of the frame, so the Step lets the old manager go before
        // PaidBilling is added.
        UnityEngine.Object.Destroy(UM_InAppPurchaseManager.Instance.gameObject);
        EngineHost.Step();
        new GameObject("Billing").AddComponent<PaidBilling>();
        // The three paid purchases must be reported in this order. Below, character 2 is at level
        // 2, HealthRegain has 5 boosts and the first BulletFireDrop boost is marked purchased.
        button.Buy();
        button.Init(InAppPurchaseType.FireBundle, 0);
        button.Buy();
        button.Init(InAppPurchaseType.NoAds, 0);
        button.Buy();

        Assert.Equal(new[] { "Character2", "FireBundle0", "NoAds0" }, finished.ToArray());
        Assert.Equal(2, data.Player.CharactersTemplates[2].Level);
        Assert.Equal(5, data.Boosts[DropType.HealthRegain].Count);
        Assert.True(data.Boosts[DropType.BulletFireDrop][0].isPurchased);
        // After a restart over the same save folder, Show must display no interstitial, so the
        // NoAds purchase has to survive the save.
        string saveFolder = EngineHost.PersistentDataPath;
        TestGame.Reset();
        EngineHost.PersistentDataPath = saveFolder;
        ST_AdMediationController.Instance.Initialize();
        AdsController.Instance.Init();
        AdsController.Instance.Show();
        Assert.Equal(0, AdMediation.Instance.InterstitialsShown);
    }

    [Fact]
    public void AdsShowInterstitialsAndVideosAndTellWhenAVideoCloses()
    {
        // The counter is captured by the handler lambda; it must count exactly one close for the
        // single video.
        int closed = 0;
        ST_AdMediationController.AdClosed += () => closed++;
        ST_AdMediationController.Instance.Initialize();
        AdsController.Instance.Init();

        // One Show and one video start must give one interstitial and one video, and a video must
        // be ready again afterwards.
        AdsController.Instance.Show();
        ST_AdMediationController.Instance.StartVideoAd();

        Assert.Equal(1, AdMediation.Instance.InterstitialsShown);
        Assert.Equal(1, AdMediation.Instance.VideosShown);
        Assert.Equal(1, closed);
        Assert.True(ST_AdMediationController.Instance.IsVideoReady);
    }

    /// <summary>
    /// Builds one entry per level, L1 to GameConfig.LEVELS_COUNT. Each Li sits at x = i*100 and
    /// holds ten bee images B0 to B9, a Lock image and a number text N. LevelScoreInfo fields name
    /// these by full path, so L3's bees are Panel/Levels/L3/B0 to B9. Commas are added only before
    /// the second and later items so each array stays well formed.
    /// </summary>
    private static string LevelMap()
    {
        string levels = string.Empty;
        string paths = string.Empty;
        for (int i = 1; i <= GameConfig.LEVELS_COUNT; i++)
        {
            string path = "Panel/Levels/L" + i;
            string bees = string.Empty;
            string beePaths = string.Empty;
            for (int b = 0; b < 10; b++)
            {
                bees += "{'name':'B" + b + "','components':[{'type':'Image'}]},";
                beePaths += (b > 0 ? "," : string.Empty) + "'" + path + "/B" + b + "'";
            }
            levels += (i > 1 ? "," : string.Empty) + "{'name':'L" + i + "','position':[" + (i * 100) + ",0,0],'components':[{'type':'LevelScoreInfo','lockImage':'" + path +
                "/Lock','levelNumberText':'" + path + "/N','bees':[" + beePaths + "]}],'children':[" + bees + "{'name':'Lock','components':[{'type':'Image'}]},{'name':'N','components':[{'type':'Text'}]}]}";
            paths += (i > 1 ? "," : string.Empty) + "'" + path + "'";
        }
        // Two sectors each 2000 wide add up to the 4000 used by the scroll check in the progress
        // fact. The controller receives every level path in the levels list.
        return "{'name':'Map','components':[{'type':'LevelMapController','pivotRectTransform':'Pivot','sectorPanel':'Panel','arrowImage':'Arrow','levelsTransform':'Panel/Levels'," +
            "'selectedLevelPlaceHolder':'Panel/Selected','dailyChallengeButtonAnimatorController':'Daily','loadingPopUpAnimatorController':'Loading','_dailyChallengeLockImage':'Daily/Lock'," +
            "'mapSectors':['Panel/S1','Panel/S2'],'mapOpenSectorCount':2,'levels':[" + paths + "]}],'children':[" +
            "{'name':'Pivot'},{'name':'Arrow','components':[{'type':'Image'}]},{'name':'Loading','components':[{'type':'Animator'}]}," +
            "{'name':'Daily','components':[{'type':'Animator'}],'children':[{'name':'Lock','components':[{'type':'Image'}]}]}," +
            "{'name':'Panel','components':[{'type':'SectorEventsHandler'}],'children':[{'name':'S1','components':[{'type':'RectTransform','sizeDelta':[2000,720]}]}," +
            "{'name':'S2','components':[{'type':'RectTransform','sizeDelta':[2000,720]}]},{'name':'Selected'},{'name':'Levels','children':[" + levels + "]}]}]}";
    }

    /// <summary>The map's first visit shows the info screen; these players have seen it.</summary>
    private static void InfoSeen()
    {
        // Both keys are set to 1 before the map loads. The survive-popup fact instead expects the
        // map itself to set them.
        PlayerPrefs.SetInt("LevelMapInfo", 1);
        PlayerPrefs.SetInt("LevelMapJournalIntro", 1);
    }

    /// <summary>
    /// Each of PointerDown and PointerUp is followed by an engine step, so per-frame handling runs
    /// between the press and the release.
    /// </summary>
    private static void Press(LevelScoreInfo level)
    {
        level.PointerDown();
        EngineHost.Step();
        level.PointerUp();
        EngineHost.Step();
    }

    [Fact]
    public void TheLevelMapOpensLevelsFromProgressScrollsAndLoadsAnOpenLevelOnceTheSavesAreIn()
    {
        TestGame.OnScene("LevelMap", Camera, LevelMap());
        TestGame.StartGame();
        InfoSeen();
        // With progress merged for levels 1 and 2, those two open and level 3 stays closed.
        PlayerData.Instance.MergeProgress(1, 100, 5, 3, 40);
        PlayerData.Instance.MergeProgress(2, 80, 3, 3, 50);
        TestGame.LoadScene("LevelMap");
        TestGame.Run(3f);
        RectTransform panel = Get<RectTransform>("Map/Panel");
        // The selected level is read under Panel/Selected rather than Panel/Levels, where the map
        // places it.
        LevelScoreInfo level2 = Get<LevelScoreInfo>("Map/Panel/Selected/L2");

        Assert.Equal(new[] { true, true, false }, new[] { Get<LevelScoreInfo>("Map/Panel/Levels/L1").isLevelOpened(), level2.isLevelOpened(), Get<LevelScoreInfo>("Map/Panel/Levels/L3").isLevelOpened() });
        // With these merges, level 2 lights B0 and B2 but not B3, and level 1 lights B4.
        Assert.Equal(new[] { true, true, true, false }, new[] { Get<Image>("Map/Panel/Selected/L2/B0").enabled, Get<Image>("Map/Panel/Selected/L2/B2").enabled, Get<Image>("Map/Panel/Levels/L1/B4").enabled, Get<Image>("Map/Panel/Selected/L2/B3").enabled });
        // The panel's x must lie within one unit of ScreenWidth minus 4000, the combined width of
        // the two sectors.
        Assert.InRange(panel.anchoredPosition.x, EngineHost.ScreenWidth - 4001f, EngineHost.ScreenWidth - 3999f);
        // The loading popup stays shown while the saves have not been loaded.
        Assert.True(Get<Animator>("Map/Loading").GetBool("isShow"));

        ((IPointerDownHandler)Get<SectorEventsHandler>("Map/Panel")).OnPointerDown(null);
        // Pointer down, then the mouse moves to x 300 for one second; after release the panel must
        // have moved right by more than 49 units.
        EngineHost.Step();
        Input.mousePosition = new Vector3(300, 0, 0);
        TestGame.Run(1f);
        ((IPointerUpHandler)Get<SectorEventsHandler>("Map/Panel")).OnPointerUp(null);
        Assert.True(panel.anchoredPosition.x > EngineHost.ScreenWidth - 3950f);

        // Before the saves load, a tap shows a "Please wait" journal message instead of loading.
        // Renaming that message lets the next lookup find the daily challenge message.
        Press(level2);
        Assert.Equal("Please wait", Get<Text>("JournalMessage(Clone)/Title").text);
        GameObject.Find("JournalMessage(Clone)").name = "SavesWarning";
        Get<LevelMapController>("Map").OnDailyChallengeButtonClick();
        Assert.Equal("Daily challenge", Get<Text>("JournalMessage(Clone)/Title").text);

        // The saves come from a local GameServer started on port 0. Stop is in finally so a failed
        // wait does not leave the server running.
        CN_WebServer.ServerAddress = GameServer.Start(0);
        try
        {
            NonMonoSingleton<ST_WebServerManager>.Instance.LoadSaves();
            Assert.True(TestGame.WaitFor(() => LevelMapController.IsLevelsPlayable));
        }
        finally
        {
            GameServer.Stop();
        }
        // Once levels are playable, the popup hides and tapping level 2 starts loading level 2.
        Assert.False(Get<Animator>("Map/Loading").GetBool("isShow"));
        Press(level2);
        Assert.Equal(2, LevelLoader.Instance.levelID);
        Assert.True(LevelLoader.Instance.IsLevelLoading);
    }

    [Fact]
    public void SignedOutTheMapKeepsTheLoadingPopupHidden()
    {
        TestGame.OnScene("LevelMap", Camera, LevelMap());
        // Sign-in is refused before the game starts, and the loading popup must stay hidden both
        // on load and after a later Connect.
        PluginHost.SignInRefused = true;
        TestGame.StartGame();
        InfoSeen();
        TestGame.LoadScene("LevelMap");
        Assert.False(Get<Animator>("Map/Loading").GetBool("isShow"));

        UM_GameServiceManager.Instance.Connect();
        Assert.False(Get<Animator>("Map/Loading").GetBool("isShow"));
    }

    [Fact]
    public void AFinishedMapOpensTheDailyChallengeAndLevel75()
    {
        TestGame.OnScene("LevelMap", Camera, LevelMap());
        TestGame.StartGame();
        InfoSeen();
        // Marking the saves playable up front lets this fact skip the server step that the
        // progress fact needs.
        ST_WebServerManager.PlayerSavesPlayable = true;
        // Every level merged with the same progress must show the daily challenge button with its
        // lock image disabled, and level 75 can be loaded.
        for (int level = 1; level <= GameConfig.LEVELS_COUNT; level++) PlayerData.Instance.MergeProgress(level, 100, 5, 3, 40);
        TestGame.LoadScene("LevelMap");
        LevelMapController map = Get<LevelMapController>("Map");

        Assert.True(Get<Animator>("Map/Daily").GetBool("isShow"));
        Assert.False(Get<Image>("Map/Daily/Lock").enabled);
        Press(Get<LevelScoreInfo>("Map/Panel/Selected/L75"));
        Assert.Equal(75, LevelLoader.Instance.levelID);
        TestGame.Run(3f);

        // After reloading, the daily challenge uses day = day of month minus one.
        // DailyChallengeState must become day + 1, and the level ID must be the scene DaysConfig
        // gives for that day.
        TestGame.LoadScene("LevelMap");
        Get<LevelMapController>("Map").OnDailyChallengeButtonClick();
        int day = DateTime.Today.Day - 1;
        Assert.Equal(day + 1, PlayerData.Instance.DailyChallengeState);
        Assert.Equal(DaysConfig.Instance.GetSceneIDOfDailyChallenge(day), LevelLoader.Instance.levelID);
        Assert.True(LevelLoader.Instance.IsLevelLoading);
    }

    [Fact]
    public void TheCharacterStatsScreenStepsCharactersAndSetsAnOwnedOne()
    {
        TestGame.LoadConfigs();
        string texts = string.Empty;
        foreach (string name in new[] { "Name", "Level", "Damage", "Speed", "Health", "Rate", "Dps" }) texts += "{'name':'" + name + "','components':[{'type':'Text'}]},";
        // The screen is built directly from a description. Its fields name the seven child texts,
        // Buy, Set and both arrows, and the root also carries a ScreenMessage and an Animator.
        CharacterStatsInfoController stats = TestGame.Build("{'name':'Stats','components':[{'type':'ScreenMessage'},{'type':'Animator'},{'type':'CharacterStatsInfoController'," +
            "'_nameText':'Name','_levelText':'Level','_damageText':'Damage','_speedText':'Speed','_healthText':'Health','_attackrateText':'Rate','_dpsText':'Dps'," +
            "'_shopButtonControllerForCharacter':'Buy','_setButton':'Set','_leftArrowGameObject':'Left','_rightArrowGameObject':'Right'}],'children':[" + texts +
            "{'name':'Buy','active':false,'components':[{'type':'ShopButtonController'}]},{'name':'Set','components':[{'type':'Button'}]},{'name':'Left'},{'name':'Right'}]}")
            .GetComponent<CharacterStatsInfoController>();

        // One right step and two left steps end back on Worker, whose model is active after Run.
        stats.Show();
        stats.RightArrowClick();
        TestGame.Run(0.2f);
        Assert.False(Get<Transform>("Stats/Worker").gameObject.activeSelf);
        stats.LeftArrowClick();
        stats.LeftArrowClick();
        TestGame.Run(0.2f);
        Assert.True(Get<Transform>("Stats/Worker").gameObject.activeSelf);
        // The expected texts follow the order of the Get calls. Damage and health are plain
        // integers, while speed, rate and dps carry one decimal.
        Assert.Equal(new[] { "Worker", "1", "10", "100", "5.0", "120.0", "20.0" }, new[] { Get<Text>("Stats/Name").text, Get<Text>("Stats/Level").text,
            Get<Text>("Stats/Damage").text, Get<Text>("Stats/Health").text, Get<Text>("Stats/Speed").text, Get<Text>("Stats/Rate").text, Get<Text>("Stats/Dps").text });

        stats.RightArrowClick();
        // Warrior is level 2 with damage 14 and health 157. Because it is not owned, Buy shows,
        // Set is not interactable and the right arrow hides.
        Assert.Equal(new[] { "Warrior", "2", "14", "157" }, new[] { Get<Text>("Stats/Name").text, Get<Text>("Stats/Level").text, Get<Text>("Stats/Damage").text, Get<Text>("Stats/Health").text });
        Assert.True(Get<Transform>("Stats/Buy").gameObject.activeSelf);
        Assert.False(Get<Button>("Stats/Set").interactable);
        Assert.False(Get<Transform>("Stats/Right").gameObject.activeSelf);
        stats.LeftArrowClick();
        Assert.True(Get<Transform>("Stats/Right").gameObject.activeSelf);
        stats.RightArrowClick();

        // After the unlock, Set chooses Warrior: its model hides, ID 2 is stored in PlayerPrefs
        // and on the player, and the animator records one fade in and one fade out.
        PlayerData.Instance.Player.UnlockCharacter(2);
        TestGame.Run(0.2f);
        stats.SetButtonClick();
        Assert.False(Get<Transform>("Stats/Warrior").gameObject.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("PlayerCharacterID"));
        Assert.Equal(2, PlayerData.Instance.Player.CurrentCharacterType);
        Assert.Equal(new[] { "FadeInCharacterStats", "FadeOutCharacterStats" }, Get<Animator>("Stats").Triggers.ToArray());
    }

    [Fact]
    public void OnTheMapThePlayerFindsTheSurvivePopupTheDaysJournalAndTheFirstVisitsInfo()
    {
        TestGame.StartGame();
        // Survive state 5, the day-10 journal and level ID 10 must open the survive popup showing
        // "5" and a "Day 11" journal message, and pause time.
        PlayerData.Instance.SurvivePopUpState = 5;
        PlayerData.Instance.SurviveJournal = "day10_journal";
        LevelLoader.Instance.SetLevelID(10);
        TestGame.LoadScene("LevelMap");

        Assert.Equal("5", Get<Text>("LevelNSurvivePopup(Clone)/Text").text);
        Assert.Equal("Day 11", Get<Text>("JournalMessage(Clone)/Title").text);
        Assert.Equal("New <color=#FFD700>ZomBees</color> shoot from afar.", Get<Text>("JournalMessage(Clone)/Message").text);
        Assert.Equal(0f, Time.timeScale);

        // The journal button advances its message, here to "Keep moving."
        Get<Button>("JournalMessage(Clone)/Button").onClick.Invoke();
        Assert.Equal("Keep moving.", Get<Text>("JournalMessage(Clone)/Message").text);
        Get<Button>("LevelNSurvivePopup(Clone)/Close").onClick.Invoke();
        // The Info screen's right arrow shows Board2, hides Board1 and reveals the left arrow.
        Get<Button>("Info(Clone)/Right").onClick.Invoke();
        Assert.True(Get<Image>("Info(Clone)/Board2").enabled);
        Assert.False(Get<Image>("Info(Clone)/Board1").enabled);
        Assert.True(Get<Transform>("Info(Clone)/Left").gameObject.activeSelf);
        // Closing Info opens the intro journal message, and time stays paused until both of its
        // clicks and a step have passed.
        Get<Button>("Info(Clone)/Close").onClick.Invoke();
        Assert.Equal("Intro", Get<Text>("JournalMessage(Clone)/Title").text);
        Assert.Equal(0f, Time.timeScale);
        Get<Button>("JournalMessage(Clone)/Button").onClick.Invoke();
        Get<Button>("JournalMessage(Clone)/Button").onClick.Invoke();
        EngineHost.Step();

        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("LevelNSurvivePopup(Clone)"));
        // Each message shown along the way must leave its PlayerPrefs key behind.
        Assert.True(PlayerPrefs.HasKey("Level10PopUp") && PlayerPrefs.HasKey("Level10Journal") && PlayerPrefs.HasKey("LevelMapInfo") && PlayerPrefs.HasKey("LevelMapJournalIntro"));
    }

    [Fact]
    public void ChangingTheLanguageChangesEveryLocalizedText()
    {
        TestGame.LoadConfigs();
        Text rate = TestGame.Build("{'name':'Rate','components':[{'type':'Text'},{'type':'StringLocalizator','token':'rateus_title'}]}").GetComponent<Text>();
        Text share = TestGame.Build("{'name':'Share','components':[{'type':'Text'},{'type':'StringLocalizator','token':'share_dialog_title'}]}").GetComponent<Text>();
        Assert.Equal("Rate us", rate.text);
        // Rate is disabled and re-enabled before the switch, and it must still update alongside
        // Share when the language changes to RU.
        rate.gameObject.SetActive(false);
        rate.gameObject.SetActive(true);

        LocalizationConfig.Instance.ChangeLocalization(LanguageCode.RU);

        Assert.Equal("Оцените нас", rate.text);
        Assert.Equal("Поделиться", share.text);
    }

    [Fact]
    public void ThePlayersStatsOnTheMapFollowLevelUpsAndTheSavedStats()
    {
        TestGame.LoadConfigs();
        // With ID 1 stored as the current character, the level-up board names Worker.
        PlayerPrefs.SetInt("PlayerCharacterID", 1);
        ZomBeesPlayer player = PlayerData.Instance.Player;
        player.isLevelUpAvailable = true;
        // With 150 experience the rank is 1 and the bar is half full. Another 250 gives rank 2
        // with fill 0.2, and a further 15000 gives rank 10 with a full bar.
        player.UpdateStats(150, 4, 0, 0);
        TestGame.Build("{'name':'Stats','components':[{'type':'MapPlayerStatsUIController','BeesText':'Bees','LevelText':'Level','PointsText':'Points'}," +
            "{'type':'CharacterLevelUpBoardController','_nameText':'Name','_levelText':'Rank','_experienceBarImage':'Bar'}],'children':[" +
            "{'name':'Bees','components':[{'type':'Text'}]},{'name':'Level','components':[{'type':'Text'}]},{'name':'Points','components':[{'type':'Text'}]}," +
            "{'name':'Name','components':[{'type':'Text'}]},{'name':'Rank','components':[{'type':'Text'}]},{'name':'Bar','components':[{'type':'Image'}]}]}");
        EngineHost.Step();
        Assert.Equal("Worker", Get<Text>("Stats/Name").text);
        Assert.Equal("1", Get<Text>("Stats/Rank").text);
        Assert.Equal(0.5f, Get<Image>("Stats/Bar").fillAmount);

        player.UpdateStats(250, 0, 0, 0);
        // The map stats texts are checked only after the save, so the fact waits until the Bees
        // text is no longer empty.
        player.SavePlayerStats();
        Assert.True(TestGame.WaitFor(() => Get<Text>("Stats/Bees").text != string.Empty));

        Assert.Equal("2", Get<Text>("Stats/Rank").text);
        Assert.Equal(0.2f, Get<Image>("Stats/Bar").fillAmount, 3);
        Assert.Equal(new[] { "4", "2", "400" }, new[] { Get<Text>("Stats/Bees").text, Get<Text>("Stats/Level").text, Get<Text>("Stats/Points").text });

        player.UpdateStats(15000, 0, 0, 0);
        Assert.Equal("10", Get<Text>("Stats/Rank").text);
        Assert.Equal(1f, Get<Image>("Stats/Bar").fillAmount);
    }
}
