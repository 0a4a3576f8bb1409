/*
 * Package that asks for character types for the current player's play service id, without
 * authentication and with a timeout of 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_GetCharactersTypes : WS_BasePackage {
	public const string PackId = "GetCharacters";

	public WS_GetCharactersTypes():base(PackId) {
	}

	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();
		// The id is read when data is generated, not at construction.
		post.Add("social", SA_Singleton<PlayerData>.Instance.Player.PlayServiceID);
		return post;	
	}


	public override bool AuthenticationRequired {
		get {
			return false; 
		}
	}


	public override int Timeout {
		get {
			return 5;
		}
	}
}
