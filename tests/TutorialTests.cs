/*
 * Plays the tutorial level, built from Level.json with spawning turned off plus a
 * TutorialController object whose six quests are generated by Quest. Tests move the bee with the
 * joysticks, spawn drops and kill pooled enemies, and then read which quests, components and
 * pointers are active and which journal message title is shown. Scene has to be called before
 * StartGame and LoadScene, since it hooks sceneLoaded to build the objects when the scene opens.
 */
using System;
using System.IO;
using CnControls;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The level scene with the tutorial's quests, panels, pointers and message tokens.
/// </summary>
public class TutorialTests : IDisposable
{
    /// <summary>
    /// Single-quoted JSON that TestGame.Build turns into double quotes; it holds six quests, seven
    /// title and message tokens, and the component objects C0–C7 and pointers P0–P2 that the
    /// controller turns on and off.
    /// </summary>
    private static readonly string Quests = "{'name':'Tutorial','components':[{'type':'TutorialController','TasksCount':6," +
        "'questsGOs':['Q0','Q1','Q2','Q3','Q4','Q5'],'questComponentsGOs':['C0','C1','C2','C3','C4','C5','C6','C7'],'pointers':['P0','P1','P2']," +
        "'messagesTitlesTokens':['tutorial_title_1','tutorial_title_2','tutorial_title_3','tutorial_title_4','tutorial_title_5','tutorial_title_6','tutorial_title_7']," +
        "'messagesTokens':['tutorial_message_1','tutorial_message_2','tutorial_message_3','tutorial_message_4','tutorial_message_5','tutorial_message_6','tutorial_message_7']}],'children':[" +
        Quest(0, "ReachPoint", 1, "[0,0,8]") + Quest(1, "KillZomBees", 1, "[0,0,0]") + Quest(2, "GatherDrops", 1, "[0,0,0]") +
        Quest(3, "ReachPoint", 1, "[8,0,8]") + Quest(4, "GatherDrops", 1, "[0,0,0]") + Quest(5, "KillZomBees", 6, "[0,0,0]") +
        "{'name':'C0'},{'name':'C1'},{'name':'C2'},{'name':'C3'},{'name':'C4'},{'name':'C5'},{'name':'C6'},{'name':'C7'},{'name':'P0'},{'name':'P1'},{'name':'P2'}]}";

    public TutorialTests()
    {
        TestGame.Reset();
    }

    /// <summary>The level scene without waves, with the tutorial's objects.</summary>
    private static void Scene(string quests)
    {
        // Removing the pool manager and stopping spawning leaves only the enemies that Kill spawns
        // itself; the pools instantiate on awake, so their objects exist from the start.
        string level = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Level.json"))
            .Replace("{\"type\":\"EnemiesPoolManager\"},", string.Empty).Replace("\"isSpawning\":true", "\"isSpawning\":false").Replace("\"InstantiateOnAwake\":false", "\"InstantiateOnAwake\":true");
        TestGame.OnScene("Tutorial", level, quests);
    }

    public void Dispose()
    {
        TestGame.Finish();
    }

    private static string Quest(int id, string type, int count, string position)
    {
        // Each quest has a trigger sphere of radius 1 that reacts to the Player tag, plus the
        // count of items that completes it.
        return "{'name':'Q" + id + "','position':" + position + ",'components':[{'type':'QuestController','questID':" + id + ",'type':'" + type + "','itemCountDestination':" + count +
            ",'targetTag':'Player'},{'type':'SphereCollider','isTrigger':true,'radius':1}]},";
    }

    private static bool Active(string path)
    {
        // Checks activeSelf under the Tutorial object, so a child counts as active even when a
        // parent is hidden.
        return GameObject.Find("Tutorial").transform.Find(path).gameObject.activeSelf;
    }

    private static string Message()
    {
        // Reads the title of the journal message currently open.
        return GameObject.Find("JournalMessage(Clone)").transform.Find("Title").GetComponent<Text>().text;
    }

    private static void CloseMessage()
    {
        // Invokes the close button's click handler directly rather than simulating a touch.
        GameObject.Find("JournalMessage(Clone)").transform.Find("Button").GetComponent<Button>().onClick.Invoke();
    }

    private static void Walk(SimpleJoystick stick, Vector3 to)
    {
        Vector3 way = to - BeeController.Instance.transform.position;
        stick.OnPointerDown(new PointerEventData(null));
        // The direction on the ground plane is scaled to MovementRange, so the stick is pushed
        // fully toward the target.
        stick.OnDrag(new PointerEventData(null) { position = new Vector2(way.x, way.z).normalized * stick.MovementRange });
        // Holds the stick for up to 300 frames until the bee is within one unit of the target.
        EngineHost.RunUntil(() => (to - BeeController.Instance.transform.position).magnitude < 1f, 300);
        stick.OnPointerUp(new PointerEventData(null));
    }

