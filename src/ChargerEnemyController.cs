/*
 * Drives a charging enemy that keeps re-targeting a point just past its target and damages a
 * player that stays inside its trigger. Update advances the fire, navigation and sound timers,
 * then runs Attack, Move, Turning, the walk animation and the movement sound. Move stores the
 * chosen point in destination, which OnDrawGizmos draws.
 */
using UnityEngine;

public class ChargerEnemyController : EnemyController {

	bool isFinding;
	bool isTargeting;
	bool isCharging;

	[SerializeField] float chargeDistance;
	[SerializeField] float chargeTime;

	private float time = 0.0f;
	private float audio_time = 0.0f;
	private Vector3 destination;

	void Start () {
		// Re-paths up to four times per second, so the overshooting point follows a moving target
		// closely.
		navigation_smooth = 0.25f;
	}

	protected override void Update () {
		time_navigation += Time.deltaTime;
		time_fire += Time.deltaTime;
		// audio_time grows every frame here, so the shoot sound repeats at most every 0.5 seconds.
		audio_time += Time.deltaTime;

		Attack ();
		Move (0.0f, 0.0f);
		Turning (0.0f, 0.0f);

		float velocity = (transform.position - lastPosition).magnitude / Time.deltaTime;
		MoveAnimation (velocity);
		lastPosition = transform.position;

		Audio ();
	}


	void OnTriggerStay(Collider other)
	{
		if (other.tag == "Player") {
			isFiring = true;

			if (time_fire >= 60.0f/cur_template.fire_rate) {
				BeeController target = other.transform.parent.GetComponent<BeeController> ();

				if (target) {
					target.ReceiveDamage (cur_template.damage);
				}

				if (audio_time >= 0.5f) {
					audioSource.PlayOneShot (shootClip);
					audio_time = 0.0f;
				}

				time_fire = 0.0f;
			}
		} 
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") {
			isFiring = false;
		} 
	}


	public override void Move (float h, float v)
	{
		if (!target) {
			return;
		}

		if (cur_template.health > 0) {
			if (navAgent.enabled && time_navigation >= navigation_smooth ) {

				isWalking = true;
				// Aims one unit beyond the target along the enemy-to-target line: enemy at
				// (0,0,0), target at (4,0,0) gives (5,0,0).
				destination = target.position + (target.position - transform.position).normalized;
				navAgent.SetDestination (destination);
				navAgent.Resume ();
				time_navigation = 0.0f;
			}
		} else {
			// A dead charger stops walking, which makes Audio stop the movement loop.
			isWalking = false;
		}
	}


	void Audio()
	{
		if (isWalking) {
			if (idleAudioSource.clip != movementClip) {
				idleAudioSource.clip = movementClip;
			}

			if (!idleAudioSource.isPlaying) {
				idleAudioSource.Play ();
			}
		} else {	// idle
			idleAudioSource.Stop ();
		}
	}


	void OnDrawGizmos()
	{
		// Zero means Move has not yet chosen a destination, so nothing is drawn.
		if (destination == Vector3.zero) {
			return;
		}
		// sets the color of gizmos
		Gizmos.color = Color.green;
		// draws a line beginning at bee's centre to the Destination of movement
		Gizmos.DrawLine (transform.position, destination);

		// sets the color of gizmos
		Gizmos.color = Color.red;
		// draws a sphere at the Destination of movement
		Gizmos.DrawSphere (destination, 0.3f);
	}
}
