/*
 * Static shortcuts that pass preloader show and hide requests to MNAndroidNative.
 */
using UnityEngine;

public class MNP {

	public static void ShowPreloader (string title, string message) {
		MNAndroidNative.ShowPreloader(title, message);
	}

	public static void HidePreloader() {
		MNAndroidNative.HidePreloader();
		
	}


}
