/*
 * Persistent scene loader that maps logical level names to scene names, records level and scene
 * IDs from their digits and loads scenes asynchronously behind a fading loader screen. The first
 * load, before LandingSceneController.isInit is set, skips the fade; later loads fade in, load,
 * fade out and raise OnSceneLoaded when the fade-out ends. It also fills the loader screen with
 * charity campaign text and image when that data arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.IO;
using System;

public class LevelLoader : SA_Singleton<LevelLoader>
{
    private string _lvl;
    private LoaderScreen loaderScreen;
    private AsyncOperation AsyncLoader;
    private float SceneOpenDelay;
    private bool isLevelLoading;
    private WWWTextureLoaderSingleton loader;

    public static event Action OnPrepareSceneLoading = delegate { };
    public static event Action OnSceneLoaded = delegate { };
    public int levelID { get; private set; }
    public int sceneID { get; private set; }

    public bool IsLevelLoading
    {
        get
        {
            return isLevelLoading;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        GameObject loaderPrefab = Resources.Load("LoaderUI") as GameObject;
        GameObject go = Instantiate(loaderPrefab);
        loaderScreen = go.GetComponent<LoaderScreen>();
        if (loaderPrefab != null)
        {
            // Kept under this persistent object so the loader UI travels with it across scenes.
            go.transform.SetParent(this.transform);
            loaderScreen = FindObjectOfType<LoaderScreen>();
        }
        loaderScreen.gameObject.SetActive(false);
        CreateImageLoader();
        ST_CharityCampaignController.OnCharityInfoLoaded += OnCharityInfoLoaded;
    }

    private void Update()
    {
        if (AsyncLoader != null && !AsyncLoader.isDone)
        {
            loaderScreen.SetProgressFill(AsyncLoader.progress);
        }
    }

    public void StartLoadLevel(string name)
    {
        if (!isLevelLoading)
        {
            isLevelLoading = true;
            Debug.Log("LoadLevel" + name);
            string sceneName = SA_Singleton<ScenesConfig>.Instance.GetSceneName(name);
            int id;
            // levelID comes from the first digits of the logical name: Level12 gives 12,
            // LevelDailyChallenge gives 0, and other names without digits such as MainMenu keep
            // the previous value.
            if (Int32.TryParse(Regex.Match(name, @"\d+").Value, out id))
            { 
                levelID = id;
            }
            else if(name == "LevelDailyChallenge")
            {
                levelID = 0;
            }

            // sceneID likewise comes from the scene name's digits and is left unchanged when there
            // are none.
            if (Int32.TryParse(Regex.Match(sceneName, @"\d+").Value, out id))
            {
                sceneID = id;
            }
            LoadLevel(sceneName);
        }
        else
        {
            Debug.Log("Other level is loading");
        }
    }

    public void LoadMenu()
    {
        // Loads the Start scene directly, skipping the ScenesConfig lookup, the ID parsing and the
        // isLevelLoading check.
        LoadLevel("Start");
    }

    public void SetLevelID(int id)
    {
        levelID = id;
    }

    public void SetSceneID(int id)
    {
        sceneID = id;
    }

    private void LoadLevel(string levelName)
    {
        _lvl = levelName;
        loaderScreen.SetProgressFill(0);
        // Restores normal time before loading, so a pause left at time scale 0 does not carry into
        // the fade or the next scene.
        Time.timeScale = 1;
        OnPrepareSceneLoading();
        // Before the first scene has opened there is no fade; afterwards loading waits for the
        // fade-in to finish.
        if (!SA_Singleton<LandingSceneController>.Instance.isInit)
        {
            StartCoroutine(LoadLevelAsync(_lvl));
        }
        else
        {
            loaderScreen.OnFadeInCompleteAction += OnFadeInCompleteAction;
            loaderScreen.FadeIn();
        }
    }

    private IEnumerator LoadLevelAsync(string LevelName)
    {
        Time.timeScale = 1;
        AsyncLoader = Application.LoadLevelAsync(LevelName);
        yield return AsyncLoader;
        OpenScene();
        // Cleared only after OpenScene, so a new StartLoadLevel is refused until the scene is
        // open.
        isLevelLoading = false;
        yield return null;
    }

    private void OpenScene()
    {
        // The first completed load only sets isInit, so OnSceneLoaded is not raised for it.
        if (!SA_Singleton<LandingSceneController>.Instance.isInit)
        {
            SA_Singleton<LandingSceneController>.Instance.isInit = true;
        }
        else
        {
            PlayBack();
        }
    }

    private void PlayBack()
    {
        loaderScreen.FadeOut();
        loaderScreen.OnFadeOutCompleteAction += OnFadeOutCompleteAction;
    }

    private void OnFadeInCompleteAction()
    {
        if (loaderScreen != null)
        {
            // Each handler detaches itself, so every faded load adds and removes exactly one
            // subscription.
            loaderScreen.OnFadeInCompleteAction -= OnFadeInCompleteAction;
        }
        StartCoroutine(LoadLevelAsync(_lvl));
    }

    private void OnFadeOutCompleteAction()
    {
        if (loaderScreen != null)
        {
            loaderScreen.OnFadeOutCompleteAction -= OnFadeOutCompleteAction;
        }
        OnSceneLoaded();
    }

    private void CreateImageLoader()
    {
        loader = WWWTextureLoaderSingleton.Create();
        loader.OnLoad += OnCharityImageLoaded;
    }

    private void OnCharityInfoLoaded()
    {
        ST_CharityCampaignController.OnCharityInfoLoaded -= OnCharityInfoLoaded;
        loaderScreen.bigText.text = SA_Singleton<ST_CharityCampaignController>.Instance.currentCharityCampaignInfo.Full_text;
        loaderScreen.bigTextShadow.text = SA_Singleton<ST_CharityCampaignController>.Instance.currentCharityCampaignInfo.Full_text;
        loaderScreen.shortText.text = SA_Singleton<ST_CharityCampaignController>.Instance.currentCharityCampaignInfo.Short_text;
        loaderScreen.shortTextShadow.text = SA_Singleton<ST_CharityCampaignController>.Instance.currentCharityCampaignInfo.Short_text;
        loader.LoadTexture(SA_Singleton<ST_CharityCampaignController>.Instance.currentCharityCampaignInfo.Image);
    }

    private void OnCharityImageLoaded(Texture2D tex)
    {
        // Detached on the first result, so only one image, or one failure, is handled.
        loader.OnLoad -= OnCharityImageLoaded;
        if (tex != null)
        {
            Debug.Log("Charity campaign texture loaded " + tex.name);
            // The sprite covers the whole texture with a centred pivot and is also stored on the
            // campaign info for reuse.
            loaderScreen.campaignImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            SA_Singleton<ST_CharityCampaignController>.Instance.currentCharityCampaignInfo.ImageSprite = loaderScreen.campaignImage.sprite;
            // Only a loaded image swaps out the initial splash; a null texture leaves it showing.
            loaderScreen.ChangeSplashScreenFromInitial();
        }
        else
        {
            Debug.Log("Charity campaign texture is null");
        }
    }
}
