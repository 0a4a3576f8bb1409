/*
 * Runs the animated leaderboard panel: it shows and hides itself through Animator triggers, fills
 * a fixed set of row templates from score lists the controller passes in, and turns toggle clicks
 * into filter calls on LeaderboardsController. The rows hold the top scores in order, and the last
 * template doubles as the current player's own row when they rank outside the top. While shown,
 * the panel listens to the service's connect and disconnect events to swap a platform connect
 * button in or out. Hiding or disabling the panel drops those subscriptions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LeaderboardsUI : MonoBehaviour
{
    /// <summary>
    /// Row templates in rank order. SetScores fills them by index, and SetScore reuses the last one
    /// for the player's own row.
    /// </summary>
    [SerializeField]
    private List<PlayerScoreLeaderboardTemplate> _playersScoreTemplates = new List<PlayerScoreLeaderboardTemplate>();
    /// <summary>
    /// The toggle lists must follow the index order the controller uses: people Friends, All; time
    /// Daily, AllTime; type Score, Bees, Kills, Time.
    /// </summary>
    [SerializeField]
    private List<Toggle> _overPeopleToggles = new List<Toggle>();
    [SerializeField]
    private List<Toggle> _overTimeToggles = new List<Toggle>();
    [SerializeField]
    private List<Toggle> _overTypeToggles = new List<Toggle>();
    [SerializeField]
    private ToggleGroup _toggleGroupOverPeople;
    [SerializeField]
    private ToggleGroup _toggleGroupOverTime;
    [SerializeField]
    private ToggleGroup _toggleGroupOverType;
    [SerializeField]
    private Button _iphoneConnectButton;
    [SerializeField]
    private Button _androidConnectButton;
    [SerializeField]
    private ScrollRect _scrollRect;

    private Animator _animator;

    public event Action OnLeaderboardsFadeIn = delegate { };
    public event Action OnLeaderboardsFadeOut = delegate { };

    /// <summary>
    /// True from Show until Hide. The controller reads it to decide whether to reload when the
    /// player connects.
    /// </summary>
    public bool _isShow { get; private set; }

    void Awake()
    {
        // All rows start hidden until scores arrive.
        DontDestroyOnLoad(gameObject);
        _animator = GetComponent<Animator>();
        DisableScoresList();
    }

    private void OnDisable()
    {
        // Drops the service subscriptions so connect events stop reaching an inactive panel.
        UnSubscribe();
    }

    public void Show()
    {
        // Guarded so a repeated Show neither retriggers the animation nor adds duplicate
        // subscriptions.
        if (!_isShow)
        {
            _animator.SetTrigger("FadeIn");
            _isShow = true;

            if (OnLeaderboardsFadeIn != null)
            {
                OnLeaderboardsFadeIn.Invoke();
            }

            if (UM_GameServiceManager.Instance.IsConnected)
            {
                HideConnectButton();
            }
            else
            {
                // Without a connection there is nothing to list, so the rows are hidden and the
                // platform's connect button is shown.
                DisableScoresList();
                ChoosePlatformButton();
            }

            Subscribe();
        }
    }

    public void Hide()
    {
        _animator.SetTrigger("FadeOut");
        _isShow = false;

        if (OnLeaderboardsFadeOut != null)
        {
            OnLeaderboardsFadeOut.Invoke();
        }

        UnSubscribe();
    }

    /// <summary>
    /// Clears all rows, moves the scroll content back to the top, then fills row i from result i
    /// only when that score is positive: LongScore for most types, whole TotalSeconds for Time. A
    /// zero score leaves a gap, and the shown rank is the list position plus one, not the service's
    /// rank. Example: scores 50, 0, 30 fill rows 1 and 3.
    /// </summary>
    public void SetScores(List<UM_Score> results, LeaderboardFilter_OverType type)
    {
        DisableScoresList();
        // в некоторых случаях позиция смещается вверх после обновление таблицы, в следствие чего топ и меняется
        _scrollRect.content.transform.position = new Vector3(_scrollRect.content.position.x, 0f, _scrollRect.content.position.z);

        if (results == null || results.Count == 0)
        {
            return;
        }
        for (int i = 0; i < _playersScoreTemplates.Count; i++)
        {
            Debug.Log("SETSCORES()");
            if (i < results.Count && results[i] != null)
            {
                if (type == LeaderboardFilter_OverType.Time)
                {
                    Debug.Log(results[i].TimeScore.ToString());
                }
                else
                {
                    Debug.Log(results[i].LongScore.ToString());
                }
            }
            if ((i < results.Count) && (results[i] != null) && (type != LeaderboardFilter_OverType.Time && results[i].LongScore > 0 || type == LeaderboardFilter_OverType.Time && (int)results[i].TimeScore.TotalSeconds > 0))
            {
                Debug.Log("SETACTIVE()");
                _playersScoreTemplates[i].gameObject.SetActive(true);
                _playersScoreTemplates[i].Set(results[i], type, i + 1);
            }

            if (i >= results.Count)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Puts the player's own row into the last template only when their rank is above maxScores and
    /// their value is positive. For Time, daily boards check whole seconds and all-time boards
    /// check whole minutes. Example: with maxScores 10, rank 25 and LongScore 300 is shown as rank
    /// 25, while rank 7 is skipped because the top list already holds it.
    /// </summary>
    public void SetScore(UM_Score result, int maxScores, LeaderboardFilter_OverType type)
    {
        if ((result == null) || (result.Rank <= maxScores) || type != LeaderboardFilter_OverType.Time && result.LongScore <= 0 || type == LeaderboardFilter_OverType.Time && result.LeaderboardId.Contains("Daily") && (int)result.TimeScore.TotalSeconds <= 0 || type == LeaderboardFilter_OverType.Time && !result.LeaderboardId.Contains("Daily") && (int)result.TimeScore.TotalMinutes <= 0)
        {
            return;
        }

        _playersScoreTemplates[_playersScoreTemplates.Count - 1].gameObject.SetActive(true);
        _playersScoreTemplates[_playersScoreTemplates.Count - 1].Set(result, type, result.Rank);
    }

    public void DisableScoresList()
    {
        for (int i = 0; i < _playersScoreTemplates.Count; i++)
        {
            _playersScoreTemplates[i].Reset();
            _playersScoreTemplates[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Receives the index of the clicked toggle. An index outside the cases keeps the default
    /// filter.
    /// </summary>
    public void OnToggleOverPeopleCLick(int state)
    {
        LeaderboardFilter_OverPeople _overPeopleFilter = LeaderboardFilter_OverPeople.All;
        switch (state)
        {
            case 0:
                _overPeopleFilter = LeaderboardFilter_OverPeople.Friends;
                break;
            case 1:
                _overPeopleFilter = LeaderboardFilter_OverPeople.All;
                break;
        }

        LeaderboardsController.Instance.SetFilterOverPeople(_overPeopleFilter);
    }

    public void OnToggleOverTimeCLick(int state)
    {
        LeaderboardFilter_OverTime _overTimeFilter = LeaderboardFilter_OverTime.Daily;
        switch (state)
        {
            case 0:
                _overTimeFilter = LeaderboardFilter_OverTime.Daily;
                break;
            case 1:
                _overTimeFilter = LeaderboardFilter_OverTime.AllTime;
                break;
        }

        LeaderboardsController.Instance.SetFilterOverTime(_overTimeFilter);
    }

    public void OnToggleOverTypeCLick(int state)
    {
        LeaderboardFilter_OverType _overTypeFilter = LeaderboardFilter_OverType.Score;
        switch (state)
        {
            case 0:
                _overTypeFilter = LeaderboardFilter_OverType.Score;
                break;
            case 1:
                _overTypeFilter = LeaderboardFilter_OverType.Bees;
                break;
            case 2:
                _overTypeFilter = LeaderboardFilter_OverType.Kills;
                break;
            case 3:
                _overTypeFilter = LeaderboardFilter_OverType.Time;
                break;
        }

        LeaderboardsController.Instance.SetFilterOverType(_overTypeFilter);
    }

    public void OnConnectToPlayServiceClick()
    {
        UM_GameServiceManager.Instance.Connect();
        Debug.Log("Connection State " + UM_GameServiceManager.Instance.ConnectionSate);
    }

    /// <summary>
    /// Indices past the end of the list are ignored. The group is told explicitly so the other
    /// toggles in it switch off.
    /// </summary>
    public void SetToggleInOverPeopleGroup(int index)
    {
        if (index < _overPeopleToggles.Count)
        {
            _overPeopleToggles[index].isOn = true;
            _toggleGroupOverPeople.NotifyToggleOn(_overPeopleToggles[index]);
        }
    }

    public void SetToggleInOverTimeGroup(int index)
    {
        if (index < _overTimeToggles.Count)
        {
            _overTimeToggles[index].isOn = true;
            _toggleGroupOverTime.NotifyToggleOn(_overTimeToggles[index]);
        }
    }

    public void SetToggleInOverTypeGroup(int index)
    {
        if (index < _overTypeToggles.Count)
        {
            _overTypeToggles[index].isOn = true;
            _toggleGroupOverType.NotifyToggleOn(_overTypeToggles[index]);
        }
    }

    /// <summary>
    /// An iPhone shows its own button; every other platform shows the Android one.
    /// </summary>
    private void ChoosePlatformButton()
    {
        HideConnectButton();
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _iphoneConnectButton.gameObject.SetActive(true);
        }
        else
        {
            _androidConnectButton.gameObject.SetActive(true);
        }
    }

    private void HideConnectButton()
    {
        _iphoneConnectButton.gameObject.SetActive(false);
        _androidConnectButton.gameObject.SetActive(false);
    }

    private void HandleOnPlayerConnected()
    {
        HideConnectButton();
    }

    private void HandleOnPlayerDisconnected()
    {
        ChoosePlatformButton();
    }

    private void Subscribe()
    {
        // Added in Show and removed in Hide and OnDisable.
        UM_GameServiceManager.OnPlayerConnected += HandleOnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected += HandleOnPlayerDisconnected;
    }

    private void UnSubscribe()
    {
        UM_GameServiceManager.OnPlayerConnected -= HandleOnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected -= HandleOnPlayerDisconnected;
    }
}
