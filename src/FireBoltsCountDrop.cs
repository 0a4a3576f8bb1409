/*
 * Pickup that sets its type to FireBoltsCount and, when a Player-tagged collider enters, plays its
 * sound, applies a fixed upgrade of 2 regardless of value, raises the pickup event and hides.
 */
using UnityEngine;

public class FireBoltsCountDrop : Drop
{
    void Start()
    {
        type = DropType.FireBoltsCount;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            _audioSource.PlayOneShot(pickUpClip);
            Debug.Log("Picked up damage drop with parameter " + parameter);
            DropManager.Instance.FireBoltsCountUpgradePermanent(2, isLocal);
            base.OnTriggerEnter(other);
            this.gameObject.SetActive(false);
        }
    }
}
