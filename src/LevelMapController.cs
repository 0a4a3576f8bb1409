/*
 * Drives a horizontally scrolling level map. It restores each level's progress from player data,
 * picks the furthest unlocked level and slides the panel to it. Pointer events from the sector
 * handler and each LevelScoreInfo only set flags. Update consumes those flags to drag the panel
 * with SmoothDamp inertia, clamped to the width of the open sectors. A loading pop-up and a static
 * playable flag track whether cloud saves are ready. Save-loaded and disconnect events clear that
 * state.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class LevelMapController : MonoBehaviour
{
    public RectTransform pivotRectTransform;

    [SerializeField]
    private RectTransform sectorPanel;

    private float _velocity = 0f;
    private float _deltaX;
    /// <summary>
    /// Below this absolute SmoothDamp velocity the inertial scroll is treated as stopped.
    /// </summary>
    private float _velocity_error = 0.003f;

    private Vector3 _startPoint;

    private bool _isPointerUp;
    private bool _isPointerDown;
    private bool _isDragging;

    private bool _isFake;
    private bool _isUIBlocked;

    [SerializeField]
    private Image arrowImage;

    [SerializeField]
    private int currentLevelID;

    [SerializeField]
    private Transform levelsTransform;

    [SerializeField]
    private Transform selectedLevelPlaceHolder;

    private RectTransform currentLevelRectTransform;

    private Vector3 arrowLocalPosition;

    /// <summary>
    /// Bees a level needs before the next level's progress is loaded, and before the daily
    /// challenge unlocks from level index 74.
    /// </summary>
    private int _levelOpenScore = 5;
    private bool _isScrollEnable = true;

    [SerializeField]
    private Animator dailyChallengeButtonAnimatorController;

    private bool loadingPopUp;

    [SerializeField]
    private Animator loadingPopUpAnimatorController;

    private ScreenMessage _screenMessage;

    [SerializeField]
    private Image _dailyChallengeLockImage;

    private bool isMovingToLevel;
    private Vector2 destinationAnchoredPosition;
    private Vector3 initialPosition;
    private Vector3 destinationPosition;

    [SerializeField]
    private LevelScoreInfo[] levels = { };

    [SerializeField]
    private List<RectTransform> mapSectors = new List<RectTransform>();

    [SerializeField]
    private int mapOpenSectorCount = 1;

    [SerializeField]
    private CharacterStatsInfoController _characterStatsScreen;

    private ScreenMessage _dailyWarningMessage;

    private string _title_token = "saves_unplayable_warning_title";
    private string _text_token = "saves_unplayable_warning";

    private float movingToLevelSpeed = 5f;

    /// <summary>
    /// Static so LevelScoreInfo can ask, without a reference, whether tapping a level should load
    /// it or show the warning.
    /// </summary>
    private static bool _isLevelPlayable = false;
    public static bool IsLevelsPlayable {
        get { return _isLevelPlayable; }
    }

    void Start() {
        // Must be captured before LoadLevelsProgress, because SetCurrentLevel reparents the arrow
        // and resets it to this local position.
        arrowLocalPosition = arrowImage.transform.localPosition;

        LoadLevelsProgress();

        if (ST_WebServerManager.InternetConection && ST_WebServerManager.PlayerSavesPlayable) {
			CheckMapCompletion ();
		}

        if (!ST_WebServerManager.PlayerSavesPlayable) {
            Debug.Log("ST_WebServerManager.PlayerSavesPlayable == false");
			// Shows the loading pop-up while saves are not playable. SwitchLoadingPopUp toggles,
			// so the second call below hides it again.
			SwitchLoadingPopUp ();

            _isLevelPlayable = false;
        } else {
            _isLevelPlayable = true;
        }

        if (!_isLevelPlayable) {
            // Check if the user skipped sign in screen deliberately
            if (SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.DISCONNECTED ||
                SA_Singleton<UM_GameServiceManager>.Instance.ConnectionSate == UM_ConnectionState.CONNECTED && !ST_WebServerManager.InternetConection) {
                SwitchLoadingPopUp();

                // With no usable connection, progress is rebuilt from local player data and the
                // map is unlocked without waiting for the save event.
                LoadLevelsProgress();
                CheckMapCompletion();

                _isLevelPlayable = true;
            }
        }

        initialPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
    }

    void OnEnable() {
        Subscribe();
    }

    void OnDisable() {
		UnSubscribe ();
	}

    void Update() {
        if (_isUIBlocked) {
            return;
        }

        // A pointer-down flag is consumed once and turns into dragging from the current mouse
        // position.
        if (_isPointerDown && _isScrollEnable) {
			_isPointerDown = false;
			_isDragging = true;

			_startPoint = Input.mousePosition;
		}

		// After release, position stays at _startPoint, so the target delta is 0 and _deltaX
		// decays through SmoothDamp, giving inertia until the velocity drops under
		// _velocity_error.
		if (_isDragging || Mathf.Abs (_velocity) > _velocity_error) {
			Vector3 position;

			if (_isDragging) {
				position = Input.mousePosition;
			} else {
				position = _startPoint;
			}

			float deltaX = _startPoint.x - position.x;

            _deltaX = Mathf.SmoothDamp(_deltaX, deltaX, ref _velocity, 0.15f);

            // Only the open sectors count toward the scrollable width. With a 1080 px screen and
            // sectors of 2000 and 1500, x is clamped to between -2420 and 0.
            float sumOfSize = 0f;

            for (int i = 0; i < mapOpenSectorCount; i++) {
                sumOfSize += mapSectors[i].rect.size.x;
            }

            float x = Mathf.Clamp(sectorPanel.anchoredPosition.x - _deltaX, Screen.width - sumOfSize, 0);

            sectorPanel.anchoredPosition = new Vector2(x, sectorPanel.anchoredPosition.y);

            _startPoint = position;
		}

		// Release is handled after the movement step, so the last drag delta of the frame is still
		// applied.
		if (_isPointerUp && _isScrollEnable) {
			_isPointerUp = false;
			_isDragging = false;

			_startPoint = Input.mousePosition;
		}

        if (isMovingToLevel) {
            MoveToCurrentLevel();
        }
    }

    //UI
    public void LoadLevel(string name) {
        SA_Singleton<LevelLoader>.Instance.StartLoadLevel(name);
    }

    public void Register(LevelScoreInfo point) {
        point.OnPointerDown += OnSectorPointerDown;
        point.OnPointerUp += OnSectorPointerUp;
    }

    /// <summary>
    /// The message object is loaded from Resources on first use and reused afterwards.
    /// </summary>
    public void ShowWarning() {
        if (_screenMessage == null) {
            GameObject messageObj = Resources.Load("JournalMessage") as GameObject;
            _screenMessage = Instantiate(messageObj).GetComponent<ScreenMessage>();
        }

        if (_screenMessage != null) {
            string title = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(_title_token);
            string message = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(_text_token);

            // A single space is taken as a missing translation, and then nothing is shown.
            if (title != " " && message != " ")
            {
                _screenMessage.Show(message, title, false);
            }
        }
    }

    public void OnDailyChallengeButtonClick() {
        // Requires playable saves and at least _levelOpenScore bees on the level at index 74.
        if (ST_WebServerManager.PlayerSavesPlayable && levels[74].GetBees() >= _levelOpenScore) {
            // The day of the month is used zero-based. On the 14th, dailyChallengeDay is 13, the
            // stored state is 14 and the scene comes from GetSceneIDOfDailyChallenge(13).
            int dailyChallengeDay = System.DateTime.Today.Day - 1;
            SA_Singleton<PlayerData>.Instance.DailyChallengeState = dailyChallengeDay + 1;
            string name = "Level" + SA_Singleton<DaysConfig>.Instance.GetSceneIDOfDailyChallenge(dailyChallengeDay);

            SA_Singleton<LevelLoader>.Instance.StartLoadLevel(name);
        } else {
            if (_dailyWarningMessage == null) {
                GameObject messageObj = Resources.Load("JournalMessage") as GameObject;
                _dailyWarningMessage = Instantiate(messageObj).GetComponent<ScreenMessage>();
            }

            if (_dailyWarningMessage != null) {
                string title = "daily_warning_title";
                string message = "daily_warning_message";

                string localizedTitle = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(title);
                string localizedMessage = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(message);

                _dailyWarningMessage.Show(localizedMessage, localizedTitle, false);
            }
        }
    }

    public void OnCharacterStatsButtonClick() {
        _characterStatsScreen.Show();
    }

    public void SetLevel(int level_id) {
        SetCurrentLevel(level_id);
    }

    private void Subscribe() {
        SectorEventsHandler.OnPointerUp += OnSectorPointerUp;
        SectorEventsHandler.OnPointerDown += OnSectorPointerDown;

        // The save and disconnect handlers are only needed while waiting for saves. UnSubscribe
        // removes them unconditionally, which is harmless in C# if they were never added.
        if (!ST_WebServerManager.PlayerSavesPlayable) {
            ST_WebServerManager.OnGameSavesLoaded += OnGameSaveLoadedHandler;

            UM_GameServiceManager.OnPlayerDisconnected += OnPlayerDisconnectedHandler;
        }
    }

    private void UnSubscribe() {
        SectorEventsHandler.OnPointerUp -= OnSectorPointerUp;
        SectorEventsHandler.OnPointerDown -= OnSectorPointerDown;

        ST_WebServerManager.OnGameSavesLoaded -= OnGameSaveLoadedHandler;
        UM_GameServiceManager.OnPlayerDisconnected -= OnPlayerDisconnectedHandler;
    }

    /// <summary>
    /// Selects every level in turn, half a second apart, after the initial delay.
    /// </summary>
    private IEnumerator ArtificalStart(float delay) {
        arrowLocalPosition = arrowImage.transform.localPosition;

        //Wait
        yield return new WaitForSeconds(delay);

        for (int i = 0; i < levels.Length; i++) {
            SetCurrentLevel(i);

            yield return new WaitForSeconds(0.5f);
        }
    }

    private IEnumerator NormalStart(float delay) {
        yield return new WaitForSeconds(delay);
    }

    /// <summary>
    /// Loads a template with id i + 1 and fixed values into every level, selecting each as it goes.
    /// </summary>
    private void ArtificalMapCompletion() {
        for (int i = 0; i < levels.Length; i++) {
            levels[i].LoadProgress(new LevelStatsTemplate(
                i + 1,
                100,
                10,
                10,
                10,
                false
            ));

            SetCurrentLevel(i);
        }
    }

    private void CheckMapCompletion() {
        if (levels[74].GetBees() >= _levelOpenScore && dailyChallengeButtonAnimatorController != null && ST_WebServerManager.PlayerSavesPlayable) {
            dailyChallengeButtonAnimatorController.SetBool("isShow", true);
            _dailyChallengeLockImage.enabled = false;
        }
    }

    private void UpdateLevels() {
        for (int i = 0; i < levels.Length; i++) {
            // A level opens once its predecessor has any bees, and it gets the 1-based id i + 1.
            if (i - 1 >= 0 && levels[i - 1].GetBees() > 0) {
                if (!levels[i].isLevelOpened()) {
                    levels[i] .SetLevel(i + 1, "Level" + (i + 1), 0, 10);
                }
            }
        }
    }

    private void UpdateLevel(int id) {
        if (id < levels.Length) {
            levels[id].SetLevel(id, "Level" + (id + 1), 0, 10);
        }
    }

    private void SetCurrentLevel(int id) {
        // Only the lower bound has any effect here, since id + 1 is always above id.
        id = Mathf.Clamp(id, 0, id + 1);

        arrowImage.enabled = false;

        // The previously selected level goes back under levelsTransform before the new one moves
        // to the placeholder, so only one level sits there.
        if (currentLevelRectTransform != null) {
            MoveLevelToLevels(currentLevelRectTransform);
        }

        currentLevelRectTransform = levels[id].GetComponent<RectTransform>();
        currentLevelID = levels[id].GetID();

        MoveLevelToSelectedLevelPlaceHolder(currentLevelRectTransform);

        arrowImage.transform.SetParent(currentLevelRectTransform);
        arrowImage.transform.localPosition = arrowLocalPosition;

        arrowImage.enabled = true;
    }

    private void MoveToCurrentLevel() {
        // Moves a fixed fraction of the remaining gap each frame. At 60 fps that is about 0.083,
        // so the motion slows as it approaches.
        sectorPanel.anchoredPosition = Vector2.Lerp(sectorPanel.anchoredPosition, destinationAnchoredPosition, Time.deltaTime * movingToLevelSpeed);

        // Snapping ends once the panel is within one unit of the target.
        if ((sectorPanel.anchoredPosition - destinationAnchoredPosition).magnitude < 1.0f) {
            isMovingToLevel = false;
        }
    }

    private void MoveLevelToLevels(RectTransform levelTransform) {
        levelTransform.SetParent(levelsTransform);
    }

    private void MoveLevelToSelectedLevelPlaceHolder(RectTransform levelTransform) {
        levelTransform.SetParent(selectedLevelPlaceHolder);
    }

    /// <summary>
    /// Player data is indexed by 1-based level id, so levels[i] reads LevelStats[i + 1]. Each
    /// loaded level becomes current, leaving the last unlocked one selected and the arrow on it.
    /// </summary>
    private void LoadLevelsProgress() {
        levels[0].LoadProgress(SA_Singleton<PlayerData>.Instance.LevelStats[1]);
        SetCurrentLevel(0);

        for (int i = 1; i < levels.Length; i++) {
            // A level's progress is loaded only when the previous level reached _levelOpenScore
            // bees.
            if (levels[i - 1].GetBees() >= _levelOpenScore) {
                levels[i].LoadProgress(SA_Singleton<PlayerData>.Instance.LevelStats[i + 1]);
                SetCurrentLevel(i);

                // The level-up grant fires once, guarded by the isLevelUpAvailable flag, the first
                // time any loaded level has an id above 25.
                if (levels[i].GetID() > 25 && !SA_Singleton<PlayerData>.Instance.Player.isLevelUpAvailable) {
                    SA_Singleton<PlayerData>.Instance.Player.isLevelUpAvailable = true;
                    SA_Singleton<PlayerData>.Instance.Player.UpdateStats(1, 0, 0, 0);
                }

                if (levels[i].GetID() == 43 && !SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey(2)) {
                    SA_Singleton<PlayerData>.Instance.Player.UnlockCharacter(2);
                }
            }
        }

        int levelToMove = currentLevelID;
        if (SA_Singleton<PlayerData>.Instance.NextLevel != -1)
        {
            // levelToMove is treated as a 1-based id below, so NextLevel 10 scrolls to levels[9].
            levelToMove = Mathf.Clamp(SA_Singleton<PlayerData>.Instance.NextLevel, 0, levels.Length);
        }

        CheckMapCompletion();

        // Animation to current level
        float sumOfSize = 0f;

        for (int i = 0; i < mapOpenSectorCount; i++) {
            sumOfSize += mapSectors[i].rect.size.x;
        }

        // This is the screen-space horizontal distance from the target level to the pivot.
        // Subtracting it from the panel x puts the level at the pivot, within the same clamp as
        // dragging.
        float destinationX = Camera.main.WorldToScreenPoint(levels[levelToMove - 1].gameObject.transform.position).x - Camera.main.WorldToScreenPoint(pivotRectTransform.position).x;
        float x = Mathf.Clamp(sectorPanel.anchoredPosition.x - destinationX, Screen.width - sumOfSize, 0);

        destinationAnchoredPosition = new Vector2(x, sectorPanel.anchoredPosition.y);

        isMovingToLevel = true;
    }

    private void SwitchLoadingPopUp() {
        if (loadingPopUpAnimatorController != null)
        {
            // The flag flips only when an animator is assigned, so without one the pop-up state
            // stays false.
            loadingPopUp = !loadingPopUp;
            loadingPopUpAnimatorController.SetBool("isShow", loadingPopUp);
        }

        Debug.Log("SwitchLoadingPopUp");
    }

    private void OnGameSaveLoadedHandler(bool status)
    {
        Debug.Log("OnGameSavesLoaded, status " + status);
        // A failed load leaves the pop-up and the playable flag untouched.
        if (status)
        {
            if (loadingPopUp)
                SwitchLoadingPopUp();

            LoadLevelsProgress();

            _isLevelPlayable = true;
        }
    }

    private void OnPlayerDisconnectedHandler()
    {
        if (loadingPopUp)
            SwitchLoadingPopUp();

        // On disconnect the map becomes playable without reloading progress.
        _isLevelPlayable = true;
    }

    //Events handlers
    private void OnSectorPointerDownFake() {
        _isPointerDown = true;
        _isFake = true;
    }

    private void OnSectorPointerDown() {
        _isPointerDown = true;
        _isFake = false;
    }

    private void OnSectorPointerUp() {
        _isPointerUp = true;
    }
}
