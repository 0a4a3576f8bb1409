/*
 * Makes the minimap camera follow the player. It waits for the player-loaded event and then locks
 * the camera's vertical offset from the player. After that, each frame eases the camera toward the
 * player's position plus that offset.
 */
using UnityEngine;

public class MinimapController : MonoBehaviour {
	private static MinimapController _instance;

	[SerializeField]
	private Camera minimapCamera;

	private Vector3 offset;

	private bool isMinimapSeted;

	private Transform minimapTarget;

	private void Awake()
	{
		Subscribe();
	}

	void OnDisable()
	{
		UnSubscribe();
	}

	void Start() {

	}

	void Update() {
		if (isMinimapSeted)
        {
			Follow(minimapTarget, minimapCamera.transform);
		}
	}

	private void Subscribe() {
		BeeController.OnPlayerLoaded += SetMinimapCamera;
	}

	private void UnSubscribe() {
		BeeController.OnPlayerLoaded -= SetMinimapCamera;
	}

	private void SetMinimapCamera() {
		// Without a camera the handler stays subscribed, so a later load event can still set it
		// up. Once it succeeds, it unsubscribes.
		if (minimapCamera) {
            minimapTarget = BeeController.Instance.transform;
            isMinimapSeted = true;

            // Only the height gap is kept. X and z follow the player directly.
            offset = new Vector3(0, minimapCamera.transform.position.y - BeeController.Instance.transform.position.y, 0);

            BeeController.OnPlayerLoaded -= SetMinimapCamera;
		}
	}

	private void Follow(Transform target, Transform follower) {
		// Each frame covers deltaTime * 20 of the remaining distance, which is about a third at 60
		// fps, so the camera trails the player closely.
		minimapCamera.transform.position = Vector3.Lerp(minimapCamera.transform.position, minimapTarget.position + offset, Time.deltaTime * 20);
	}
}
