/*
 * Keeps the player's saved progress and boost state in one persistent singleton object, reading it
 * in Awake through an IPlayerDataLoader and writing it back through the same loader. Level results
 * live in _levelStats, and each level is stored as one string of separated fields. Boosts are kept
 * twice: static boosts are the persisted set, and dynamic boosts are the set in use during play.
 * ReanimateBoosts copies static into dynamic on scene load, level finish and bundle purchase.
 * Scene, death, level-finish and server-save events drive the refresh, cleanup, popups, journal
 * and session counting, so most state changes follow from those handlers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class PlayerData : SA_Singleton<PlayerData>
{ 
    #region Private keys

    /// <summary>
    /// Storage key read and written by LastReceivedConfig; HasSavedConfig only tests whether it
    /// exists.
    /// </summary>
    private const string LAST_GAME_CONFIG = "LOADED_GAME_CONFIG";

    /// <summary>
    /// The level id is appended to this prefix, so level 3 is stored under "__LEVEL_STATUS3".
    /// </summary>
    private const string LEVEL_STATUS = "__LEVEL_STATUS";

    /// <summary>
    /// Single key holding every static boost group, in the format built by SubmitBoostsLocally.
    /// </summary>
    private const string BOOSTS = "__BOOST";

    private const string CHARACTERS = "__CHARACTERS";
    #endregion

    public const string SEPARATOR = "|";            //Separator between field of one element
    public const string SEPARATOR2 = "|%|";         //Separator between different elements
    public const string SEPARATOR3 = "|!|";         //Separator between boosts of one type

    /// <summary>
    /// Awake sets this to false before calling Init, so it only has an effect if Init is called
    /// again after it is set.
    /// </summary>
    public bool UseAntiCheatToolkitPrefs;
    /// <summary>
    /// Every read and write of saved data goes through this loader, so Init must run before
    /// anything that touches it.
    /// </summary>
    IPlayerDataLoader _DataLoader;

    private const string _JournalIntroToken = "day1_intro_journal";
    private ZomBeesPlayer _player;

    /// <summary>
    /// Keyed by level id from 1 to GameConfig.LEVELS_COUNT, and filled in Awake with an entry for
    /// every level even if nothing was saved for it.
    /// </summary>
    private Dictionary<int, LevelStatsTemplate> _levelStats = new Dictionary<int, LevelStatsTemplate>();

    #region Boosts
    /// <summary>
    /// Persisted boosts keyed by type; each list holds at most _boostsStackCount[type] entries when
    /// added through TryAddStaticBoost.
    /// </summary>
    private Dictionary<DropType, List<Boost>> _staticBoosts = new Dictionary<DropType, List<Boost>>();
    /// <summary>
    /// Boosts in effect during play, rebuilt from _staticBoosts by ReanimateBoosts, so both
    /// dictionaries can hold the same Boost instances.
    /// </summary>
    private Dictionary<DropType, List<Boost>> _dynamicBoosts = new Dictionary<DropType, List<Boost>>();
    /// <summary>
    /// Maximum stack per boost type, filled once by SetStacksCounts; indexing a type that is
    /// missing here throws KeyNotFoundException.
    /// </summary>
    private Dictionary<DropType, int> _boostsStackCount = new Dictionary<DropType, int>();
    #endregion
    private int _survivePopUpState;
    private int _dailyChallengeState;
    private string _surviveJournalState = string.Empty;
    private bool _isStatsShow;
    /// <summary>
    /// Stays -1 until Start reads the version from the config document.
    /// </summary>
    private int _configVersion = -1;
    private int _sessionGamesCount = 0;
    private int _nexLevel = -1;

    private ScreenMessage screenMessageJournal;
    private ScreenMessage screenMessageInfo;

    private bool _isProposeToShareFriends;
    private List<int> availableCharacters = new List<int>();

    #region Events
    /// <summary>
    /// Both events start with an empty handler so they can be raised without checking for
    /// subscribers.
    /// </summary>
    public static event Action<int> OnGamesCountInSessionIncreased = (a) => { };
    public static event Action OnBoostsUpdated = () => { };
    #endregion

    #region Public variables
    public int SurvivePopUpState
    {
        get
        {
            return _survivePopUpState;
        }

        set
        {
            _survivePopUpState = value;
        }
    }

    public int DailyChallengeState
    {
        get
        {
            return _dailyChallengeState;
        }

        set
        {
            _dailyChallengeState = value;
        }
    }

    public string SurviveJournal
    {
        get
        {
            return _surviveJournalState;
        }

        set
        {
            _surviveJournalState = value;
        }
    }

    public bool isStatsShow
    {
        get
        {
            return _isStatsShow;
        }

        set
        {
            _isStatsShow = value;
        }
    }

    public List<int> Characters
    {
        get
        {
            return availableCharacters;
        }
    }

    public int SessionGamesCount
    {
        get
        {
            return _sessionGamesCount;
        }
    }

    public int NextLevel
    {
        get
        {
            return _nexLevel;
        }

        set
        {
            _nexLevel = value;
        }
    }

    public int ConfigVersion
    {
        get
        {
            return _configVersion;
        }
    }

    public bool HasSavedConfig
    {
        get
        {
            return HasKey(LAST_GAME_CONFIG);
        }
    }

    public string LastReceivedConfig
    {
        get
        {
            // The getter puts the current local time, formatted in the UI culture, plus a newline
            // in front of the stored text, so the returned value differs from what the setter
            // saved.
            DateTime dateTime = DateTime.Now;
            CultureInfo culture = CultureInfo.CurrentUICulture;
            string date = dateTime.ToString("dd MMMM, (HH:mm)\n", culture);
            return date + _DataLoader.GetString(LAST_GAME_CONFIG);
        }

        set
        {
            _DataLoader.SetString(LAST_GAME_CONFIG, value);
        }
    }

    public ZomBeesPlayer Player
    {
        get
        {
            return _player;
        }
    }

    public Dictionary<int, LevelStatsTemplate> LevelStats
    {
        get
        {
            return _levelStats;
        }
    }

    /// <summary>
    /// Returns actually active dynamic boosts
    /// </summary>
    public Dictionary<DropType, List<Boost>> Boosts
    {
        get
        {
            return _dynamicBoosts;
        }
    }

    public bool HasBoosts
    {
        get
        {
            return _dynamicBoosts.Count > 0;
        }
    }

    public bool isDynamicBulletModified
    {
        get
        {
            return _dynamicBoosts.ContainsKey(DropType.BulletCureDrop) || _dynamicBoosts.ContainsKey(DropType.BulletIceDrop) || _dynamicBoosts.ContainsKey(DropType.BulletFireDrop);
        }
    }

    public bool isStaticBulletModified
    {
        get
        {
            return _staticBoosts.ContainsKey(DropType.BulletCureDrop) || _staticBoosts.ContainsKey(DropType.BulletIceDrop) || _staticBoosts.ContainsKey(DropType.BulletFireDrop);
        }
    }

    /// <summary>
    /// Only the first boost of the first non-empty bullet group is checked, in the order cure,
    /// fire, ice; since the add methods keep a single bullet group, that is normally the only one.
    /// </summary>
    public bool isStaticBulletPurchased
    {
        get
        {
            if (_staticBoosts.ContainsKey(DropType.BulletCureDrop) && _staticBoosts[DropType.BulletCureDrop].Count > 0)
            {
                return _staticBoosts[DropType.BulletCureDrop][0].isPurchased;
            }
            else if (_staticBoosts.ContainsKey(DropType.BulletFireDrop) && _staticBoosts[DropType.BulletFireDrop].Count > 0)
            {
                return _staticBoosts[DropType.BulletFireDrop][0].isPurchased;
            }
            else if (_staticBoosts.ContainsKey(DropType.BulletIceDrop) && _staticBoosts[DropType.BulletIceDrop].Count > 0)
            {
                return _staticBoosts[DropType.BulletIceDrop][0].isPurchased;
            }
            return false;
        }
    }

    public Dictionary<DropType, int> BoostsStacksCount
    {
        get
        {
            return _boostsStackCount;
        }
    }

    public bool IsPrposeToShareFriends
    {
        get
        {
            return _isProposeToShareFriends;
        }
    }

    #endregion

    #region Unity Events
    void Awake()
    {
        // Forced off before Init, so Awake always creates the loader in Init's else branch.
        UseAntiCheatToolkitPrefs = false;
        Init();
        DontDestroyOnLoad(gameObject);
        // Stack limits must exist before any boost is added, and before the player is built on the
        // loader created by Init.
        SetStacksCounts();

        _player = new ZomBeesPlayer(_DataLoader);
        for (int i = 1; i <= GameConfig.LEVELS_COUNT; i++)
        {
            LevelStatsTemplate level = new LevelStatsTemplate(i);
            // A level with no saved key keeps the defaults from the LevelStatsTemplate
            // constructor.
            if (_DataLoader.HasKey(LEVEL_STATUS + i.ToString()))
            {
                string levelStats = _DataLoader.GetString(LEVEL_STATUS + i.ToString());
                // Saved form is score|bees|kills|time|cached, e.g. "1200|3|45|90|True" gives Score
                // 1200, Bees 3, Kills 45, Time 90 and CachedLocally true; a malformed value throws
                // here and stops Awake.
                string[] levelArguments = levelStats.Split(new string[] { SEPARATOR }, StringSplitOptions.None);
                level.Score = int.Parse(levelArguments[0]);
                level.Bees = int.Parse(levelArguments[1]);
                level.Kills = int.Parse(levelArguments[2]);
                level.Time = int.Parse(levelArguments[3]);
                level.CachedLocally = bool.Parse(levelArguments[4]);
            }

            _levelStats.Add(i, level);
        }

        if (_DataLoader.HasKey(BOOSTS))
        {
            string boostList = _DataLoader.GetString(BOOSTS);
            // Groups are split on "|%|" first, then each group on "|!|", then each boost on "|";
            // the longer separators must be split before the plain "|" they contain.
            string[] diffBoostList = boostList.Split(new string[] { SEPARATOR2 }, StringSplitOptions.None);
            for (int i = 0; i < diffBoostList.Length; i++)
            {
                // A trailing "|%|" or an empty stored string yields empty pieces, which are
                // skipped.
                if (diffBoostList[i] == string.Empty) continue;

                string[] staticBoost = diffBoostList[i].Split(new string[] { SEPARATOR3 }, StringSplitOptions.None);
                // The first piece of a group is the DropType name; each later piece is one boost
                // written as value|time|purchased.
                DropType type = (DropType)Enum.Parse(typeof(DropType), staticBoost[0]);
                // Dictionary.Add throws if the same type appears in two stored groups.
                _staticBoosts.Add(type, new List<Boost>());
                for (int k = 1; k < staticBoost.Length; k++)
                {
                    string[] boostValues = staticBoost[k].Split(new string[] { SEPARATOR }, StringSplitOptions.None);
                    float value = float.Parse(boostValues[0]);
                    DateTime time = DateTime.Parse(boostValues[1]);
                    bool isPurchased = bool.Parse(boostValues[2]);
                    _staticBoosts[type].Add(new Boost(type, value, time, isPurchased));
                }
            }
        }

        // Random.Range with int bounds excludes the upper bound, so this draws 1 to 100 and is
        // true about 30% of the time.
        _isProposeToShareFriends = UnityEngine.Random.Range(1, 101) <= 30;
        ST_WebServerManager.OnProgressSaved += HandleOnProgressSaved;
        LevelLoader.OnSceneLoaded += OnSceneLoadedHandler;
        BeeController.OnPlayerDied += OnPlayerDiedHandler;
        GameOverController.OnLevelFinished += OnLevelFinishedHandler;
    }

    void Start()
    {
        // Reads an int from cell A2 of the game config document.
        _configVersion = GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("A2"));
    }

    void Update()
    {

    }

    #endregion

    #region Public methods

    /// <summary>
    /// Picks the storage backend; everything else in the class reads and writes through
    /// _DataLoader, so calling this again later switches where data goes.
    /// </summary>
    public void Init()
    {
        if (UseAntiCheatToolkitPrefs)
        {
            Debug.Log("UseAntiCheatToolkitPrefs");
            _DataLoader = new AntiCheatToolkitPrefs();
        }
        else
        {
            _DataLoader = new ObfuscatedPrefs();
        }
    }

    /// <summary>
    /// Stored stats are replaced only when the new bee count is higher, e.g. stored Bees 2 and a
    /// new 3 saves and sends, while a new 2 is ignored even with a higher score.
    /// </summary>
    public void SaveProgress(int levelId, int score, int bees, int kills, int time)
    {
        if (_levelStats.ContainsKey(levelId))
        {
            if (_levelStats[levelId].Bees < bees)
            {
                _levelStats[levelId].Score = score;
                _levelStats[levelId].Bees = bees;
                _levelStats[levelId].Kills = kills;
                _levelStats[levelId].Time = time;
                // Marked as cached until HandleOnProgressSaved confirms the send, so
                // SubmitLocalCache can resend it.
                _levelStats[levelId].CachedLocally = true;
                SubmitScoreLocally(_levelStats[levelId]);

                new WS_FinishLevel(_levelStats[levelId]).Send();
            }
        }
        else
        {
            Debug.LogWarning("Level Stats Data with ID: " + levelId + " doesn't found!");
        }
    }

    /// <summary>
    /// Uses the same higher-bee-count rule as SaveProgress, but saves only locally, sends nothing
    /// and marks the entry as not cached.
    /// </summary>
    public void MergeProgress(int levelId, int score, int bees, int kills, int time)
    {
        if (_levelStats.ContainsKey(levelId))
        {
            if (_levelStats[levelId].Bees < bees)
            {
                _levelStats[levelId].Score = score;
                _levelStats[levelId].Bees = bees;
                _levelStats[levelId].Kills = kills;
                _levelStats[levelId].Time = time;
                _levelStats[levelId].CachedLocally = false;
                SubmitScoreLocally(_levelStats[levelId]);
            }
        }
        else
        {
            Debug.LogWarning("Level Stats Data with ID: " + levelId + " doesn't found!");
        }
    }

    /// <summary>
    /// Resends every level still flagged CachedLocally; HandleOnProgressSaved clears the flag when
    /// a send succeeds.
    /// </summary>
    public void SubmitLocalCache()
    {
        foreach (var item in _levelStats)
        {
            if(item.Value.CachedLocally)
            {
                new WS_FinishLevel(item.Value).Send();
            }
        }
    }

    public bool HasKey(string key)
    {
        return _DataLoader.HasKey(key);
    }

    public bool TryAddDynamicBoost(DropType type, float value, DateTime time, bool isPurhcased)
    {
        PrintDynamicBoosts();
        // An existing group only grows until it reaches its stack limit; once full, the call
        // returns false and the boost is dropped.
        if (_dynamicBoosts.ContainsKey(type))
        {
            if (_dynamicBoosts[type].Count < _boostsStackCount[type])
            {
                _dynamicBoosts[type].Add(new Boost(type, value, time, isPurhcased));
            }
            else
            {
                PrintDynamicBoosts();
                return false;
            }
        }
        else
        {
            // Only one bullet type can be in effect, so adding a new bullet type first removes the
            // one already present.
            if (isBulletType(type) && isDynamicBulletModified)
            {
                RemoveAllDynamicBulletTypes();
            }
            // A new group starts with one boost without checking the stack limit, which is at
            // least 1 for every type in SetStacksCounts.
            _dynamicBoosts.Add(type, new List<Boost>());
            _dynamicBoosts[type].Add(new Boost(type, value, time, isPurhcased));
        }

        if (OnBoostsUpdated != null)
        {
            OnBoostsUpdated();
        }

        PrintDynamicBoosts();
        return true;
    }

    public bool TryAddStaticBoost(DropType type, float value, DateTime time, bool isPurhcased)
    {
        if (_staticBoosts.ContainsKey(type))
        {
            // When the group is full, the loop only looks at the first entry: a purchased boost
            // replaces that entry, and an unpurchased one is rejected.
            if (_staticBoosts[type].Count >= _boostsStackCount[type])
            {
                foreach (Boost item in _staticBoosts[type])
                {
                    if (isPurhcased)
                    {
                        // Safe to change the list here because the loop breaks right after.
                        _staticBoosts[type].Remove(item);
                        _staticBoosts[type].Add(new Boost(type, value, time, isPurhcased));
                        break;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                _staticBoosts[type].Add(new Boost(type, value, time, isPurhcased));
            }
        }
        else
        {
            // A different bullet type already exists: the new one wins if it is purchased or the
            // existing one is not, otherwise it is rejected.
            if (isBulletType(type) && isStaticBulletModified)
            {
                if (isPurhcased || !isStaticBulletPurchased)
                {
                    RemoveAllStaticBulletTypes(isPurhcased);
                    _staticBoosts.Add(type, new List<Boost>());
                    _staticBoosts[type].Add(new Boost(type, value, time, isPurhcased));
                }
                else return false;
            }
            else
            {
                _staticBoosts.Add(type, new List<Boost>());
                _staticBoosts[type].Add(new Boost(type, value, time, isPurhcased));
            }
        }
        // Every accepted static add is persisted at once; rejected adds return before this and
        // save nothing.
        SubmitBoostsLocally();

        return true;
    }

    public void RefreshBoosts()
    {
        // Runs only in scenes whose name contains "Level", which includes the level map.
        if (Application.loadedLevelName.Contains("Level"))
        {
            foreach (List<Boost> item in _staticBoosts.Values)
            {
                int count = 0;
                bool cycleEnded = false;
                // Removing from a list breaks its foreach, so each removal leaves the inner loop
                // and the scan restarts; the loop ends after a full pass in which every boost was
                // counted, meaning none was 24 or more hours old.
                while (!cycleEnded)
                {
                    count = 0;
                    foreach (Boost b in item)
                    {
                        // Static boosts expire 24 hours after timePurchase; OnBoostsUpdated fires
                        // once for each boost removed.
                        if (DateTime.Now.Subtract(b.timePurchase).TotalHours >= 24.0f)
                        {
                            _staticBoosts[b.type].Remove(b);
                            if (OnBoostsUpdated != null)
                            {
                                OnBoostsUpdated();
                            }
                            break;
                        }
                        else
                        {
                            count++;
                        }
                    }

                    if (count >= item.Count)
                    {
                        cycleEnded = true;
                    }
                }
            }

            SubmitBoostsLocally();
        }
    }

    /// <summary>
    /// Checks cure, then fire, then ice, and returns the first whose first boost is active; the id
    /// is the bullet drop setting value cast to int, and 0 means no bullet boost applies.
    /// </summary>
    public int GetBulletID()
    {
        if (isDynamicBulletModified)
        {
            if (_dynamicBoosts.ContainsKey(DropType.BulletCureDrop) && _dynamicBoosts[DropType.BulletCureDrop].Count > 0 && _dynamicBoosts[DropType.BulletCureDrop][0].isActive)
            {
                int id = (int)SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.BulletCureDrop).GetValue();
                return id;
            }
            if (_dynamicBoosts.ContainsKey(DropType.BulletFireDrop) && _dynamicBoosts[DropType.BulletFireDrop].Count > 0 && _dynamicBoosts[DropType.BulletFireDrop][0].isActive)
            {
                int id = (int)SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.BulletFireDrop).GetValue();
                return id;
            }
            if (_dynamicBoosts.ContainsKey(DropType.BulletIceDrop) && _dynamicBoosts[DropType.BulletIceDrop].Count > 0 && _dynamicBoosts[DropType.BulletIceDrop][0].isActive)
            {
                int id = (int)SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.BulletIceDrop).GetValue();
                return id;
            }
        }

        return 0;
    }

    /// <summary>
    /// Finds the static boost with the earliest timePurchase across all groups and removes it; the
    /// default type and index are used only when toRemove is set.
    /// </summary>
    public void RemoveOldestBoost()
    {
        DateTime minTime = DateTime.MaxValue;
        DropType type = DropType.HealthRegain;
        int removedId = 0;
        bool toRemove = false;
        foreach (List<Boost> item in _staticBoosts.Values)
        {
            int count = 0;
            foreach (Boost b in item)
            {
                // Strict less-than keeps the first boost found among equal times.
                if (b.timePurchase < minTime)
                {
                    minTime = b.timePurchase;
                    type = b.type;
                    removedId = count;
                    toRemove = true;
                }
                count++;
            }
        }

        if (toRemove)
        {
            _staticBoosts[type].RemoveAt(removedId);
        }

        SubmitBoostsLocally();
        if (OnBoostsUpdated != null)
        {
            OnBoostsUpdated();
        }
    }

    /// <summary>
    /// Unlike RemoveOldestBoost, only active dynamic boosts count, and &lt;= picks the last one
    /// found among equal times; the dynamic set is not persisted.
    /// </summary>
    public void DisableOldestBoost()
    {
        DateTime minTime = DateTime.MaxValue;
        DropType type = DropType.HealthRegain;
        int removedId = 0;
        bool toRemove = false;
        foreach (List<Boost> item in _dynamicBoosts.Values)
        {
            int count = 0;
            foreach (Boost b in item)
            {
                if (b.isActive)
                {
                    if (b.timePurchase <= minTime)
                    {
                        minTime = b.timePurchase;
                        type = b.type;
                        removedId = count;
                        toRemove = true;
                    }
                }
                count++;
            }


        }

        if (toRemove)
        {
            Debug.Log(_dynamicBoosts[type][removedId].type.ToString() + " removed");
            _dynamicBoosts[type].RemoveAt(removedId);
        }

        // Removing the last boost of a type leaves an empty list, which is dropped here.
        CleanEmptyDynamicBoostGroup();
        if (OnBoostsUpdated != null)
        {
            OnBoostsUpdated();
        }
    }

    /// <summary>
    /// Removing all boosts
    /// </summary>
    public void RemoveAllBoosts()
    {
        // Only the static set is cleared, and saving it with no groups deletes the stored key.
        _staticBoosts = new Dictionary<DropType, List<Boost>>();
        if (OnBoostsUpdated != null)
        {
            OnBoostsUpdated();
        }
        SubmitBoostsLocally();
    }

    /// <summary>
    /// Removes unpurchased boosts
    /// </summary>
    public void RemoveUnPurchasedBoosts()
    {
        // Uses the same restart-after-remove loop as RefreshBoosts, so it ends only after a full
        // pass that finds every remaining boost purchased.
        foreach (List<Boost> item in _staticBoosts.Values)
        {
            int count = 0;
            bool cycleEnded = false;
            while (!cycleEnded)
            {
                count = 0;
                foreach (Boost b in item)
                {
                    if (!b.isPurchased)
                    {
                        _staticBoosts[b.type].Remove(b);
                        break;
                    }
                    else
                    {
                        count++;
                    }
                }

                if (count >= item.Count)
                {
                    cycleEnded = true;
                }
            }
        }
        if (OnBoostsUpdated != null)
        {
            OnBoostsUpdated();
        }
        SubmitBoostsLocally();
    }

    /// <summary>
    /// Always clears the dynamic set; with useStatic false, for example in tutorial scenes, play
    /// starts with no boosts.
    /// </summary>
    public void ReanimateBoosts(bool useStatic)
    {
        _dynamicBoosts = new Dictionary<DropType, List<Boost>>();
        if (useStatic)
        {
            foreach (List<Boost> item in _staticBoosts.Values)
            {
                foreach (Boost b in item)
                {
                    if (!_dynamicBoosts.ContainsKey(b.type))
                    {
                        _dynamicBoosts.Add(b.type, new List<Boost>());
                    }
                    // The same Boost instance now sits in both dictionaries, so changing it
                    // through either one changes both.
                    _dynamicBoosts[b.type].Add(b);
                }
            }
        }

        if (OnBoostsUpdated != null)
        {
            OnBoostsUpdated();
        }
    }

    /// <summary>
    /// Boost is a class, since its field is assigned in a foreach, so this also switches off the
    /// shared instances in the dynamic set.
    /// </summary>
    public void DisableStaticBoosts()
    {
        foreach (List<Boost> item in _staticBoosts.Values)
        {
            foreach (Boost b in item)
            {
                b.isActive = false;
            }
        }
    }

    /// <summary>
    /// Fills the five stat boosts up to their stack limits as purchased, then for a bullet bundle
    /// swaps in that purchased bullet type, and finally copies everything into the dynamic set.
    /// </summary>
    public void AddBundle(InAppPurchaseType type)
    {
        DropSettingTemplate drop = SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.HealthRegain);
        MaximizeStaticBoost(DropType.HealthRegain, drop);

        drop = SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.DamagePerHitP);
        MaximizeStaticBoost(DropType.DamagePerHitP, drop);

        drop = SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.MoveSpeedP);
        MaximizeStaticBoost(DropType.MoveSpeedP, drop);

        drop = SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.FireRateP);
        MaximizeStaticBoost(DropType.FireRateP, drop);

        drop = SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.FireBoltsCount);
        MaximizeStaticBoost(DropType.FireBoltsCount, drop);

        bool isNewItemPurchased = true;
        switch (type)
        {
            case InAppPurchaseType.CureBundle:
                // Passing true removes the current bullet group even if it was purchased, so the
                // new purchased bullet takes its place.
                RemoveAllStaticBulletTypes(isNewItemPurchased);

                drop = SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.BulletCureDrop);
                TryAddStaticBoost(DropType.BulletCureDrop, drop.GetValue(), DateTime.Now, true);
                break;
            case InAppPurchaseType.IceBundle:
                RemoveAllStaticBulletTypes(isNewItemPurchased);

                drop = SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.BulletIceDrop);
                TryAddStaticBoost(DropType.BulletIceDrop, drop.GetValue(), DateTime.Now, true);
                break;
            case InAppPurchaseType.FireBundle:
                RemoveAllStaticBulletTypes(isNewItemPurchased);

                drop = SA_Singleton<DropConfig>.Instance.GetDropSetting(DropType.BulletFireDrop);
                TryAddStaticBoost(DropType.BulletFireDrop, drop.GetValue(), DateTime.Now, true);
                break;
            default:
                break;
        }

        ReanimateBoosts(true);
    }

    /// <summary>
    /// Clears the saved static boosts, then fills the dynamic set up to every stack limit with
    /// unpurchased boosts.
    /// </summary>
    public void AddAllBoosts()
    {
        RemoveAllBoosts();
        foreach (DropType item in _boostsStackCount.Keys)
        {
            if (!_staticBoosts.ContainsKey(item))
            {
                // These empty static groups are dropped again by the next SubmitBoostsLocally.
                _staticBoosts.Add(item, new List<Boost>());
            }

            for (int i = 0; i < _boostsStackCount[item]; i++)
            {
                // The dynamic set is not cleared first, so types that are already full return
                // false and stay as they were.
                TryAddDynamicBoost(item, SA_Singleton<DropConfig>.Instance.GetDropSetting(item).GetValue(), DateTime.Now, false);
            }
        }
    }


    public void ShowInfo()
    {
        if (screenMessageInfo == null)
        {
            GameObject resource = Resources.Load("Info") as GameObject;
            screenMessageInfo = Instantiate(resource).GetComponent<ScreenMessage>();
        }

        screenMessageInfo.Show(true);
        // Subscribes again on each call; OnInfoCloseHandler unsubscribes when the message closes.
        screenMessageInfo.OnClose += OnInfoCloseHandler;
    }
    #endregion

    #region Private methods
    /// <summary>
    /// Debug boosts
    /// </summary>
    void PrintDynamicBoosts()
    {
        foreach (List<Boost> item in _dynamicBoosts.Values)
        {
            Debug.Log(item[0].type + " Count " + item.Count);
        }
    }

    /// <summary>
    /// Writes the five fields in the same order Awake parses them, with the bool in its text form
    /// ("True" or "False").
    /// </summary>
    void SubmitScoreLocally(LevelStatsTemplate level)
    {
        StringBuilder saveData = new StringBuilder();
        saveData.Append(level.Score);
        saveData.Append(SEPARATOR);
        saveData.Append(level.Bees);
        saveData.Append(SEPARATOR);
        saveData.Append(level.Kills);
        saveData.Append(SEPARATOR);
        saveData.Append(level.Time);
        saveData.Append(SEPARATOR);
        saveData.Append(level.CachedLocally);

        _DataLoader.SetString(LEVEL_STATUS + level.Id.ToString(), saveData.ToString());
    }

    /// <summary>
    /// Adds only the missing count, e.g. HealthRegain with limit 5 and 2 present adds 3 purchased
    /// boosts; if the group is full, the count is 0 or less and nothing is added.
    /// </summary>
    void MaximizeStaticBoost(DropType dropType, DropSettingTemplate dropTemplate)
    {
        int countToAdd = _boostsStackCount[dropType];

        if (_staticBoosts.ContainsKey(dropType))
        {
            countToAdd = _boostsStackCount[dropType] - _staticBoosts[dropType].Count;
        }

        for (int i = 0; i < countToAdd; i++)
        {
            TryAddStaticBoost(dropType, dropTemplate.GetValue(), DateTime.Now, true);
        }
    }

    /// <summary>
    /// Removes one empty group per pass and recurses, because removing a key while enumerating the
    /// dictionary would break the enumeration.
    /// </summary>
    void CleanEmptyDynamicBoostGroup()
    {
        bool needRestart = false;
        foreach (DropType item in _dynamicBoosts.Keys)
        {
            if (_dynamicBoosts[item].Count == 0)
            {
                _dynamicBoosts.Remove(item);
                needRestart = true;
                break;
            }
        }

        if (needRestart) CleanEmptyDynamicBoostGroup();
    }

    void CleanEmptyStaticBoostGroup()
    {
        bool needRestart = false;
        foreach (DropType item in _staticBoosts.Keys)
        {
            if (_staticBoosts[item].Count == 0)
            {
                _staticBoosts.Remove(item);
                needRestart = true;
                break;
            }
        }

        if (needRestart) CleanEmptyStaticBoostGroup();
    }

    bool isBulletType(DropType type)
    {
        return (type == DropType.BulletCureDrop || type == DropType.BulletFireDrop || type == DropType.BulletIceDrop);
    }

    /// <summary>
    /// Removes at most one group: the first non-empty one found in the order cure, fire, ice.
    /// </summary>
    void RemoveAllDynamicBulletTypes()
    {
        if (_dynamicBoosts.ContainsKey(DropType.BulletCureDrop) && _dynamicBoosts[DropType.BulletCureDrop].Count > 0)
        {
            _dynamicBoosts.Remove(DropType.BulletCureDrop);
            return;
        }
        if (_dynamicBoosts.ContainsKey(DropType.BulletFireDrop) && _dynamicBoosts[DropType.BulletFireDrop].Count > 0)
        {
            _dynamicBoosts.Remove(DropType.BulletFireDrop);
            return;
        }
        if (_dynamicBoosts.ContainsKey(DropType.BulletIceDrop) && _dynamicBoosts[DropType.BulletIceDrop].Count > 0)
        {
            _dynamicBoosts.Remove(DropType.BulletIceDrop);
            return;
        }
    }

    /// <summary>
    /// Removes at most one group, the first non-empty one in the order cure, fire, ice whose first
    /// boost is unpurchased, or any such group when isNewItemPurchased is true.
    /// </summary>
    void RemoveAllStaticBulletTypes(bool isNewItemPurchased)
    {
        if (_staticBoosts.ContainsKey(DropType.BulletCureDrop) && _staticBoosts[DropType.BulletCureDrop].Count > 0)
        {
            if (!_staticBoosts[DropType.BulletCureDrop][0].isPurchased || isNewItemPurchased)
            {
                _staticBoosts.Remove(DropType.BulletCureDrop);
                return;
            }
        }
        if (_staticBoosts.ContainsKey(DropType.BulletFireDrop) && _staticBoosts[DropType.BulletFireDrop].Count > 0)
        {
            if (!_staticBoosts[DropType.BulletFireDrop][0].isPurchased || isNewItemPurchased)
            {
                _staticBoosts.Remove(DropType.BulletFireDrop);
                return;
            }
        }
        if (_staticBoosts.ContainsKey(DropType.BulletIceDrop) && _staticBoosts[DropType.BulletIceDrop].Count > 0)
        {
            if (!_staticBoosts[DropType.BulletIceDrop][0].isPurchased || isNewItemPurchased)
            {
                _staticBoosts.Remove(DropType.BulletIceDrop);
                return;
            }
        }
    }

    void SubmitBoostsLocally()
    {
        // Empty groups are removed first, so every remaining group is written and the separator
        // count below matches the group count.
        CleanEmptyStaticBoostGroup();
        StringBuilder boostString = new StringBuilder();

        int count = 0;
        int countInner = 0;
        foreach (List<Boost> item in _staticBoosts.Values)
        {
            if (item.Count > 0)
            {
                // Each group is written as the type name, "|!|", then its boosts joined by "|!|",
                // each as value|time|purchased; groups are joined by "|%|".
                boostString.Append(item[0].type);
                boostString.Append(SEPARATOR3);
                countInner = 0;
                foreach (Boost b in item)
                {
                    boostString.Append(0.0f);
                    boostString.Append(SEPARATOR);
                    boostString.Append(b.timePurchase);
                    boostString.Append(SEPARATOR);
                    boostString.Append(b.isPurchased);
                    if (countInner != item.Count - 1)
                    {
                        boostString.Append(SEPARATOR3);
                    }

                    countInner++;
                }
                if (count != _staticBoosts.Values.Count - 1)
                {
                    boostString.Append(SEPARATOR2);
                }
                count++;
            }
        }

        // With no groups left, the stored key is deleted instead of saving an empty string.
        if (_staticBoosts.Values.Count > 0)
        {
            _DataLoader.SetString(BOOSTS, boostString.ToString());
        }
        else
        {
            PlayerPrefs.DeleteKey(BOOSTS);
        }
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so this must run only once; its key set is also
    /// the list of types AddAllBoosts fills.
    /// </summary>
    void SetStacksCounts()
    {
        _boostsStackCount.Add(DropType.HealthRegain, 5);
        _boostsStackCount.Add(DropType.DamagePerHitP, 3);
        _boostsStackCount.Add(DropType.FireRateP, 3);
        _boostsStackCount.Add(DropType.MoveSpeedP, 3);
        _boostsStackCount.Add(DropType.FireBoltsCount, 1);

        _boostsStackCount.Add(DropType.BulletFireDrop, 1);
        _boostsStackCount.Add(DropType.BulletIceDrop, 1);
        _boostsStackCount.Add(DropType.BulletCureDrop, 1);
    }

    #endregion

    #region Touriments
    /// <summary>
    /// Shows the popup only on the level map and only when a state is pending, then resets the
    /// state to 0 so it shows once and records a per-level flag.
    /// </summary>
    void CheckSurvivePopUpShowing()
    {
        if (Application.loadedLevelName == "LevelMap" && _survivePopUpState != 0)
        {
            GameObject resource = Resources.Load("LevelNSurvivePopup") as GameObject;
            GameObject popup = Instantiate(resource);

            ScreenPopUp screenPopUp = popup.GetComponent<ScreenPopUp>();
            screenPopUp.Show(_survivePopUpState.ToString());
            _survivePopUpState = 0;

            PlayerPrefs.SetInt("Level" + LevelLoader.Instance.levelID.ToString() + "PopUp", 1);
        }
    }

    void CheckSurviveJournalShowing()
    {
        if (Application.loadedLevelName == "LevelMap" && _surviveJournalState != string.Empty)
        {
            ShowJournalMessage();
        }

        // The info screen appears on the level map until its flag is saved, and only while the
        // daily challenge state is 0.
        if (Application.loadedLevelName == "LevelMap" && !PlayerPrefs.HasKey("LevelMapInfo") && _dailyChallengeState == 0)
        {
            ShowInfo();
        }
    }
    #endregion

    #region Session
    /// <summary>
    /// Counts only level scenes and not the level map, then raises the event with the new total.
    /// </summary>
    void GamesInSessionCounter()
    {
        if (Application.loadedLevelName.Contains("Level") && Application.loadedLevelName != "LevelMap")
        {
            _sessionGamesCount++;
            OnGamesCountInSessionIncreased(_sessionGamesCount);
        }

    }

    #endregion

    #region Journal
    void ShowJournalMessage()
    {
        if (screenMessageJournal == null)
        {
            GameObject resource = Resources.Load("JournalMessage") as GameObject;
            screenMessageJournal = Instantiate(resource).GetComponent<ScreenMessage>();
        }

        string message = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(_surviveJournalState);
        string[] keyWords = new string[2] { "ZomBees", "ZomBee" };
        string color = "#FFD700";
        // Removes everything except digits and dots, e.g. a state of "day3_journal" becomes "3"
        // and the title becomes "Day 4".
        Regex rgx = new Regex("[^0-9.]");
        string title = "Day " + (int.Parse(rgx.Replace(_surviveJournalState, string.Empty)) + 1);

        screenMessageJournal.Show(message, title, keyWords, SEPARATOR3, color, false);
        // Clearing the state makes this journal show only once.
        _surviveJournalState = string.Empty;
        screenMessageJournal.OnClose += OnJournalMessageCloseHandler;
    }

    /// <summary>
    /// Uses the same prefab and highlight words as ShowJournalMessage, but shows the fixed intro
    /// token with the last argument set to true.
    /// </summary>
    void ShowJournalIntro()
    {
        if (screenMessageJournal == null)
        {
            GameObject resource = Resources.Load("JournalMessage") as GameObject;
            screenMessageJournal = Instantiate(resource).GetComponent<ScreenMessage>();
        }

        string message = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(_JournalIntroToken);
        string[] keyWords = new string[2] { "ZomBees", "ZomBee" };
        string color = "#FFD700";
        string title = "Intro";

        screenMessageJournal.Show(message, title, keyWords, SEPARATOR3, color, true);
        screenMessageJournal.OnClose += OnJournalIntroCloseHandler;
    }
    #endregion

    #region Callbacks
    void OnPlayerDiedHandler()
    {
        RemoveUnPurchasedBoosts();
    }

    /// <summary>
    /// The order matters: popups first, then expired static boosts are dropped, then the dynamic
    /// set is rebuilt from what remains, and the session count is updated last.
    /// </summary>
    void OnSceneLoadedHandler()
    {
        CheckSurvivePopUpShowing();
        CheckSurviveJournalShowing();
        RefreshBoosts();
        ReanimateBoosts(!Application.loadedLevelName.Contains("Tutorial"));
        GamesInSessionCounter();
    }

    /// <summary>
    /// Clears the cached flag only when the send succeeded and the level exists, then saves it so
    /// SubmitLocalCache stops resending it.
    /// </summary>
    void HandleOnProgressSaved(bool success, int levelId)
    {
        if (success && _levelStats.ContainsKey(levelId))
        {
            _levelStats[levelId].CachedLocally = false;
            SubmitScoreLocally(_levelStats[levelId]);
        }
    }

    /// <summary>
    /// Each close handler unsubscribes itself, so a later Show does not run it twice.
    /// </summary>
    void OnJournalMessageCloseHandler()
    {
        screenMessageJournal.OnClose -= OnJournalMessageCloseHandler;
        PlayerPrefs.SetInt("Level" + LevelLoader.Instance.levelID.ToString() + "Journal", 1);
    }

    void OnJournalIntroCloseHandler()
    {
        screenMessageJournal.OnClose -= OnJournalIntroCloseHandler;
        PlayerPrefs.SetInt("LevelMapJournalIntro", 1);
    }

    void OnInfoCloseHandler()
    {
        screenMessageInfo.OnClose -= OnInfoCloseHandler;

        PlayerPrefs.SetInt("LevelMapInfo", 1);

        // Closing the info screen leads into the intro journal the first time, until its flag is
        // saved.
        if (!PlayerPrefs.HasKey("LevelMapJournalIntro"))
        {
            ShowJournalIntro();
        }
    }

    /// <summary>
    /// Rebuilds the dynamic set from static boosts when a level ends, so boosts used up during play
    /// are restored, then saves the player's stats.
    /// </summary>
    void OnLevelFinishedHandler(bool isLevelCompleted)
    {
        ReanimateBoosts(true);
        _player.SavePlayerStats();
    }
    #endregion
}
