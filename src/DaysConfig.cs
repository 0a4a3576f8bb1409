/*
 * Builds the level schedule from three worksheets in one load. Days map wave numbers to wave IDs
 * and start times, daily challenges do the same per challenge along with a scene ID, and waves
 * hold spawn entries. The query methods join these lists: they resolve a day's or challenge's wave
 * IDs into indexes of the wave list, then count or sum its spawns by enemy. LoadDaysConfig has to
 * run first; until then the lists are empty, and the getters return null or 0 or fail on indexing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class DaysConfig : SA_Singleton<DaysConfig> {
    /// <summary>
    /// The index equals the day number; index 0 is a placeholder added at load.
    /// </summary>
    private List<DayTemplate> _Days = new List<DayTemplate>();
    /// <summary>
    /// The index equals the challenge number from the sheet; unlike _Days, this list has no
    /// placeholder at 0.
    /// </summary>
    private List<DayTemplate> _DailyChallege = new List<DayTemplate>();
    /// <summary>
    /// The index equals the wave ID, and days and challenges refer into this list by that index.
    /// </summary>
    private List<WaveTemplate> _Waves = new List<WaveTemplate>();
	/// <summary>
	/// DontDestroyOnLoad keeps the loaded schedule alive across scene changes.
	/// </summary>
	private void Awake() {
		DontDestroyOnLoad (gameObject);
    }

    /// <summary>
    /// Returns 0 when the day is past the list or has no wave at that number, so a caller cannot
    /// tell a missing wave from one that starts at 0.
    /// </summary>
    public float GetTimeOfWaveInDay(int dayID, int waveNumber) {
        if (dayID < _Days.Count && _Days[dayID].waveNumber_waveID.Count > waveNumber) {
            return _Days[dayID].GetTimeOfWave(waveNumber);
        } else {
            return 0;
        }
    }
    public float GetTimeOfWaveInDaily(int dayID, int waveNumber)
    {
        // dayID must already be a valid challenge index, because only the wave number is checked
        // here.
        if (_DailyChallege[dayID].waveNumber_waveID.Count > waveNumber)
        {
            return _DailyChallege[dayID].GetTimeOfWave(waveNumber);
        }
        else
        {
            return 0;
        }
    }
    public DayTemplate GetDayTemplate(int id) {
        if (id < _Days.Count) {
            return _Days[id];
        }
        return null;
    }
    public List<WaveTemplate> GetWavesInDay(int id) {
        if (id < _Days.Count) {
            List<WaveTemplate> waves = new List<WaveTemplate>();
            // The array is sized from wavesTime but filled from waveNumber_waveID, so the two must
            // hold the same number of entries for the copy and the loop to line up.
            int[] wavesIDs = new int[_Days[id].wavesTime.Count];

            _Days[id].waveNumber_waveID.CopyTo(wavesIDs, 0);

            for (int i = 0; i < _Days[id].wavesTime.Count; i++)
            {
                // A wave ID past the end of the wave list is logged and skipped, so the result can
                // be shorter than the day's list; with five waves loaded, the IDs 1, 7 and 2 give
                // waves 1 and 2.
                if (wavesIDs[i] >= _Waves.Count)
                {
                    Debug.LogError("Warning! There is no such wave ID (" + wavesIDs[i] + ") in spreadsheet Waves. Check wave IDs in Day" + id + "! Add new wave or delete this wave ID drom day spreadsheet");
                    continue;
                }

                waves.Add(_Waves[wavesIDs[i]]);
            }
            
            return waves;
        }
        return null;
    }

    public List<WaveTemplate> GetWavesInDailyChallenge(int dayID)
    {
        // Only checks that some challenge exists, so dayID must be in range and every wave ID must
        // exist, because unknown IDs are not skipped here.
        if (_DailyChallege.Count > 0)
        {
            List<WaveTemplate> waves = new List<WaveTemplate>();

            int[] wavesIDs = new int[_DailyChallege[dayID].wavesTime.Count];

            _DailyChallege[dayID].waveNumber_waveID.CopyTo(wavesIDs, 0);
            for (int i = 0; i < _DailyChallege[dayID].wavesTime.Count; i++)
            {
                waves.Add(_Waves[wavesIDs[i]]);
            }
            
            return waves;
        }
        return null;
    }

    public List<int> GetWavesIDsInDay(int id) {
        if (id < _Days.Count) {
            int[] wavesIDs = new int[_Days[id].waveNumber_waveID.Count];
            _Days[id].waveNumber_waveID.CopyTo(wavesIDs, 0);

            return new List<int>(wavesIDs);
        }
        return null;
    }

    public List<int> GetWavesIDsInDailyChallenge(int dayID)
    {
        if (_DailyChallege[dayID].wavesTime.Count > 0)
        {
            int[] wavesIDs = new int[_DailyChallege[dayID].waveNumber_waveID.Count];
            _DailyChallege[dayID].waveNumber_waveID.CopyTo(wavesIDs,0);
            return new List<int>(wavesIDs);
        }
        return null;
    }
    public List<SpawnTemplate> GetSpawnsInWave(int waveID) {
        if (waveID < _Waves.Count) {
            // Copies the spawn list so callers can add or remove entries without changing the
            // wave; a wave ID past the end gives null.
            return new List<SpawnTemplate>(_Waves[waveID].spawns);
        }
        return null;
    }
    public int[] GetCountOfEnemiesInDay(int dayID) {
        if (dayID < _Days.Count) {
            // The array is indexed by enemy ID and grows on demand, and each element counts spawn
            // entries, not spawn.count. One entry of ID 3 with count 10 adds 1 to enemies[3], and
            // an entry of ID 12 grows the array to 13.
            int[] enemies = new int[8];

            List<int> waves = GetWavesIDsInDay(dayID);
            for (int i = 0; i < waves.Count; i++) {
                for (int j = 0; j < _Waves[waves[i]].spawns.Count; j++) {
                    if (_Waves[waves[i]].spawns[j].enemyID >= enemies.Length) Array.Resize(ref enemies, _Waves[waves[i]].spawns[j].enemyID + 1);
                    enemies[_Waves[waves[i]].spawns[j].enemyID]++;
                }
            }

            return enemies;
        }
        return null;
    }

    public Dictionary<int, int> GetEnemiesIDsInDay(int dayID)
    {
        // Sums spawn.count per enemy ID over every wave of the day; two entries of ID 4 with
        // counts 3 and 5 give 4 → 8. There is no range check, so dayID must be below Days.Count.
        Dictionary<int, int> enemyIDs_count = new Dictionary<int, int>();
        List<int> waves = GetWavesIDsInDay(dayID);
        List<SpawnTemplate> spawns=new List<SpawnTemplate>();
        foreach (int waveID in waves)
        {
            spawns=GetSpawnsInWave(waveID);
            foreach (SpawnTemplate spawn in spawns)
            {
                if (enemyIDs_count.ContainsKey(spawn.enemyID))
                {
                    enemyIDs_count[spawn.enemyID]+=spawn.count;
                }
                else
                {
                    enemyIDs_count.Add(spawn.enemyID, spawn.count);
                }
            }
        }
        return enemyIDs_count;
    }

    public Dictionary<int, int> GetEnemiesPrefabsIDsInDay(int dayID)
    {
        Dictionary<int, int> enemyIDs_count = new Dictionary<int, int>();
        List<int> waves = GetWavesIDsInDay(dayID);
        List<SpawnTemplate> spawns = new List<SpawnTemplate>();
        foreach (int waveID in waves)
        {
            spawns = GetSpawnsInWave(waveID);
            foreach (SpawnTemplate spawn in spawns)
            {
                // Takes the ID modulo 30, the value EnemiesConfig sets as LevelStep, so counts for
                // IDs 17, 47 and 77 all merge under 17.
                int enemyPrefabID = spawn.enemyID - ((spawn.enemyID / 30) * 30);
                if (enemyIDs_count.ContainsKey(enemyPrefabID))
                {
                    enemyIDs_count[enemyPrefabID] += spawn.count;
                }
                else
                {
                    enemyIDs_count.Add(enemyPrefabID, spawn.count);
                }
            }
        }
        return enemyIDs_count;
    }

    public Dictionary<int, int> GetEnemiesIDsInDailyChallenge(int dayID)
    {
        Dictionary<int, int> enemyIDs_count = new Dictionary<int, int>();
        List<int> waves = GetWavesIDsInDailyChallenge(dayID);
        List<SpawnTemplate> spawns = new List<SpawnTemplate>();
        foreach (int waveID in waves)
        {
            spawns = GetSpawnsInWave(waveID);
            foreach (SpawnTemplate spawn in spawns)
            {
                if (enemyIDs_count.ContainsKey(spawn.enemyID))
                {
                    enemyIDs_count[spawn.enemyID] += spawn.count;
                }
                else
                {
                    enemyIDs_count.Add(spawn.enemyID, spawn.count);
                }
            }
        }
        return enemyIDs_count;
    }

    public Dictionary<int, int> GetEnemiesPrefabsIDsInDailyChallenge(int dayID)
    {
        Dictionary<int, int> enemyIDs_count = new Dictionary<int, int>();
        List<int> waves = GetWavesIDsInDailyChallenge(dayID);
        List<SpawnTemplate> spawns = new List<SpawnTemplate>();
        foreach (int waveID in waves)
        {
            spawns = GetSpawnsInWave(waveID);
            foreach (SpawnTemplate spawn in spawns)
            {
                int enemyPrefabID = spawn.enemyID - ((spawn.enemyID / 30) * 30);
                if (enemyIDs_count.ContainsKey(enemyPrefabID))
                {
                    enemyIDs_count[enemyPrefabID] += spawn.count;
                }
                else
                {
                    enemyIDs_count.Add(enemyPrefabID, spawn.count);
                }
            }
        }
        return enemyIDs_count;
    }
    public float GetTimeOfLastSpawnInDay(int id) {
        if (id < _Days.Count) {
            // Takes the last wave in the day's list and the start time of that wave's last spawn
            // entry in sheet order; if that wave's spawns start at 0, 12 and 30, the result is 30.
            // The day must have waves and that wave must have spawns, and -1 marks a day past the
            // list.
            int lastWave_id = _Days[id].waveNumber_waveID[_Days[id].waveNumber_waveID.Count - 1];
            int lastSpawn_id = _Waves[lastWave_id].spawns.Count - 1;

            float time = _Waves[lastWave_id].spawns[lastSpawn_id].timeRange.startTime;
            return time;
        }
        return -1;
    }
    public int GetEnemiesCountInDay(int dayID) {
        // Adds spawn.count, giving the total number of enemies rather than the entry count; a day
        // out of range yields 0.
        int count = 0;
        if (dayID < _Days.Count) {
            List<int> waves = GetWavesIDsInDay(dayID);
            for (int i = 0; i < waves.Count; i++) {
                for (int j = 0; j < _Waves[waves[i]].spawns.Count; j++) {
                    count += _Waves[waves[i]].spawns[j].count;
                }
            }
        }
        return count;
    }

    public int GetEnemiesCountInDailyChallenge(int dayID)
    {
        int count = 0;
        
        if (_DailyChallege[dayID].wavesTime.Count > 0)
        {
            List<int> waves = GetWavesIDsInDailyChallenge(dayID);
            for (int i = 0; i < waves.Count; i++)
            {
                for (int j = 0; j < _Waves[waves[i]].spawns.Count; j++)
                {
                    count += _Waves[waves[i]].spawns[j].count;
                }
            }
        }
        return count;
    }

    public int GetSceneIDOfDailyChallenge(int dayID)
    {
        if (dayID<_DailyChallege.Count && _DailyChallege[dayID]!=null)
        {
            return _DailyChallege[dayID].SceneID;
        }
        Debug.LogError("Invalid dayID for the sceneID get!");
        return 0;
    }

    public bool IsDayConfigValid(int dayID)
    {
        // Day 0, the placeholder, reports invalid unless sheet rows add waves to it.
        return (dayID<_Days.Count && _Days[dayID]!=null && _Days[dayID].waveNumber_waveID.Count>0);
    }

    public bool IsDailyChallengeConfigValid(int dayID)
    {
        return (dayID<_DailyChallege.Count && _DailyChallege[dayID]!=null && _DailyChallege[dayID].waveNumber_waveID.Count>0);
    }

    public void LoadDaysConfig() {
        // The placeholder makes the count nonzero after the first call, so days, challenges and
        // waves are loaded only once; i tracks the sheet row from 2 and is reset for each
        // worksheet.
        if (_Days.Count == 0) {
            int i = 2;
            GDCellRange range = new GDCellRange("A2", GDRanageDirection.Collumn);
            var days = GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, range, GameConfig.Days_Worksheet_Name);
            _Days.Add(new DayTemplate(0));//0 будет заглушкой для основного игрового меню
            // Each row adds one wave to its day, and the list is padded with empty templates so
            // the day's index exists first; rows for days 1, 1 and 3 leave day 2 empty, and
            // IsDayConfigValid then rejects it.
            foreach (var day in days)
            {
                while (_Days.Count <= day) _Days.Add(new DayTemplate(_Days.Count));

                int waveID = GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("B" + i.ToString()), GameConfig.Days_Worksheet_ID);
                int waveNumber = GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("C" + i.ToString()), GameConfig.Days_Worksheet_ID);
                float time = GoogleDocAPI.GetValue<float>(GameConfig.Doc_Name, new GDCell("D" + i.ToString()), GameConfig.Days_Worksheet_ID);
                // Column B is the wave ID into _Waves, C is the wave's number within the day, and
                // D is its start time.
                _Days[day].AddWave(waveID, time, waveNumber);

                i++;
            }

            //загружаем DailyChallenge

            range = new GDCellRange("A2", GDRanageDirection.Collumn);
            var dailyChallenges = GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, range, GameConfig.Daily_Challenge_Worksheet_Name);
            i = 2;
            int challengeWaveID = 0;
            // The argument positions differ from the days loop: challengeWaveID is a row counter
            // that is not reset per challenge and goes first, and the column C value goes third.
            foreach (var item in dailyChallenges)
            {
                int sceneID = GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("B" + i.ToString()), GameConfig.Daily_Challenge_Worksheet_ID);
                int waveID = GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("C" + i.ToString()), GameConfig.Daily_Challenge_Worksheet_ID);
                float time = GoogleDocAPI.GetValue<float>(GameConfig.Doc_Name, new GDCell("D" + i.ToString()), GameConfig.Daily_Challenge_Worksheet_ID);
                while (_DailyChallege.Count <= item) _DailyChallege.Add(new DayTemplate(_DailyChallege.Count, sceneID));
                // A challenge's scene ID comes from the row that created it; padding entries
                // created by the same row share that scene ID.
                _DailyChallege[item].AddWave(challengeWaveID,time,waveID);
                challengeWaveID++;
                i++;
            }

            //загружаем волны

            range = new GDCellRange("A2", GDRanageDirection.Collumn);
            var waves = GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, range, GameConfig.Waves_Worksheet_Name);
            i = 2;
            
            // Wave rows must be grouped by ID in ascending order without gaps, since a change of
            // ID advances currentWave by one. IDs 0, 0, 1, 2 give three waves, while a jump from 1
            // to 3 files the ID 3 rows under wave 2, and a first ID of 1 leaves wave 0 empty.
            int currentWave = 0;
            _Waves.Add(new WaveTemplate(currentWave));
            foreach (var id in waves) {
                if (id != currentWave) {
                    currentWave++;
                    _Waves.Add(new WaveTemplate(currentWave));
                }
                // Column B is a start time or a start-end pair split on '-', parsed with the
                // invariant culture; "5-12" gives TimeRange(5, 12) and "8" gives TimeRange(8).
                var timeStr = GoogleDocAPI.GetValue<string>(GameConfig.Doc_Name, new GDCell("B" + i.ToString()), GameConfig.Waves_Worksheet_ID).Split('-');
                TimeRange rangeTime;
                if (timeStr.Length > 1) {
                    rangeTime = new TimeRange(float.Parse(timeStr[0], CultureInfo.InvariantCulture), float.Parse(timeStr[1], CultureInfo.InvariantCulture));
                } else {
                    rangeTime = new TimeRange(float.Parse(timeStr[0], CultureInfo.InvariantCulture));
                }

                SpawnTemplate spawn = new SpawnTemplate(GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("A" + i.ToString()), GameConfig.Waves_Worksheet_ID), rangeTime, GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("C" + i.ToString()), GameConfig.Waves_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("D" + i.ToString()), GameConfig.Waves_Worksheet_ID));
                _Waves[currentWave].AddSpawn(spawn);
                i++;
            }
        }
    }
    public List<DayTemplate> Days {
        get { return _Days; }
    }
}
