// Not a plug-in's API: the host's side of the plug-in stand-ins. A host (a test, the example) sets
// the settings here, reads what the game asked of the device and answers the game's dialogs.
using System.Collections.Generic;

public static class PluginHost {

	/// <summary>Sign-in is refused: Connect() leaves the player disconnected.</summary>
	public static bool SignInRefused;
	/// <summary>The local player's id and name, given on sign-in.</summary>
	public static string PlayerId;
	public static string PlayerName;
	/// <summary>The country code the Android and iOS locales answer with.</summary>
	public static string CountryCode;

	/// <summary>Every native dialog shown, oldest first.</summary>
	public static readonly List<MNDialog> Dialogs = new List<MNDialog>();
	/// <summary>Every other request made of the device, one line each: "Class.Method(arg, arg)".</summary>
	public static readonly List<string> Requests = new List<string>();

	static PluginHost() {
		Reset();
	}

	/// <summary>
	/// Settings back to their defaults, records emptied, and the shared pools and joystick axes
	/// of a previous run forgotten.
	/// </summary>
	public static void Reset() {
		SignInRefused = false;
		PlayerId = "LocalPlayer";
		PlayerName = "Player";
		CountryCode = "us";
		Dialogs.Clear();
		Requests.Clear();
		EZObjectPools.EZObjectPool.SharedPools.Clear();
		CnControls.CnInputManager.Axes.Clear();
	}

	/// <summary>Completes the oldest open dialog with result; false when none is open.</summary>
	public static bool AnswerDialog(MNDialogResult result) {
		MNDialog dialog = Dialogs.Find(d => d.IsOpen);
		if(dialog == null) {
			return false;
		}
		dialog.Complete(result);
		return true;
	}

	internal static void Record(string call, params object[] args) {
		Requests.Add(call + "(" + string.Join(", ", args) + ")");
	}
}
