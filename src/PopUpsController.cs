/*
 * Schedules at most one native popup per scene name (rate-us, share or invite-friends) and shows
 * it the next time that scene loads. AddPopupShow records an entry only if PlayerPrefs flags and
 * session state allow it. The three scene-loaded handlers each look for their own type, and
 * _isPopUpShowing ensures only one dialog is open until its close handler clears the flag. The
 * friends list is requested once a player connects, and a successful load is required before any
 * invite can be scheduled. Level-ups outside level scenes show a reusable popup made from a
 * Resources prefab.
 */
using UnityEngine;
using System.Collections.Generic;


public class PopUpsController : SA_Singleton<PopUpsController> 
{
	/// <summary>
	/// Of these three, only the rate constant appears in the code shown here.
	/// </summary>
	const string _rate 	 = "Rate";
	const string _remind = "Share";
	const string _decline = "Decline";

	const string _ralmelor_app_url_android 			= "https://play.google.com/store/apps/details?id=YOUR_ANDROID_APP_ID";
	const string _ralmelor_app_url_ios 				= "https://itunes.apple.com/us/app/YOUR_IOS_APP_ID";

	const string _ralmelorZombeesURL 					= "www.ralmelor.example/zombees";
	const string _shareFacebookTitleToken					= "share_facebook_title";
	const string _shareFacebookMessageToken					= "share_facebook_message";
	const string _shareFacebookImageName 					= "AppIcon";

	/// <summary>
	/// This is a percentage threshold compared against _sharePossibility.
	/// </summary>
	const int _sharePossibilityRate 						= 30;
	const string _rateusPopupTitleToken 					= "rateus_title";
	const string _rateusPopUpMessageToken					= "rateus_message";
	const string _rateusPopupResultMessageToken				= "result_message";

	const string _shareCaptionToken 						= "share_caption";
	const string _shareMessageToken 						= "share_message";

	const string _shareDialogMessage						= "share_dialog_message";
	const string _shareDialogTitle 							= "share_dialog_title";

	const string _inviteFriendsTitle 						= "invite_friends_title";
	const string _inviteFriendsMessage 						= "invite_friends_message";

	const string _rateusDoneKey								= "RateUsDone";
	const string _inviteAllFriendsDoneKey					= "InviteAllFriendsDone";

	/// <summary>
	/// Maps a scene name to the one popup type waiting for that scene.
	/// </summary>
	Dictionary<string, PopUpType> _schedule = new Dictionary<string, PopUpType>();

	Texture2D _shareFacebookImage;

	/// <summary>
	/// Rolled once per session in Awake, so the share popup is either eligible or ineligible for
	/// the whole session.
	/// </summary>
	int _sharePossibility 			= 0;
	bool _isFriendsListLoaded 	= false;
	bool _isFriendsInvited		= false;
	bool _isSharedInThisGameSession = false;
	bool _isPopUpShowing = false;

	ScreenMessage _levelUpPopUp = null;
	
	void Awake() 
	{
		// The object survives scene loads, so the schedule and the OnSceneLoaded subscriptions
		// persist from one scene to the next.
		DontDestroyOnLoad(transform.gameObject);
		// The integer Random.Range excludes its upper bound, giving 1 to 100. Share passes only
		// for rolls of 1 to 30: a roll of 31 blocks it all session.
		_sharePossibility = Random.Range(1, 101);
	}

	void OnEnable()
	{	
		LevelLoader.OnSceneLoaded += CheckRateUsPopUpShow;
		LevelLoader.OnSceneLoaded += CheckSharePopUpShow;
		LevelLoader.OnSceneLoaded += CheckInviteFriends;
		
		UM_GameServiceManager.OnPlayerConnected += LoadFriendsList;

		ZomBeesPlayer.OnLevelUp += OnLevelUpHandler;
	}

	void OnDisable()
	{
		LevelLoader.OnSceneLoaded -= CheckRateUsPopUpShow;
		LevelLoader.OnSceneLoaded -= CheckSharePopUpShow;
		LevelLoader.OnSceneLoaded -= CheckInviteFriends;

		UM_GameServiceManager.OnPlayerConnected -= LoadFriendsList;

		ZomBeesPlayer.OnLevelUp -= OnLevelUpHandler;
	}

