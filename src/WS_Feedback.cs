/*
 * Package that posts a user feedback message under the Feedback pack id.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_Feedback : WS_BasePackage {

	public const string PackId = "Feedback";

	private string _Msg;

	public WS_Feedback(string msg):base(PackId) {
		_Msg = msg;		
	}
	
	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();		
		post.Add("message", _Msg);
		return post;	
	}


	/// <summary>
	/// Overridden to false so feedback can be sent without authentication.
	/// </summary>
	public override bool AuthenticationRequired {
		get {
			return false; 
		}
	}
}
