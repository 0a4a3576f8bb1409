/*
 * Spawns pickup drops from shared object pools and applies collected boosts. Each upgrade method
 * tries to add a dynamic boost to PlayerData and refreshes the matching BeeController stat only
 * when that add succeeds. The boost is also recorded as a static boost only when isLocal is false.
 * RandRateType and RandRateTypeParameters are parallel arrays indexed by drop id. The fire-bolts
 * and bullet upgrades use the controller cached when the player loads, so they need OnPlayerLoaded
 * to have fired first.
 */
using System.Collections.Generic;
using UnityEngine;

public class DropManager : MonoBehaviour, IDropSystem
{

    public static DropManager Instance;

    private BeeController beeControler;
    private int currentBulletCoroutineID;
    private int prev_bullet_id;

    /// <summary>
    /// Each name is both a pool key in SharedPools and a DropType member name, which SpawnDrop and
    /// GetDropsCountOnLevel rely on.
    /// </summary>
    private string[] RandRateType = {
        "HealthRegain",
        "MoveSpeedP",
        "DamagePerHitP",
        "FireRateP",
        "BulletIceDrop",
        "BulletFireDrop",
        "BulletCureDrop",
        "FireBoltsCount"
    };

    List<GameObject> droprsOnLevel = new List<GameObject>();
    public int[] RandRateTypeParameters;
   
    private void Awake()
    {
        Instance = this;
        // Caches the controller once the player exists; StartDropManager then unsubscribes itself,
        // so this happens only once.
        BeeController.OnPlayerLoaded += StartDropManager;
        // Amounts aligned by index with RandRateType. For example, index 0 gives HealthRegain 40,
        // and index 7 gives FireBoltsCount 0.
        RandRateTypeParameters = new int[]
        {
            40,
            1,
            10,
            10,
            5,
            4,
            6,
            0
        };
    }

    private void StartDropManager()
    {
        beeControler = BeeController.Instance;
        BeeController.OnPlayerLoaded -= StartDropManager;
    }



    public void HealthRegain(float value, bool isLocal)
    {
        SA_Singleton<PlayerData>.Instance.TryAddDynamicBoost(DropType.HealthRegain, value, System.DateTime.Now, false);
        if (!isLocal)
        {
            SA_Singleton<PlayerData>.Instance.TryAddStaticBoost(DropType.HealthRegain, value, System.DateTime.Now, false);
        }
        // Unlike the other upgrades, health is applied whatever the dynamic boost add returns.
        BeeController.Instance.UpdateHealth(value);
    }

    public void DamageUpgradePermanent(float value, bool isLocal)
    {
        if (SA_Singleton<PlayerData>.Instance.TryAddDynamicBoost(DropType.DamagePerHitP, value, System.DateTime.Now, false))
        {
            BeeController.Instance.UpdateDamage();
        }
        if (!isLocal)
        {
            SA_Singleton<PlayerData>.Instance.TryAddStaticBoost(DropType.DamagePerHitP, value, System.DateTime.Now, false);
        }
    }

    public void FireRateUpgradePermanent(float value, bool isLocal)
    {
        if (SA_Singleton<PlayerData>.Instance.TryAddDynamicBoost(DropType.FireRateP, value, System.DateTime.Now, false))
        {
            BeeController.Instance.UpdateFireRate();
        }
        if (!isLocal)
        {
            SA_Singleton<PlayerData>.Instance.TryAddStaticBoost(DropType.FireRateP, value, System.DateTime.Now, false);
        }
    }

    public void MoveSpeedUpgradePermanent(float value, bool isLocal)
    {
        if (SA_Singleton<PlayerData>.Instance.TryAddDynamicBoost(DropType.MoveSpeedP, value, System.DateTime.Now, false))
        {
            BeeController.Instance.UpdateMoveSpeed();
        }
        if (!isLocal)
        {
            SA_Singleton<PlayerData>.Instance.TryAddStaticBoost(DropType.MoveSpeedP, value, System.DateTime.Now, false);
        }
    }

