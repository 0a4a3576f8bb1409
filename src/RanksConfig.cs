/*
 * Holds rank point thresholds and stat bonuses from the ranks worksheet, keyed by rank ID, and
 * answers level-up and stat-scaling queries. These queries walk the ranks in order from 1. The
 * methods assume the keys run from 1 to Count without gaps, since they index by every number in
 * that span.
 */
using UnityEngine;
using System.Collections.Generic;
public class RanksConfig : SA_Singleton<RanksConfig> {
    private Dictionary<int, PlayerRank> _Ranks = new Dictionary<int, PlayerRank>(); 
	private void Awake() {
		DontDestroyOnLoad (gameObject);
    }
    //возвращает новое созначение статов на уровне level для базового статса value
    public int GetStatsIncrease(int level, int value) {
        //дабл для большей точности умножения, мало ли точность часть будет отсекать при умножения проценотов
        double stat = value;

        // Levels above the top rank are capped, and a level of 0 or less skips the loop and
        // returns value unchanged.
        if (level > _Ranks.Count) {
            level = _Ranks.Count;
        }
        Debug.Log("GetStatsIncrease");
        Debug.Log(value);

        // Each rank compounds its percentage on the running stat; value 100 with two ranks at 10
        // gives 110, then 121, and the cast truncates any fraction.
        for (int i = 1; i <= level; i++) {
            stat += System.Math.Round(stat * _Ranks[i].StatsIncrease / 100, 5);
        }

        Debug.Log("Initial stat: " + value);
        Debug.Log("Increased stat: " + stat);
        return (int)stat;
    }

	public int UpdateLevel(uint currentPoints, int currentLevel) {
        int newLevel = currentLevel;

        // Only ever raises the level, taking the highest consecutive rank whose Points the player
        // reaches; with thresholds 0, 100, 250 and 500 for ranks 1 to 4, level 1 with 300 points
        // gives 3.
        if (currentLevel < _Ranks.Count && currentPoints >= _Ranks[currentLevel + 1].Points) {
            for (int i = currentLevel + 1; i <= _Ranks.Count; i++) {
                if (currentPoints >= _Ranks[i].Points) {
                    newLevel = i;
                } else {
                    break;
                }
            }
        }

        return newLevel;
    }

    public int UpdateLevel(uint currentPoints)
    {
        int newLevel = 1;

        // Recomputes from rank 1 and needs rank 2 to exist.
        if (currentPoints >= _Ranks[2].Points)
        {
            for (int i = 2; i <= _Ranks.Count; i++)
            {
                if (currentPoints >= _Ranks[i].Points)
                {
                    newLevel = i;
                }
                else
                {
                    break;
                }
            }
        }

        return newLevel;
    }

    public uint GetPointsByLevel(int level) {
        return _Ranks[level].Points;
    }
    //load ranks config
    public void LoadRanksConfigs() {
        if (_Ranks.Count == 0) {
            GDCellRange range = new GDCellRange("A2", GDRanageDirection.Collumn);
            var idlist=GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, range, GameConfig.Ranks_Worksheet_Name);
            foreach (var id in idlist) {
                // The row is id + 1, so rank 1 sits on row 2 under the header.
                PlayerRank pRank = new PlayerRank(id, GoogleDocAPI.GetValue<uint>(GameConfig.Doc_Name, new GDCell("B"+(id+1).ToString()), GameConfig.Ranks_Worksheet_ID), GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("C" + (id + 1).ToString()), GameConfig.Ranks_Worksheet_ID), GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("D" + (id + 1).ToString()), GameConfig.Ranks_Worksheet_ID));
                _Ranks.Add(id, pRank);
            }
        }
    }
    public Dictionary<int, PlayerRank> Ranks {
        get { return _Ranks; }
    }
    private void ShowLevelupPopup(int level) { 
        
    }
}
