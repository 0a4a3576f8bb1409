/*
 * Package that requests the config under the GetConfig pack id, posting no fields, skipping
 * authentication and overriding the timeout to 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_GetConfig : WS_BasePackage {
	public const string PackId = "GetConfig";

	public WS_GetConfig():base(PackId) {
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


	public override int Timeout {
		get {
			return 5;
		}
	}
}
