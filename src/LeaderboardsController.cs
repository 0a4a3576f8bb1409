/*
 * Drives the leaderboard screen by keeping three filter choices (people, time span, stat type) and
 * mapping their combination to one of eight leaderboard IDs. It then asks the game service for
 * that board's top scores and shows them through a LeaderboardsUI that is loaded on first use.
 * Each board is remembered per collection type once requested, so switching back to it reads the
 * service's stored list instead of requesting again; a load that fails or returns no rows drops
 * the entry so the next switch retries. Service callbacks are attached just before each request,
 * and each handler detaches itself when it runs. Daily stats are sent immediately, while all-time
 * stats are summed in memory and sent with the stored player totals when the application quits.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Reached through LeaderboardsController.Instance, which is how the UI's toggle handlers pass
/// filter changes in.
/// </summary>
public class LeaderboardsController : SA_Singleton<LeaderboardsController>
{
    /// <summary>
    /// Board IDs sent to the game service. PlayerScoreLeaderboardTemplate and LeaderboardsUI look
    /// for the text Daily inside an ID to choose how time values are shown, so the daily IDs must
    /// keep that word.
    /// </summary>
    private const string _Leaderboard_DailyChallenge_Score_ID = "Daily Challenge Score";
    private const string _Leaderboard_DailyChallenge_Bees_ID = "Daily Challenge Bees";
    private const string _Leaderboard_DailyChallenge_Kills_ID = "Daily Challenge Kills";
    private const string _Leaderboard_DailyChallenge_Time_ID = "Daily Challenge Time";
    private const string _Leaderboard_AllTime_Score_ID = "All Time Score";
    private const string _Leaderboard_AllTime_Bees_ID = "All Time Bees";
    private const string _Leaderboard_AllTime_Kills_ID = "All Time Kills";
    private const string _Leaderboard_AllTime_Time_ID = "All Time Time";

    /// <summary>
    /// Number of top rows requested per load. It is also passed to the UI as the rank threshold:
    /// the current player's own row appears only when their rank is above it.
    /// </summary>
    private const int _maxResults = 10;
    private LeaderboardsUI _leaderboardsUI;
    private LeaderboardFilter_OverPeople _overPeopleFilter;
    private LeaderboardFilter_OverTime _overTimeFilter;
    private LeaderboardFilter_OverType _overTypeFilter;
    /// <summary>
    /// Board and collection chosen by the latest UpdateLeaderboard call. The async reply handlers
    /// compare against these, so a late reply for a board the user has already left is not drawn.
    /// </summary>
    private string _currentLeaderBoardID = _Leaderboard_DailyChallenge_Score_ID;
    private UM_CollectionType _collectionType = UM_CollectionType.GLOBAL;
    /// <summary>
    /// For each collection type, holds the IDs whose top scores have already been requested. Both
    /// keys are added in Awake, so indexing by FRIENDS or GLOBAL cannot miss.
    /// </summary>
    private Dictionary<UM_CollectionType, List<string>> _cachedLeaderboards = new Dictionary<UM_CollectionType, List<string>>(); // <collectionType, collectionCachedKeys>
    private bool _isChanged;

    /// <summary>
    /// Session totals gathered by SubmitAllTimeScore, added to PlayerData's stored totals on quit.
    /// </summary>
    private uint _points;
    private int _bees;
    private int _kills;
    private int _time;

    /// <summary>
    /// Static relays of the UI's fade events, so other code can react without holding the UI
    /// instance. The empty delegate lets Invoke run with no subscribers.
    /// </summary>
    public static event Action OnLeaderboardsFadeIn = delegate { };
    public static event Action OnLeaderboardsFadeOut = delegate { };

    private void Awake()
    {
        // Kept across scene loads so the cache and session totals survive.
        DontDestroyOnLoad(gameObject);
        _cachedLeaderboards.Add(UM_CollectionType.FRIENDS, new List<string>());
        _cachedLeaderboards.Add(UM_CollectionType.GLOBAL, new List<string>());
    }

    public void Show()
    {
        // The prefab is loaded from Resources and instantiated only on the first Show; later calls
        // reuse the same instance.
        if (_leaderboardsUI == null)
        {
            var go = Resources.Load("Leaderboards") as GameObject;
            _leaderboardsUI = Instantiate(go).GetComponent<LeaderboardsUI>();

            // Fade handlers are attached once, at creation, so repeated Show calls do not stack
            // them.
            if (_leaderboardsUI)
            {
                _leaderboardsUI.OnLeaderboardsFadeIn += HandleLeaderboardFadeIn;
                _leaderboardsUI.OnLeaderboardsFadeOut += HandleLeaderboardFadeOut;
            }
        }

        // Starts loading for the current filters before fading in. If the service is not
        // connected, the UI's own Show then clears the rows and shows a connect button instead.
        UpdateLeaderboard();
        _leaderboardsUI.Show();
    }

    /// <summary>
    /// Brings the stored filters and the UI toggles in line with the given values without loading
    /// any data. Only groups whose value differs are touched, and the UI must already exist from
    /// Show. Indices follow the toggle order in LeaderboardsUI: Friends 0, All 1; Daily 0, AllTime
    /// 1; Score 0, Bees 1, Kills 2, Time 3.
    /// </summary>
    public void UpdateFilters(LeaderboardFilter_OverPeople overPeople, LeaderboardFilter_OverTime overTime, LeaderboardFilter_OverType overType)
    {
        if (_overPeopleFilter != overPeople)
        {
            // The field is updated before the toggle is switched. Any SetFilterOverPeople call
            // caused by that toggle therefore sees no change and does not reload.
            _overPeopleFilter = overPeople;
            int index = 0;

            switch (overPeople)
            {
                case LeaderboardFilter_OverPeople.Friends:
                    index = 0;
                    break;
                case LeaderboardFilter_OverPeople.All:
                    index = 1;
                    break;
            }

            _leaderboardsUI.SetToggleInOverPeopleGroup(index);
        }

        if (_overTimeFilter != overTime)
        {
            _overTimeFilter = overTime;
            int index = 0;

            switch (overTime)
            {
                case LeaderboardFilter_OverTime.Daily:
                    index = 0;
                    break;
                case LeaderboardFilter_OverTime.AllTime:
                    index = 1;
                    break;
            }

            _leaderboardsUI.SetToggleInOverTimeGroup(index);
        }

        if (_overTypeFilter != overType)
        {
            _overTypeFilter = overType;
            int index = 0;

            switch (overType)
            {
                case LeaderboardFilter_OverType.Score:
                    index = 0;
                    break;
                case LeaderboardFilter_OverType.Bees:
                    index = 1;
                    break;
                case LeaderboardFilter_OverType.Kills:
                    index = 2;
                    break;
                case LeaderboardFilter_OverType.Time:
                    index = 3;
                    break;
            }

            _leaderboardsUI.SetToggleInOverTypeGroup(index);
        }
    }

    /// <summary>
    /// Listeners of OnLeaderboardsFadeOut get one call from here and another relayed from the UI's
    /// own fade-out event through HandleLeaderboardFadeOut.
    /// </summary>
    public void Hide()
    {
        _leaderboardsUI.Hide();

        if (OnLeaderboardsFadeOut != null)
        {
            OnLeaderboardsFadeOut.Invoke();
        }
    }

    public void SubmitScore(string leaderboardID, long score)
    {
        // Each submission adds one subscription, and HandleActionScoreSubmitted removes one each
        // time it runs. This pairs every pending submission with its result callback.
        UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
        UM_GameServiceManager.Instance.SubmitScore(leaderboardID, score);
    }

    /// <summary>
    /// Выполняет определенные действия при успешно пройденном дневном испытании.
    /// </summary>
    /// <param name="score"></param>
    /// <param name="bees"></param>
    /// <param name="kills"></param>
    /// <param name="time"></param>
    public void SubmitDailyChallengeScore(int score, int bees, int kills, int time)
    {
        // Sends the four daily stats, each to its own board. The score goes straight to the
        // service; the other three go through SubmitScore, which attaches the result handler for
        // each.
        UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
        UM_GameServiceManager.Instance.SubmitScore(_Leaderboard_DailyChallenge_Score_ID, score);
        SubmitScore(_Leaderboard_DailyChallenge_Bees_ID, bees);
        SubmitScore(_Leaderboard_DailyChallenge_Kills_ID, kills);
        SubmitScore(_Leaderboard_DailyChallenge_Time_ID, time);
        Debug.Log("Daily Challenge score submited!");
    }

    /// <summary>
    /// Выполняет определенные действия при смерти
    /// </summary>
    /// <param name="score"></param>
    /// <param name="bees"></param>
    /// <param name="kills"></param>
    /// <param name="time"></param>
    public void SubmitAllTimeScore(int score, int bees, int kills, int time)
    {
        // All-time stats are only accumulated here and reach the service in OnApplicationQuit.
        // Example: runs scoring 120 and 80 leave _points at 200.
        _points += (uint)score;
        _bees += bees;
        _kills += kills;
        _time += time;
    }

    public void LoadAllLeaderboardsInfos()
    {
        // On success the handler shows the current player's own row for whichever board is current
        // when the reply arrives.
        UM_GameServiceManager.ActionLeaderboardsInfoLoaded += HandleActionLeaderboardsInfoLoadedAndroid;
        UM_GameServiceManager.Instance.LoadLeaderboardsInfo();
        Debug.Log("LoadLeaderboardInfo Android (All)");
    }

    /// <summary>
    /// Обновляет фильтр "Over People" таблицы лидеров.
    /// </summary>
    /// <param name="filter"></param>
    public void SetFilterOverPeople(LeaderboardFilter_OverPeople filter)
    {
        // A real change stores the filter and reloads; picking the filter that is already active
        // does nothing.
        if (filter != _overPeopleFilter)
        {
            _overPeopleFilter = filter;
            _isChanged = true;
            Debug.Log("Set filet over people");
            UpdateLeaderboard();
        }
    }

    /// <summary>
    /// Обновляет фильтр "Over Time" таблицы лидеров.
    /// </summary>
    /// <param name="filter"></param>
    public void SetFilterOverTime(LeaderboardFilter_OverTime filter)
    {
        if (filter != _overTimeFilter)
        {
            _overTimeFilter = filter;
            _isChanged = true;
            Debug.Log("Set filet over time");
            UpdateLeaderboard();
        }
    }

    /// <summary>
    /// Обновляет фильтр "Over Type" таблицы лидеров.
    /// </summary>
    /// <param name="filter"></param>
    public void SetFilterOverType(LeaderboardFilter_OverType filter) 
    {
        if (filter != _overTypeFilter)
        {
            _overTypeFilter = filter;
            _isChanged = true;
            Debug.Log("Set filet over type");
            UpdateLeaderboard();
        }
    }

    /// <summary>
    /// Обновляем таблицу лидеров согласно установленным фильтрам.
    /// </summary>
    private void UpdateLeaderboard()
    {
        // Works out a collection type and one of eight board IDs from the three filters, stores
        // them as the current target, clears the visible rows and starts the load. If a filter
        // holds a value no case covers, the defaults GLOBAL and the all-time score board are kept.
        // Example: Friends, Daily, Kills gives FRIENDS and Daily Challenge Kills.
        Debug.Log("------------------UPDATE LEADERBOARD------------------");
        _isChanged = false;
        // Определяем настройки загрузки scores.
        string leaderboardID = _Leaderboard_AllTime_Score_ID;
        int maxResults = _maxResults;
        UM_CollectionType collectionType = UM_CollectionType.GLOBAL;

        // Определяем filter OverPeople
        switch (_overPeopleFilter)
        {
            case LeaderboardFilter_OverPeople.All:
                collectionType = UM_CollectionType.GLOBAL;
                break;
            case LeaderboardFilter_OverPeople.Friends:
                collectionType = UM_CollectionType.FRIENDS;
                break;
        }


        // Определяем filter OverTime
        switch (_overTimeFilter)
        {
            case LeaderboardFilter_OverTime.Daily:
                // daily filter
                switch (_overTypeFilter)
                {
                    case LeaderboardFilter_OverType.Score:
                        // daily score
                        leaderboardID = _Leaderboard_DailyChallenge_Score_ID;
                        break;
                    case LeaderboardFilter_OverType.Bees:
                        // daily bees
                        leaderboardID = _Leaderboard_DailyChallenge_Bees_ID;
                        break;
                    case LeaderboardFilter_OverType.Kills:
                        // daily kills
                        leaderboardID = _Leaderboard_DailyChallenge_Kills_ID;
                        break;
                    case LeaderboardFilter_OverType.Time:
                        // daily time
                        leaderboardID = _Leaderboard_DailyChallenge_Time_ID;
                        break;
                }
                break;
            case LeaderboardFilter_OverTime.AllTime:
                // all time filter
                switch (_overTypeFilter)
                {
                    case LeaderboardFilter_OverType.Score:
                        // all time score
                        leaderboardID = _Leaderboard_AllTime_Score_ID;
                        break;
                    case LeaderboardFilter_OverType.Bees:
                        // all time bees
                        leaderboardID = _Leaderboard_AllTime_Bees_ID;
                        break;
                    case LeaderboardFilter_OverType.Kills:
                        // all time kills
                        leaderboardID = _Leaderboard_AllTime_Kills_ID;
                        break;
                    case LeaderboardFilter_OverType.Time:
                        // all time time
                        leaderboardID = _Leaderboard_AllTime_Time_ID;
                        break;
                }
                break;
        }

        // Stored before loading, so the reply handlers can recognise answers for this board.
        _collectionType = collectionType;
        _currentLeaderBoardID = leaderboardID;
       //for debug
       Debug.Log("Update leaderboard. " +  leaderboardID.ToString() + " " + maxResults.ToString() + " " + collectionType.ToString());    
        // Old rows are cleared first, so a board known to be empty shows nothing rather than the
        // previous board's scores.
        _leaderboardsUI.DisableScoresList();
        LoadLeaderboards(leaderboardID, maxResults, collectionType);
        Debug.Log("----------------UPDATE LEADERBOARD END----------------");
    }

    private void UpdateLeaderboardUI(List<UM_Score> scores)
    {
        Debug.Log("Update leaderboard UI - list");
        if (_leaderboardsUI)
        {
            _leaderboardsUI.SetScores(scores, _overTypeFilter);
        }
    }

    private void UpdateLeaderboardUI(UM_Score score, int index)
    {
        Debug.Log("Update leaderboard UI - item");
        if (_leaderboardsUI)
        {
            // The UI shows this row only when the player ranks outside the top _maxResults, using
            // the last row template.
            _leaderboardsUI.SetScore(score, _maxResults, _overTypeFilter);
        }
    }

    /// <summary>
    /// Has three cases by cache state. A board already requested with scores in memory is drawn
    /// from the service's stored list. A board requested earlier but empty is left blank. An
    /// unrequested board is marked and its top scores requested; the list arrives later in
    /// HandleActionScoresListLoaded.
    /// </summary>
    private void LoadLeaderboards(string leaderboardID, int maxResult, UM_CollectionType collectionType)
    {
        Debug.Log("Load leaderboards");
        UM_Leaderboard leaderboard = UM_GameServiceManager.Instance.GetLeaderboard(leaderboardID);

        if (_cachedLeaderboards[collectionType].Contains(leaderboardID) && leaderboard.GetScoresList(UM_TimeSpan.ALL_TIME, collectionType).Count > 0)
        {
            UpdateLeaderboardUI(leaderboard.GetScoresList(UM_TimeSpan.ALL_TIME, collectionType));
        }
        else if (_cachedLeaderboards[collectionType].Contains(leaderboardID))
        {
            Debug.Log("LEADERBOARD " + leaderboardID + " IS EMPTY");
        }
        else
        {
            // Marked before the reply arrives, so switching back to this board while the request
            // is pending takes a cached branch rather than sending a second request.
            _cachedLeaderboards[collectionType].Add(leaderboardID);
            UM_GameServiceManager.ActionScoresListLoaded += HandleActionScoresListLoaded;
            // Every request uses the ALL_TIME span. The daily versus all-time split comes from the
            // separate board IDs, not from the service's time span.
            UM_GameServiceManager.Instance.LoadTopScores(leaderboardID, maxResult, UM_TimeSpan.ALL_TIME, collectionType);

            // Если информация о текущем игроке не была загружена, то мы загружаем ее.
            if (!leaderboard.CurrentPlayerScoreLoaded)
            {
                UM_GameServiceManager.ActionLeaderboardsInfoLoaded += HandleActionLeaderboardsInfoLoadedAndroid;
                UM_GameServiceManager.Instance.LoadLeaderboardsInfo();
                Debug.Log("LoadLeaderboardInfo Android (All)");
            }
            else
            {
                // Reads the stored current board and collection, which UpdateLeaderboard and
                // HandleOnPlayerConnected set to the same values they pass in.
                UM_Score current = UM_GameServiceManager.Instance.GetLeaderboard(_currentLeaderBoardID).GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, _collectionType);
                UpdateLeaderboardUI(current, _maxResults);
            }
            Debug.Log("LEADERBOARD " + leaderboardID + " CACHED");
        }
    }

    private void HandleLeaderboardFadeIn()
    {
        if (OnLeaderboardsFadeIn != null)
        {
            OnLeaderboardsFadeIn.Invoke();
        }

        Debug.Log("FadeIn");
    }

    private void HandleLeaderboardFadeOut()
    {
        if (OnLeaderboardsFadeOut != null)
        {
            OnLeaderboardsFadeOut.Invoke();
        }

        Debug.Log("FadeOut");
    }

    private void HandleActionScoreSubmitted(UM_LeaderboardResult res)
    {
        // Removes one of its own subscriptions, matching the one added for this submission.
        UM_GameServiceManager.ActionScoreSubmitted -= HandleActionScoreSubmitted;
        Debug.Log("HandleActionScoreSubmitted");
        if (res.IsSucceeded)
        {
            // The player's best is read from the GLOBAL collection, whatever filter is active.
            UM_Score current = res.Leaderboard.GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
            Debug.Log("Score submitted, new player high score: " + current.LongScore);
        }
        else
        {
            Debug.Log("Score submission failed: " + res.Error.Code + " / " + res.Error.Description);
        }
    }

    /// <summary>
    /// Draws rows only when the reply is for the board that is currently selected. A reply for a
    /// board the user has left is dropped, but that board stays cached.
    /// </summary>
    private void HandleActionScoresListLoaded(UM_LeaderboardResult res)
    {
        UM_GameServiceManager.ActionScoresListLoaded -= HandleActionScoresListLoaded;
        Debug.Log("HandleActionScoresListLoaded");
        if (res != null && res.IsSucceeded && res.Leaderboard != null && res.Leaderboard.id == _currentLeaderBoardID)
        {
            if (_collectionType == UM_CollectionType.GLOBAL)
            {
                Debug.Log("GLOABAL LEADERBOARD LIST !!!!!!!!!!!!!!!!!!!!!!!!");
                if (res != null && res.Leaderboard != null)
                {
                    Debug.Log("LEADERBOARD LIST COUNT " + res.Leaderboard.GetScoresList(UM_TimeSpan.ALL_TIME, _collectionType).Count);
                }
                else
                {
                    Debug.Log("Player score or leaderboard is null");
                }
            }
            Debug.Log("UpdateLeaderboardUI");
            UpdateLeaderboardUI(res.Leaderboard.GetScoresList(UM_TimeSpan.ALL_TIME, _collectionType));
            // An empty result is removed from the cache. Otherwise LoadLeaderboards would take its
            // empty branch, which never sends a new request, and the board could not refill.
            if (res.Leaderboard.GetScoresList(UM_TimeSpan.ALL_TIME, _collectionType).Count == 0)
            {
                _cachedLeaderboards[_collectionType].Remove(_currentLeaderBoardID);
            }
        }
        else if (res.Error != null)
        {
            // A failed reply removes the current board from the cache, so selecting it again
            // retries the load.
            _cachedLeaderboards[_collectionType].Remove(_currentLeaderBoardID);
            Debug.Log("Score submission failed: " + res.Error.Code + " / " + res.Error.Description);
        }
        else
        {
            Debug.Log("Result error == null!");
        }
    }

    private void HandleOnPlayerConnected()
    {
        // Если на данный момент таблица лидеров открыта - обновляем данные
        if (_leaderboardsUI._isShow)
        {
            // If the board is already cached, this redraws from the service's stored list instead
            // of requesting again.
            LoadLeaderboards(_currentLeaderBoardID, _maxResults, _collectionType);
        }
    }

    private void HandleActionLeaderboardsInfoLoadedAndroid(UM_Result res)
    {
        UM_GameServiceManager.ActionLeaderboardsInfoLoaded -= HandleActionLeaderboardsInfoLoadedAndroid;
        Debug.Log("HandleActionLeaderboardsInfoLoadedAndroid");
        if (res.IsSucceeded)
        {
            // Uses the board current at reply time, which may differ from the one that started the
            // metadata load.
            UpdateLeaderboardUI(UM_GameServiceManager.Instance.GetLeaderboard(_currentLeaderBoardID).GetCurrentPlayerScore(UM_TimeSpan.ALL_TIME, _collectionType), _maxResults);
        }
    }

    private void OnApplicationQuit()
    {
        // Each all-time value is the stored PlayerData total plus this session's sum. Example:
        // stored Kills 40 plus session _kills 5 submits 45. Time is the whole seconds of TotalTime
        // plus the session seconds.
        uint player_poins = SA_Singleton<PlayerData>.Instance.Player.Points + _points;
        int player_bees = SA_Singleton<PlayerData>.Instance.Player.Bees + _bees;
        int player_kills = SA_Singleton<PlayerData>.Instance.Player.Kills + _kills;
        int player_time = (int)SA_Singleton<PlayerData>.Instance.Player.TotalTime.TotalSeconds + _time;

        Debug.Log("OnApplicationQuit \nAll-Time leaderboards submit \nPoints " + player_poins + " Bees " + player_bees + " Kills " + player_kills + " Time " + player_time);
        // Four submissions, each preceded by its own subscription, so every result callback has a
        // handler to remove.
        UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
        UM_GameServiceManager.Instance.SubmitScore(_Leaderboard_AllTime_Score_ID, player_poins);
        UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
        UM_GameServiceManager.Instance.SubmitScore(_Leaderboard_AllTime_Bees_ID, player_bees);
        UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
        UM_GameServiceManager.Instance.SubmitScore(_Leaderboard_AllTime_Kills_ID, player_kills);
        UM_GameServiceManager.ActionScoreSubmitted += HandleActionScoreSubmitted;
        UM_GameServiceManager.Instance.SubmitScore(_Leaderboard_AllTime_Time_ID, player_time);
        Debug.Log("All Time score submited!");
    }
}
