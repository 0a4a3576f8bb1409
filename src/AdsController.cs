using UnityEngine;

/// <summary>
/// Shows an interstitial ad between screens unless ads were bought off; that choice is remembered.
/// </summary>
public class AdsController : SA_Singleton<AdsController>
{
    private const string NO_ADS = "NoAds";

    private bool _isAdsDisabled;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Init()
    {
        _isAdsDisabled = PlayerPrefs.HasKey(NO_ADS);
        Debug.Log("AdsController Init, ads disabled: " + _isAdsDisabled);
    }

    public void Show()
    {
        if (!_isAdsDisabled)
        {
            SA_Singleton<ST_AdMediationController>.Instance.ShowInterstitial();
        }
    }

    public void DisableAds()
    {
        _isAdsDisabled = true;
        PlayerPrefs.SetInt(NO_ADS, 1);
    }
}
