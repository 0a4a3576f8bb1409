/*
 * Pickup that, when a Player-tagged collider enters, plays its sound, requests a permanent
 * bullet-type upgrade with value truncated to int (7.9 gives 7), raises the shared pickup event
 * and deactivates.
 */
using UnityEngine;

public class BulletTypeDrop : Drop
{
    [SerializeField] private int bullet_id;

    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            _audioSource.PlayOneShot(pickUpClip);
            Debug.Log("Picked up damage drop with parameter " + value + " seconds");
            DropManager.Instance.BulletTypeUpgradePermanent((int)value, isLocal);
            base.OnTriggerEnter(other);
            this.gameObject.SetActive(false);
        }
    }
}
