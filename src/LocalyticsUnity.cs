/*
 * Singleton entry point for Localytics. On Awake it picks the Android, iOS or no-op backend by
 * runtime platform and keeps its object across scene loads. Every public call is then forwarded to
 * that backend, and Unity pause and resume events are relayed as AppPause and AppResume.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalyticsUnity : SA_Singleton<LocalyticsUnity> {


	/// <summary>
	/// Static, so Init calls the backend's Init at most once, even if another instance of this
	/// component is created.
	/// </summary>
	private static bool _IsInitialized = false;
	
	private iLocalyticsUnity _Proxy;

	
	void Awake() {

		switch(Application.platform) {

		case RuntimePlatform.Android:
			_Proxy  = new LA_Android();
			break;

		case RuntimePlatform.IPhonePlayer:
			_Proxy  = new LA_IOS();
			break;

		
		default:
			_Proxy  = new LA_Editor();
			break;


		}

		DontDestroyOnLoad(gameObject);
		
	}
	
	/// <summary>
	/// Runs on every pause-state change, whether or not Init has been called; true maps to AppPause
	/// and false to AppResume.
	/// </summary>
	void OnApplicationPause(bool IsPaused) {
		if(IsPaused) {
			_Proxy.AppPause();
		} else {
			_Proxy.AppResume();
		}
		
	}

	//--------------------------------------
	// MAIN METHODS
	//--------------------------------------

	public void Init() {
		if(_IsInitialized) {
			return;
		}

		_Proxy.Init();
		_IsInitialized = true;
		
	}

	public void SetCustomDimension(int dimension, string value) {
		_Proxy.SetCustomDimension(dimension, value);
	}

	public void SetIdentifier(string identifier, string value) {
		_Proxy.SetIdentifier(identifier, value);
	}

	public void SetCustomerId(string id) {
		_Proxy.SetCustomerId(id);
	}

	public void SetCustomerFirstName(string value) {
		_Proxy.SetCustomerFirstName(value);
	}

	public void SetCustomerLastName(string value) {
		_Proxy.SetCustomerLastName(value);
	}

	public void SetCustomerFullName(string value) {
		_Proxy.SetCustomerFullName(value);
	}

	public void SetCustomerEmail(string value) {
		_Proxy.SetCustomerEmail(value);
	}

	public void TagScreen(string value) {
		_Proxy.TagScreen(value);
	}



	public void TagEvent(string eventName, Dictionary<string, string> attributes = null) {
		_Proxy.TagEvent(eventName, attributes);
	}


	//--------------------------------------
	// GET/SET
	//--------------------------------------


	public static bool IsInitialized {
		get {
			return _IsInitialized;
		}
	}
}
