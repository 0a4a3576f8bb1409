/*
 * Holds bullet templates keyed by integer id and keeps them across scene loads. LoadBulletsConfig
 * reads the id column from A2 down, then reads columns B to H of the matching row for each id and
 * builds a BulletTemplate. GetBullet finds a template by id or by type, and returns null before
 * loading or when nothing matches. The Enemies property returns the live dictionary itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class BulletsConfig: SA_Singleton<BulletsConfig>
{
    /// <summary>
    /// Filled only by LoadBulletsConfig; the key is the id from column A, so a duplicate id in the
    /// sheet makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<int, BulletTemplate> _Bullets = new Dictionary<int, BulletTemplate>();

    void Awake()
    {
        // Keeps this object, and so the loaded templates, alive when scenes change.
        DontDestroyOnLoad(gameObject);
    }

    public BulletTemplate GetBullet(BulletType type)
    {
        // Linear scan that returns the first template of that type in the dictionary's enumeration
        // order.
        foreach (KeyValuePair<int, BulletTemplate> b in _Bullets)
        {
            if (b.Value.type == type)
                return b.Value;
        }
        return null;
    }

    public BulletTemplate GetBullet(int id)
    {
        if (_Bullets.ContainsKey(id))
            return _Bullets[id];
        return null;
    }

    public Dictionary<int, BulletTemplate> Enemies { get { return _Bullets; } }

    public void LoadBulletsConfig()
    {
        // Loading only into an empty dictionary makes every call after a successful load a no-op.
        if (_Bullets.Keys.Count == 0)
        {
            GDCellRange range = new GDCellRange("A2", GDRanageDirection.Collumn);
            List<int> bulletsIDs = GoogleDocAPI.GetList<int>(GameConfig.Doc_Name, range, GameConfig.Bullets_Worksheet_Name);

            // The first id came from row 2, so the counter pairs the nth id with row n+1.
            int readStringCounter = 2;
            foreach (int i in bulletsIDs)
            {
                // Enum.Parse throws if column B holds text that is not a BulletType member.
                BulletType bType = (BulletType)System.Enum.Parse(typeof(BulletType), GoogleDocAPI.GetValue<string>(GameConfig.Doc_Name, new GDCell("B" + readStringCounter.ToString()), GameConfig.Bullets_Worksheet_ID));
                BulletTemplate bulletTemplate = new BulletTemplate(
                    i,
                    bType,
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("C" + readStringCounter.ToString()), GameConfig.Bullets_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("D" + readStringCounter.ToString()), GameConfig.Bullets_Worksheet_ID),
                    GoogleDocAPI.GetValue<float>(GameConfig.Doc_Name, new GDCell("E" + readStringCounter.ToString()), GameConfig.Bullets_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("F" + readStringCounter.ToString()), GameConfig.Bullets_Worksheet_ID),
                    GoogleDocAPI.GetValue<int>(GameConfig.Doc_Name, new GDCell("G" + readStringCounter.ToString()), GameConfig.Bullets_Worksheet_ID),
                    GoogleDocAPI.GetValue<float>(GameConfig.Doc_Name, new GDCell("H" + readStringCounter.ToString()), GameConfig.Bullets_Worksheet_ID)
                );
                _Bullets.Add(i, bulletTemplate);
                readStringCounter++;
            }
        }
    }
}