	public void AddPopupShow(string scene, PopUpType type)
	{
		// The first type scheduled for a scene wins, and later calls for the same scene are
		// ignored even if they pass a different type.
		if(!_schedule.ContainsKey(scene))
		{
			switch (type) 
			{
				case PopUpType.RateUs:
				{
					if(PlayerPrefs.HasKey(_rateusDoneKey)) return;
				}
				break;

				case PopUpType.Share:
				{
					// Share also needs the invite-done key, so it can only be scheduled after the
					// player has accepted an invite once.
					if(_isSharedInThisGameSession || !PlayerPrefs.HasKey(_inviteAllFriendsDoneKey) || _sharePossibility > _sharePossibilityRate) return;
				}
				break;

				case PopUpType.InviteFriends:
				{
					// The friends list must already be loaded when this is called, because
					// scheduling checks that flag here and not at show time.
					if(PlayerPrefs.HasKey(_inviteAllFriendsDoneKey) || _isFriendsInvited || !_isFriendsListLoaded) return;
				}
				break;

				default:
				break;
			}

			_schedule.Add(scene, type);
		}
	}

	public void LoadFriendsList()
	{
		Debug.Log("Load friends");

		// It unsubscribes itself, so a reconnect does not request the friends list again. The
		// result handler is attached before LoadFriends so a reply is not missed.
		UM_GameServiceManager.OnPlayerConnected -= LoadFriendsList;
		UM_GameServiceManager.ActionFriendsListLoaded += HandleActionFriendsListLoaded;
		UM_GameServiceManager.Instance.LoadFriends();
	}

	public void Init() 
	{
		Debug.Log("Popups controller init");
	}

	void HandleActionFriendsListLoaded (UM_Result result)
	{
		UM_GameServiceManager.ActionFriendsListLoaded -= HandleActionFriendsListLoaded;

		if(result.IsSucceeded)
		{
            Debug.Log("OnFriendsListLoaded SUCCESS!");
            Debug.Log("Friends count : " + UM_GameServiceManager.Instance.FriendsList.Count);
			// On failure this flag stays false, which blocks both scheduling and showing an
			// invite, and nothing here calls LoadFriendsList again.
			_isFriendsListLoaded = true;
        }
        else 
		{
            Debug.Log("OnFriendsListLoaded FAIL!");
            Debug.Log("Friends count : " + UM_GameServiceManager.Instance.FriendsList.Count);
        }
	}

	void CheckRateUsPopUpShow()
	{
		if(!_isPopUpShowing)		
		{
			string scene = Application.loadedLevelName;
			
			// The keys are copied so the matching entry can be removed from _schedule inside the
			// loop.
			List<string> keys = new List<string>(_schedule.Keys);

			foreach (string key in keys)
			{
				// A scene name must match the key exactly. If another popup is open, the entry
				// stays and is checked on a later load of that scene.
				if(scene == key && _schedule[key] == PopUpType.RateUs)
				{
					_isPopUpShowing = true;
					
					string dialogTitle = LocalizationConfig.Instance.GetWordByCurrentLocalization(_rateusPopupTitleToken);
					string dialogMessage = LocalizationConfig.Instance.GetWordByCurrentLocalization(_rateusPopUpMessageToken);

					MobileNativeRateUs popup = new MobileNativeRateUs(dialogTitle, dialogMessage);
					popup.SetAppleId(_ralmelor_app_url_ios);
					popup.SetAndroidAppUrl(_ralmelor_app_url_android);
					popup.OnComplete += OnRateClose;
					popup.Start();
					
					// Removing the entry makes each scheduled popup show at most once.
					_schedule.Remove(key);
					
					break;
				}
			}
		}
	}
	
	void CheckSharePopUpShow()
	{
		if(!_isPopUpShowing)
		{
			string scene = Application.loadedLevelName;
			
			List<string> keys = new List<string>(_schedule.Keys);

			foreach (string key in keys)
			{
				if(scene == key && _schedule[key] == PopUpType.Share)
				{
					_isPopUpShowing = true;
					// This is set when the dialog appears, not when the player shares, so
					// declining still blocks further share popups this session.
					_isSharedInThisGameSession = true;

					string dialogTitle = LocalizationConfig.Instance.GetWordByCurrentLocalization(_shareDialogTitle);
					string dialogMessage = LocalizationConfig.Instance.GetWordByCurrentLocalization(_shareDialogMessage);

					MobileNativeDialog popup = new MobileNativeDialog(dialogTitle, dialogMessage);
					popup.OnComplete += OnShareClose;

					_schedule.Remove(key);

					break;
				}
			}
		}
	}

