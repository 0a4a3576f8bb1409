/*
 * Requests ads for the device's country: Send first resolves a country code, fixed in the editor
 * or loaded from the native locale on Android and iOS, and only then calls the base Send, whose
 * GenerateData posts that code. Authentication is not required.
 */
using UnityEngine;
using System.Collections.Generic;

public class WS_GetAds :WS_BasePackage {
	public const string PackId = "GetAdds";

	public WS_GetAds():base(PackId) {
	}

	public override Dictionary<string, object> GenerateData() {
		Dictionary<string, object> post = new Dictionary<string, object>();
		post.Add("country", _CountryCode);
		return post;	
	}


	public override bool AuthenticationRequired {
		get {
			return false; 
		}
	}

	private string _CountryCode;
	/// <summary>
	/// Any platform without a case below never reaches base.Send, so no request goes out.
	/// </summary>
	public override void Send()  {


		//we hardcoded default country code for editor mode
		//this giive us abbility to test ads in editor	
		switch(Application.platform) {	
			case RuntimePlatform.OSXEditor:
			case RuntimePlatform.WindowsEditor:
				_CountryCode = "ua";
				base.Send();
			break;		
			case RuntimePlatform.Android:				
				// Each handler unsubscribes itself before sending, so later locale events do not
				// resend this package.
				AndroidNativeUtility.LocaleInfoLoaded += HandleLocaleInfoLoaded;
				AndroidNativeUtility.Instance.LoadLocaleInfo();								
			break;		
			case RuntimePlatform.IPhonePlayer:
				IOSNativeUtility.OnLocaleLoaded += HandleOnLocaleLoaded;
				IOSNativeUtility.Instance.GetLocale();
			break;
		}



	}

	void HandleOnLocaleLoaded (ISN_Locale locale)
	{
		IOSNativeUtility.OnLocaleLoaded -= HandleOnLocaleLoaded;
		_CountryCode = locale.CountryCode;
		base.Send();
	}

	void HandleLocaleInfoLoaded (AN_Locale locale)
	{
		AndroidNativeUtility.LocaleInfoLoaded -= HandleLocaleInfoLoaded;
		_CountryCode = locale.CountryCode;
		base.Send();
	}
}
