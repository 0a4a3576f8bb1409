/*
 * Reacts to the player's death or a cleared level by waiting, freezing time and showing either a
 * completion screen or a death screen. Awake wires BeeController.OnPlayerDied and
 * SpawnsManager.OnLevelCleared to ShowGameOverScreen, which starts the GameOver coroutine. That
 * coroutine decides win or loss from kills against the required count and calls the matching
 * screen method. The completion path fills the result texts, computes a bee rating, submits
 * leaderboard scores, saves progress and queues popups. Update then animates the score count-up in
 * unscaled time and, when it ends, reveals the bee icons one by one. The static isGameOver flag
 * lets only one screen show until the component is disabled.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using EZObjectPools;
using UnionAssets.FLE;



public class GameOverController : MonoBehaviour {

    private static GameOverController _instance;

    /// <summary>
    /// Set by either screen method and cleared in OnDisable; both screen methods do nothing while
    /// it is true, so a second trigger in the same level is ignored.
    /// </summary>
    public static bool isGameOver = false;

    /// <summary>
    /// Starts with an empty delegate so it can be raised without a null check even when nothing has
    /// subscribed.
    /// </summary>
    public static event Action OnGameOver = delegate {};

    /// <summary>
    /// Raised with true after the completion screen and false after the death screen.
    /// </summary>
    public static event Action<bool> OnLevelFinished = delegate {};

    public static event Action OnGameRestored = delegate {};

    /// <summary>
    /// One animator per bee icon; Update reveals them in array order, one every showBeeDelay
    /// seconds.
    /// </summary>
    [SerializeField]
    private Animator[] beesAnim = new Animator[0];

    [SerializeField]
    private Animator completionScreenAnimatorController;
    private bool isCompletionScreen;

    [SerializeField]
    private Text clockTextResult;
    [SerializeField]
    private Text scoreTextResults;
    [SerializeField]
    private Text killsTextResults; 
    [SerializeField]
    private Text beesScoreResult;

    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip scoreAudioClip;
    

    [SerializeField]
    private Animator deathScreenAnimatorController;
    private bool isDeathScreen;

    [SerializeField]
    private Text dayText;



    /// <summary>
    /// Index of the next bee icon to reveal.
    /// </summary>
    private int counter = 0;
    private bool isShowBees = false;
    private float beeTime = 0;

    /// <summary>
    /// Number of steps the score count-up is split into.
    /// </summary>
    private int iterations = 50;
    private float score_step = 0;

    private float score_output = 0f;
    private float time_score_delay = 0f;
    private float timeScoreShow = 1.5f;
    private float score_time = 0.0f;

    private bool isShowScore = false;

    private ScoreController _scoreController;


    private float showBeeDelay = 0.3f;

    /// <summary>
    /// Ascending kill percentages; a daily challenge earns one bee for each leading threshold
    /// reached.
    /// </summary>
    private float[] timeScores = new float[] {60f, 45f, 30f, 20f, 10f};
    private int[] killsScores = new int[] {1, 5, 10, 20, 30, 40, 50, 70, 90, 100};
    /// <summary>
    /// Descending damage limits; a normal level earns one bee for each leading limit the damage
    /// taken stays within.
    /// </summary>
    private int[] damageTakenScores = new int[] {200, 150, 100, 50, 0};
    
    void Awake () {
        // Keeps this object alive across scene loads.
        DontDestroyOnLoad(gameObject);
        _instance = this;
        Subscribe();

        // In normal play outside tutorial scenes, the current level is recorded as the next level
        // on entry.
        if (PlayerData.Instance.DailyChallengeState == 0) {
            if (!Application.loadedLevelName.Contains("Tutorial")) {
                PlayerData.Instance.NextLevel = LevelLoader.Instance.levelID;
            }
        }


    }

    void OnDisable() {
        // Detaches from the static events so they no longer call into a disabled instance, and
        // clears the flag so the next level's screens can show.
        UnSubscribe();
        isGameOver = false;
    }

    // Use this for initialization
    void Start () {
        // Hides every bee icon before any result is shown.
        ResetCompletionScreen();
        _scoreController = ScoreController.Instance;
    }


    // Update is called once per frame
    void Update () {
        // Runs in unscaled time because the results appear while timeScale is 0. Icons with an
        // index below beesScore play "Bright" and the rest play "Normal"; with beesScore 7 and ten
        // icons, icons 0 to 6 are bright and 7 to 9 normal.
        if (isShowBees) {
            if (counter < beesAnim.Length && beeTime >= showBeeDelay) {
                if (counter < _scoreController.beesScore) {
                    ShowBee(counter, "Bright");
                } else {
                    ShowBee(counter, "Normal");
                }

                counter += 1;
                beeTime = 0;

                if (counter >= beesAnim.Length) {
                    isShowBees = false;
                }
            }

            beeTime += Time.unscaledDeltaTime;
        }

        // Counts the displayed score up toward the final value, repeating the score clip while it
        // runs.
        if (isShowScore) {
         if (!_audioSource.isPlaying) {
                _audioSource.PlayOneShot(scoreAudioClip);
            }
          
            // Ends once within two steps of the target, then writes the exact score, stops the
            // sound and starts the bee reveal; a step of 20 toward 1000 stops at 960.
            if (Mathf.Abs(score_output - _scoreController.score) <= 2f * score_step) {
                scoreTextResults.text = _scoreController.score.ToString();
                _audioSource.Stop();
                isShowScore = false;
                isShowBees = true;
            }
            else if (score_time > time_score_delay) {                
                score_output += score_step;
                scoreTextResults.text = ((int)score_output).ToString();
                score_time = 0;
            }
            score_time += Time.unscaledDeltaTime;


        }
    }

    /// <summary>
    /// Death and level clear share one handler; GameOver decides the outcome.
    /// </summary>
    void Subscribe() {
        BeeController.OnPlayerDied += ShowGameOverScreen;
        SpawnsManager.OnLevelCleared += ShowGameOverScreen;
        ShopButtonController.OnPurchaseFlowFinished += OnPurchaseFlowFinishedHandler;
    }
    void UnSubscribe() {
      BeeController.OnPlayerDied -= ShowGameOverScreen;
      SpawnsManager.OnLevelCleared -= ShowGameOverScreen;
      ShopButtonController.OnPurchaseFlowFinished -= OnPurchaseFlowFinishedHandler;
    }

    void ShowGameOverScreen() {
        float delay = 0;
        // In normal play with the player alive and drops still on the level, the screen waits a
        // random 5 to 10 seconds; otherwise it follows at once.
        if (DropManager.Instance.GetDropsCountOnLevel() > 0 && PlayerData.Instance.DailyChallengeState == 0 && !BeeController.Instance.isDead) {
            delay = UnityEngine.Random.Range(5f, 10f);
        }
        StartCoroutine(GameOver(delay, _scoreController.kills));
    }

    void ShowDeathScreen(float timer, int score, int kills) {
        // Only in scenes whose name contains "Level", and only once per level.
        if (Application.loadedLevelName.Contains("Level") && !isDeathScreen && !isGameOver) {
            
            isDeathScreen = true;

            deathScreenAnimatorController.SetBool("isShow", true);


            isGameOver = true;
            OnGameOver();
        }
    }

    void ShowCompletionScreen(float timer, int score, int kills) {
        // Same scene and once-only guard as the death screen.
        if (Application.loadedLevelName.Contains("Level") && !isCompletionScreen && !isGameOver) {
            
            isCompletionScreen = true;

            completionScreenAnimatorController.SetBool("isShow", true);

              
          
              

            isGameOver = true;
            OnGameOver();          

            // 125.7 seconds gives min 2 and sec 5, shown as "02:05".
            int min = (int)(timer / 60);
            int sec = (int)timer - min * 60;
            clockTextResult.text = min.ToString("00") + ":" + sec.ToString("00");

            score_step = ((float)score) / ((float)iterations);

            // Small scores would give a fractional step; a score of 30 gives 0.6, raised to 1, so
            // the count rises by one per tick.
            if (score_step < 1) {
                score_step = 1;
            }
            score_output = 0.0f;
            time_score_delay = timeScoreShow / iterations;
            score_time = 0.0f;
            isShowScore = true;
            
            Debug.Log("Score: " + score);
            killsTextResults.text = kills.ToString();
            

            if (PlayerData.Instance.DailyChallengeState == 0) {
                dayText.text = LevelLoader.Instance.levelID.ToString();
            } else {
                dayText.text = "DC";
            }  

            int totalBees = 0;
            if (PlayerData.Instance.DailyChallengeState != 0) {
              int killsToComplete = DaysConfig.Instance.GetEnemiesCountInDailyChallenge(PlayerData.Instance.DailyChallengeState - 1);
              // Percentage of the challenge's required kills; 30 of 40 gives 75, which reaches
              // eight thresholds (1 through 70), so 8 bees.
              int killsPercent = (int) (((float) kills / (float) killsToComplete) * 100f);
              totalBees = GetBeesByKills(killsPercent);
            } else {
              
              // The damage rating is 0 to 5, so a finished normal level scores 5 to 10 bees.
              totalBees = GetBeesByDamageTaken(BeeController.Instance.TotalTakenDamage) + 5; // plus five for finish a level
 
            }

            beesScoreResult.text = totalBees.ToString();
            // Update reads this to decide how many icons to brighten.
            _scoreController.beesScore = totalBees;

            Debug.Log("Total bees " + totalBees);

            
            if (PlayerData.Instance.DailyChallengeState != 0) {
                LeaderboardsController.Instance.SubmitDailyChallengeScore(score, 
                                                                          totalBees, 
                                                                          kills, 
                                                                          (int)(timer*1000));
            Debug.Log("LeaderboardsController.Instance.SubmitDailyChallengeScore");
            } else {

              // Only bees above the stored record for this level are submitted and added to player
              // stats: a record of 6 and a new 8 gives 2, a new 5 gives 0. The record is read
              // before SaveProgress is called below.
              int beesDifference = totalBees;
              if (PlayerData.Instance.LevelStats.ContainsKey(LevelLoader.Instance.levelID)) {
                beesDifference = Mathf.Clamp(beesDifference - PlayerData.Instance.LevelStats[LevelLoader.Instance.levelID].Bees, 0, 10);
              }
                LeaderboardsController.Instance.SubmitAllTimeScore(score, 
                                                                   beesDifference, 
                                                                   kills, 
                                                                   (int)(timer*1000));
                PlayerData.Instance.Player.UpdateStats(0, beesDifference, 0, 0);
             Debug.Log("LeaderboardsController.Instance.SubmitAllTimeScore");
            }

            if (PlayerData.Instance.DailyChallengeState == 0) {
            LevelStatsTemplate levelStats;
            PlayerData.Instance.LevelStats.TryGetValue(LevelLoader.Instance.levelID, out levelStats);
            PlayerData.Instance.SaveProgress(LevelLoader.Instance.levelID, score, totalBees, kills, (int)timer);

              // Clearing level 42 unlocks character 2 if the player lacks it.
              if (LevelLoader.Instance.levelID == 42 && !PlayerData.Instance.Player.CharactersTemplates.ContainsKey(2)) {
               PlayerData.Instance.Player.UnlockCharacter(2);
             }

            
            }
            
            // Always true in normal play, where the minimum is 5; in a daily challenge it needs at
            // least 30% of the required kills.
            if (totalBees >= 5) { 
 
               // Levels divisible by five (5, 10, 15) set the survive popup, unless a PlayerPrefs
               // key marks it as already shown.
               int lvl = LevelLoader.Instance.levelID / 5;
               bool showPopup = LevelLoader.Instance.levelID - lvl * 5 == 0;
               if (showPopup) {
                  bool isShowPopupBeforeOfLevel = PlayerPrefs.HasKey("Level" + LevelLoader.Instance.levelID.ToString() + "PopUp");
                  if (!isShowPopupBeforeOfLevel) {
                      PlayerData.Instance.SurvivePopUpState = LevelLoader.Instance.levelID;
                  }
              }
              
              string journalKey = "day" + LevelLoader.Instance.levelID + "_journal";
              string journalText = LocalizationConfig.Instance.GetWordByCurrentLocalization(journalKey);

              bool isShowJournalBeforeOfLevel = PlayerPrefs.HasKey("Level" + LevelLoader.Instance.levelID.ToString() + "Journal");
              // A localized text of a single space means the level has no journal entry.
              if (journalText != " " && !isShowJournalBeforeOfLevel && PlayerData.Instance.DailyChallengeState == 0) {
                  PlayerData.Instance.SurviveJournal = journalKey; 
              } 
              

             // Rate-us is queued on level 1 and every tenth level; share and invite are queued on
             // every qualifying finish.
             if (
                 LevelLoader.Instance.levelID == 1 ||
                 (LevelLoader.Instance.levelID) % 10 == 0
                     ) {
                 PopUpsController.Instance.AddPopupShow("LevelMap", PopUpType.RateUs);
             }

              PopUpsController.Instance.AddPopupShow("LevelMap", PopUpType.Share);
              PopUpsController.Instance.AddPopupShow("LevelMap", PopUpType.InviteFriends);

              if (PlayerData.Instance.DailyChallengeState == 0) {
                PlayerData.Instance.NextLevel = LevelLoader.Instance.levelID + 1;
              }
                            
            }
        }
    }

    void ResetCompletionScreen() {
        // Null slots are skipped.
        for (int i = 0; i < beesAnim.Length; i++) {
            if (beesAnim[i] != null) {
                beesAnim[i].gameObject.SetActive(false);
                beesAnim[i].SetTrigger("Reset");
            }
        }
    }

    void ShowBee(int id, string trigger) {
        beesAnim[id].gameObject.SetActive(true);
        beesAnim[id].SetTrigger(trigger);
    }

    /// <summary>
    /// Stops at the first threshold missed, so the result is 0 to 10; 25% reaches 1, 5, 10 and 20,
    /// giving 4.
    /// </summary>
    int GetBeesByKills(int killsPercent) {
        int res = 0;

        for (int i = 0; i < killsScores.Length; i++) {
            if (killsPercent >= killsScores[i]) {
                res += 1;
            } else {
                break;
            }
        }

        return res;
    }

    /// <summary>
    /// 120 damage stays within 200 and 150 but not 100, giving 2; zero damage gives 5 and over 200
    /// gives 0.
    /// </summary>
    int GetBeesByDamageTaken(int damage) {
        int res = 0;

        for (int i = 0; i < damageTakenScores.Length; i++) {
            if (damage <= damageTakenScores[i]) {
                res += 1;
            } else {
                break;
            }
        }
        
        return res;
    }

    void ClearPools() {
      // Clears every shared pool that holds objects.
      foreach (EZObjectPool pool in EZObjectPool.SharedPools.Values) {
          if (pool.ObjectList != null && pool.ObjectList.Count > 0) {
              pool.ClearPool();
          }
      }
    }

    void OnPurchaseFlowFinishedHandler(InAppPurchaseType type, int parameter) {
    }

    IEnumerator GameOver(float delay, int kills) { 
          
        int levelID = LevelLoader.Instance.levelID;  
        Debug.Log("[LevelLoader.Instance.levelID] " + levelID);


        // Days are indexed from zero, so level N uses day N - 1.
        int kills_to_complete;
        if (PlayerData.Instance.DailyChallengeState != 0) {
            kills_to_complete = DaysConfig.Instance.GetEnemiesCountInDailyChallenge(PlayerData.Instance.DailyChallengeState - 1);
        } else {
            kills_to_complete = DaysConfig.Instance.GetEnemiesCountInDay(LevelLoader.Instance.levelID - 1);
        }  

        // Waits in scaled time, so the delay elapses before time is frozen.
        yield return new WaitForSeconds(delay);     

        if (!LevelLoader.Instance.IsLevelLoading) {                   
            Time.timeScale = 0f;
        }
        
        float timer;
        // Daily challenges use the running timer, normal levels the clear time.
        if (PlayerData.Instance.DailyChallengeState != 0) {
          timer = ScoreController.Instance.Timer;
        } else {
          timer = SpawnsManager.Instance.levelClearedTime;
        }

        // A daily challenge always ends on the completion screen. The win test uses the kill count
        // taken when the coroutine started, while the screens receive the current ScoreController
        // values.
        if (kills_to_complete - kills <= 0 || PlayerData.Instance.DailyChallengeState != 0) {
              ShowCompletionScreen(timer, _scoreController.score, _scoreController.kills);
              AudioManager.Instance.PlayWinClip();
              OnLevelFinished(true);
        } else {
              ShowDeathScreen(timer, _scoreController.score, _scoreController.kills);
              AudioManager.Instance.PlayLoseClip();
              OnLevelFinished(false);
        }
    }
}
