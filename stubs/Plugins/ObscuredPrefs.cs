// Stands in for the anti-cheat plug-in's prefs (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs):
// the calls AntiCheatToolkitPrefs makes, kept in PlayerPrefs.
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes {

	public static class ObscuredPrefs {

		public static int GetInt(string key) {
			return PlayerPrefs.GetInt(key);
		}

		public static void SetInt(string key, int value) {
			// Values go into PlayerPrefs as they are, where the plug-in encrypts them first.
			PlayerPrefs.SetInt(key, value);
		}

		public static string GetString(string key) {
			return PlayerPrefs.GetString(key);
		}

		public static void SetString(string key, string value) {
			PlayerPrefs.SetString(key, value);
		}

		public static float GetFloat(string key) {
			return PlayerPrefs.GetFloat(key);
		}

		public static void SetFloat(string key, float value) {
			PlayerPrefs.SetFloat(key, value);
		}

		public static bool HasKey(string key) {
			return PlayerPrefs.HasKey(key);
		}
	}
}
