/*
 * Receives bullet hits; Bullet packs poison as (duration, parameter) but slow as (parameter,
 * duration).
 */
using UnityEngine;

public interface IDamageSystem
{
    void ReceiveDamage(int damage);
    void Slow(Vector2 parameters);
    void AddPoison(Vector2 parameters);
}
