/*
 * Requests charity campaign info with empty data and no session; ST_WebServerManager turns the
 * reply into ST_CampaignInfo.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_CharityCampaign : WS_BasePackage {
	public const string PackId = "CharityCampaign";

	public WS_CharityCampaign():base(PackId) {
	}

	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();
		return post;	
	}


	public override bool AuthenticationRequired {
		get {
			return false; 
		}
	}
}
