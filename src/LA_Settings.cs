/*
 * Holds Localytics configuration as a ScriptableObject. Instance lazily loads the asset named
 * LocalyticsSettingsResource from Resources. If none is found, it creates an in-memory default
 * instead, and it caches whichever it gets.
 */
using UnityEngine;

public class LA_Settings : ScriptableObject {

	public string ApplicationKey = "LOCALYTICS_APP_KEY";
	public bool OverrideApplicationClass = true;

	public bool ShowAppPermissions = false;

	public const string VERSION_NUMBER = "1.0";


	private const string LAAssetPath      = "Extensions/LocalyticsUnity/Resources";
	private const string LAAssetName      = "LocalyticsSettingsResource";
	private const string LAAssetExtension = ".asset"; 
	
	private static LA_Settings _instance;
	public static LA_Settings Instance {
		get {
			if(_instance == null) {
				_instance = Resources.Load (LAAssetName) as LA_Settings;
				if (_instance == null) {
					_instance = ScriptableObject.CreateInstance<LA_Settings>();	
				} 
			}
			return _instance;
		} 
	}

}
