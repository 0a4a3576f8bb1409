/*
 * Holds one friend's track result and renders its millisecond time as text.
 */
using UnityEngine;
using System;
public class ST_FriendProgress  {

	public int TrackNumber;
	public string PlayerId;
	public long TrackTime;


	public ST_FriendProgress() {

	}

	public string FormatedTime {
		get {
			return ConvertGoogleScoreToTime(TrackTime);
		}
	}

	private string ConvertGoogleScoreToTime(long score) {
		TimeSpan time = TimeSpan.FromMilliseconds(score);
		// Minutes come from TotalMinutes, so hours fold into minutes; 125500 ms gives 02:05:500.
		string timeFormated = string.Format("{0:D2}:{1:D2}:{2:D3}", (int)time.TotalMinutes, time.Seconds, time.Milliseconds);
		return timeFormated;
	}
}
