/*
 * Keeps a level's HUD: clock, score and kills left. Awake publishes Instance and subscribes to
 * spawn, enemy-death and drop events. On the first spawn start, the kills target is loaded from
 * day or daily-challenge config. While a bee exists and the game is not over, Update advances the
 * clock and adds one point per second until spawning ends. Enemy deaths lower kills left, add
 * points and show a pooled coin. Outside daily challenges, deaths and drops also update player
 * stats.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreController : MonoBehaviour
{
    private static ScoreController _instance;

    [SerializeField]
    private Text clockText;
    [SerializeField]
    private Text scoreText;
    [SerializeField]
    private Text killsText;
	[SerializeField]
	private GameObject coinPrefab;
    [SerializeField]
    private AudioSource _audioSource;

    private float clockTimer;
    private float time;
    private bool isStopTime;
    /// <summary>
    /// This can go negative if more enemies die than the target.
    /// </summary>
    private int killsLeft;

	public int beesScore;

    public int score { get; private set; }
    public int kills { get; private set; }

    public static ScoreController Instance
    {
        get { return _instance; }
    }

    public float Timer
    {
        get { return clockTimer; }
    }

    void Awake()
    {
		_instance = this;
		// This overwrites any prefab assigned in the inspector.
		coinPrefab = Resources.Load("CoinEarn") as GameObject;
        Subscribe();
    }

    void OnDisable()
    {
        UnSubscribe();
    }

    void Start()
    {
    }

    void Update()
    {
        if (BeeController.Instance && !GameOverController.isGameOver)
        {
            UpdateClock();
        }
    }

    public void SetKillsForTutor(int kills)
    {
        killsLeft = kills;
        killsText.text = killsLeft.ToString();
    }

    public void SetTimeForTutor(int time)
    {
        // The clock text is not refreshed until the next UpdateClock.
        clockTimer = time;
    }

    public void SetPointsForTutor(int score)
    {
        this.score = score;
        scoreText.text = this.score.ToString();
    }

    public void UpdateClock()
    {
        time += Time.deltaTime;
        // Resetting to 0 drops any overshoot past one second. Once StopTime sets isStopTime, no
        // more points are added.
        if (!isStopTime && time >= 1f)
        {
            time = 0;
            UpdateScore(1);
        }
        clockTimer += Time.deltaTime;
        // For example, clockTimer 125.7 gives minute 2 and second 125 - 120 = 5, shown as "02:05".
        int minute = (int)(clockTimer / 60);
        int second = (int)clockTimer - 60 * minute;
        clockText.text = minute.ToString("00") + ":" + second.ToString("00");
    }

    public void UpdateScore(int score)
    {
        // Without a score text, the score itself is left unchanged, not just the display.
        if (!scoreText)
        {
            return;
        }
        this.score += score;
        scoreText.text = this.score.ToString();
    }

    public void UpdateKills(int kills)
    {
        if (!killsText)
        {
            return;
        }
        this.kills += kills;
        killsLeft -= kills;
        killsText.text = killsLeft.ToString();
        Debug.Log("Kills left " + killsLeft);
    }

    public void ShowCoinEarn(int scoreValue)
    {
		GameObject coin;
		// No coin is shown when the pool returns no free object. BeeController.Instance must
		// exist.
		if (EZObjectPools.EZObjectPool.SharedPools["CoinEarn"].TryGetNextUIObject(BeeController.Instance.transform.position, Quaternion.identity, out coin))
		{
			coin.GetComponent<CoinEarn>().SetCoin(scoreValue, BeeController.Instance.transform);
		}
    }

    public void ResetTime()
    {
        clockTimer = 0;
        int minute = (int)(clockTimer / 60);
        int second = (int)clockTimer - 60 * minute;
        clockText.text = minute.ToString("00") + ":" + second.ToString("00");
    }

    private void Subscribe()
    {
        SpawnsManager.OnSpawnStarted += SetInGameUI;
        SpawnsManager.OnSpawningOver += StopTime;
        EnemyController.OnEnemyDied += OnEnemyDiedHandler;
        Drop.OnDropPickedUp += OnDropPickedUpHandler;
    }

    private void UnSubscribe()
    {
        SpawnsManager.OnSpawnStarted -= SetInGameUI;
        SpawnsManager.OnSpawningOver -= StopTime;
        EnemyController.OnEnemyDied -= OnEnemyDiedHandler;
        Drop.OnDropPickedUp -= OnDropPickedUpHandler;
    }

    private void SetInGameUI()
    {
        killsLeft = GetEnemiesCountToComplete();

        if (killsText)
        {
            killsText.text = killsLeft.ToString();
        }
        UpdateScore(0);
        // It unsubscribes itself, so only the first spawn start sets the target.
        SpawnsManager.OnSpawnStarted -= SetInGameUI;
    }

    private void StopTime()
    {
        if (!isStopTime)
        {
            isStopTime = true;
        }
        SpawnsManager.OnSpawningOver -= StopTime;
    }

    private int GetEnemiesCountToComplete()
    {
        if (PlayerData.Instance.DailyChallengeState != 0)
        {
            // A nonzero state selects a daily challenge at index state - 1: state 2 reads
            // challenge 1. Otherwise level 1 reads day 0.
            return DaysConfig.Instance.GetEnemiesCountInDailyChallenge(PlayerData.Instance.DailyChallengeState - 1);
        }
        return DaysConfig.Instance.GetEnemiesCountInDay(LevelLoader.Instance.levelID - 1);
    }

    private void OnEnemyDiedHandler(EnemyTemplate template)
    {
        // The kill is counted even when template is null. Only the points are skipped then.
        UpdateKills(1);
        if (template != null)
        {
            UpdateScore(template.points);
            ShowCoinEarn(template.points);
            if (PlayerData.Instance.DailyChallengeState == 0)
            {
                PlayerData.Instance.Player.UpdateStats((uint)template.points, 0, 1, 0);
            }
        }
    }

    private void OnDropPickedUpHandler()
    {
        if (PlayerData.Instance.DailyChallengeState == 0)
        {
			// Drops add 50 to player stats but do not change the HUD score.
			PlayerData.Instance.Player.UpdateStats(50, 0, 0, 0);
        }
    }
}
