/*
 * SetParameters must run before the bullet is enabled, because Update reads the bullet template it
 * stores. Each frame, Update casts a ray as long as that frame's travel. A collider with the
 * target tag ends the flight through Hit. Otherwise the bullet moves and its lifetime counts down.
 * Both public overloads add the shooter's damage to the bullet's own.
 */
using UnityEngine;

/// <summary>
/// A pooled shot. It flies along its direction at the bullet's speed for the bullet's time, hits
/// the first collider with the target tag (through IDamageSystem on the collider's object or its
/// parent) with the bullet type's effect, then goes back to its pool.
/// </summary>
public class Bullet : MonoBehaviour
{
    private Vector3 _direction;
    private int _damage;
    private BulletTemplate _bulletTemplate;
    private string _targetTag;
    private LayerMask _shootableMask;
    private float _timeLeft;

    public void SetParameters(Vector3 direction, WeaponTemplate weapon, BulletTemplate bullet, string targetTag, LayerMask shootableMask)
    {
        SetParameters(direction, weapon.damage, bullet, targetTag, shootableMask);
    }

    public void SetParameters(Vector3 direction, EnemyTemplate enemy, BulletTemplate bullet, string targetTag, LayerMask shootableMask)
    {
        SetParameters(direction, enemy.damage, bullet, targetTag, shootableMask);
    }

    void Update()
    {
        // This is the distance covered this frame; for example, speed 20 at 0.05 s per frame gives
        // a ray 1 unit long.
        float step = _bulletTemplate.bulletSpeed * Time.deltaTime;
        // Colliders in the mask that lack the target tag are passed through without effect.
        foreach (RaycastHit hit in Physics.RaycastAll(new Ray(transform.position, _direction), step, _shootableMask))
        {
            if (hit.collider.tag == _targetTag)
            {
                Hit(hit.collider);
                // It returns before moving, so on the frame of a hit the bullet is not advanced
                // past its target.
                return;
            }
        }

        transform.position += _direction * step;
        _timeLeft -= Time.deltaTime;
        // Lifetime is counted only on frames without a hit; deactivating rather than destroying is
        // what hands the bullet back to its pool.
        if (_timeLeft <= 0)
        {
            gameObject.SetActive(false);
        }
    }

    private void SetParameters(Vector3 direction, int damage, BulletTemplate bullet, string targetTag, LayerMask shootableMask)
    {
        _direction = direction.normalized;
        // Total damage is the shooter's damage plus the bullet's bonus; for example, weapon 10
        // plus bullet 5 gives 15 per hit.
        _damage = damage + bullet.damage;
        _bulletTemplate = bullet;
        _targetTag = targetTag;
        _shootableMask = shootableMask;
        _timeLeft = bullet.time;
        transform.forward = _direction;
    }

    private void Hit(Collider other)
    {
        IDamageSystem target = other.GetComponent<IDamageSystem>();
        if (target == null && other.transform.parent != null)
        {
            // This falls back to the parent for targets whose collider sits on a child object.
            target = other.transform.parent.GetComponent<IDamageSystem>();
        }

        if (target != null)
        {
            target.ReceiveDamage(_damage);
            switch (_bulletTemplate.type)
            {
                case BulletType.Fire:
                    // Poison gets (duration, parameter) while Slow below gets (parameter,
                    // duration), so an IDamageSystem must read the two vectors in these different
                    // orders.
                    target.AddPoison(new Vector2(_bulletTemplate.duration, _bulletTemplate.parameter));
                    break;
                case BulletType.Ice:
                    target.Slow(new Vector2(_bulletTemplate.parameter, _bulletTemplate.duration));
                    break;
            }
        }
        // The bullet is disabled even when no IDamageSystem is found, so a tagged collider without
        // one still stops it.
        gameObject.SetActive(false);
    }
}
