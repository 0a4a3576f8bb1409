using UnityEngine;
using System.Collections.Generic;

public class BulletsConfig: SA_Singleton<BulletsConfig>
{
    private Dictionary<int, BulletTemplate> _Bullets = new Dictionary<int, BulletTemplate>();

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public BulletTemplate GetBullet(BulletType type)
    {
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
        if (_Bullets.Keys.Count == 0)
        {
            GDCellRange range = new GDCellRange("A2", GDRanageDirection.Collumn);
            List<int> bulletsIDs = GoogleDocAPI.GetList<int>("ZomBees Config", range, "Bullets");

            int readStringCounter = 2;
            foreach (int i in bulletsIDs)
            {
                BulletType bType = (BulletType)System.Enum.Parse(typeof(BulletType), GoogleDocAPI.GetValue<string>("ZomBees Config", new GDCell("B" + readStringCounter.ToString()), 494587404));
                BulletTemplate bulletTemplate = new BulletTemplate(
                    i,
                    bType,
                    GoogleDocAPI.GetValue<int>("ZomBees Config", new GDCell("C" + readStringCounter.ToString()), 494587404),
                    GoogleDocAPI.GetValue<int>("ZomBees Config", new GDCell("D" + readStringCounter.ToString()), 494587404),
                    GoogleDocAPI.GetValue<float>("ZomBees Config", new GDCell("E" + readStringCounter.ToString()), 494587404),
                    GoogleDocAPI.GetValue<int>("ZomBees Config", new GDCell("F" + readStringCounter.ToString()), 494587404),
                    GoogleDocAPI.GetValue<int>("ZomBees Config", new GDCell("G" + readStringCounter.ToString()), 494587404),
                    GoogleDocAPI.GetValue<float>("ZomBees Config", new GDCell("H" + readStringCounter.ToString()), 494587404)
                );
                _Bullets.Add(i, bulletTemplate);
                readStringCounter++;
            }
        }
    }
}
