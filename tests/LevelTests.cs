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
/// [level]: a level scene (Level.json: camera, managers, controls, spawn points, pools, UI), played
/// through the bee's joysticks.
/// </summary>
public class LevelTests : IDisposable
{
    private static readonly string Level = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Level.json"));

    public LevelTests()
    {
        TestGame.Reset();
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

    private static void Push(SimpleJoystick stick, float x, float y)
    {
        stick.OnPointerDown(new PointerEventData(null) { position = Vector2.zero });
        stick.OnDrag(new PointerEventData(null) { position = new Vector2(x, y) * stick.MovementRange });
    }

    private static void Release(SimpleJoystick stick)
    {
        stick.OnPointerUp(new PointerEventData(null));
    }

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

    private static EnemyController Spawn(int enemyID, Vector3 position)
    {
        SpawnsManager.Instance.SpawnEnemyFromPool(EnemiesConfig.Instance.GetEnemyTemplate(enemyID), position);
        EngineHost.Step();
        return EZObjectPool.SharedPools["Enemy" + enemyID].ObjectList.Find(e => e.activeSelf && e.transform.position == position).GetComponent<EnemyController>();
    }

    private static int Shots(BeeController bee)
    {
        return bee.GetComponent<AudioSource>().Played.FindAll(clip => clip.name.StartsWith("Shoot")).Count;
    }

    [Fact]
    public void ALevelStartsWithSizedPoolsTheRankScaledBeeAndTheDaysWavesAfterTheFade()
    {
        TestGame.StartGame();
        PlayerData.Instance.Player.SetPoints(800);
        TestGame.LoadScene("Level1");
        BeeController bee = BeeController.Instance;
        Transform camera = Camera.main.transform;
        Vector3 cameraOffset = camera.position - bee.transform.position;

        Assert.Equal("Worker", bee.name);
        Assert.Equal(new[] { 110, 110, 11 }, new[] { bee.MaxHealth, bee.Health, bee.Damage });
        Assert.Equal(new[] { 3, 1, 1, 1 }, Array.ConvertAll(new[] { 0, 1, 2, 3 }, i => EZObjectPool.SharedPools["Enemy" + i].ObjectList.Count));
        Assert.Equal("3", Get<Text>("Canvas/Score/Kills").text);
        Assert.Equal(3, Enemies().Count);

        Push(ControlManager.Instance.leftJoystick, 1, 0);
        TestGame.Run(1f);
        Assert.InRange(bee.transform.position.x, 3f, 5f);
        Assert.InRange(camera.position.x - bee.transform.position.x - cameraOffset.x, -1.5f, 0f);
        Assert.Equal(bee.transform.position.x, Get<Transform>("Minimap").position.x, 0);
        Assert.False(Get<Transform>("Canvas/Boosts/Damage").gameObject.activeSelf);
    }
}
