/*
 * Loads weapons once from the weapons worksheet into a dictionary keyed by the column A ID. While
 * loading, it records the highest damage, fire rate and damage-per-time seen, all of which start
 * at 0 in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponsConfig : SA_Singleton<WeaponsConfig> {
    private Dictionary<int, WeaponTemplate> _Weapons = new Dictionary<int, WeaponTemplate>();
	private void Awake() {
		DontDestroyOnLoad (gameObject);
        //max stats for weapons
        maxDamage = 0;
        maxFireRate = 0;
        maxDPS = 0;
    }
    public float maxDamage { get; private set; }
    public float maxFireRate { get; private set; }
    public float maxDPS { get; private set; }
    public WeaponTemplate GetWeapon(int id) {
        if (_Weapons.ContainsKey(id)) {
            return _Weapons[id];
        } else {
            return null;
        }
    }
    /// <summary>
    /// Returns the weapon dictionary itself, so changes made by callers affect lookups.
    /// </summary>
    public Dictionary<int, WeaponTemplate> Enemies {
        get { return _Weapons; }
    }

    //parsing weapons config
    public void LoadWeaponsConfig() {
        if (_Weapons.Keys.Count == 0) {
            GDCellRange range = new GDCellRange("A1", GDRanageDirection.Collumn);
            var weapons = GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, range, GameConfig.Weapons_Worksheet_Name);
            // Rows start at 1 with no header skipped, and IDs must be unique because Add throws on
            // a repeat.
            int i = 1;
            foreach (var id in weapons) {
                WeaponTemplate weapon = new WeaponTemplate(id, GoogleDocAPI.GetValue<string>(GameConfig.Doc_Name, new GDCell("B" + i.ToString()), GameConfig.Weapons_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("C" + i.ToString()), GameConfig.Weapons_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("D" + i.ToString()), GameConfig.Weapons_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("E" + i.ToString()), GameConfig.Weapons_Worksheet_ID));

                _Weapons.Add(id, weapon);

                i++;

                //calculating max stats
                if (weapon.damage > maxDamage)
                {
                    maxDamage = weapon.damage;
                }
                if (weapon.fireRate > maxFireRate)
                {
                    maxFireRate = weapon.fireRate;
                }
                // DPS is fireRate / 60 times damage, so fire rate 600 and damage 20 give 200; the
                // three maxima are tracked separately and may come from different weapons.
                if ((weapon.fireRate / 60f) * weapon.damage > maxDPS)
                {
                    maxDPS = (weapon.fireRate / 60f) * weapon.damage;
                }
            }
        }
       
    }
}
