/*
 * Loads character rows from the characters worksheet once and stores each as a CharacterTemplate,
 * both in a dictionary keyed by row position and in a list. While loading, it records the highest
 * health, armor and move speed seen, so other code can scale against them. LoadCharactersConfig
 * must run before any lookup, because both collections start empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharactersConfig : SA_Singleton<CharactersConfig> {
    /// <summary>
    /// Keys are 1-based positions in the sheet, not the IDs read from column A, so the first data
    /// row is key 1.
    /// </summary>
    private Dictionary<int, CharacterTemplate> _Characters = new Dictionary<int, CharacterTemplate>();
    private List<CharacterTemplate> _CharactersList = new List<CharacterTemplate>();
    private void Awake() {
		DontDestroyOnLoad (gameObject);
        //max stats for characters
        maxHealth = 0;
        maxArmor = 0;
        maxMoveSpeed = 0;    
    }
    public float maxHealth { get; private set; }
    public float maxArmor { get; private set; }
    public float maxMoveSpeed { get; private set; }
    public CharacterTemplate GetCharacterTemplate(int id) {
        if (_Characters.ContainsKey(id)) {
            return _Characters[id];
        } else {
            return null;
        }
    }
    public int GetCountOFCharacters()
    {
        return _CharactersList.Count;
    }
    public Dictionary<int, CharacterTemplate> Characters {
        get { return _Characters; }
    }
    //load characters config
    public void LoadCharactersConfig() {
        // The list count guards the load, so repeated calls do nothing once any character is
        // loaded.
        if (_CharactersList.Count == 0) {
            GDCellRange range = new GDCellRange("A2", GDRanageDirection.Collumn);
            var ids = GoogleDocAPI.GetList<string>(GameConfig.Doc_Name, range, GameConfig.Characters_Worksheet_Name);
            // i is the sheet row, with data starting at row 2 under the header, and j is the
            // dictionary key; for the third data row, i is 4 and j is 3.
            int i = 2;
            int j = 1;
            foreach (var id in ids) {
                // Column C is read as text and parsed with the invariant culture, so a decimal
                // point is expected whatever the device locale.
                CharacterTemplate characterTemp = new CharacterTemplate(id, GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("B" + i.ToString()), GameConfig.Characters_Worksheet_ID), float.Parse(GoogleDocAPI.GetValue<string>(GameConfig.Doc_Name, new GDCell("C" + i.ToString()), GameConfig.Characters_Worksheet_ID), System.Globalization.CultureInfo.InvariantCulture), GoogleDocAPI.GetValue<float>(GameConfig.Doc_Name, new GDCell("D" + i.ToString()), GameConfig.Characters_Worksheet_ID), GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("E" + i.ToString()), GameConfig.Characters_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("F" + i.ToString()), GameConfig.Characters_Worksheet_ID));

                _Characters.Add(j, characterTemp);
                j++;
                _CharactersList.Add(characterTemp);

                // The maxima start at 0 from Awake, so they stay at 0 if every value is negative.
                if (characterTemp.health > maxHealth)
                {
                    maxHealth = characterTemp.health;
                }
                if (characterTemp.armor > maxArmor)
                {
                    maxArmor = characterTemp.armor;
                }
                if (characterTemp.moveSpeed > maxMoveSpeed)
                {
                    maxMoveSpeed = characterTemp.moveSpeed;
                }
                i++;
            }
        }
    }
}
