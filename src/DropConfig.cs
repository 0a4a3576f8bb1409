/*
 * Loads two tables, each only once. One holds drop chances per enemy, where each row's cells line
 * up with the drop type names in the header row. The other holds settings per drop type, with low
 * and high probabilities over level ranges. Each load has its own guard, so one table can be
 * filled while the other already is.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class DropConfig : SA_Singleton<DropConfig> {
    private Dictionary<int, DropTemplate> _drops = new Dictionary<int, DropTemplate>();
    private Dictionary<DropType, DropSettingTemplate> _dropSettings = new Dictionary<DropType, DropSettingTemplate>();

    private void Awake() {
		DontDestroyOnLoad (gameObject);
    }

    public DropTemplate GetDropTemplate(int enemyID) {
        if (_drops.ContainsKey(enemyID)) {
            return _drops[enemyID];
        }
        return null;
    }
    public DropSettingTemplate GetDropSetting(DropType type) {
        // Throws KeyNotFoundException for a type that has no settings row.
        return _dropSettings[type];
    }
    public void LoadDropsConfig() {
        if (_drops.Count == 0) {
            // Rows here start at 1, so i matches the sheet row of each value listed from column A.
            int i = 1;
            GDCellRange EnemiesRange = new GDCellRange("A1", GDRanageDirection.Collumn);
            GDCellRange DropRows = new GDCellRange("C1", GDRanageDirection.Row);
            var Enemies = GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, EnemiesRange, GameConfig.Drops_Worksheet_Name);
            var DropTypes = GoogleDocAPI.GetList<string>(GameConfig.Doc_Name, DropRows, GameConfig.Drops_Worksheet_Name);
            List<DropType> dropTypeList = new List<DropType>();
            // Header names must match DropType members exactly, because Enum.Parse throws on any
            // other name; their order decides which probability column belongs to which type.
            for (int m = 0; m < DropTypes.Count; m++) {
                dropTypeList.Add((DropType)Enum.Parse(typeof(DropType), DropTypes[m]));//парсим названия дропов и запихиваем в список типизированный
            }
            foreach (var id in Enemies) {
                GDCellRange DropNumbCols = new GDCellRange("C"+ i.ToString(),GDRanageDirection.Row);
                int SettingProbability = GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("B" + i.ToString()), GameConfig.Drops_Worksheet_ID);
                DropTemplate dropTemplate;
                // Enemies whose column B is 0 or less get no entry, so GetDropTemplate returns
                // null for them.
                if (SettingProbability > 0) {
                    var dropProbability = GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, DropNumbCols, GameConfig.Drops_Worksheet_Name);
                    dropTemplate = new DropTemplate(id, dropTypeList, dropProbability, SettingProbability);//записываем дропы врагу
                    _drops.Add(id, dropTemplate);
                }
                i++;
            }
        }


        if (_dropSettings.Count == 0) {
            int i = 2;
            GDCellRange range = new GDCellRange("A2", GDRanageDirection.Collumn);
            var types = GoogleDocAPI.GetList<string>(GameConfig.Doc_Name, range, GameConfig.DropSettings_Worksheet_Name);
            foreach (var type in types) {
                var levelRange = GoogleDocAPI.GetValue<string>(GameConfig.Doc_Name, new GDCell("B" + i.ToString()), GameConfig.DropSettings_Worksheet_ID);
                var lowProb = GoogleDocAPI.GetValue<float>(GameConfig.Doc_Name, new GDCell("C" + i.ToString()), GameConfig.DropSettings_Worksheet_ID);
                var highProb = GoogleDocAPI.GetValue<float>(GameConfig.Doc_Name, new GDCell("D" + i.ToString()), GameConfig.DropSettings_Worksheet_ID);

                DropType dType = (DropType)System.Enum.Parse(typeof(DropType), type);


                // Several rows may share a type, and each adds one level range to that type's
                // single settings object; rows "1-10" and "11-20" for the same type give it two
                // ranges.
                if (!_dropSettings.ContainsKey(dType)) {
                    DropSettingTemplate dropSettingTemp = new DropSettingTemplate(dType);
                    _dropSettings.Add(dType, dropSettingTemp);
                }
                NumberRange newRange = new NumberRange(levelRange);
                _dropSettings[dType].AddValueAndParameterForRange(lowProb, highProb, newRange);


                i++;
            }
        }

    }
}
