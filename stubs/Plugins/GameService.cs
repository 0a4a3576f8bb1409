// Stands in for the sign-in and leaderboards plug-in (UM_GameServiceManager and its UM_ types): a
// local player (PluginHost.PlayerId and PlayerName) that connects on Connect() unless
// PluginHost.SignInRefused; scores kept in memory on the manager, so they go with it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UM_ConnectionState {
	DISCONNECTED,
	CONNECTED
}

public enum UM_CollectionType {
	GLOBAL,
	FRIENDS
}

public enum UM_TimeSpan {
	ALL_TIME
}

public class SA_Error {

	public int Code;
	public string Description;

	public SA_Error(int code, string description) {
		Code = code;
		Description = description;
	}
}

public class UM_Result {

	public SA_Error Error;

	public UM_Result(SA_Error error) {
		Error = error;
	}

	public bool IsSucceeded {
		get {
			return Error == null;
		}
	}
}

public class UM_LeaderboardResult : UM_Result {

	public UM_Leaderboard Leaderboard;

	public UM_LeaderboardResult(UM_Leaderboard leaderboard, SA_Error error) : base(error) {
		Leaderboard = leaderboard;
	}
}

public class UM_Player {

	public string PlayerId;
	public string Name;
	public Texture2D SmallPhoto = null;

	public UM_Player(string playerId, string name) {
		PlayerId = playerId;
		Name = name;
	}
}

public class UM_Score {

	public UM_Player Player;
	public string LeaderboardId;
	public long LongScore;
	public int Rank;

	public UM_Score(UM_Player player, string leaderboardId, long score, int rank) {
		Player = player;
		LeaderboardId = leaderboardId;
		LongScore = score;
		Rank = rank;
	}

	/// <summary>The score read as milliseconds.</summary>
	public TimeSpan TimeScore {
		get {
			return TimeSpan.FromMilliseconds(LongScore);
		}
	}

	public bool IsValid {
		get {
			return Player != null;
		}
	}
}

public class UM_Leaderboard {

	public string id;
	public bool CurrentPlayerScoreLoaded = false;

	// best score by player id
	internal Dictionary<string, UM_Score> Best = new Dictionary<string, UM_Score>();
	internal Dictionary<UM_CollectionType, List<UM_Score>> Scores = new Dictionary<UM_CollectionType, List<UM_Score>>();
	internal Dictionary<UM_CollectionType, UM_Score> CurrentPlayerScores = new Dictionary<UM_CollectionType, UM_Score>();

	public UM_Leaderboard(string id) {
		this.id = id;
	}

	public List<UM_Score> GetScoresList(UM_TimeSpan timeSpan, UM_CollectionType collection) {
		List<UM_Score> scores;
		return Scores.TryGetValue(collection, out scores) ? scores : new List<UM_Score>();
	}

	public UM_Score GetCurrentPlayerScore(UM_TimeSpan timeSpan, UM_CollectionType collection) {
		UM_Score score;
		CurrentPlayerScores.TryGetValue(collection, out score);
		return score;
	}

	/// <summary>
	/// The best scores of the collection, highest first, ranked from 1. FRIENDS holds the player
	/// and the players in friends.
	/// </summary>
	internal List<UM_Score> Ranked(UM_CollectionType collection, UM_Player player, List<string> friends) {
		List<UM_Score> ranked = new List<UM_Score>();
		foreach(UM_Score score in Best.Values) {
			if(collection == UM_CollectionType.GLOBAL || score.Player.PlayerId == player.PlayerId || friends.Contains(score.Player.PlayerId)) {
				ranked.Add(score);
			}
		}
		ranked.Sort((a, b) => b.LongScore.CompareTo(a.LongScore));
		for(int i = 0; i < ranked.Count; i++) {
			ranked[i] = new UM_Score(ranked[i].Player, id, ranked[i].LongScore, i + 1);
		}
		return ranked;
	}

