// Stands in for the native popups plug-in (MNAndroidNative, MNAndroidDialog, MNAndroidMessage,
// MNDialogResult, MobileNativeRateUs, IOSNativePopUpManager): a dialog shown is kept in
// PluginHost.Dialogs and stays open until the host answers it (PluginHost.AnswerDialog).
using System;
using UnityEngine;

public enum MNDialogResult {
	YES,
	NO,
	RATED,
	REMIND,
	DECLINED
}

/// <summary>
/// A native dialog as the stand-ins keep it: its texts and buttons, open until answered.
/// </summary>
public class MNDialog {

	public string title;
	public string message;
	public string[] buttons;
	public bool IsOpen = false;

	public Action<MNDialogResult> OnComplete = delegate {};

	internal void Show(string title, string message, params string[] buttons) {
		this.title = title;
		this.message = message;
		this.buttons = buttons;
		IsOpen = true;
		PluginHost.Dialogs.Add(this);
	}

	internal virtual void Complete(MNDialogResult result) {
		IsOpen = false;
		OnComplete(result);
	}
}

public class MNAndroidDialog : MNDialog {

	public static MNAndroidDialog Create(string title, string message, string yes, string no) {
		MNAndroidDialog dialog = new MNAndroidDialog();
		dialog.Show(title, message, yes, no);
		return dialog;
	}
}

public class MNAndroidMessage : MNDialog {

	public static MNAndroidMessage Create(string title, string message, string ok) {
		MNAndroidMessage dialog = new MNAndroidMessage();
		dialog.Show(title, message, ok);
		return dialog;
	}
}

public class MobileNativeRateUs : MNDialog {

	public string appleId;
	public string androidAppUrl;

	public MobileNativeRateUs(string title, string message) {
		this.title = title;
		this.message = message;
	}

	public void SetAppleId(string appleId) {
		this.appleId = appleId;
	}

	public void SetAndroidAppUrl(string androidAppUrl) {
		this.androidAppUrl = androidAppUrl;
	}

	public void Start() {
		Show(title, message, "Rate", "Remind", "Decline");
	}

	/// <summary>
	/// Rating opens the store page of the platform.
	/// </summary>
	internal override void Complete(MNDialogResult result) {
		if(result == MNDialogResult.RATED) {
			Application.OpenURL(Application.platform == RuntimePlatform.IPhonePlayer ? appleId : androidAppUrl);
		}
		base.Complete(result);
	}
}

public static class IOSNativePopUpManager {

	public static void showMessage(string title, string message) {
		new MNDialog().Show(title, message, "Ok");
	}
}

public static class MNAndroidNative {

	public static void ShowPreloader(string title, string message) {
		PluginHost.Record("MNAndroidNative.ShowPreloader", title, message);
	}

	public static void HidePreloader() {
		PluginHost.Record("MNAndroidNative.HidePreloader");
	}
}
