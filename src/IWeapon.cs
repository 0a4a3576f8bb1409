/*
 * A weapon fires along a ray and reports whether it shot.
 */
using UnityEngine;

public interface IWeapon
{
    bool TryToShoot(Ray ray);
}
