/*
 * Builds the package that reports a watched ad under the AdsWatch pack id, posting the ad network
 * name and the ad type.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_AdWatch : WS_BasePackage {
	
	public const int VIDEO_ADS_TYPE = 1;	
	public const int INTERSTISIAL_ADS_TYPE = 2;	
	
	public const string PackId = "AdsWatch";


	public string _AdNetworkName = "Undefined";

	private int _Type = VIDEO_ADS_TYPE;

	public WS_AdWatch(int type, string adNetworkName):base(PackId) {
		_Type = type;		
		_AdNetworkName = adNetworkName;
	}

	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();		
		post.Add("ads", _AdNetworkName);		
		// The type goes out as an int, 1 for video or 2 for interstitial.
		post.Add("type", _Type);
		return post;	
	}
}
