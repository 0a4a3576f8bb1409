/*
 * Handles the in-level HUD buttons: leaving for the main menu or level map, retrying, opening the
 * shop, leaderboard or info, and toggling a settings panel that pauses play. A static instance and
 * read-only panel references let other scripts reach the HUD. The home, continue and level-map
 * buttons reset DailyChallengeState to 0; retry keeps it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnionAssets.FLE;

public class InGameUIController : MonoBehaviour {

    private static InGameUIController _instance;
    public static InGameUIController Instance {
        get {
            return _instance;
        }
    }

    #region Controlls
    [SerializeField]
    private GameObject[] _allHuds;
    public GameObject[] AllHuds {
        get {
            return _allHuds;
        }
    }

    [SerializeField]
    private GameObject _topPanel;
    public GameObject TopPanel {
        get {
            return _topPanel;
        }
    }

    [SerializeField]
    private GameObject _leftPanel;
    public GameObject LeftPanel {
        get {
            return _leftPanel;
        }
    }

    [SerializeField]
    private GameObject _rightPanel;
    public GameObject RightPanel {
        get {
            return _rightPanel;
        }
    }

    [SerializeField]
    private GameObject _homeButton;
    #endregion

    [SerializeField]
    private Animator settingsAnimatorController;
    private bool isSettingsScreen;

    [SerializeField]
    private Slider volumeSlider;
  
  
    void Awake() {
        _instance = this;
    }

	// Use this for initialization
	void Start () {
	    // Reassigns the instance and hands the volume slider to AudioManager.
	    _instance = this;
        AudioManager.Instance.SetTheVolumeSlider(volumeSlider);
	}


    #region Button events




    public void OnHomeButtonClick() {

      PlayerData.Instance.DailyChallengeState = 0;
      LevelLoader.Instance.StartLoadLevel("MainMenu");
    }

    /// <summary>
    /// Normal play shows an ad and loads the level map; a daily challenge opens the "Daily
    /// Challenge Score" leaderboard instead. Both reset the mode afterwards.
    /// </summary>
    public void OnContinueButtonClick() {

      if (PlayerData.Instance.DailyChallengeState == 0) {
        AdsController.Instance.Show();
        LevelLoader.Instance.StartLoadLevel("LevelMap");
      } else {
        string leaderboardName = "Daily Challenge Score";
        UM_GameServiceManager.Instance.ShowLeaderBoardUI(leaderboardName);
      }

      
      PlayerData.Instance.DailyChallengeState = 0;
    }

    public void OnStoreButtonClick() {
      ShopController.Instance.Show();
    }

    public void OnLeaderboardsButtonClick() {
        string leaderboardName = "Daily Challenge Score";
        UM_GameServiceManager.Instance.ShowLeaderBoardUI(leaderboardName);
    }

    public void OnGoLevelMapButtonClick() {
      AdsController.Instance.Show();
      PlayerData.Instance.DailyChallengeState = 0;
      LevelLoader.Instance.StartLoadLevel("LevelMap");
    }

    /// <summary>
    /// Each press flips the panel. Opening it freezes time unless a level is loading; closing it
    /// restores normal speed.
    /// </summary>
    public void OnPauseButonClick() {

        isSettingsScreen = !isSettingsScreen;

        settingsAnimatorController.SetBool("isShow", isSettingsScreen);

        if (isSettingsScreen) {
            
            // Game pause in InGameScene
            if (!LevelLoader.Instance.IsLevelLoading) {                   
                Time.timeScale = 0f;
            }
        } else {
            Time.timeScale = 1f;
        }
       
    }

    public void OnTryAgainButtonClick() {
      AdsController.Instance.Show();
      // Reloads the scene named "Level" plus the current id, such as "Level12".
      LevelLoader.Instance.StartLoadLevel("Level"  + LevelLoader.Instance.levelID);
    }

    public void OnInfoButtonClick() {
        PlayerData.Instance.ShowInfo();
    }
    #endregion

   

}
