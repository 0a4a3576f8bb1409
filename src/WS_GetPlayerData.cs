/*
 * Asks for one character type's stats by the player's social id; one request is sent per type.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_GetPlayerData : WS_BasePackage {
	public const string PackId = "GetPlayerData";

	private int _Type;

	public WS_GetPlayerData(int type):base(PackId) {
		_Type = type;
	}

	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();
		post.Add("social", SA_Singleton<PlayerData>.Instance.Player.PlayServiceID);
		post.Add("type", _Type);
		return post;	
	}
}
