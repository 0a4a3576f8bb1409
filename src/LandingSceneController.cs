/*
 * Boot controller that persists across scenes, loads the game configs and services at startup,
 * then opens the main menu and chains online steps through one-shot event handlers. Awake sets
 * frame rate and platform options and loads configs; Start initializes analytics, ads and charity
 * data before connecting. After game services connect it requests character types, waits for
 * player stats, loads saves and finally submits the local cache, each handler unsubscribing itself
 * so the chain runs once. A failure at any step stops the chain or falls through to connecting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class LandingSceneController : SA_Singleton<LandingSceneController>
{
    [SerializeField] private GameObject loadingConfigIndication;

    // Set once the first scene has opened; later scene loads fade the loader screen in and out.
    public bool isInit;

    private void Awake()
    {
        // Keeps this controller, and the isInit flag LevelLoader reads, alive across scene loads.
        DontDestroyOnLoad(this.gameObject);
        Application.targetFrameRate = 30;
        ISN_Singleton<IOSNotificationController>.instance.RequestNotificationPermissions();

        if (Application.platform == RuntimePlatform.Android)
        {
            SA_Singleton<ImmersiveMode>.Instance.EnableImmersiveMode();
        }

        SA_Singleton<PlayerData>.Instance.Init();
        SA_Singleton<EnemiesConfig>.Instance.LoadEnemiesConfig();
        SA_Singleton<CharactersConfig>.Instance.LoadCharactersConfig();
        SA_Singleton<DaysConfig>.Instance.LoadDaysConfig();
        SA_Singleton<DropConfig>.Instance.LoadDropsConfig();
        SA_Singleton<WeaponsConfig>.Instance.LoadWeaponsConfig();
        SA_Singleton<BulletsConfig>.Instance.LoadBulletsConfig();
        SA_Singleton<RanksConfig>.Instance.LoadRanksConfigs();
        SA_Singleton<LocalizationConfig>.Instance.LoadLocalizationConfig();
        SA_Singleton<ScenesConfig>.Instance.LoadScenesConfig();
        SA_Singleton<PopUpsController>.Instance.Init();
        SA_Singleton<AdsController>.Instance.Init();

        // Resets the stored MainMenu flag to 0 on every launch.
        PlayerPrefs.SetInt("MainMenu", 0);
    }

    private void Start()
    {
        // Runs after this object's Awake, so configs loaded there are ready before analytics, ad
        // mediation and charity data initialize.
        SA_Singleton<UAnalytics>.Instance.Init();
        SA_Singleton<ST_AdMediationController>.Instance.Initialize();
        SA_Singleton<ST_CharityCampaignController>.Instance.Initialize();
        PlayServiceConnectionStart();
    }

    private void HandleOnConfigVersionLoaded(bool success, int version)
    {
        if (success)
        {
            // Only a server config version newer than the stored one triggers a download: server 5
            // over stored 4 fetches, 4 over 4 connects straight away.
            if (version > SA_Singleton<PlayerData>.Instance.ConfigVersion)
            {
                // Subscribed before sending so the GetConfig reply is caught; connecting waits
                // until that reply arrives.
                ST_WebServerManager.PackageReceived += HandlePackageReceived;
                WS_GetConfig wsGetConfig = new WS_GetConfig();
                wsGetConfig.Send();
            }
            else
            {
                PlayServiceConnectionStart();
            }
            // Reaching the server marks the connection as available, whichever branch ran.
            ST_WebServerManager.InternetConection = true;
        }
        else
        {
            // A failed version check still continues to the menu and service connection with the
            // stored config.
            PlayServiceConnectionStart();
            Debug.LogWarning("GET Configuration Version FAILED");
        }
    }


    private void HandlePackageReceived(string packageId)
    {
        // Other packages are ignored and the handler stays subscribed until the GetConfig package
        // arrives.
        if (packageId.Equals("GetConfig"))
        {
            ST_WebServerManager.PackageReceived -= HandlePackageReceived;
            PlayServiceConnectionStart();
        }
    }

    private void PlayServiceConnectionStart()
    {
        // The main menu load starts before any service connects, so the menu does not wait on the
        // network.
        GoToMainMenu();
        // Both handlers detach both subscriptions on either outcome, so only the first connect or
        // disconnect result is handled.
        UM_GameServiceManager.OnPlayerConnected += OnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnected;
        SA_Singleton<UM_GameServiceManager>.Instance.Connect();
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnBillingConnectFinishedAction;
        SA_Singleton<UM_InAppPurchaseManager>.instance.Init();
        SA_Singleton<GoogleCloudMessageService>.Instance.Init();
    }

    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        // Detaches first so only one billing result is logged per subscription.
        UM_InAppPurchaseManager.OnBillingConnectFinishedAction -= OnBillingConnectFinishedAction;
        if (result.isSuccess)
        {
            Debug.Log("Billing Connected");
        }
        else
        {
            Debug.Log("Failed to connect Billing " + result.message);
        }
    }

    private static void HandleNotification(string message, System.Collections.Generic.Dictionary<string, object> additionalData, bool isActive)
    {
    }

    private void OnPlayerConnected()
    {
        Debug.Log("Player Connected");
        Debug.Log("Play Service ID " + SA_Singleton<PlayerData>.Instance.Player.PlayServiceID);
        ST_WebServerManager.InternetConection = true;
        // Unsubscribing here means a later reconnect is not handled unless
        // PlayServiceConnectionStart subscribes again.
        UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
        // Subscribed before the request so the stats result is caught; the chain continues in
        // HandleOnPlayerStatsLoaded.
        ST_WebServerManager.OnPlayerStatsLoaded += HandleOnPlayerStatsLoaded;
        NonMonoSingleton<ST_WebServerManager>.Instance.GetCharactersTypes();
    }

    private void OnPlayerDisconnected()
    {
        Debug.Log("Player Disconnected");
        // Marks the web server as offline and drops both handlers, ending the online chain until
        // PlayServiceConnectionStart runs again.
        ST_WebServerManager.InternetConection = false;
        UM_GameServiceManager.OnPlayerConnected -= OnPlayerConnected;
        UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnected;
    }

    private void HandleOnPlayerStatsLoaded(bool success)
    {
        ST_WebServerManager.OnPlayerStatsLoaded -= HandleOnPlayerStatsLoaded;
        // Saves are requested only after stats load; on failure the chain stops here.
        if (success)
        {
            ST_WebServerManager.OnGameSavesLoaded += HandleOnGameSavesLoaded;
            NonMonoSingleton<ST_WebServerManager>.Instance.LoadSaves();
        }
        else
        {
            
        }
    }

    private void HandleOnGameSavesLoaded(bool success)
    {
        ST_WebServerManager.OnGameSavesLoaded -= HandleOnGameSavesLoaded;
        if (success)
        {
            // The local cache is submitted only after the saves have loaded successfully.
            SA_Singleton<PlayerData>.Instance.SubmitLocalCache();
        }
    }

    private void GoToMainMenu()
    {
        // Scene names here are logical keys that LevelLoader maps through ScenesConfig.
        SA_Singleton<LevelLoader>.Instance.StartLoadLevel("MainMenu");
    }

    private void GoToLevelMap()
    {
        SA_Singleton<LevelLoader>.Instance.StartLoadLevel("LevelMap");
    }

    private void CheckIOSNotifications()
    {
        // Subscribed before the request and detached in the handler, so one settings result is
        // processed.
        IOSNotificationController.OnNotificationSettingsInfoResult += IOSNotificationController_OnNotificationSettingsInfoResult;
        ISN_Singleton<IOSNotificationController>.Instance.RequestNotificationSettings();
    }

    private void IOSNotificationController_OnNotificationSettingsInfoResult(int result)
    {
        IOSNotificationController.OnNotificationSettingsInfoResult -= IOSNotificationController_OnNotificationSettingsInfoResult;
        // A nonzero result is treated as permission to schedule local notifications.
        if (result != 0)
        {
            SetLocalNotifications();
        }
        else
        {
            Debug.Log("Local Notificartions NOT allowed");
        }
    }

    private void SetLocalNotifications()
    {
        string title = "local_notification_title_24h";
        string text = "local_notification_24h";
        // Title and text are localization keys resolved to the current language before scheduling.
        string notificationTitle = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(title);
        string notificationText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(text);
        TimeSpan delay = new TimeSpan(24, 0, 0);
        // Delays are passed in whole seconds: 24 hours is 86400 and 72 hours is 259200.
        SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(notificationTitle, notificationText, (int)delay.TotalSeconds);
        title = "local_notification_title_72h";
        text = "local_notification_72h";
        notificationTitle = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(title);
        notificationText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(text);
        delay = new TimeSpan(72, 0, 0);
        SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(notificationTitle, notificationText, (int)delay.TotalSeconds);

        //test notification
        notificationTitle = "Test notification 1";
        notificationText = "Notificaion after 1 minute";
        delay = new TimeSpan(0, 1, 0);
        // One minute is 60 seconds and the next one fires after 30; all four notifications are
        // scheduled on each call.
        SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(notificationTitle, notificationText, (int)delay.TotalSeconds);

        //test notification
        notificationTitle = "Test notification 2";
        notificationText = "Notificaion after 30 seconds";
        delay = new TimeSpan(0, 0, 30);
        SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification(notificationTitle, notificationText, (int)delay.TotalSeconds);
    }
} 
