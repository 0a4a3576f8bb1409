/*
 * Keeps the player's progress: bees, total kills, total play time, last played level, a swarm id,
 * and a level-and-points record per character type. The constructor loads it from an
 * IPlayerDataLoader, and SavePlayerStats writes it back locally and then to the server. MergeTypes
 * sets how many characters to expect and requests stats for local-only types. MergePlayerStats
 * takes one type's server stats, keeps whichever side is ahead, and raises OnCharactersLoaded once
 * the expected count is reached. UpdateStats and SetPoints change the current character's record
 * through RanksConfig, while SetCharacterType picks which record Level and Points read.
 */
using UnityEngine;
using System.Collections.Generic;
using VoodooSec;


/// <summary>
/// One character's record: its type, a level (1 by default) and unsigned points. Only level and
/// points can change after construction.
/// </summary>
public class ZomBeesCharacterTemplate
{
    int _type;
    int _level = 1;
    uint _points;

    public ZomBeesCharacterTemplate() { }

    public ZomBeesCharacterTemplate(int type, int level, uint points)
    {
        _type = type;
        _level = level;
        _points = points;
    }

    public int Type { get { return _type; } }
    public int Level { get { return _level; } set { _level = value; } }
    public uint Points { get { return _points; } set { _points = value; } }

    public void UpdateStats(int level, uint points)
    {
        _level = level;
        _points = points;
    }
}

public class ZomBeesPlayer
{
    /// <summary>
    /// Returned by PlayServiceID until the game service reports a player, after which it is
    /// overwritten.
    /// </summary>
    string _playServiceID = "9379992";

    const string PLAYER_SWARM_ID = "___PLAYER_SWARM_ID";

    const string PLAYER_LEVEL = "___PLAYER_LEVEL";
    const string PLAYER_BEES = "___PLAYER_BEES";
    const string PLAYER_POINTS = "___PLAYER_POINTS";
    const string PLAYER_LAST_PLAYED_LEVEL = "___PLAYER_LAST_PLAYED_LEVEL";
    const string PLAYER_TOTAL_KILLS = "___PLAYER_TOTAL_KILLS";
    const string PLAYER_TOTAL_TIME = "___PLAYER_TOTAL_TIME";
    /// <summary>
    /// Three parallel arrays are stored under these keys, and index i in each describes the same
    /// character.
    /// </summary>
    const string CHARACTERS_TYPES = "___PLAYER_TYPES";
    const string CHARACTERS_LEVELS = "___PLAYERS_LEVELS";
    const string CHARACTERS_POINTS = "___PLAYERS_POINTS";

    //Action event Broadcasted when player stats updated
    public static event System.Action OnStatsUpdated = delegate { };
    //Action event Broadcasted when player stats loaded
    public static event System.Action OnStatsLoaded = delegate { };
    //Action event Broadcasted when player substats changed
    public static event System.Action<int> OnLevelUp = delegate { };
    /// <summary>
    /// OnCharacterUnlocked carries the unlocked type, OnCharacterChanged the new current type, and
    /// OnCharactersLoaded is raised here only with true.
    /// </summary>
    public static event System.Action<int> OnCharacterUnlocked = delegate { };
    public static event System.Action<bool> OnCharactersLoaded = delegate { };
    public static event System.Action<int> OnCharacterChanged = delegate { };


    int _swarmID;
    /// <summary>
    /// Keyed by character type; the constructor always makes sure type 1 exists.
    /// </summary>
    Dictionary<int, ZomBeesCharacterTemplate> _charactersTemplates = new Dictionary<int, ZomBeesCharacterTemplate>();
    /// <summary>
    /// Level, Points, SetPoints and UpdateStats all index the dictionary with this type, so it must
    /// be a key there or those calls throw KeyNotFoundException.
    /// </summary>
    int _currentType = 1;
    int _lastPlayedLevel = 1;
    int _bees;
    int _total_kills;
    System.TimeSpan _total_time;
    IPlayerDataLoader _dataLoader;

