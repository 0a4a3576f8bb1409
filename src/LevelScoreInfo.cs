using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Represents one level node on the map. It holds its id, score, bee count and lock state, and
/// tells a tap apart from a drag. Pointer events are forwarded to LevelMapController through
/// OnPointerDown and OnPointerUp, which feed its scrolling. The node itself loads its level on a
/// tap or shows the controller's warning while saves are not playable.
/// </summary>
public class LevelScoreInfo : MonoBehaviour {
    [SerializeField]
    private int ID;
    [SerializeField]
    private int currentScore;
    [SerializeField]
    private int beesScore;
    [SerializeField]
    private string name;

    private Vector3 _startPosition;

    /// <summary>
    /// Horizontal movement in pixels under which a press and release count as a tap rather than a
    /// scroll.
    /// </summary>
    private int _pointerMoveError = 10;

    private int _minScore;
    private int _maxScore;
    private bool _isOpen;
    private bool _isPointerOver;
    private bool _isPointerUp;
    private bool _isPointerDown;

    [SerializeField]
    private Image lockImage;
    [SerializeField]
    private List<Image> bees = new List<Image>();
    [SerializeField]
    private Text levelNumberText;

    private LevelMapController _mapController;

    /// <summary>
    /// Initialised to empty delegates so they can be invoked without a null check.
    /// </summary>
    public System.Action OnPointerDown = () => { };
    public System.Action OnPointerUp = () => { };

    void Awake() {
        // Every node starts locked with its bee images hidden, until SetLevel or LoadProgress
        // opens it.
        Reset();
    }

    void Start()
    {
        _mapController = FindObjectOfType<LevelMapController>();
        _mapController.Register(this);
    }

    void Update() {
        if (_isPointerDown) {
            _isPointerDown = false;
            _startPosition = Input.mousePosition;
        }

        if (_isPointerUp && _isOpen) {
            // Compares only the x movement since pointer down. A 6 px drift loads the level, while
            // 15 px is treated as scrolling.
            if (Mathf.Abs(_startPosition.x - Input.mousePosition.x) < _pointerMoveError) {
                if (LevelMapController.IsLevelsPlayable) {
                    LoadLevel(name);
                } else {
                    _mapController.ShowWarning();
                }
            }
        }

        if (_isPointerUp) {
            _isPointerUp = false;
            _startPosition = Input.mousePosition;
        }
    }

    /// <summary>
    /// Opening always resets the score to minScore, so LoadProgress must set the score afterwards.
    /// </summary>
    public void SetLevel(int ID, string name, int minScore, int maxScore) {
        this.ID = ID;
        this.name = name;

        _minScore = minScore;
        _maxScore = maxScore;

        currentScore = _minScore;

        if (levelNumberText != null) {
            levelNumberText.text = this.ID.ToString();
        }

        OpenLevel();
    }

    public void LoadProgress(LevelStatsTemplate template) {
        if (template == null) {
            return;
        }

        SetLevel(template.Id, "Level" + template.Id, 0, 10);

        // Levels with no score stay open with zero bees shown.
        if (template.Score > 0) {
            SetScore(template.Score);
            SetBeesScore(template.Bees);
            SetBees(template.Bees);
        }
    }

    public bool isLevelOpened() {
        return _isOpen;
    }

    public int GetScore() {
        return currentScore;
    }

    public int GetBees() {
        return beesScore;
    }

    public int GetID() {
        return ID;
    }

    private void SetScore(int score) {
        currentScore = score;
    }

    private void SetBeesScore(int bees) {
        beesScore = bees;
    }

    /// <summary>
    /// Enables the first beesCount images in list order.
    /// </summary>
    private void SetBees(int beesCount) {
        for (int i = 0; i < beesCount; i++) {
            if (!bees[i].enabled) {
                bees[i].enabled = true;
            }
        }
    }

    private void Reset() {
        // Bees reset
        for (int i = 0; i < bees.Count; i++) {
            bees[i].enabled = false;
        }

        LockLevel();
    }

    private void OpenLevel() {
        _isOpen = true;
        lockImage.enabled = false;
    }

    private void LockLevel() {
        _isOpen = false;
        lockImage.enabled = true;
    }

    private void LoadLevel(string levelName) {
        // Level ID plays day ID - 1.
        bool isDayConfigValid = SA_Singleton<DaysConfig>.Instance.IsDayConfigValid(ID - 1);

        if (isDayConfigValid) {
            SA_Singleton<LevelLoader>.Instance.StartLoadLevel(levelName);
        } else {
            Debug.LogError("Warning! Day number " + ID + " is invalid! Check the config.");
        }
    }

    public void PointerDown() {
        _isPointerDown = true;
        OnPointerDown();
    }

    public void PointerUp() {
        _isPointerUp = true;
        OnPointerUp();
    }
}
