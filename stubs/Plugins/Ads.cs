// Stands in for the ad mediation plug-in (AdMediation and its finish results): ads load at once,
// and a shown ad finishes at once with its event. The manager counts the ads it showed.
using System;

public class M_InterstitialFinishResult {
}

public class M_VideoFinishResult {
}

public class AdMediation : SA_Singleton<AdMediation> {

	public event Action<M_InterstitialFinishResult> OnInterstitialFinished = delegate {};
	public event Action<M_VideoFinishResult> OnVideoFinished = delegate {};

	public bool IsInterstitialReady { get; private set; }
	public bool IsVideoReady { get; private set; }
	public int InterstitialsShown { get; private set; }
	public int VideosShown { get; private set; }

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void Init() {
	}

	public void LoadInterstitial() {
		IsInterstitialReady = true;
	}

	public void LoadVideo() {
		IsVideoReady = true;
	}

	public void ShowInterstitial() {
		IsInterstitialReady = false;
		InterstitialsShown++;
		OnInterstitialFinished(new M_InterstitialFinishResult());
	}

	public void ShowVideo() {
		IsVideoReady = false;
		VideosShown++;
		OnVideoFinished(new M_VideoFinishResult());
	}
}