	internal void LoadCurrentPlayerScores(UM_Player player, List<string> friends) {
		foreach(UM_CollectionType collection in new UM_CollectionType[] { UM_CollectionType.GLOBAL, UM_CollectionType.FRIENDS }) {
			CurrentPlayerScores[collection] = Ranked(collection, player, friends).Find(s => s.Player.PlayerId == player.PlayerId);
		}
		CurrentPlayerScoreLoaded = true;
	}
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager> {

	public static event Action OnPlayerConnected = delegate {};
	public static event Action OnPlayerDisconnected = delegate {};
	public static event Action<UM_LeaderboardResult> ActionScoreSubmitted = delegate {};
	public static event Action<UM_LeaderboardResult> ActionScoresListLoaded = delegate {};
	public static event Action<UM_Result> ActionLeaderboardsInfoLoaded = delegate {};
	public static event Action<UM_Result> ActionFriendsListLoaded = delegate {};

	private Dictionary<string, UM_Leaderboard> _leaderboards = new Dictionary<string, UM_Leaderboard>();

	public UM_Player Player { get; private set; }
	public UM_ConnectionState ConnectionSate { get; private set; }
	public List<string> FriendsList { get; } = new List<string>();

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public bool IsConnected {
		get {
			return ConnectionSate == UM_ConnectionState.CONNECTED;
		}
	}

	/// <summary>
	/// Connects at once with no sign-in screen, where the plug-in signs in to the platform's game
	/// service and reports later.
	/// </summary>
	public void Connect() {
		if(IsConnected) {
			return;
		}

		if(PluginHost.SignInRefused) {
			OnPlayerDisconnected();
		} else {
			Player = new UM_Player(PluginHost.PlayerId, PluginHost.PlayerName);
			ConnectionSate = UM_ConnectionState.CONNECTED;
			OnPlayerConnected();
		}
	}

	public UM_Leaderboard GetLeaderboard(string leaderboardId) {
		if(!_leaderboards.ContainsKey(leaderboardId)) {
			_leaderboards.Add(leaderboardId, new UM_Leaderboard(leaderboardId));
		}
		return _leaderboards[leaderboardId];
	}

	public void SubmitScore(string leaderboardId, long score) {
		UM_Leaderboard leaderboard = GetLeaderboard(leaderboardId);
		if(IsConnected) {
			UM_Score best;
			if(!leaderboard.Best.TryGetValue(Player.PlayerId, out best) || best.LongScore < score) {
				leaderboard.Best[Player.PlayerId] = new UM_Score(Player, leaderboardId, score, 0);
			}
			leaderboard.LoadCurrentPlayerScores(Player, FriendsList);
		}
		ActionScoreSubmitted(new UM_LeaderboardResult(leaderboard, ConnectionError()));
	}

	public void LoadTopScores(string leaderboardId, int maxResults, UM_TimeSpan timeSpan, UM_CollectionType collection) {
		UM_Leaderboard leaderboard = GetLeaderboard(leaderboardId);
		if(IsConnected) {
			List<UM_Score> top = leaderboard.Ranked(collection, Player, FriendsList);
			if(top.Count > maxResults) {
				top.RemoveRange(maxResults, top.Count - maxResults);
			}
			leaderboard.Scores[collection] = top;
		}
		ActionScoresListLoaded(new UM_LeaderboardResult(leaderboard, ConnectionError()));
	}

	public void LoadLeaderboardsInfo() {
		if(IsConnected) {
			foreach(UM_Leaderboard leaderboard in _leaderboards.Values) {
				leaderboard.LoadCurrentPlayerScores(Player, FriendsList);
			}
		}
		ActionLeaderboardsInfoLoaded(new UM_Result(ConnectionError()));
	}

	public void LoadFriends() {
		// Only reports the connection state and never fills FriendsList, where the plug-in loads
		// the player's friends from the service.
		ActionFriendsListLoaded(new UM_Result(ConnectionError()));
	}

	public void ShowLeaderBoardUI(string leaderboardId) {
		// Only logs the id; the plug-in opens the platform's native leaderboard screen.
		Debug.Log("ShowLeaderBoardUI " + leaderboardId);
	}

	private SA_Error ConnectionError() {
		return IsConnected ? null : new SA_Error(1, "Player is not connected");
	}
}
