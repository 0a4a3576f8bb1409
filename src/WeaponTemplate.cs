/*
 * Holds a weapon's stats as a serializable record; the copy constructor gives a separate instance
 * that Add can raise by a boost without changing the template it came from.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponTemplate
{
    [SerializeField]
    public int ID;

    [SerializeField]
    public string name;

    [Range(1, 50), SerializeField]
    public int damage;

    [Range(1, 2000), SerializeField]
    public int fireRate;

    [Range(0, 10), SerializeField]
    public int fireBoltsCount;

    public WeaponTemplate(int ID, string name, int damage, int fireRate, int fireBoltsCount)
    {
        this.ID = ID;
        this.name = name;
        this.damage = damage;
        this.fireRate = fireRate;
        this.fireBoltsCount = fireBoltsCount;      
    }

    public WeaponTemplate(WeaponTemplate template)
    {
        this.ID = template.ID;
        this.name = template.name;
        this.damage = template.damage;
        this.fireRate = template.fireRate;
        this.fireBoltsCount = template.fireBoltsCount;
    }

    /// <summary>
    /// Sums damage, fireRate and fireBoltsCount field by field, leaving ID and name unchanged; for
    /// example, damage 10 plus a boost of 5 gives 15.
    /// </summary>
    public void Add(WeaponTemplate boost)
    {
        damage += boost.damage;
        fireRate += boost.fireRate;
        fireBoltsCount += boost.fireBoltsCount;
    }

}
