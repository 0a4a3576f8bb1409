/*
 * Asks for all saved level results of the player's social id; the reply's levels are merged into
 * PlayerData.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_GetSaves : WS_BasePackage {
	public const string PackId = "GetSaves";

	public WS_GetSaves():base(PackId) {
	}

	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();
		post.Add("social", SA_Singleton<PlayerData>.Instance.Player.PlayServiceID);
		return post;	
	}
}
