/*
 * Pickup that, when a Player-tagged collider enters, plays its sound, passes value to
 * HealthRegain, raises the shared pickup event and deactivates.
 */
using UnityEngine;

public class HealthDrop : Drop
{
    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            _audioSource.PlayOneShot(pickUpClip);
            Debug.Log("Picked up health drop " + value);
            DropManager.Instance.HealthRegain(value, isLocal);
            base.OnTriggerEnter(other);
            this.gameObject.SetActive(false);
        }
    }
}
