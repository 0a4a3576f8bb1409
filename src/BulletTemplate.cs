/*
 * Holds one bullet definition as a serializable record whose public fields Unity can show and
 * save, with the Range attributes limiting the inspector sliders.
 */
using System;
using UnityEngine;

[Serializable]
public class BulletTemplate 
{
    [SerializeField]
    public int ID;

    [SerializeField]
    public BulletType type;

    [Range(0, 100), SerializeField]
    public int damage;

    [Range(10, 100), SerializeField]
    public int bulletSpeed;

    [Range(0, 1), SerializeField]
    public float damageReduction;

    [SerializeField]
    public int time;

    [SerializeField]
    public int duration;

    [SerializeField]
    public float parameter;

    /// <summary>
    /// The Range limits apply only in the inspector, so this constructor stores any value it is
    /// given unchanged.
    /// </summary>
    public BulletTemplate(int ID, BulletType type, int damage, int bulletSpeed, float damageReduction, int time, int duration, float parameter) 
    {
        this.ID = ID;
        this.type = type;
        this.damage = damage;
        this.bulletSpeed = bulletSpeed;
        this.damageReduction = damageReduction;
        this.time = time;
        this.duration = duration;
        this.parameter = parameter;
    }

    /// <summary>
    /// The string lists every field except damageReduction, joined with semicolons.
    /// </summary>
    public override string ToString()
    {
        return "ID " + ID + "; Type " + type.ToString() + "; damage " + damage + "; bulletSpeed " + bulletSpeed + "; time " + time + "; duration " + duration + "; Parameter " + parameter;
    }
}
