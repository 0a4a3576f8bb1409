/*
 * Loads a word table with tokens down column A and one language per column from B, building one
 * token-to-word dictionary per language. It serves words for the current language.
 * ChangeLocalization sets that language and raises OnLocalizationChanged, and loading ends by
 * switching to the default language so listeners refresh.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LocalizationConfig : SA_Singleton<LocalizationConfig> {
    private Dictionary<LanguageCode, Dictionary<string, string>> _LocalizationDictionary = new Dictionary<LanguageCode, Dictionary<string, string>>();
    
    /// <summary>
    /// Starts with an empty handler, so it can be raised with no subscribers.
    /// </summary>
    public static  event Action OnLocalizationChanged = () => { };

    /// <summary>
    /// Nothing in this class assigns it, so it holds default(LanguageCode).
    /// </summary>
    LanguageCode defaultLocalization;
    public LanguageCode currentLocalization { get; private set; }
    /// <summary>
    /// Maps a language's position to its column letter, which limits the table to columns B through
    /// Z.
    /// </summary>
    string alphabet="ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    private void Awake() {
		DontDestroyOnLoad (gameObject);
        currentLocalization = defaultLocalization;
    }

    public void ChangeLocalization(LanguageCode destLanguage) {
        currentLocalization = destLanguage;
        if (OnLocalizationChanged != null) {
            OnLocalizationChanged();
        }
    }
    public Dictionary<string,string> GetLanguageLocalization(LanguageCode language) {
        if (_LocalizationDictionary.ContainsKey(language)) {
            return _LocalizationDictionary[language];
        }
        return null;
    }
    public string GetWordByCurrentLocalization(string token) {
        if (GetLanguageLocalization(currentLocalization) != null && GetLanguageLocalization(currentLocalization).ContainsKey(token)) {
            return GetLanguageLocalization(currentLocalization)[token];
        }
        // Returns a single space, not null, when the language or the token is missing.
        return " ";
    }
    public Dictionary<LanguageCode, Dictionary<string, string>> Dictionary {
        get { return _LocalizationDictionary; }
    }
    public void LoadLocalizationConfig() {
        if (_LocalizationDictionary.Keys.Count == 0) {
            GDCellRange firstRow = new GDCellRange("B1", GDRanageDirection.Row);
            GDCellRange firstColumn = new GDCellRange("A2", GDRanageDirection.Collumn);
            var languages = GoogleDocAPI.GetList<string>(GameConfig.Doc_Name, firstRow, GameConfig.Localization_Worksheet_Name);
            var tokens = GoogleDocAPI.GetList<string>(GameConfig.Doc_Name, firstColumn, GameConfig.Localization_Worksheet_Name);
            
            // j = 1 selects 'B', the first language column, and i = 2 is the first token row, so
            // the second language's first word is cell C2.
            int j = 1;
            foreach (var language in languages) {
                Dictionary<string, string> tempLanguage = new Dictionary<string, string>();
                int i = 2;
                foreach (var token in tokens) {
                    var word = GoogleDocAPI.GetValue<string>(GameConfig.Doc_Name, new GDCell(alphabet[j].ToString() + i.ToString()), GameConfig.Localization_Worksheet_ID);
                    // A repeated token throws, because Dictionary.Add rejects duplicate keys.
                    tempLanguage.Add(token, word);
                    i++;
                }
                
                _LocalizationDictionary.Add((LanguageCode)System.Enum.Parse(typeof(LanguageCode), language), tempLanguage);
                j++;
            }
            ChangeLocalization(defaultLocalization);
        }
    }
}
