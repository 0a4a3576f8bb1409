/*
 * Initialize sends a charity campaign request to the server. The handler stores the reply in
 * currentCharityCampaignInfo and raises OnCharityInfoLoaded. Because the handler unsubscribes
 * itself, only the first campaign info delivered after Awake is taken.
 */
using System;
using UnityEngine;

public class ST_CharityCampaignController : SA_Singleton<ST_CharityCampaignController>
{
	public static event Action OnCharityInfoLoaded = delegate {};

	public ST_CampaignInfo currentCharityCampaignInfo;

	void Awake() {
		DontDestroyOnLoad(this.gameObject);

		ST_WebServerManager.OnCampaignInfoLoaded += HandleOnCampaignInfoLoaded;
	}

	public void Initialize() {
		WS_CharityCampaign command = new WS_CharityCampaign();
		command.Send();
	}

	void HandleOnCampaignInfoLoaded (ST_CampaignInfo info)
	{
		ST_WebServerManager.OnCampaignInfoLoaded -= HandleOnCampaignInfoLoaded;

		currentCharityCampaignInfo = info;
		OnCharityInfoLoaded();
	}
}