    /// <summary>
    /// availableCharactersCount is the number of characters expected from the server and
    /// loadedCharactersCounter the number merged so far; they drive IsCharactersLoaded and
    /// OnCharactersLoaded.
    /// </summary>
    int availableCharactersCount;
    int loadedCharactersCounter;
    bool isCharactersAvailable;

    /// <summary>
    /// While false, UpdateStats still adds bees, kills and time but leaves points and level
    /// unchanged.
    /// </summary>
    public bool isLevelUpAvailable;

    private ZomBeesPlayer() { }

    /// <summary>
    /// Сonstructor of Player class
    /// </summary>
    /// <param name="loader">Instance data loader</param>
    public ZomBeesPlayer(IPlayerDataLoader loader)
    {
        _dataLoader = loader;
        _swarmID = loader.GetInt(PLAYER_SWARM_ID);

        if (loader.HasKey(CHARACTERS_TYPES))
        {
            int[] types = loader.GetIntArray(CHARACTERS_TYPES);
            int[] levels = loader.GetIntArray(CHARACTERS_LEVELS);
            int[] points = loader.GetIntArray(CHARACTERS_POINTS);

            // levels and points are read with the same index, so they must be at least as long as
            // types; a repeated type makes Add throw.
            for(int i = 0; i < types.Length; i++)
            {
                // Points are saved as int and cast back to uint here, so the round trip returns
                // the same value.
                _charactersTemplates.Add(types[i], new ZomBeesCharacterTemplate(types[i], levels[i], (uint)points[i]));
            }
        }
        // A stored negative bee count becomes 0; when the key is missing, GetInt's result is used
        // directly.
        _bees = loader.HasKey(PLAYER_BEES) && loader.GetInt(PLAYER_BEES) < 0 ? 0 : loader.GetInt(PLAYER_BEES);
        _lastPlayedLevel = loader.HasKey(PLAYER_LAST_PLAYED_LEVEL) ? loader.GetInt(PLAYER_LAST_PLAYED_LEVEL) : 1;
        _total_kills = loader.HasKey(PLAYER_TOTAL_KILLS) ? loader.GetInt(PLAYER_TOTAL_KILLS) : 0;
        // Time is only ever added in whole seconds, so the TotalSeconds string written on save has
        // no fraction and int.Parse can read it back.
        _total_time = loader.HasKey(PLAYER_TOTAL_TIME) ? new System.TimeSpan(0, 0, int.Parse(loader.GetString(PLAYER_TOTAL_TIME))) : System.TimeSpan.Zero;
        // Makes sure type 1, at level 1 with 0 points, always exists, so the default _currentType
        // is a valid key.
        if(!_charactersTemplates.ContainsKey(1))
        {
            _charactersTemplates.Add(1, new ZomBeesCharacterTemplate(1, 1, 0));
        }
        Debug.Log("---------------------------------------------BEES: " + _bees);
        // Raised from inside the constructor, so only handlers subscribed before the player is
        // created receive it.
        if (OnStatsLoaded != null)
            OnStatsLoaded();
    }

    public void MergeTypes(int[] types)
    {
        // The expected count starts at the server list's length; each local type missing from that
        // list adds one and triggers its own stats load.
        availableCharactersCount = types.Length;
        foreach(var cTemplate in _charactersTemplates.Values)
        {
            bool isAvailable = false;
            foreach (int i in types)
            {
                if(cTemplate.Type == i)
                {
                    isAvailable = true;
                }
            }
            // ST_WebServerManager loads each type the server lists; a character only this device
            // has is loaded as well, so MergePlayerStats sends its stats up when they are ahead.
            if (!isAvailable)
            {
                ST_WebServerManager.LoadPlayerStats(cTemplate.Type);
                availableCharactersCount++;
            }
        }
    }

