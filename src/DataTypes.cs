/*
 * Defines plain data records for levels. A day holds timed waves, a wave holds spawn entries, and
 * each spawn gives an enemy id, a count and a time range. Enemy templates give stats, and drop
 * templates give loot chances. DropTemplate picks a drop type by walking cumulative percentage
 * weights against a roll from 1 to 100.
 */
using System;
using System.Collections.Generic;

public class DayTemplate
{

    public int ID;
    public int SceneID;
    public List<float> wavesTime = new List<float>();
    public List<int> waveNumber_waveID = new List<int>();

    public DayTemplate(int ID)
    {
        this.ID = ID;
    }

    public DayTemplate(int ID, int sceneID)
    {
        this.ID = ID;
        this.SceneID = sceneID;
    }

    /// <summary>
    /// waveNumber is ignored and waves are kept in call order, so GetTimeOfWave takes index 0 for
    /// the first wave added, and the two lists stay parallel.
    /// </summary>
    public void AddWave(int waveNumber, float time, int waveID)
    {
        wavesTime.Add(time);
        waveNumber_waveID.Add(waveID);
    }

    public float GetTimeOfWave(int waveNumber)
    {
        return wavesTime[waveNumber];
    }
}
public class DropTemplate
{
    private int _enemyID;
    private int _totalDropRate;

    private Dictionary<DropType, int> randomTypeRates;
    
    /// <summary>
    /// The rate dictionary is created only when totalDropRate is positive, so only such templates
    /// can take AddRandomTypeRate or GetRandomType.
    /// </summary>
    public DropTemplate(int enemyID, int totalDropRate)
    {
        _enemyID = enemyID;
        _totalDropRate = totalDropRate;
        if (totalDropRate > 0)
            randomTypeRates = new Dictionary<DropType, int>();
    }

    /// <summary>
    /// Types and values are paired by index, so values needs at least types.Count entries, and a
    /// repeated type makes Dictionary.Add throw.
    /// </summary>
    public DropTemplate(int enemyID, List<DropType> types, List<int> values, int totalDropRate)
    {
        _enemyID = enemyID;
        this._totalDropRate = totalDropRate;
        randomTypeRates = new Dictionary<DropType, int>();
        for (int i = 0; i < types.Count; i++)
        {
            randomTypeRates.Add(types[i], values[i]);
        }
    }

    public int enemyID
    {
        get { return _enemyID; }
    }
    
    public int TotalDropRate
    {
        get { return _totalDropRate; }
    }

    public void AddRandomTypeRate(DropType type, int value)
    {
        randomTypeRates.Add(type, value);
    }

    public DropType GetRandomType()
    {
        // Integer Range excludes its upper bound, so the roll is 1 to 100; with rates A 30 and B
        // 50, a roll of 45 passes 30, reaches 80 at B and returns B, while a roll above 80 keeps
        // the HealthRegain default.
        int randomValue = UnityEngine.Random.Range(1, 101);
        var cumulativeRate = 0;

        DropType resultType = DropType.HealthRegain;

        foreach (var type in randomTypeRates.Keys)
        {
            cumulativeRate += randomTypeRates[type];
            if (cumulativeRate >= randomValue)
            {
                resultType = type;
                break;
            }
        }
        return resultType;
    }

    /// <summary>
    /// A drop happens when value is at most the total rate; with a rate of 25, a value of 25 drops
    /// and 26 does not.
    /// </summary>
    public bool isDrops(int value)
    {
        return value <= _totalDropRate;
    }

}
[Serializable]
public class EnemyTemplate
{
    public int id;

    public int health;
    public int damage;
    public float moveSpeed;
    public int fire_rate;
    public int[] parameters;
    public int points;

    public EnemyTemplate(int id, int health, int damage, float moveSpeed, int fire_rate, int[] parameters, int points)
    {
        this.id = id;
        this.health = health;
        this.damage = damage;
        this.moveSpeed = moveSpeed;
        this.fire_rate = fire_rate;
        this.parameters = parameters;
        this.points = points;
    }

    /// <summary>
    /// Health and damage are scaled and then truncated toward zero, so health 15 times 1.5 gives
    /// 22; the other fields come from the copy constructor, which shares the parameters array with
    /// the source.
    /// </summary>
    public EnemyTemplate(EnemyTemplate template, float multiplier) : this(template)
    {
        damage = (int) (template.damage*multiplier);
        health = (int) (template.health*multiplier);
    }

    public EnemyTemplate(EnemyTemplate template)
    {
        this.id = template.id;
        this.health = template.health;
        this.damage = template.damage;
        this.moveSpeed = template.moveSpeed;
        this.fire_rate = template.fire_rate;
        this.parameters = template.parameters;
        this.points = template.points;
    }

    public override string ToString()
    {
        return "ID " + id + "; health " + health + "; damage " + damage + "; moveSpeed " + moveSpeed + "; fireRate " + fire_rate;
    }

}

public class SpawnTemplate
{

    public int ID;
    public TimeRange timeRange;
    public int enemyID;
    public int count;

    public SpawnTemplate(int ID, TimeRange timeRange, int enemyID, int count)
    {
        this.ID = ID;
        this.timeRange = timeRange;
        this.enemyID = enemyID;
        this.count = count;
    }
}

public class TimeRange
{
    public float startTime;
    public float endTime;

    public TimeRange(float startTime, float endTime)
    {
        this.startTime = startTime;
        this.endTime = endTime;
    }

    public TimeRange(float time)
    {
        startTime = time;
        // A single time gives a one-unit window, so Range is 1.
        endTime = startTime+1;
    }

    public float Range
    {
        get { return endTime - startTime; }
    }
}

public class WaveTemplate
{
    public int id;
    public List<SpawnTemplate> spawns = new List<SpawnTemplate>();

    public WaveTemplate(int id)
    {
        this.id = id;        
    }

    public void AddSpawn(SpawnTemplate spawn)
    {
        spawns.Add(spawn);
    }
}
