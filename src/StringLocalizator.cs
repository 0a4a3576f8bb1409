/*
 * Keeps a Text component showing the word for its token in the current language. It refreshes when
 * enabled and on every localization change raised while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class StringLocalizator : MonoBehaviour {
    Text textField;

    public string token;

    static LanguageCode currentLocalization;

    void Awake() {
        textField = GetComponent<Text>();
    }

    void OnEnable() {
        UpdateLocalization();
        // Unsubscribing in OnDisable means disabled objects stop reacting to language changes
        // until they are enabled again.
        Subscribe();
    }

    void OnDisable() {
        UnSubscribe();
    }

    void UpdateLocalization() {
        currentLocalization = SA_Singleton<LocalizationConfig>.Instance.currentLocalization;
        string word = SA_Singleton<LocalizationConfig>.Instance.GetWordByCurrentLocalization(token);

        // A single space counts as no translation, so the existing text is kept.
        if(word != " ") {
            textField.text = word;
        }
    }

    void Subscribe() {
        LocalizationConfig.OnLocalizationChanged += UpdateLocalization;
    }

    void UnSubscribe() {
        LocalizationConfig.OnLocalizationChanged -= UpdateLocalization;
    }

}