    public void MergePlayerStats(int type, int id, int level, int bees, uint points, int lastPlayerLevel)
    {
        // A server id of 0 keeps the current swarm id.
        _swarmID = id == 0 ? _swarmID : id;
        if (_charactersTemplates.Count > 0 && _charactersTemplates.ContainsKey(type))
        {
            // The server wins if either its points or its level is higher. The local record is
            // pushed only when neither is higher and the local side is ahead in one of them. For
            // example, local 500 points at level 3 against server 400 at level 4 becomes 400
            // points at level 4.
            if(points > _charactersTemplates[type].Points || level > _charactersTemplates[type].Level)
            {
                _charactersTemplates[type].UpdateStats(level, points);
            }
            else if(_charactersTemplates[type].Points > points || _charactersTemplates[type].Level > level)
            {
                (new WS_SetPlayerData(type)).Send();
            }
        }
        else if (_charactersTemplates.Count == 0 || !_charactersTemplates.ContainsKey(type))
        {
            // A type unknown locally is added exactly as the server sent it.
            _charactersTemplates.Add(type, new ZomBeesCharacterTemplate(type, level, points));
        }
        // Adding zeros changes no totals. When isLevelUpAvailable is set, it still recomputes the
        // current character's level and raises OnStatsUpdated.
        UpdateStats(0, 0, 0, 0);

        loadedCharactersCounter++;
        // Because the test is >=, once the expected count is reached every further merge raises
        // the event again.
        if (loadedCharactersCounter >= availableCharactersCount)
            OnCharactersLoaded(true);

        if (OnStatsLoaded != null)
            OnStatsLoaded();

        Debug.Log("MergePlayerStats type " + type + "id " + id + "level " + level + "bees " + bees + "points " + points + "lastPlayerLevel " + lastPlayerLevel);
    }

    public void SetPoints(uint points)
    {
        int currentLevel = _charactersTemplates[_currentType].Level;
        _charactersTemplates[_currentType].Points = points;
        // Points are replaced rather than added, and the level becomes whatever RanksConfig gives
        // for them; OnLevelUp fires only when it is higher than before.
        int newLevel = RanksConfig.Instance.UpdateLevel(_charactersTemplates[_currentType].Points);
        _charactersTemplates[_currentType].Level = newLevel;

        if (currentLevel < newLevel && OnLevelUp != null)
            OnLevelUp(newLevel);

        if (OnStatsUpdated != null)
            OnStatsUpdated();
    }

    /// <summary>
    /// Updates the stats.
    /// </summary>
    /// <param name="points">Points to add</param>
    /// <param name="bees">Bees to add</param>
    /// <param name="kills">Kills to add</param>
    /// <param name="time_seconds">Play time to add, in seconds</param>
    public void UpdateStats(uint points, int bees, int kills, int time_seconds)
    {
        _bees += bees;
        _total_kills += kills;
        _total_time = _total_time.Add(new System.TimeSpan(0, 0, time_seconds));
        Debug.Log("---------------------------------------------BEES: " + _bees);
        // Totals are updated before this check, so they change even when points and level do not.
        if (!isLevelUpAvailable)
            return;

        int currentLevel = _charactersTemplates[_currentType].Level;
        uint oldPoints = _charactersTemplates[_currentType].Points;
        uint newPoints = oldPoints + points;
        // Unlike SetPoints, this also passes the current level to RanksConfig.
        int newLevel = RanksConfig.Instance.UpdateLevel(newPoints, currentLevel);
        if (currentLevel < newLevel)
        {
            if (OnLevelUp != null)
                OnLevelUp(newLevel);
        }
        _charactersTemplates[_currentType].UpdateStats(newLevel, newPoints);

        if (OnStatsUpdated != null)
            OnStatsUpdated();
    }

    /// <summary>
    /// Saves the player stats (both local and server).
    /// </summary>
    public void SavePlayerStats()
    {
        // The local save runs first; after that, one server command is sent per character type.
        SavePlayerStatsLocally();

        SavePlayerStatsOnServer();
        Debug.Log("_player.SavePlayerStats ();");
    }

