/*
 * Builds a "SocialAction" package whose data is just the network and action type ints given to the
 * constructor.
 */
using System.Collections.Generic;

public class WS_SocialAction: WS_BasePackage {

	public const string PackId = "SocialAction";

	//NETS
	public const int N_FACEBOOK = 1;
	public const int N_GOOGLE = 2;
	public const int N_TWITTER = 3;
	public const int N_INSTA = 4;
	public const int N_CREATIVE = 5;
	public const int N_TRIBE = 6;


	//ACTION TYPES
	public const int ACTION_SHARE = 1;
	public const int ACTION_VIEW = 2;

	private int _Network;
	private int _Type;

	/// <summary>
	/// Values are stored as given; nothing checks them against the N_ and ACTION_ constants.
	/// </summary>
	public WS_SocialAction(int network, int type):  base(PackId) {
		_Network = network;
		_Type 	 = type;

	}

	public override Dictionary <string, object> GenerateData() {

		Dictionary<string, object> results = new Dictionary<string, object>();
		results.Add("network", _Network);
		results.Add("type", _Type);

		return results;
	}


}
