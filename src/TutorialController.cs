/*
 * Runs a fixed-order tutorial. When the player loads, it hides every quest object, component and
 * pointer, then shows the first quest, its pointer and a localized intro message. Each quest
 * completion increments _currentQuestID, and a switch on the finished quest's ID reveals the next
 * quest object and extra components and shows the next message with a pause. Update hides hint
 * pointers after joystick use or once a boost exists. Indices are hard-wired, so the arrays need
 * at least eight quest components, seven message tokens of each kind and three pointers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so Instance is null until then, and the latest instance to wake replaces any
    /// earlier one.
    /// </summary>
    private static TutorialController _instance;
    public static TutorialController Instance { get { return _instance; } }

    [SerializeField]
    int TasksCount;
    [SerializeField]
    int _currentQuestID;

    #region Quests Panel
    BeeController beeController;

    [SerializeField]
    GameObject[] questsGOs;
    [SerializeField]
    GameObject[] questComponentsGOs;
    #endregion

    #region Messages Window
    [SerializeField]
    string[] messagesTitlesTokens;
    [SerializeField]
    string[] messagesTokens;
    [SerializeField]
    GameObject[] pointers;
    [SerializeField]
    ScreenMessage screenMessage;
    #endregion

    /// <summary>
    /// Ensures the boost pointer is shown only once per session of this component.
    /// </summary>
    bool isShowed;

    void Awake() {
        _instance = this;
    }

    void OnEnable() {
        BeeController.OnPlayerLoaded += StartTutorial;
        QuestController.OnQuestComplete += OnQuestCompleteHandler;
    }

    void OnDisable() {
        BeeController.OnPlayerLoaded -= StartTutorial;
        QuestController.OnQuestComplete -= OnQuestCompleteHandler;
    }

    void Update() {
        // Each frame the joystick is touched starts another DisablePointer, and each one hides
        // pointer 0 one second later. Hiding an already hidden pointer changes nothing.
        if(_currentQuestID == 0 && ControlManager.Instance.leftJoystick.isOnJoystick) {
            StartCoroutine(DisablePointer(0, 1f));
        }

        if(_currentQuestID == 1 && ControlManager.Instance.rightJoystick.isOnJoystick) {
            StartCoroutine(DisablePointer(1, 1f));
        }

        // For quest 3, the first time the player holds any boost, pointer 2 appears for two
        // seconds.
        if(_currentQuestID == 3 && SA_Singleton<PlayerData>.Instance.Boosts.Values.Count > 0 && !isShowed) {
            isShowed = true;
            pointers[2].SetActive(true);
            StartCoroutine(DisablePointer(2, 2f));
        }
    }

    public void GoToMainMenu() {
        // Removing itself first means this listener triggers the main menu load only once per
        // registration.
        screenMessage.button.onClick.RemoveListener(GoToMainMenu);
        SA_Singleton<LevelLoader>.Instance.StartLoadLevel("MainMenu");
    }

    void StartTutorial() {
        Debug.Log("Tutorial started!");
        _currentQuestID = 0;

        for(int i = 0; i < questsGOs.Length; i++) {
            questsGOs[i].SetActive(false);
        }

        for(int i = 0; i < questComponentsGOs.Length; i++) {
            questComponentsGOs[i].SetActive(false);
        }

        for(int i = 0; i < pointers.Length; i++) {
            pointers[i].SetActive(false);
        }

        #region Tutorial messages
        // _currentQuestID is 0 here, so this shows the first quest.
        questsGOs[_currentQuestID].SetActive(true);
        pointers[0].SetActive(true);
        InGameUIController.Instance.RightPanel.SetActive(true);
        string messageHeader = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTitlesTokens[0]);
        string messageText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTokens[0]);

        // The intro message is skipped if either string is untranslated, and it is shown without
        // pausing.
        if(messageHeader != " " && messageText != " ") {
            ShowMessage(messageText, messageHeader, false);
        }
        #endregion
    }

    void OnQuestCompleteHandler(int questID) {
        Debug.Log("Quest " + questID + " complete!");
        // Incremented before the switch, so questsGOs[_currentQuestID] is the next quest. For
        // example, completing quest 2 sets it to 3 and activates questsGOs[3].
        _currentQuestID++;
        Debug.Log("Current quest is " + _currentQuestID);
        // Defaults of a single space mean a questID outside 0 to 5 shows no message.
        string messageHeader = " ";
        string messageText = " ";
        bool isPause = false;

        switch(questID) {
            case 0:
            #region quest 1 -> quest 2
            questComponentsGOs[0].SetActive(true);
            questsGOs[_currentQuestID].SetActive(true);
            questComponentsGOs[1].SetActive(true);
            // Component 6 is shown only during quest 1 and is hidden again when that quest
            // completes.
            questComponentsGOs[6].SetActive(true);
            pointers[1].SetActive(true);

            messageHeader = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTitlesTokens[1]);
            messageText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTokens[1]);
            isPause = true;
            #endregion
            break;

            case 1:
            #region quest 2 -> quest 3
            questsGOs[_currentQuestID].SetActive(true);
            questComponentsGOs[6].SetActive(false);

            messageHeader = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTitlesTokens[2]);
            messageText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTokens[2]);
            isPause = true;
            #endregion
            break;

            case 2:
            #region quest 3 -> quest 4
            questsGOs[_currentQuestID].SetActive(true);
            questComponentsGOs[2].SetActive(true);
            questComponentsGOs[3].SetActive(true);
            // Component 7 is shown only during quest 3 and is hidden again in case 3.
            questComponentsGOs[7].SetActive(true);
            InGameUIController.Instance.LeftPanel.SetActive(true);
            BoostsManager.Instance.CheckBoosts();

            messageHeader = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTitlesTokens[3]);
            messageText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTokens[3]);
            isPause = true;
            #endregion
            break;

            case 3:
            #region quest 4 -> quest 5
            questsGOs[_currentQuestID].SetActive(true);
            questComponentsGOs[7].SetActive(false);

            messageHeader = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTitlesTokens[4]);
            messageText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTokens[4]);
            isPause = true;
            #endregion
            break;

            case 4:
            #region quest 5 -> quest 6
            questsGOs[_currentQuestID].SetActive(true);
            questComponentsGOs[4].SetActive(true);
            questComponentsGOs[5].SetActive(true);
            // Sets the score controller's tutorial values to 6 kills, zero time and zero points
            // for the last quest.
            ScoreController.Instance.SetKillsForTutor(6);
            ScoreController.Instance.SetTimeForTutor(0);
            ScoreController.Instance.SetPointsForTutor(0);

            messageHeader = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTitlesTokens[5]);
            messageText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTokens[5]);
            isPause = true;
            #endregion
            break;

            case 5:
            #region quest 6
            // After the final quest, the message button also leads to the level map.
            screenMessage.button.onClick.AddListener(InGameUIController.Instance.OnGoLevelMapButtonClick);

            messageHeader = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTitlesTokens[6]);
            messageText = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(messagesTokens[6]);
            isPause = true;
            #endregion
            break;
        }
        if(messageHeader != " " && messageText != " ") {
            ShowMessage(messageText, messageHeader, isPause);
        } else {
            // If the final message is untranslated, the level map opens directly, so the tutorial
            // still ends.
            if(questID == 5) {
                InGameUIController.Instance.OnGoLevelMapButtonClick();
            }
        }
    }

    void ShowMessage(string text, string header, bool isPause) {
        if(screenMessage == null) {
            // The message window is created lazily from the JournalMessage resource only when none
            // was assigned in the inspector.
            GameObject screenMessagePrefab = Resources.Load<GameObject>("JournalMessage");
            GameObject screenMessageGO = GameObject.Instantiate(screenMessagePrefab);
            screenMessage = screenMessageGO.GetComponent<ScreenMessage>();
        }
        // The message is passed an empty option array and empty strings for its remaining
        // arguments.
        screenMessage.Show(text, header, new string[] { }, string.Empty, string.Empty, isPause);
    }

    IEnumerator DisablePointer(int pointerID, float delay) {
        // WaitForSeconds uses scaled time, so the delay does not run down while Time.timeScale is
        // zero.
        yield return new WaitForSeconds(delay);
        pointers[pointerID].SetActive(false);
    }

}