    public void SetCharacterType(int type)
    {
        _currentType = type;
        if (OnCharacterChanged != null)
            OnCharacterChanged(_currentType);
    }

    public void UnlockCharacter(int type)
    {
        // A type that is already unlocked is logged and ignored, and no event is raised.
        if (_charactersTemplates.ContainsKey(type))
        {
            Debug.Log("Character type: " + type + " already unlocked!");
            return;
        }
        // Unlocked characters start at level 2 with 0 points, unlike type 1, which starts at level
        // 1; their server stats are requested straight away.
        _charactersTemplates.Add(type, new ZomBeesCharacterTemplate(type, 2, 0));
        ST_WebServerManager.LoadPlayerStats(type);
        SavePlayerStatsLocally();
        if (OnCharacterUnlocked != null)
            OnCharacterUnlocked(type);
    }

    /// <summary>
    /// Save player stats to instance data loader (locally device file)
    /// </summary>
    void SavePlayerStatsLocally()
    {
        _dataLoader.SetInt(PLAYER_SWARM_ID, _swarmID);
        int[] types = new int[_charactersTemplates.Count];
        int[] levels = new int[_charactersTemplates.Count];
        int[] points = new int[_charactersTemplates.Count];
        int counter = 0;
        // Fills the arrays in the dictionary's enumeration order, keeping index i aligned across
        // all three as the constructor expects.
        foreach(var v in _charactersTemplates.Values)
        {
            types[counter] = v.Type;
            levels[counter] = v.Level;
            points[counter] = (int)v.Points;
            counter++;
        }
        _dataLoader.SetIntArray(CHARACTERS_TYPES, types);
        _dataLoader.SetIntArray(CHARACTERS_LEVELS, levels);
        _dataLoader.SetIntArray(CHARACTERS_POINTS, points);
        _dataLoader.SetInt(PLAYER_BEES, _bees);
        _dataLoader.SetInt(PLAYER_LAST_PLAYED_LEVEL, _lastPlayedLevel);
        _dataLoader.SetInt(PLAYER_TOTAL_KILLS, _total_kills);
        _dataLoader.SetString(PLAYER_TOTAL_TIME, _total_time.TotalSeconds.ToString());
    }

    /// <summary>
    /// Save player stats to server
    /// </summary>
    void SavePlayerStatsOnServer()
    {
        foreach(var c in _charactersTemplates.Values) 
        {
            WS_SetPlayerData command = new WS_SetPlayerData(c.Type);
            command.Send();
        }
    }

    public int SwarmID { get { return _swarmID; } }

    public int Level { get {
            // During a daily challenge (nonzero DailyChallengeState), Level reports a fixed 80
            // instead of the current character's level.
            if (PlayerData.Instance.DailyChallengeState != 0)
            {
                return 80;
            }
            return _charactersTemplates[_currentType].Level; } }
    
    /// <summary>
    /// Gets the bees.
    /// </summary>
    /// <value>The bees.</value>
    public int Bees { get { return _bees; } }
    public uint Points { get { return _charactersTemplates[_currentType].Points; } }
    public int Kills { get { return _total_kills; } }
    public System.TimeSpan TotalTime { get { return _total_time; } }
    public int LastPlayedLevel { get { return _lastPlayedLevel; } }
    public string PlayServiceID
    {
        get
        {
            // Once the game service has a player, that id replaces the stored value and stays even
            // if the player later becomes null.
            if (UM_GameServiceManager.Instance.Player != null)
                _playServiceID = UM_GameServiceManager.Instance.Player.PlayerId;
            return _playServiceID;
        }
    }
    public Dictionary<int, ZomBeesCharacterTemplate> CharactersTemplates { get { return _charactersTemplates; } }
    public int CurrentCharacterType { get { return _currentType; } }
    /// <summary>
    /// Also true when both counts are 0, for example before MergeTypes has run.
    /// </summary>
    public bool IsCharactersLoaded { get { return availableCharactersCount == loadedCharactersCounter; } }
}
