/*
 * Keeps a character's base stats and lets boosts be stacked onto a copy of them. CompareByType
 * then tells whether a controller holds a given kind of boost by comparing its current values with
 * its initial ones. The copy constructor makes a separate instance, so Add can change the copy
 * without touching the source template.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterTemplate
{
    public string id;

    public int health;
    public float armor;
    public float moveSpeed;
    public int weapon_id;
    public int boost_remove_threshold;

   	public CharacterTemplate(string id, int health, float armor, float moveSpeed, int weapon_id, int boost_remove_threshold)
    {
        this.id = id;
        this.health = health;
        this.armor = armor;
        this.moveSpeed = moveSpeed;
        this.weapon_id = weapon_id;
        this.boost_remove_threshold = boost_remove_threshold;
    }

    public CharacterTemplate(CharacterTemplate template)
    {
        this.id = template.id;
        this.health = template.health;
        this.armor = template.armor;
        this.moveSpeed = template.moveSpeed;
        this.weapon_id = template.weapon_id;
        this.boost_remove_threshold = template.boost_remove_threshold;
    }

    /// <summary>
    /// Only health, armor and moveSpeed are summed, while id, weapon_id and boost_remove_threshold
    /// keep their values; for example, health 100 plus a boost of 20 gives 120.
    /// </summary>
    public void Add(CharacterTemplate templateBoosts)
    {
        health += templateBoosts.health;
        armor += templateBoosts.armor;
        moveSpeed += templateBoosts.moveSpeed;
    }

    /// <summary>
    /// Returns true when the chosen current stat is strictly above its initial value, or for Bullet
    /// when the bullet type is anything but Normal; equal values and any unlisted type fall through
    /// to false.
    /// </summary>
    public static bool CompareByType(BeeController controller, BoostCompareType type)
    {
        switch (type)
        {
            case BoostCompareType.Bullet:
                if (controller.bulletTemplate.type != BulletType.Normal)
                    return true;
                break;
            case BoostCompareType.MoveSpeed:
                if (controller.CharacterTemplateCurrent.moveSpeed > controller.CharacterTemplateInitial.moveSpeed)
                    return true;
                break;
            case BoostCompareType.FireRate:
                if (controller.WeaponTemplateCurrent.fireRate > controller.WeaponTemplateInitial.fireRate)
                    return true;
                break;
            case BoostCompareType.Damage:
                if (controller.WeaponTemplateCurrent.damage > controller.WeaponTemplateInitial.damage)
                    return true;
                break;
            case BoostCompareType.Multiplier:
                if (controller.WeaponTemplateCurrent.fireBoltsCount > controller.WeaponTemplateInitial.fireBoltsCount)
                    return true;
                break;
            // Health is judged by MaxHealth, not by a current template's health.
            case BoostCompareType.Health:
                if (controller.MaxHealth > controller.CharacterTemplateInitial.health)
                    return true;
                break;
        }

        return false;
    }
}
