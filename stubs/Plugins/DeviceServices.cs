// Stands in for the device-service plug-ins (locales, immersive mode, cloud messages, local
// notifications, sharing, app invites, the iOS feature preview base): each request is recorded in
// PluginHost.Requests; the locales answer at once with PluginHost.CountryCode.
using System;
using UnityEngine;

public class AN_Locale {

	public string CountryCode;

	public AN_Locale(string countryCode) {
		CountryCode = countryCode;
	}
}

public class ISN_Locale {

	public string CountryCode;

	public ISN_Locale(string countryCode) {
		CountryCode = countryCode;
	}
}

public class AndroidNativeUtility : SA_Singleton<AndroidNativeUtility> {

	public static event Action<AN_Locale> LocaleInfoLoaded = delegate {};

	public void LoadLocaleInfo() {
		PluginHost.Record("AndroidNativeUtility.LoadLocaleInfo");
		// The event is raised inside the call, where the plug-in answers later through a native
		// callback.
		LocaleInfoLoaded(new AN_Locale(PluginHost.CountryCode));
	}
}

public class IOSNativeUtility : ISN_Singleton<IOSNativeUtility> {

	public static event Action<ISN_Locale> OnLocaleLoaded = delegate {};

	public void GetLocale() {
		PluginHost.Record("IOSNativeUtility.GetLocale");
		OnLocaleLoaded(new ISN_Locale(PluginHost.CountryCode));
	}
}

public class ImmersiveMode : SA_Singleton<ImmersiveMode> {

	public void EnableImmersiveMode() {
		// Only records the call; the plug-in hides the Android system bars.
		PluginHost.Record("ImmersiveMode.EnableImmersiveMode");
	}
}

public class GoogleCloudMessageService : SA_Singleton<GoogleCloudMessageService> {

	public void Init() {
		PluginHost.Record("GoogleCloudMessageService.Init");
	}
}

public class IOSNotificationController : ISN_Singleton<IOSNotificationController> {

	public static event Action<int> OnNotificationSettingsInfoResult = delegate {};

	private bool _permissionsGranted = false;

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void RequestNotificationPermissions() {
		PluginHost.Record("IOSNotificationController.RequestNotificationPermissions");
		// Counts as granted without any prompt, where iOS asks the user the first time.
		_permissionsGranted = true;
	}

	/// <summary>
	/// Answers the allowed notification types: alert, badge and sound once permissions were
	/// requested, none before.
	/// </summary>
	public void RequestNotificationSettings() {
		PluginHost.Record("IOSNotificationController.RequestNotificationSettings");
		OnNotificationSettingsInfoResult(_permissionsGranted ? 7 : 0);
	}
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController> {

	public void ScheduleLocalNotification(string title, string message, int seconds) {
		PluginHost.Record("UM_NotificationController.ScheduleLocalNotification", title, message, seconds);
	}
}

public static class UM_ShareUtility {

	public static void ShareMedia(string caption, string message) {
		PluginHost.Record("UM_ShareUtility.ShareMedia", caption, message);
	}
}

public class GP_AppInviteBuilder {

	public string title;
	public string message;

	public GP_AppInviteBuilder(string title) {
		this.title = title;
	}

	public void SetMessage(string message) {
		this.message = message;
	}
}

public class GP_AppInvitesController : SA_Singleton<GP_AppInvitesController> {

	public void StartInvitationDialog(GP_AppInviteBuilder builder) {
		PluginHost.Record("GP_AppInvitesController.StartInvitationDialog", builder.title, builder.message);
	}
}

public class BaseIOSFeaturePreview : MonoBehaviour {

	protected void LoadLevel(string levelName) {
		Application.LoadLevel(levelName);
	}
}
