/*
 * Package that asks for the config version under the GetConfigVersion pack id, posting no fields,
 * skipping authentication and overriding the timeout to 5.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_GetConfigVersion : WS_BasePackage {
	public const string PackId = "GetConfigVersion";

	public WS_GetConfigVersion():base(PackId) {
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
