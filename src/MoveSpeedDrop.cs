/*
 * Pickup that, when a Player-tagged collider enters, plays its sound, applies value as a permanent
 * move-speed upgrade, raises the shared pickup event and deactivates itself.
 */
using UnityEngine;

public class MoveSpeedDrop : Drop
{
    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            _audioSource.PlayOneShot(pickUpClip);
            Debug.Log("Picked up movespeed drop with parameter " + parameter);
            DropManager.Instance.MoveSpeedUpgradePermanent(value, isLocal);
            base.OnTriggerEnter(other);
            this.gameObject.SetActive(false);
        }
    }
}