    public void FireBoltsCountUpgradePermanent(int count, bool isLocal)
    {
        if (SA_Singleton<PlayerData>.Instance.TryAddDynamicBoost(DropType.FireBoltsCount, count, System.DateTime.Now, false))
        {
            beeControler.UpdateFireBoltsCount();
        }
        if (!isLocal)
        {
            SA_Singleton<PlayerData>.Instance.TryAddStaticBoost(DropType.FireBoltsCount, count, System.DateTime.Now, false);
        }
    }

    public void BulletTypeUpgradePermanent(int bullet_id, bool isLocal)
    {
        BulletTemplate template = SA_Singleton<BulletsConfig>.Instance.GetBullet(bullet_id);
        // The DropType is built from the bullet's type name. For example, type Ice gives
        // "BulletIceDrop". Enum.Parse throws if no such member exists.
        if (SA_Singleton<PlayerData>.Instance.TryAddDynamicBoost((DropType)System.Enum.Parse(typeof(DropType), "Bullet" + template.type.ToString() + "Drop"), bullet_id, System.DateTime.Now, false))
        {
            beeControler.UpdateBulletType();
        }
        if (!isLocal)
        {
            SA_Singleton<PlayerData>.Instance.TryAddStaticBoost((DropType)System.Enum.Parse(typeof(DropType), "Bullet" + template.type.ToString() + "Drop"), bullet_id, System.DateTime.Now, false);
        }
    }

    #region Spawn and process drop

    public bool TrySpawnDrop(EnemyTemplate template, Vector3 position)
    {
        DropTemplate drop;
        // A null enemy template is logged and spawns nothing, and so does an enemy with no drop
        // template.
        if (template != null)
            drop = SA_Singleton<DropConfig>.Instance.GetDropTemplate(template.id);
        else
        {
            Debug.Log("Enemy template missed!!! Position: " + position);
            return false;
        }
        if (drop == null)
        {
            return false;
        }
        // The integer Range excludes its upper bound, so r lies in 1..100 and acts as a percent
        // roll for isDrops.
        int r = UnityEngine.Random.Range(1, 101);
        if (drop.isDrops(r))
        {
            GameObject newDrop;
            DropType dropType = drop.GetRandomType();
            string poolKey = dropType.ToString();
            // The pool is looked up by the DropType name chosen by the drop template.
            EZObjectPools.EZObjectPool.SharedPools[poolKey].TryGetNextObject(position, Quaternion.identity, out newDrop);
            Drop dropScript = newDrop.GetComponent<Drop>();

            int playerLevel = SA_Singleton<PlayerData>.Instance.Player.Level;
            DropSettingTemplate dropSetting = SA_Singleton<DropConfig>.Instance.GetDropSetting(dropType);
            // The drop's amount comes from the drop setting for the player's current level.
            float value = dropSetting.GetValue();
            dropScript.SetParameters(value, dropType, false);

            dropScript.AddSomeForce();
            return true;
        }
        return false;
    }

    public void SpawnDrop(int dropID, Vector3 position)
    {
        GameObject drop = null;
        // Nothing spawns when no pool is registered under the name. For example, dropID 0 takes
        // from the "HealthRegain" pool with amount 40.
        if (EZObjectPools.EZObjectPool.SharedPools.ContainsKey(RandRateType[dropID]))
        {
            EZObjectPools.EZObjectPool.SharedPools[RandRateType[dropID]].TryGetNextObject(position, Quaternion.identity, out drop);
            Drop script = drop.GetComponent<Drop>();
            script.SetParameters(RandRateTypeParameters[dropID], 0, (DropType)System.Enum.Parse(typeof(DropType), RandRateType[dropID]), false);
        }
    }

    public int GetDropsCountOnLevel()
    {

        int active = 0;
        foreach (string s in RandRateType)
        {
            // SharedPools is indexed without a ContainsKey check, so every name in RandRateType
            // needs a registered pool.
            active += EZObjectPools.EZObjectPool.SharedPools[s].ActiveObjectCount();
        }

        return active;

    }

    #endregion

}
