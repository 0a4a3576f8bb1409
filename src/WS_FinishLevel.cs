/*
 * Reports a finished level's score, bees, kills and time with the player's social id; LevelId lets
 * a failed send still name its level in OnProgressSaved.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_FinishLevel : WS_BasePackage {
	public const string PackId = "FinishLevel";

	private LevelStatsTemplate _Level;

	public WS_FinishLevel(LevelStatsTemplate level):base(PackId) {
		_Level = level;
	}

	public int LevelId {
		get {
			return _Level.Id;
		}
	}

	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();
		// CN_WebServer calls GenerateData when sending, so the social id is read then, not when
		// the package is made.
		post.Add("social", SA_Singleton<PlayerData>.Instance.Player.PlayServiceID);
		post.Add("level", _Level.Id);
		post.Add("score", _Level.Score);
		post.Add("bees", _Level.Bees);
		post.Add("kills", _Level.Kills);
		post.Add("time", _Level.Time);
		return post;	
	}
}