    private static void Kill(int enemies)
    {
        for (int i = 0; i < enemies; i++)
        {
            // Enemies spawn at (20, 0, 0), away from the bee, and one frame is stepped after each
            // spawn.
            SpawnsManager.Instance.SpawnEnemyFromPool(EnemiesConfig.Instance.GetEnemyTemplate(0), new Vector3(20, 0, 0));
            EngineHost.Step();
        }
        // Kills every active enemy in the Enemy0 pool, including any left from earlier calls.
        foreach (GameObject enemy in EZObjectPools.EZObjectPool.SharedPools["Enemy0"].ObjectList)
        {
            if (enemy.activeSelf) enemy.GetComponent<EnemyController>().Kill();
        }
    }

    [Fact]
    public void TheTutorialLeadsThroughItsQuestsToTheLevelMap()
    {
        Scene(Quests);
        TestGame.StartGame();
        PlayerData.Instance.TryAddDynamicBoost(DropType.DamagePerHitP, 2f, DateTime.Now, false);
        TestGame.LoadScene("Tutorial");
        ControlManager controls = ControlManager.Instance;

        // Damage is read with the dynamic damage boost added before the scene loaded.
        Assert.Equal(10, BeeController.Instance.Damage);
        Assert.True(Active("Q0") && Active("P0") && !Active("Q1") && !Active("P1"));
        Assert.True(InGameUIController.Instance.RightPanel.activeSelf);
        Assert.Equal("Move", Message());
        CloseMessage();

        Walk(controls.leftJoystick, new Vector3(0, 0, 8));
        Assert.False(Active("P0"));
        Assert.True(Active("Q1") && Active("P1") && Active("C0") && Active("C6"));
        Assert.Equal("Shoot", Message());
        // Time stands still while a message is open.
        Assert.Equal(0f, Time.timeScale);
        CloseMessage();

        controls.rightJoystick.OnPointerDown(new PointerEventData(null));
        // Fire is held a little over one second, which is enough to hide the shooting pointer.
        TestGame.Run(1.1f);
        controls.rightJoystick.OnPointerUp(new PointerEventData(null));
        Assert.False(Active("P1"));
        Kill(1);
        Assert.True(Active("Q2") && !Active("C6"));
        Assert.Equal("Well done", Message());
        CloseMessage();

        // Drop 1 is spawned right at the bee, so it is picked up within the next 0.2 seconds.
        DropManager.Instance.SpawnDrop(1, BeeController.Instance.transform.position);
        TestGame.Run(0.2f);
        Assert.True(Active("Q3") && Active("C7") && InGameUIController.Instance.LeftPanel.activeSelf);
        Assert.Equal("Boosts", Message());
        CloseMessage();
        EngineHost.Step();
        Assert.True(Active("P2"));
        // The boost pointer P2 hides about two seconds after it appears.
        TestGame.Run(2.1f);
        Assert.False(Active("P2"));

        Walk(controls.leftJoystick, new Vector3(8, 0, 8));
        CloseMessage();
        DropManager.Instance.SpawnDrop(3, BeeController.Instance.transform.position);
        TestGame.Run(0.2f);
        Assert.True(Active("Q5") && Active("C4"));
        // The kills text shows the target of 6 while the score is still 0.
        Assert.Equal(new[] { "6", "0" }, new[] { GameObject.Find("Level").transform.Find("Canvas/Score/Kills").GetComponent<Text>().text, ScoreController.Instance.score.ToString() });
        Assert.Equal("Survive", Message());
        CloseMessage();

        Kill(6);
        Assert.Equal("Ready", Message());
        CloseMessage();
        // After the Ready message is closed, the tutorial loads the level map.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelMap", 200));
    }

    [Fact]
    public void WithoutTheLastMessagesTextTheTutorialGoesToTheMapItself()
    {
        // The last message token has no text, and every quest becomes one kill, so six rounds of
        // closing a message and killing one enemy finish the tutorial.
        Scene(Quests.Replace("'tutorial_message_7'", "'no_such_token'").Replace("'ReachPoint'", "'KillZomBees'").Replace("'GatherDrops'", "'KillZomBees'").Replace("'itemCountDestination':6", "'itemCountDestination':1"));
        TestGame.StartGame();
        TestGame.LoadScene("Tutorial");

        for (int quest = 0; quest < 6; quest++)
        {
            CloseMessage();
            Kill(1);
        }

        // With no final message to close, the tutorial opens the level map by itself.
        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "LevelMap", 200));
    }

    [Fact]
    public void GoToMainMenuLeavesTheTutorial()
    {
        Scene(Quests);
        TestGame.StartGame();
        TestGame.LoadScene("Tutorial");

        // Leaving from the middle of the tutorial loads the main menu.
        TutorialController.Instance.GoToMainMenu();

        Assert.True(EngineHost.RunUntil(() => Application.loadedLevelName == "MainMenu", 200));
    }
}
