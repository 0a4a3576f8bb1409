/*
 * Sizes and instantiates the shared enemy object pools for the current level or daily challenge,
 * then raises OnEnemiesPoolsLoaded. On Start it gathers pools registered as Enemy0, Enemy1 and so
 * on, reads each pool's enemy prefab ID from its name and looks up how many of that enemy the day
 * config lists.
 */
using UnityEngine;
using EZObjectPools;
using System.Collections.Generic;
using System;
using System.Text.RegularExpressions;

public class EnemiesPoolManager : MonoBehaviour
{
    public static event Action OnEnemiesPoolsLoaded = delegate { };
    private static EnemiesPoolManager _instance;
    private int _maxPoolSize = 10;

    void Awake()
    { 
        _instance = this;
    }

    void Start()
    {
        Init();
    }

    void Update()
    {

    }

    public static EnemiesPoolManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Init()
    {
        List<EZObjectPool> pools = GetPoolsList("Enemy");
        LoadPools(pools);
    }

    private void LoadPools(List<EZObjectPool> pools)
    {
        Dictionary<int, int> enemiesIDsInCurrentDay = new Dictionary<int, int>();
        int dayID;
        // A nonzero DailyChallengeState selects challenge day state minus 1; otherwise the day is
        // LevelLoader.levelID minus 1, so level 3 reads day 2.
        if (SA_Singleton<PlayerData>.Instance.DailyChallengeState != 0)
        {
            dayID = SA_Singleton<PlayerData>.Instance.DailyChallengeState - 1;
            enemiesIDsInCurrentDay = SA_Singleton<DaysConfig>.Instance.GetEnemiesPrefabsIDsInDailyChallenge(dayID);
        }
        else
        {
            dayID = SA_Singleton<LevelLoader>.Instance.levelID - 1;
            enemiesIDsInCurrentDay = SA_Singleton<DaysConfig>.Instance.GetEnemiesPrefabsIDsInDay(dayID);
        }
       

        for (int i = 0; i < pools.Count; i++)
        {
            // First run of digits in the pool name, e.g. 12 for Enemy12; Int32.Parse throws if the
            // name has none.
            string matchString = Regex.Match(pools[i].PoolName, @"\d+").Value;
            int enemyPrefabID = Int32.Parse(matchString);
            if (enemiesIDsInCurrentDay.ContainsKey(enemyPrefabID))
            {
                // Counts are clamped to 1..10: a count of 25 gives a pool of 10, a count of 0
                // gives 1.
                int size = Mathf.Clamp(enemiesIDsInCurrentDay[enemyPrefabID], 1, _maxPoolSize);
                pools[i].PoolSize = size;
                pools[i].Shared = true;
                pools[i].InstantiatePool();
            }
            else
            {
                // Enemies absent from this day's config still get a one-object pool.
                int size = 1;
                pools[i].PoolSize = size;
                pools[i].Shared = true;
                pools[i].InstantiatePool();
            }           
        }
        if (OnEnemiesPoolsLoaded != null)
        {
            OnEnemiesPoolsLoaded();
        }
    }

    private List<EZObjectPool> GetPoolsList(string key)
    {
        List<EZObjectPool> pools = new List<EZObjectPool>();
        bool flag = false;
        int index = 0;
        // Stops at the first missing index, so with Enemy0, Enemy1 and Enemy3 registered only the
        // first two are returned.
        while (!flag)
        {
            if (EZObjectPool.SharedPools.ContainsKey(key + index.ToString()))
            {
                pools.Add(EZObjectPool.SharedPools[key + index.ToString()]);
                index++;
            }
            else
            {
                break;
            }
        }
        return pools;
    }
}
