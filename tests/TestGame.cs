using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What every test does first: a fresh engine stand-in, fresh plug-in stand-ins, and the game's
/// static fields (flags, events) back to their first values, since statics outlive the objects of
/// an earlier test.
/// </summary>
public static class TestGame
{
    private static Dictionary<FieldInfo, object> _initialStatics;

    public static void Reset(string firstScene = "Start")
    {
        EngineHost.Reset(firstScene);
        EngineHost.EchoLog = false;
        PluginHost.Reset();
        if (_initialStatics == null)
        {
            _initialStatics = new Dictionary<FieldInfo, object>();
            foreach (Type type in Statics())
            {
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo field in StaticFields(type)) _initialStatics[field] = field.GetValue(null);
            }
        }
        foreach (KeyValuePair<FieldInfo, object> field in _initialStatics) field.Key.SetValue(null, field.Value);
        CN_WebServer.ServerAddress = "http://127.0.0.1:9/";
        UnityEngine.Random.InitState(1);
    }

    /// <summary>Runs the first scene until it has opened the main menu.</summary>
    public static void StartGame()
    {
        LandingSceneController landing = new GameObject("LandingSceneController").AddComponent<LandingSceneController>();
        Assert.True(EngineHost.RunUntil(() => landing.isInit, 100));
    }

    /// <summary>Builds these objects whenever the scene opens, as the scene file would hold them.</summary>
    public static void OnScene(string sceneName, params string[] objects)
    {
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == sceneName)
            {
                foreach (string json in objects) Build(json);
            }
        };
    }

    /// <summary>Loads a scene through the game's loader and waits until it has faded out.</summary>
    public static void LoadScene(string name)
    {
        bool loaded = false;
        Action onLoaded = () => loaded = true;
        LevelLoader.OnSceneLoaded += onLoaded;
        LevelLoader.Instance.StartLoadLevel(name);
        Assert.True(EngineHost.RunUntil(() => loaded, 200));
        LevelLoader.OnSceneLoaded -= onLoaded;
        EngineHost.Step(2);
    }

    /// <summary>Prefab JSON written with single quotes.</summary>
    public static GameObject Build(string json)
    {
        return EngineHost.Build(json.Replace('\'', '"'));
    }

    /// <summary>What every test does last: no script threw along the way.</summary>
    public static void Finish()
    {
        Exception[] errors = EngineHost.Errors.ToArray();
        Reset();
        Assert.Empty(errors);
    }

    public static void LoadConfigs()
    {
        SA_Singleton<EnemiesConfig>.Instance.LoadEnemiesConfig();
        SA_Singleton<CharactersConfig>.Instance.LoadCharactersConfig();
        SA_Singleton<DaysConfig>.Instance.LoadDaysConfig();
        SA_Singleton<DropConfig>.Instance.LoadDropsConfig();
        SA_Singleton<WeaponsConfig>.Instance.LoadWeaponsConfig();
        SA_Singleton<BulletsConfig>.Instance.LoadBulletsConfig();
        SA_Singleton<RanksConfig>.Instance.LoadRanksConfigs();
        SA_Singleton<LocalizationConfig>.Instance.LoadLocalizationConfig();
        SA_Singleton<ScenesConfig>.Instance.LoadScenesConfig();
    }

    public static void Run(float seconds)
    {
        EngineHost.Step((int)Math.Ceiling(seconds / EngineHost.FrameTime));
    }

    /// <summary>Steps frames in real time until the condition holds, for answers of the server.</summary>
    public static bool WaitFor(Func<bool> condition, float seconds = 10f)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition() && DateTime.Now < end)
        {
            EngineHost.Step();
            System.Threading.Thread.Sleep(5);
        }
        return condition();
    }

    private static IEnumerable<Type> Statics()
    {
        foreach (Type type in typeof(PlayerData).Assembly.GetTypes()) yield return type;
        foreach (Type type in typeof(PluginHost).Assembly.GetTypes())
        {
            if ((type.Namespace == null || !type.Namespace.StartsWith("UnityEngine")) && type != typeof(GameServer)) yield return type;
        }
    }

    private static IEnumerable<FieldInfo> StaticFields(Type type)
    {
        if (type.ContainsGenericParameters) yield break;
        foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        {
            Type t = field.FieldType;
            if (!field.IsLiteral && !field.IsInitOnly && (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Delegate).IsAssignableFrom(t))) yield return field;
        }
    }
}
