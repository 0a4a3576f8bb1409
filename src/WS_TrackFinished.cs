/*
 * Reports a finished race under the "UserRace" id, sending the player id with track number and
 * time only while the game service manager is connected.
 */
using System.Collections.Generic;
using UnityEngine;


public class WS_TrackFinished : WS_BasePackage {

	public const string PackId = "UserRace";

	int _TrackNumber;
	long _Time;

	
	public WS_TrackFinished(long time, int trackNumber):  base(PackId) {
		_TrackNumber = trackNumber;
		_Time = time;
	}

	public override Dictionary <string, object> GenerateData() {
		
		Dictionary<string, object> results = new Dictionary<string, object>();

		//if we have connection with play market
		if(UM_GameServiceManager.Instance.IsConnected) {
			results.Add("user_id", UM_GameServiceManager.Instance.Player.PlayerId);
			results.Add("race_id", _TrackNumber);
			results.Add("time", _Time);
		} 

		return results;
	}


	/// <summary>
	/// Without a connection nothing is sent, matching GenerateData, which adds no fields in that
	/// case.
	/// </summary>
	public override void Send() {

		//if we have connection with play market
		if(UM_GameServiceManager.Instance.IsConnected) {
			base.Send();
		} 


	}

}
