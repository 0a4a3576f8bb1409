/*
 * Uploads one character type's level and points together with the player's bees and last played
 * level; all of them are read when the request is sent.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_SetPlayerData : WS_BasePackage {
	public const string PackId = "SetPlayerData";

	private int _Type;

	public WS_SetPlayerData(int type):base(PackId) {
		_Type = type;
	}

	public override Dictionary<string, object> GenerateData() {
		ZomBeesPlayer player = SA_Singleton<PlayerData>.Instance.Player;
		Dictionary<string, object> post = new Dictionary<string, object>();
		post.Add("social", player.PlayServiceID);
		post.Add("type", _Type);
		post.Add("id", player.SwarmID);
		// _Type is used to index CharactersTemplates, so it has to be a valid entry there.
		post.Add("level", player.CharactersTemplates[_Type].Level);
		post.Add("points", player.CharactersTemplates[_Type].Points);
		post.Add("bees", player.Bees);
		post.Add("last_level", player.LastPlayedLevel);
		return post;	
	}
}
