/*
 * Loads enemy stats once from the enemies worksheet into a dictionary keyed by each row's column A
 * ID, and fixes LevelStep at 30. Every row needs a money value in column G, which is parsed into
 * an array before the template is built.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
public class EnemiesConfig : SA_Singleton<EnemiesConfig> {
    private Dictionary<int, EnemyTemplate> _Enemies = new Dictionary<int, EnemyTemplate>();
    private void Awake() {
		DontDestroyOnLoad (gameObject);
    }
    /// <summary>
    /// Only LoadEnemiesConfig sets this, so it stays 0 until that runs.
    /// </summary>
    public int LevelStep { get; private set; }
    public EnemyTemplate GetEnemyTemplate(int id) {
        if (_Enemies.ContainsKey(id)) {
            return _Enemies[id];
        } else {
            return null;
        }
    }
    public Dictionary<int, EnemyTemplate> Enemies {
        get { return _Enemies; }
    }
    public int EnemiesCount {
        get { return _Enemies.Count; }
    }
    public void LoadEnemiesConfig() {
        if (_Enemies.Keys.Count == 0) {
            LevelStep = 30;//Set levelStep (for different levels of a few zombies)
            GDCellRange range = new GDCellRange("A1", GDRanageDirection.Collumn);
            var ids = GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, range, GameConfig.Enemies_Worksheet_Name);
            // Data starts at row 1; no header row is skipped.
            int i = 1;
            foreach (var id in ids) {
                string stat = GoogleDocAPI.GetValue<string>(GameConfig.Doc_Name, new GDCell("G" + i.ToString()), GameConfig.Enemies_Worksheet_ID);
                string[] stats;
                int[] money = new int[1];
                // Column G holds one integer or a comma list: "5,10,15" gives [5, 10, 15] and "7"
                // gives [7]. Text longer than one character, even "15", takes the split path and
                // still yields one element, while an empty cell reaches int.Parse and throws.
                if (stat.Length > 1) {
                    stats = stat.Split(',');
                    money = new int[stats.Length];
                    for (int j = 0; j < stats.Length; j++)
                    {
                        money[j] = int.Parse(stats[j]);
                    }
                }
                else
                {
                    money[0] = int.Parse(stat);
                }
                EnemyTemplate enemy = new EnemyTemplate(id, 
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("B" + i.ToString()), GameConfig.Enemies_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("C" + i.ToString()), GameConfig.Enemies_Worksheet_ID),
                    GoogleDocAPI.GetValue<float>(GameConfig.Doc_Name, new GDCell("D" + i.ToString()), GameConfig.Enemies_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("E" + i.ToString()), GameConfig.Enemies_Worksheet_ID),
                    money, 
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("F" + i.ToString()), GameConfig.Enemies_Worksheet_ID));

                // Dictionary.Add throws on a repeated ID, so column A values must be unique.
                _Enemies.Add(id, enemy);
                i++;
            }
        }
    }
}
