/*
 * Persistent loader overlay whose Animation plays fade-in and fade-out clips and whose completion
 * methods notify subscribers, such as LevelLoader, through two Action fields. It holds the charity
 * campaign labels and image, starts with default texts, and can switch from the initial splash to
 * the campaign splash or open the campaign link.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LoaderScreen : MonoBehaviour
{
    public GameObject InitSplashScreen;
    public GameObject SplashScreen;
    public Text bigText;
    public Text bigTextShadow;
    public Text shortText;
    public Text shortTextShadow;
    public Image campaignImage; 

    /// <summary>
    /// Empty delegates let the completion methods invoke these with no subscribers without a null
    /// check.
    /// </summary>
    public Action OnFadeInCompleteAction = delegate { };
    public Action OnFadeOutCompleteAction = delegate { };

    private Animation animation;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        animation = GetComponent<Animation>();
        bigText.text = "You're actually helping\nBright Futures Trust send\nThandi to school\nThandi to school";
        bigTextShadow.text = "You're actually helping\nBright Futures Trust send\nThandi to school\nThandi to school";
        shortText.text = "on the image to find out test\nwhat else Bright Futures Trust is up to\nwhat else Bright Futures Trust is up to\nwhat else Bright Futures Trust is up to\nwhat else Bright Futures Trust is up to";
        shortTextShadow.text = "on the image to find out test\nwhat else Bright Futures Trust is up to\nwhat else Bright Futures Trust is up to\nwhat else Bright Futures Trust is up to\nwhat else Bright Futures Trust is up to";
    }

    public void FadeIn()
    {
        Debug.Log("LoaderScreen FadeIn");
        // Activated first because the fade-in clip plays on this object and an inactive object's
        // Animation does not play.
        this.gameObject.SetActive(true);
        animation.Play("FadeInLoadAnimation");
    }

    public void FadeOut()
    {
        animation.Play("FadeOutLoadAnimation");
        Debug.Log("LoaderScreen FadeOut");
    }

    public void SetProgressFill(float fill)
    {

    }
    public void LoadOtherSplashScreens()
    {
        // Invoke finds ChangeScreens by name after 2 seconds, so renaming that method silently
        // breaks this.
        Invoke("ChangeScreens", 2);
    }

    public void ChangeSplashScreenFromInitial()
    {
        InitSplashScreen.SetActive(false);
        SplashScreen.SetActive(true);
    }

    public void ForwardToCharityCampaignPage()
    {
        Application.OpenURL(SA_Singleton<ST_CharityCampaignController>.Instance.currentCharityCampaignInfo.Src);
    }

    private void OnFadeInComplete()
    {
        OnFadeInCompleteAction();
        Debug.Log("LoaderScreen FadeInComplete");
    }

    private void OnFadeOutComplete()
    {
        // Hidden before listeners run, so OnSceneLoaded handlers see the loader already gone.
        this.gameObject.SetActive(false);
        OnFadeOutCompleteAction();
        Debug.Log("LoaderScreen FadeOutComplete");
    }

    private void ChangeScreens()
    {
        this.FadeOut();
    }
} 
