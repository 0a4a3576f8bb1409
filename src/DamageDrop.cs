/*
 * Pickup that, when a Player-tagged collider enters, plays its sound, passes value as a permanent
 * damage upgrade, raises the shared pickup event and deactivates itself.
 */
using UnityEngine;

public class DamageDrop : Drop
{
    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            _audioSource.PlayOneShot(pickUpClip);
            Debug.Log("Picked up damage drop with parameter " + parameter);
            DropManager.Instance.DamageUpgradePermanent(value, isLocal);
            base.OnTriggerEnter(other);
            this.gameObject.SetActive(false);
        }
    }
}
