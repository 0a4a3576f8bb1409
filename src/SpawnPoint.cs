/*
 * Caches the SpawnsManager component found on its parent transform when it starts.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour {
	
	private SpawnsManager spawnsManager;

	private void Start()
	{
		spawnsManager = transform.parent.GetComponent<SpawnsManager>();
	}

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "GameZone")
        {
        }
    }
}