	void CheckInviteFriends()
	{
		if(!_isPopUpShowing && _isFriendsListLoaded)
		{
			string scene = Application.loadedLevelName;

			List<string> keys = new List<string>(_schedule.Keys);
			
			foreach (string key in keys)
			{
				if(scene == key && _schedule[key] == PopUpType.InviteFriends)
				{
					_isPopUpShowing = true;
					_isFriendsInvited = true;

					string dialogTitle = LocalizationConfig.Instance.GetWordByCurrentLocalization(_inviteFriendsTitle);
					string dialogMessage = LocalizationConfig.Instance.GetWordByCurrentLocalization(_inviteFriendsMessage);
					
					MobileNativeDialog popup = new MobileNativeDialog(dialogTitle, dialogMessage);
					popup.OnComplete += OnInviteFriendsClose;
					
					_schedule.Remove(key);
					
					break;
				}
			}
		}
	}

	void OnRateClose(MNDialogResult result)
	{ 
 	   switch(result) 
 	   {
 	       case MNDialogResult.RATED:
			{
				// Only RATED stores the done key. Any other result leaves rate-us eligible to be
				// scheduled again.
				PlayerPrefs.SetInt(_rateusDoneKey, 1);

				string title = LocalizationConfig.Instance.GetWordByCurrentLocalization(_rateusPopupTitleToken);
				string message = LocalizationConfig.Instance.GetWordByCurrentLocalization(_rateusPopupResultMessageToken);
				
				MobileNativeMessage popup = new MobileNativeMessage(title, message);
			}
 	       break;
 	   }

		// This is reset for every result. Without it, no later popup would ever pass the guard.
		_isPopUpShowing = false;
	}

	void OnShareClose(MNDialogResult result)
	{
		switch(result) 
		{
    		case MNDialogResult.YES:
			{
				string shareMessage = LocalizationConfig.Instance.GetWordByCurrentLocalization(_shareCaptionToken);
				string description = LocalizationConfig.Instance.GetWordByCurrentLocalization(_shareMessageToken); 
				// The link is appended after a newline, below the localized message text.
				description += "\n" + _ralmelorZombeesURL;
				
				UM_ShareUtility.ShareMedia(shareMessage, description);
				Debug.Log("YES button pressed");
			}

    		break;
		}

		if(result == MNDialogResult.YES)
		{
			// The thank-you message reuses the rate-us title and result tokens.
			string title = LocalizationConfig.Instance.GetWordByCurrentLocalization(_rateusPopupTitleToken);
			string message = LocalizationConfig.Instance.GetWordByCurrentLocalization(_rateusPopupResultMessageToken);

			MobileNativeMessage popup = new MobileNativeMessage(title, message);
		}

		_isPopUpShowing = false;
	}

	void OnInviteFriendsClose(MNDialogResult result)
	{
		switch(result) 
		{
			case MNDialogResult.YES:
			{
				// Setting this key stops further invites and makes share popups schedulable.
				PlayerPrefs.SetInt(_inviteAllFriendsDoneKey, 1);

				string title = LocalizationConfig.Instance.GetWordByCurrentLocalization(_inviteFriendsTitle);

				GP_AppInviteBuilder builder  = new GP_AppInviteBuilder(title);
				builder.SetMessage("Take a look at Zombees for Charity! " + _ralmelorZombeesURL);

				GP_AppInvitesController.Instance.StartInvitationDialog(builder);
			}
			
			break;
		}
		
		if(result == MNDialogResult.YES)
		{
			string title = LocalizationConfig.Instance.GetWordByCurrentLocalization(_rateusPopupTitleToken);
			string message = LocalizationConfig.Instance.GetWordByCurrentLocalization(_rateusPopupResultMessageToken);
			
			MobileNativeMessage popup = new MobileNativeMessage(title, message);
		}
		
		_isPopUpShowing = false;
	}

	void LoadShareImage()
	{
		_shareFacebookImage = Resources.Load (_shareFacebookImageName) as Texture2D;
	}

	void OnLevelUpHandler(int level)
	{
        // Scenes whose names contain "Level" are skipped unless they also contain "LevelMap". For
        // example, "Level3" is skipped, while "LevelMap" and "Menu" show the popup.
        if(Application.loadedLevelName.Contains("Level") 
        	&& !Application.loadedLevelName.Contains("LevelMap"))
        {
            return;
        }

        // The popup is created once and reused. If the prefab lacks ScreenMessage, the field stays
        // null and the next level-up loads the prefab again.
        if(_levelUpPopUp == null)
        {
            GameObject prefab = Resources.Load("LevelupPopup") as GameObject;
            _levelUpPopUp = Instantiate(prefab).GetComponent<ScreenMessage>();

             if(_levelUpPopUp == null)
             {
                Debug.LogError("Check Levelup Popup prefab, ScreenMessage component is null!");
                return;
            }
        }

        _levelUpPopUp.Show(level.ToString(), false);
	}
}
