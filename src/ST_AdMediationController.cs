/*
 * Wraps the AdMediation singleton. Initialize subscribes to its finish events, initializes it and
 * preloads one interstitial and one video. Later show calls play an ad if one is ready and
 * otherwise only request a load. After each ad finishes the next one of its kind is requested, and
 * a finished video also raises AdClosed.
 */
using System;
using UnityEngine;

public class ST_AdMediationController : SA_Singleton<ST_AdMediationController>
{

	bool _IsInitialized = false;

	/// <summary>
	/// The empty delegate lets AdClosed be invoked with no subscribers.
	/// </summary>
	public static event Action AdClosed = delegate {};

	void Awake() {
		DontDestroyOnLoad(this.gameObject);
	}

	public void Initialize() {
		// This guard makes sure the finish handlers are subscribed and Init is called only once,
		// however often Initialize runs.
		if(_IsInitialized) return;
		_IsInitialized = true;

		StartMediation();
	}

	private void StartMediation() {
		AdMediation.Instance.OnInterstitialFinished += OnInterstitialFinished;
		AdMediation.Instance.OnVideoFinished += OnVideoFinished;

		Debug.Log("ST_AdMediationController Initialize()");
		AdMediation.Instance.Init();

		//load interstitial
		LoadInterstitial();

		//load video
		LoadVideo();
	}

	private void LoadInterstitial() 
	{
		Debug.Log("ST_AdMediationController LoadInterstitial()");
		AdMediation.Instance.LoadInterstitial();
	}

	public void ShowInterstitial() 
	{
		Debug.Log("ST_AdMediationController ShowInterstitial() " + AdMediation.Instance.IsInterstitialReady);

		if(AdMediation.Instance.IsInterstitialReady) 
		{
			AdMediation.Instance.ShowInterstitial();
		}
		else 
		{
			// When no ad is ready, the call only starts a load and shows nothing, so the caller
			// must try again later.
			AdMediation.Instance.LoadInterstitial();
		}
	}

	private void LoadVideo() 
	{
		Debug.Log("ST_AdMediationController LoadVideo()");

		AdMediation.Instance.LoadVideo();
	}

	public void StartVideoAd() 
	{
		ShowVideo();
	}
	
	private void ShowVideo() 
	{
		Debug.Log("ST_AdMediationController ShowVideo()");

		if(IsVideoReady) 
		{
			//video loaded and available to display
			AdMediation.Instance.ShowVideo();
		} 
		else 
		{
			AdMediation.Instance.LoadVideo();
		}
	}

	private void OnVideoFinished(M_VideoFinishResult result) 
	{
		// Raised for every video result, whatever its value, before the next video is requested.
		AdClosed();
		LoadVideo();
	}

	private void OnInterstitialFinished(M_InterstitialFinishResult result)
	{
		LoadInterstitial();
	}

	public bool IsVideoReady 
	{
		get { return AdMediation.Instance.IsVideoReady; }
	}
}
