/*
 * Plays level scenes built from Level.json and checks the bee and its joysticks, enemy waves and
 * types, drops and boosts, scoring, the end screens and the in-game buttons, all reached by paths
 * under the Level root. The layout is read once for the whole class, and the constructor resets
 * the game and registers the layout under all five level scene names; Dispose finishes the game.
 * Helpers press and release joysticks with pointer events, list live enemies across the four enemy
 * pools, spawn one enemy and find it by position, and count shots by the Shoot clips the bee has
 * played. KillAll and PlayToTheEnd clear a level by dealing each live enemy its remaining health.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CnControls;
using EZObjectPools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// A level scene (Level.json: camera, managers, controls, spawn points, pools, UI), played
/// through the bee's joysticks.
/// </summary>
public class LevelTests : IDisposable
{
    /// <summary>
    /// Read from the test output folder, so Level.json has to be copied there with the build.
    /// </summary>
    private static readonly string Level = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Level.json"));

    public LevelTests()
    {
        TestGame.Reset();
        // All five level scene names get the same layout, so whichever one a level loads, Get's
        // paths lead to the same objects.
        for (int scene = 1; scene <= 5; scene++) TestGame.OnScene("LevelScene" + scene, Level);
    }

    public void Dispose()
    {
        TestGame.Finish();
    }

    private static T Get<T>(string path)
    {
        return GameObject.Find("Level").transform.Find(path).GetComponent<T>();
    }

    /// <summary>
    /// Pressing at the origin and dragging to (x, y) times MovementRange makes a full push in that
    /// direction, so (1, 0) pushes fully right. The stick stays pushed until Release.
    /// </summary>
    private static void Push(SimpleJoystick stick, float x, float y)
    {
        stick.OnPointerDown(new PointerEventData(null) { position = Vector2.zero });
        stick.OnDrag(new PointerEventData(null) { position = new Vector2(x, y) * stick.MovementRange });
    }

    private static void Release(SimpleJoystick stick)
    {
        stick.OnPointerUp(new PointerEventData(null));
    }

    /// <summary>
    /// An enemy counts as live only while it is active and has health above zero, so one that is
    /// dying but still active drops out at once.
    /// </summary>
    private static List<EnemyController> Enemies()
    {
        List<EnemyController> enemies = new List<EnemyController>();
        for (int i = 0; i < 4; i++)
        {
            foreach (GameObject enemy in EZObjectPool.SharedPools["Enemy" + i].ObjectList)
            {
                if (enemy.activeSelf && enemy.GetComponent<EnemyController>().CurrentTemplate.health > 0) enemies.Add(enemy.GetComponent<EnemyController>());
            }
        }
        return enemies;
    }

    /// <summary>
    /// One frame is stepped so the pooled enemy is active and in place. It is then found by exact
    /// position, so if two enemies stand on that spot, the first active one is returned.
    /// </summary>
    private static EnemyController Spawn(int enemyID, Vector3 position)
    {
        SpawnsManager.Instance.SpawnEnemyFromPool(EnemiesConfig.Instance.GetEnemyTemplate(enemyID), position);
        EngineHost.Step();
        return EZObjectPool.SharedPools["Enemy" + enemyID].ObjectList.Find(e => e.activeSelf && e.transform.position == position).GetComponent<EnemyController>();
    }

    /// <summary>
    /// Totals are clip counts, so the tests compare them before and after a run rather than reading
    /// them directly.
    /// </summary>
    private static int Shots(BeeController bee)
    {
        return bee.GetComponent<AudioSource>().Played.FindAll(clip => clip.name.StartsWith("Shoot")).Count;
    }

    [Fact]
    public void ALevelStartsWithSizedPoolsTheRankScaledBeeAndTheDaysWavesAfterTheFade()
    {
        TestGame.StartGame();
        // Set before loading so the bee is built at the higher rank: 110 health and 11 damage,
        // where the default points give 10 damage.
        PlayerData.Instance.Player.SetPoints(800);
        TestGame.LoadScene("Level1");
        BeeController bee = BeeController.Instance;
        Transform camera = Camera.main.transform;
        Vector3 cameraOffset = camera.position - bee.transform.position;

        Assert.Equal("Worker", bee.name);
        Assert.Equal(new[] { 110, 110, 11 }, new[] { bee.MaxHealth, bee.Health, bee.Damage });
        Assert.Equal(new[] { 3, 1, 1, 1 }, Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => EZObjectPool.SharedPools["Enemy" + i].ObjectList.Count));
        // The Kills text counts enemies still to kill: 3 here, and in Level6, with eight in all,
        // it reads 7 after one kill.
        Assert.Equal("3", Get<Text>("Canvas/Score/Kills").text);
        Assert.Equal(3, Enemies().Count);

        Push(ControlManager.Instance.leftJoystick, 1, 0);
        TestGame.Run(1f);
        // One second at full push moves the bee 3 to 5 units. The camera trails it by up to 1.5
        // units beyond its starting offset, and the minimap must match x once both are rounded to
        // whole units.
        Assert.InRange(bee.transform.position.x, 3f, 5f);
        Assert.InRange(camera.position.x - bee.transform.position.x - cameraOffset.x, -1.5f, 0f);
        Assert.Equal(bee.transform.position.x, Get<Transform>("Minimap").position.x, 0);
        Assert.False(Get<Transform>("Canvas/Boosts/Damage").gameObject.activeSelf);
    }

    private static void KillAll()
    {
        foreach (EnemyController enemy in Enemies()) enemy.ReceiveDamage(enemy.CurrentTemplate.health);
    }

    /// <summary>Plays until the completion or death screen shows, killing every enemy as it comes.</summary>
    private static void PlayToTheEnd()
    {
        Animator completion = Get<Animator>("Canvas/GameOver/Completion");
        // The frame cap makes a level that never completes fail at the assert instead of hanging.
        for (int frame = 0; frame < 3000 && !completion.GetBool("isShow"); frame++)
        {
            KillAll();
            EngineHost.Step();
        }
        Assert.True(completion.GetBool("isShow"));
    }

    [Fact]
    public void TheBeeMovesTurnsAndFiresWithItsJoysticksAndDiesAtNoHealth()
    {
        TestGame.StartGame();
        TestGame.LoadScene("Level1");
        BeeController bee = BeeController.Instance;
        ControlManager controls = ControlManager.Instance;
        int died = 0;
        // A death must raise OnPlayerDied exactly once, even with frames stepped after it.
        BeeController.OnPlayerDied += () => died++;

        Push(controls.leftJoystick, 0, -1);
        TestGame.Run(1f);
        Release(controls.leftJoystick);
        // Pushing down for a second is expected to move the bee 3 to 5 units toward negative z.
        Assert.InRange(bee.transform.position.z, -5f, -3f);

        Push(controls.rightJoystick, 0, 1);
        int shots = Shots(bee);
        // Two seconds of firing give four or five shots, and the aiming transform must turn to
        // within 10 degrees of world forward, the direction of the push.
        TestGame.Run(2f);
        Assert.InRange(Shots(bee) - shots, 4, 5);
        Assert.InRange(Vector3.Angle(bee.artificalForwardTransform.forward, Vector3.forward), 0f, 10f);
        Assert.True(EZObjectPool.SharedPools["BulletNormal"].ActiveObjectCount() > 0);

        // With the bolt boost applied, half a second is expected to give exactly three Shoot
        // clips.
        PlayerData.Instance.TryAddDynamicBoost(DropType.FireBoltsCount, 2, DateTime.Now, false);
        bee.UpdateFireBoltsCount();
        shots = Shots(bee);
        TestGame.Run(0.5f);
        Assert.Equal(3, Shots(bee) - shots);

        // After three fire-rate boosts, the bounds 3 × 6 to 3 × 7 read as six or seven volleys of
        // three clips in two seconds, against four or five shots before the boosts.
        for (int i = 0; i < 3; i++) PlayerData.Instance.TryAddDynamicBoost(DropType.FireRateP, 1, DateTime.Now, false);
        shots = Shots(bee);
        TestGame.Run(2f);
        Assert.InRange(Shots(bee) - shots, 3 * 6, 3 * 7);

        // After the stick is released the firing flag must be down within one frame; enemies then
        // have up to 600 frames to hurt the bee.
        Release(controls.rightJoystick);
        EngineHost.Step();
        Assert.False(bee.GetComponent<Animator>().GetBool("isFiring"));
        int health = bee.Health;
        Assert.True(EngineHost.RunUntil(() => bee.Health < health, 600));
        Assert.True(Get<Image>("Canvas/Damage").enabled);
        // Dealing the remaining health kills the bee, and two frames then let the death stop time
        // and bring up the death screen.
        bee.ReceiveDamage(bee.Health);
        EngineHost.Step(2);

        Assert.True(bee.isDead);
        Assert.Equal(1, died);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Get<Animator>("Canvas/GameOver/Death").GetBool("isShow"));
    }

    [Fact]
    public void WavesSpawnOutOfReachAtTheSheetsTimesAndMeleeEnemiesChaseHitDieAndCount()
    {
        TestGame.StartGame();
        TestGame.LoadScene("Level6");
        BeeController bee = BeeController.Instance;

        // The next wave follows as soon as a wave's spawns are out; its ranged enemies come 5 seconds in.
        Assert.Equal(6, Enemies().Count);
        Assert.All(Enemies(), enemy => Assert.True((enemy.transform.position - bee.transform.position).magnitude >= 15f));
        // Running to 4.5 s and then past 5.5 s brackets the 5-second mark at which the ranged
        // enemies are expected.
        TestGame.Run(4.5f);
        Assert.Empty(Enemies().FindAll(e => e is RangeEnemyController));
        // With every spawn point in reach, enemies still come at one of them.
        foreach (string point in new[] { "S1", "S2", "S3", "S4" }) Get<Transform>("Managers/" + point).position = bee.transform.position + Vector3.forward * 5;
        TestGame.Run(1f);
        Assert.Equal(2, Enemies().FindAll(e => e is RangeEnemyController).Count);
        // A melee enemy is expected to come within 2 units and take health; the wait allows up to
        // 600 frames.
        Assert.True(EngineHost.RunUntil(() => bee.Health < bee.MaxHealth, 600));
        Assert.Contains(Enemies(), enemy => enemy is BaseEnemyController && (enemy.transform.position - bee.transform.position).magnitude < 2f);

        // The six first enemies plus the two ranged ones make the eight kills expected.
        KillAll();
        Assert.Equal(8, ScoreController.Instance.kills);
        Assert.Empty(Enemies());

        int drops = 0;
        // Out of 200 rolls, 25 to 55 drops means 12.5 % to 27.5 % of tries, which leaves room for
        // random outcomes.
        for (int i = 0; i < 200; i++)
        {
            if (DropManager.Instance.TrySpawnDrop(EnemiesConfig.Instance.GetEnemyTemplate(0), new Vector3(50, 0, 50))) drops++;
        }
        Assert.InRange(drops, 25, 55);
    }

    [Fact]
    public void RangedEnemiesShootFromRangeChargersRunPastAndShotsSlowPoisonAndShowOnTheHealthBar()
    {
        TestGame.StartGame();
        TestGame.LoadScene("Level1");
        BeeController bee = BeeController.Instance;
        KillAll();

        // One enemy is always left, or the level would be over.
        EnemyController ranged = Spawn(1, new Vector3(0, 0, 20));
        // After six seconds the ranged enemy must hold 7 to 10.5 units off and have hurt the bee,
        // with the loss a whole number of 4-point hits.
        TestGame.Run(6f);
        Assert.InRange((ranged.transform.position - bee.transform.position).magnitude, 7f, 10.5f);
        Assert.True(bee.Health < bee.MaxHealth);
        Assert.Equal(0, (bee.MaxHealth - bee.Health) % 4);

        EnemyController charger = Spawn(2, new Vector3(0, 0, -11));
        ranged.Kill();
        // The largest z the charger reaches is kept, not its final z, because it may turn back
        // after running past; it starts at −11 and must pass 0.1.
        float farthest = -11f;
        for (int frame = 0; frame < 300; frame++)
        {
            EngineHost.Step();
            farthest = Mathf.Max(farthest, charger.transform.position.z);
        }
        Assert.True(farthest > 0.1f);

        // Bullet type 2 is made permanent before the frozen enemy arrives 12 units ahead. Its hits
        // are expected to slow the agent below speed 3 and, half a second later, shrink the health
        // bar fill.
        DropManager.Instance.BulletTypeUpgradePermanent(2, true);
        EnemyController frozen = Spawn(3, new Vector3(0, 0, 12));
        charger.Kill();
        Push(ControlManager.Instance.rightJoystick, 0, 1);
        Assert.True(EngineHost.RunUntil(() => frozen.CurrentTemplate.health < 25, 300));
        Assert.True(frozen.GetComponent<NavMeshAgent>().speed < 3f);
        TestGame.Run(0.5f);
        Assert.True(frozen.transform.Find("HealthBar/Fill").GetComponent<Image>().fillAmount < 1f);

        // Bullet type 1: once the enemy is hit, firing stops, so health still falling over the
        // next 1.5 s comes from lasting damage, not new shots.
        DropManager.Instance.BulletTypeUpgradePermanent(1, true);
        EnemyController burning = Spawn(0, new Vector3(0, 0, 12));
        frozen.Kill();
        Assert.True(EngineHost.RunUntil(() => burning.CurrentTemplate.health < 30, 300));
        Release(ControlManager.Instance.rightJoystick);
        int health = burning.CurrentTemplate.health;
        TestGame.Run(1.5f);
        Assert.True(burning.CurrentTemplate.health < health);
    }

    [Fact]
    public void PickedDropsBoostTheBeeWithinTheirStackLimitsForADayUnlessItDies()
    {
        TestGame.StartGame();
        // The move-speed boost is dated 25 hours back, more than a day, so the bee is expected at
        // its base move speed of 5.
        PlayerData.Instance.TryAddStaticBoost(DropType.MoveSpeedP, 1f, DateTime.Now.AddHours(-25), false);
        PlayerData.Instance.Player.isLevelUpAvailable = true;
        TestGame.LoadScene("Level1");
        BeeController bee = BeeController.Instance;
        Assert.Equal(5f, bee.CharacterTemplateCurrent.moveSpeed);
        Get<Transform>("Canvas/Boosts").gameObject.SetActive(false);
        Get<Transform>("Canvas/Boosts").gameObject.SetActive(true);

        for (int i = 0; i < 4; i++)
        {
            DropManager.Instance.SpawnDrop(2, bee.transform.position);
            TestGame.Run(0.2f);
        }
        // One health drop adds 10 to the 110 maximum and shows a count of 1.
        DropManager.Instance.SpawnDrop(0, bee.transform.position);
        TestGame.Run(0.2f);

        // Four damage drops but a stack limit of three give 10 + 3 × 2 = 16, and the counter reads
        // MAX.
        Assert.Equal(10 + 3 * 2, bee.Damage);
        Assert.Equal(120, bee.MaxHealth);
        Assert.Equal("MAX", Get<Text>("Canvas/Boosts/Damage/Count").text);
        Assert.Equal("1", Get<Text>("Canvas/Boosts/Health/Count").text);
        Assert.True(Get<Transform>("Canvas/Boosts/Damage").gameObject.activeSelf);
        Assert.Equal(250u, PlayerData.Instance.Player.Points);

        // Boosts carry into the next level, leaving damage at 16; after the bee dies, the reload
        // is back at the base 10.
        TestGame.LoadScene("Level2");
        Assert.Equal(16, BeeController.Instance.Damage);
        BeeController.Instance.Kill();
        TestGame.LoadScene("Level2");
        Assert.Equal(10, BeeController.Instance.Damage);
    }

    [Fact]
    public void TheClockAndKillsScoreAKillShowsItsCoinAndThePointsLevelThePlayerUp()
    {
        TestGame.StartGame();
        PlayerData.Instance.Player.isLevelUpAvailable = true;
        PlayerData.Instance.Player.SetPoints(295);
        TestGame.LoadScene("Level6");
        // Three seconds show as 00:03 and are expected to earn 3 or 4 points.
        TestGame.Run(3f);
        Assert.Equal("00:03", Get<Text>("Canvas/Score/Clock").text);
        int score = ScoreController.Instance.score;
        Assert.InRange(score, 3, 4);

        // One kill adds 10 to the score, leaves 7 of Level6's eight enemies on the Kills text and
        // shows a coin reading 10. From 295 points it also brings level 2, as 300 points do in
        // BoardsTests.
        Enemies()[0].Kill();

        Assert.Equal(score + 10, ScoreController.Instance.score);
        Assert.Equal("7", Get<Text>("Canvas/Score/Kills").text);
        Assert.Contains(EZObjectPool.SharedPools["CoinEarn"].ObjectList, coin => coin.activeSelf && coin.transform.Find("Text").GetComponent<Text>().text == "10");
        Assert.Equal(1, PlayerData.Instance.Player.Kills);
        Assert.Equal(2, PlayerData.Instance.Player.Level);
        Assert.Equal("2", Get<Text>("Canvas/LevelUp/Text").text);
        Assert.Contains("FadeIn", Get<Animator>("Canvas/LevelUp").Triggers);
    }

    [Fact]
    public void ClearingALevelShowsTheCompletionScreenSavesItAndPreparesTheMap()
    {
        // The local server is started for the save upload and is stopped in finally, even when an
        // assert fails.
        CN_WebServer.ServerAddress = GameServer.Start(0);
        try
        {
            TestGame.StartGame();
            int bees = PlayerData.Instance.Player.Bees;
            TestGame.LoadScene("Level10");
            PlayToTheEnd();
            // The score text is waited on because it need not match the final score on the frame
            // the completion screen shows.
            Assert.True(EngineHost.RunUntil(() => Get<Text>("Canvas/GameOver/Completion/Score").text == ScoreController.Instance.score.ToString(), 300));

            Assert.Equal(0f, Time.timeScale);
            Assert.Equal(new[] { "8", "10", "10" }, new[] { Get<Text>("Canvas/GameOver/Completion/Kills").text, Get<Text>("Canvas/GameOver/Completion/Bees").text, Get<Text>("Canvas/GameOver/Completion/Day").text });
            // The time is shown as minutes and seconds of the truncated clear time, so 75.8 s
            // reads 01:15.
            int seconds = (int)SpawnsManager.Instance.levelClearedTime;
            Assert.Equal((seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00"), Get<Text>("Canvas/GameOver/Completion/Time").text);
            // Clearing day 10 earns 10 bees, which are saved in the level's stats and added to the
            // player's total, and level 11 becomes the next one.
            Assert.Equal(10, PlayerData.Instance.LevelStats[10].Bees);
            Assert.Equal(bees + 10, PlayerData.Instance.Player.Bees);
            Assert.Equal(11, PlayerData.Instance.NextLevel);
            Assert.Equal(10, PlayerData.Instance.SurvivePopUpState);
            Assert.Equal("day10_journal", PlayerData.Instance.SurviveJournal);
            // WaitFor gives the upload time to finish; after that the level's stats must no longer
            // be cached only locally.
            Assert.True(TestGame.WaitFor(() => !PlayerData.Instance.LevelStats[10].CachedLocally));

            // Continuing to the map is expected to bring up exactly one popup, Rate us.
            InGameUIController.Instance.OnContinueButtonClick();
            TestGame.LoadScene("LevelMap");
            Assert.Single(PluginHost.Dialogs);
            Assert.Equal("Rate us", PluginHost.Dialogs[0].title);
        }
        finally
        {
            GameServer.Stop();
        }
    }

    [Fact]
    public void Level42UnlocksTheSecondCharacter()
    {
        TestGame.StartGame();
        TestGame.LoadScene("Level42");
        PlayToTheEnd();

        Assert.Equal(2, PlayerData.Instance.Player.CharactersTemplates[2].Level);
    }

    [Fact]
    public void TheInGameButtonsPauseResumeAndLeaveTheLevel()
    {
        TestGame.StartGame();
        TestGame.LoadScene("Level3");
        InGameUIController ui = InGameUIController.Instance;

        // The pause button toggles: the first press stops time and shows the settings panel, and
        // the second resumes.
        ui.OnPauseButonClick();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Get<Animator>("Canvas/HUD/Settings").GetBool("isShow"));
        ui.OnPauseButonClick();
        Assert.Equal(1f, Time.timeScale);
        ui.OnLeaderboardsButtonClick();
        Assert.Contains("ShowLeaderBoardUI Daily Challenge Score", EngineHost.Log);
        ui.OnStoreButtonClick();
        Assert.NotNull(GameObject.Find("Shop(Clone)"));
        ui.OnInfoButtonClick();
        Assert.NotNull(GameObject.Find("Info(Clone)"));

        // Try again shows an interstitial and reloads level 3, and the map button shows a second
        // one; the home button must not add another.
        ui.OnTryAgainButtonClick();
        Assert.Equal(1, AdMediation.Instance.InterstitialsShown);
        Assert.Equal(3, LevelLoader.Instance.levelID);
        EngineHost.RunUntil(() => !LevelLoader.Instance.IsLevelLoading, 200);
        TestGame.Run(1f);
        InGameUIController.Instance.OnGoLevelMapButtonClick();
        Assert.Equal(2, AdMediation.Instance.InterstitialsShown);
        EngineHost.RunUntil(() => Application.loadedLevelName == "LevelMap", 200);
        TestGame.LoadScene("Level3");
        InGameUIController.Instance.OnHomeButtonClick();
        EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 200);
        Assert.Equal(2, AdMediation.Instance.InterstitialsShown);
    }

    [Fact]
    public void TheDailyChallengePlaysTheChallengesWavesAndScoresOnTheDailyBoard()
    {
        TestGame.StartGame();
        // With the challenge state set, the challenge scene for day 0 loads with its own pools:
        // three Enemy0 and two Enemy1, five enemies to kill.
        PlayerData.Instance.DailyChallengeState = 1;
        TestGame.LoadScene("Level" + DaysConfig.Instance.GetSceneIDOfDailyChallenge(0));
        Assert.Equal(new[] { 3, 2 }, new[] { EZObjectPool.SharedPools["Enemy0"].ObjectList.Count, EZObjectPool.SharedPools["Enemy1"].ObjectList.Count });
        Assert.Equal("5", Get<Text>("Canvas/Score/Kills").text);

        PlayToTheEnd();

        Assert.Equal("10", Get<Text>("Canvas/GameOver/Completion/Bees").text);
        Assert.Equal("DC", Get<Text>("Canvas/GameOver/Completion/Day").text);
        // The score goes to the daily board, while level 1's stats must keep 0 bees.
        Assert.Equal(ScoreController.Instance.score, UM_GameServiceManager.Instance.GetLeaderboard("Daily Challenge Score").GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL).LongScore);
        Assert.Equal(0, PlayerData.Instance.LevelStats[1].Bees);
    }

    [Fact]
    public void SceneCapsArtificialStartRunsALevelSceneWithoutTheMenus()
    {
        TestGame.Reset("LevelScene1");
        // Replace only works if the SceneCap entry in Level.json matches this text exactly;
        // otherwise the scene builds without the artificial start and the asserts fail.
        TestGame.Build(Level.Replace("{\"type\":\"SceneCap\"}", "{\"type\":\"SceneCap\",\"isArtificalStart\":true,\"levelID\":2,\"characterLevel\":3}"));
        TestGame.Run(1f);

        // With levelID 2, the loader takes level 2 and three enemies come up, with no menu scene
        // loaded first.
        Assert.Equal(2, LevelLoader.Instance.levelID);
        Assert.Equal(110, BeeController.Instance.MaxHealth);
        Assert.Equal(3, Enemies().Count);
    }
}
