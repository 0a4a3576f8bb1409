/*
 * Runs enemy spawning for a level from wave data. When isSpawning is set, StartSpawn runs once the
 * scene has loaded and picks the waves for either the daily challenge or the current day. Each
 * frame Update advances a per-wave timer, and SpawningFromPool spawns every entry whose start time
 * has passed. It moves to the next wave when the wave's time is up or its entries are used up.
 * Once the waves are exhausted it raises OnSpawningOver, and then OnLevelCleared when no pooled
 * enemy is active. Enemies come from shared EZObjectPool pools named "Enemy" plus a prefab number,
 * and are placed preferably at spawn points at least currentRange from the bee.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EZObjectPools;

public class SpawnsManager : MonoBehaviour
{
	#region Events
	public static event System.Action OnSpawnStarted = delegate {};
	public static event System.Action OnSpawningOver = delegate {};
	public static event System.Action OnEnemySpawned = delegate {};
	public static event System.Action OnLevelCleared = delegate {};
	#endregion

	public static SpawnsManager Instance;

	/// <summary>
	/// The minimum distance from the bee for a spawn point to be preferred, and also how far ahead
	/// of a moving bee GetSpawnPosition aims.
	/// </summary>
	private float currentRange = 15.0f;
	[SerializeField]
	private List<Transform> spawns;
	/// <summary>
	/// Set in the inspector; while false, StartSpawn and SpawningFromPool do nothing. It is cleared
	/// when the level is cleared or the component is disabled.
	/// </summary>
	[SerializeField]
	private bool isSpawning;
	private bool isStarted = false;
	private bool isReloadSpawns = false;
	/// <summary>
	/// Set by SpawnEnemy once a pool has been found. The end-of-waves checks wait for it, so having
	/// zero active enemies before the first spawn does not count as cleared.
	/// </summary>
	private bool isSpawnStarted = false;
	private bool isSpawningOver = false;
	private bool isGameOver = false;
	private Vector3 playerPosition;
	private uint currentSpawnCount;
	private int currentSpawnID;
	private List<WaveTemplate> wavesInDay;
	private List<int> wavesIDsInDay;
	private List<SpawnTemplate> spawnsInWave;
	private int currentWaveNumber;
	private float time;
	/// <summary>
	/// Added to enemy ids at spawn time. ReloadSpawns raises it by 30, the same stride SpawnEnemy
	/// uses to map an id to a prefab, so id and id+30 draw from the same pool.
	/// </summary>
	private int enemyLevelOffset;
	private int spawnCountMultiplier = 1;
	/// <summary>
	/// Multiplies every entry's count; it starts at 1 and ReloadSpawns increments it.
	/// </summary>
	private int enemyLevelCount = 1;
	private string path = "Enemies/Enemy";
	public float spawnOverTime {get; private set;}
	public float levelClearedTime {get; private set;}
	private List<GameObject> enemiesList = new List<GameObject>();

	void Awake ()
	{
		Instance = this;
		enemyLevelOffset = 0;
		GameOverController.OnGameOver += OnGameOverHandler;
	}

	void OnDisable()
	{
		// This also cancels SpawnEnemy coroutines that are still waiting for the end of the frame.
		StopAllCoroutines();
		isSpawning = false;
		LevelLoader.OnSceneLoaded -= StartSpawn;
		GameOverController.OnGameOver -= OnGameOverHandler;
	}

	void Start()
	{
		if(isSpawning)
		{
			// Spawning waits for LevelLoader's scene-loaded event, and StartSpawn removes itself
			// from that event when it runs.
			LevelLoader.OnSceneLoaded += StartSpawn;
		}

		if(spawns.Count == 0 && isSpawning)
		{
			Debug.LogError("Warning! There is no spawnPoints! Add spawn points to SpawnsManager (Level/Managers/SpawnsManager).");
		}
	}

	void Update()
	{
		if(isStarted)
		{
			time += Time.deltaTime;
			SpawningFromPool ();
		}
	}

	public void StartSpawn()
	{
		if(isSpawning)
		{
			LevelLoader.OnSceneLoaded -= StartSpawn;
			// A nonzero DailyChallengeState selects challenge number state-1; otherwise day
			// levelID-1 is used. Both numbers are therefore 1-based.
			if(PlayerData.Instance.DailyChallengeState != 0)
			{
				wavesInDay = DaysConfig.Instance.GetWavesInDailyChallenge(PlayerData.Instance.DailyChallengeState - 1);
				wavesIDsInDay = DaysConfig.Instance.GetWavesIDsInDailyChallenge(PlayerData.Instance.DailyChallengeState - 1);
			}
			else
			{
				wavesInDay = DaysConfig.Instance.GetWavesInDay(LevelLoader.Instance.levelID - 1);
				wavesIDsInDay = DaysConfig.Instance.GetWavesIDsInDay(LevelLoader.Instance.levelID - 1);
			}

			playerPosition = BeeController.Instance.transform.position;
			currentWaveNumber = 0;
			time = 0;
			// Wave 0 is read without a check, so every day or challenge needs at least one wave.
			spawnsInWave = DaysConfig.Instance.GetSpawnsInWave(wavesIDsInDay[currentWaveNumber]);
			isStarted = true;
			OnSpawnStarted();
			Debug.Log("Current wave number: " + currentWaveNumber);
		}
	}

	public void SpawnEnemyFromPool(EnemyTemplate template, Vector3 position)
	{
		StartCoroutine(SpawnEnemy(template, position));
	}

	public int GetEnemiesCountOnLevel()
	{
		int count = 0;
		string path = "Enemy";
		// Counts only pools Enemy0 to Enemy29, which are the prefab numbers SpawnEnemy derives as
		// id mod 30.
		for (int i = 0; i < 30; i++) 
		{
			if(EZObjectPool.SharedPools.ContainsKey(path + i.ToString()))
					count += EZObjectPool.SharedPools[path + i.ToString()].ActiveObjectCount();
		}
		return count;
	}

	public int GetEnemyOnLevel(int enemyID)
	{
		string path = "Enemy";
		// Unlike GetEnemiesCountOnLevel, this uses the id as the pool suffix exactly as given,
		// with no mod-30 mapping and no existence check.
		return EZObjectPool.SharedPools[path + enemyID.ToString()].ActiveObjectCount();
	}

	void SpawningFromPool()
	{
		if(isSpawning)
		{
			float spawnTime = 0;
			// Here levelID 0 selects the daily challenge timing, whereas StartSpawn tests
			// DailyChallengeState.
			if(LevelLoader.Instance.levelID == 0)
				spawnTime = DaysConfig.Instance.GetTimeOfWaveInDaily(PlayerData.Instance.DailyChallengeState - 1, currentWaveNumber);
			else
				spawnTime = DaysConfig.Instance.GetTimeOfWaveInDay(LevelLoader.Instance.levelID - 1, currentWaveNumber);
			// The wave ends once its timer passes the wave length or every entry has been spawned,
			// and the timer then restarts at 0. Once isSpawningOver is set, waves no longer
			// advance.
			if(!isSpawningOver)
				if(time > spawnTime || spawnsInWave.Count == 0)
				{
					currentWaveNumber++;
					// Cancels SpawnEnemy coroutines from the old wave that have not yet reached
					// the end of the frame.
					StopAllCoroutines();
					Debug.Log("Current wave number: " + currentWaveNumber);
					// After the last wave the previous list is kept, and the end-of-waves branch
					// below takes over.
					if(currentWaveNumber < wavesIDsInDay.Count)
						spawnsInWave = DaysConfig.Instance.GetSpawnsInWave(wavesIDsInDay[currentWaveNumber]);

					time = 0;
				}
			
			for(int i = 0; i < spawnsInWave.Count; i++)
			{
				// Each entry fires once, when the wave timer reaches its start time: it spawns
				// count × enemyLevelCount enemies in that frame and is removed. The i-- keeps the
				// loop from skipping the entry that shifts into slot i.
				if(time >= spawnsInWave[i].timeRange.startTime)
				{
					// The offset is written back into the entry only if the shifted id stays below
					// EnemiesCount. For example, id 5 with offset 30 and 40 enemies becomes 35;
					// with 30 enemies it stays 5.
					if(spawnsInWave[i].enemyID + enemyLevelOffset < EnemiesConfig.Instance.EnemiesCount)
						spawnsInWave[i].enemyID += enemyLevelOffset;
					EnemyTemplate enemyTemplate = EnemiesConfig.Instance.GetEnemyTemplate(spawnsInWave[i].enemyID);
					if(enemyTemplate == null)
					{
						Debug.LogError("Enemy template ID= " + spawnsInWave[i].enemyID + " is null!");
						spawnsInWave.RemoveAt(i);
						i--;
						// For a missing template, the entry is dropped and the rest of this frame
						// is skipped, including the end checks and the playerPosition update.
						return;
					}
					for(int k = 0; k < spawnsInWave[i].count * enemyLevelCount; k++)
					{
						Vector3 position = GetSpawnPosition();
						StartCoroutine(SpawnEnemy(enemyTemplate, position));
					}
					spawnsInWave.RemoveAt(i);
					i--;
				}
			}
			if(isSpawnStarted)
				if(currentWaveNumber >= wavesIDsInDay.Count)
				{
					if(isReloadSpawns)
						ReloadSpawns();
					else
					{
						// isSpawningOver makes this fire once and also stops waves advancing
						// above.
						if(OnSpawningOver != null && !isSpawningOver)
						{
							isSpawningOver = true;
							spawnOverTime = Time.timeSinceLevelLoad;
							OnSpawningOver();
						}
						// The level counts as cleared only when no object in pools Enemy0–Enemy29
						// is active. isGameOver makes this fire once, and clearing isSpawning
						// stops all further work here.
						if(GetEnemiesCountOnLevel () <= 0 && OnLevelCleared != null && !isGameOver)
						{
							isGameOver = true;
							isSpawning = false;
							levelClearedTime = Time.timeSinceLevelLoad;
							OnLevelCleared();
						}
					}
				}
			playerPosition = BeeController.Instance.transform.position;
		}

	}

	void OnGameOverHandler()
	{
		StopAllCoroutines();
	}

	Vector3 GetSpawnPosition ()
	{
		// Prefers spawn points at least currentRange from the bee and falls back to every point
		// when none qualifies.
		List<Vector3> positions = GetSpawnPositionsOutOfCamera();
		if(positions.Count == 0)
			positions = spawns.ConvertAll(spawn => spawn.position);

		// A bee moving faster than 0.9 gets the point nearest to a spot currentRange ahead along
		// its heading. A slower bee gets a random point, since Random.Range's int upper bound is
		// exclusive.
		if(BeeController.Instance.velocity.magnitude > 0.9f)
		{
			Vector3 newPosition = BeeController.Instance.transform.position + BeeController.Instance.velocity.normalized * currentRange;
			newPosition = GetNearestSpawnPosition(newPosition, positions);
			return newPosition;
		}
		return positions[Random.Range(0, positions.Count)];
	}

	void ReloadSpawns()
	{
		// Replays the waves from the first one with ids shifted by 30 and counts multiplied by one
		// more; after one reload, an entry with count 2 spawns 4 enemies.
		currentWaveNumber = 0;
		enemyLevelOffset += 30;
		enemyLevelCount++;
	}

	Vector3 GetNearestSpawnPosition (Vector3 playerPosition, List<Vector3> spawns)
	{ 
		// Points farther than 100 from the target are never picked, and if none is closer than
		// that, index 0 is returned.
		float range = 100;
		int currentSpawnNumber = 0;
		for(int i = 0; i < spawns.Count; i++) 
		{ 
			if ((playerPosition - spawns [i]).magnitude < range) 
			{
				range = (playerPosition - spawns [i]).magnitude;
				currentSpawnNumber = i;
			}
        } 
		return spawns[currentSpawnNumber];
	}

	List<Vector3> GetSpawnPositionsOutOfCamera()
	{
		List<Vector3> spawnPositions = new List<Vector3>();
		for(int spawn = 0; spawn < spawns.Count; spawn++)
		{
			if((spawns[spawn].position - BeeController.Instance.transform.position).magnitude >= currentRange)
				spawnPositions.Add(spawns[spawn].position);
		}
		return spawnPositions;
	}

	/// <summary>
	/// Limits an id's position within its step-sized block to presentPrefabs-1. For example, id 37
	/// with step 30 and 5 prefabs: 37/30 = 1, position 7 &gt; 4, 7-4 = 3, and 37-3 = 34.
	/// </summary>
	int AddEnemyIDLevel(int currentID, int step, int presentPrefabs)
	{
		int numberOfLevel = currentID/step;
		int numberOfEnemy = currentID-numberOfLevel*step;
		
		if (numberOfEnemy>presentPrefabs-1)
		{
			numberOfEnemy-=presentPrefabs-1;
			numberOfEnemy=currentID-numberOfEnemy;
			return numberOfEnemy;
			
		}
		else return currentID;

	}

	IEnumerator SpawnEnemy(EnemyTemplate template, Vector3 position)
	{
		// Waiting for the end of the frame delays the pool fetch, so a StopAllCoroutines call
		// before then cancels this spawn.
		yield return new WaitForEndOfFrame();

		// This is id mod 30 for non-negative ids; for example, id 47 gives 47-30 = 17, which means
		// pool "Enemy17".
		int prefab_number = template.id - ((template.id / 30) * 30);		
		GameObject go = null;
		if(EZObjectPool.SharedPools.ContainsKey("Enemy" + prefab_number.ToString()))
		{
			EZObjectPool.SharedPools["Enemy" + prefab_number.ToString()].TryGetNextObject(position, Quaternion.identity, out go);

			if(isSpawning && !isSpawnStarted)
			{
				isSpawnStarted = true;
			}
		}

		if(go != null)
		{
			EnemyController controller = go.GetComponent<EnemyController>();

			if(controller)
			{
				controller.SetParameters(template);
				
				// Range(0,101) yields 0 to 100, so 50 of the 101 values pass. Prefab numbers 20 to
				// 29 never get a previous destination.
				if(Random.Range(0, 101) < 50)
				{
					if(prefab_number < 20 || prefab_number >= 30)
						controller.SetPrevDestionation(spawns[Random.Range(0, spawns.Count)].position);
				}
			}	

			if(OnEnemySpawned != null)
				OnEnemySpawned();
		}
		// go is added even when no object was obtained, so the list can hold nulls.
		enemiesList.Add(go);
	}
}
