/*
 * Drives a melee enemy that may first walk to a stored previous destination and then chases its
 * target, damaging a player that stays inside its trigger. Each frame Update advances the shared
 * timers, then runs Attack, Move, Turning, the walk animation and the movement sound.
 * OnTriggerStay and OnTriggerExit set isFiring, which also gates how fast audio_time grows.
 * ResetPrevDestination is hooked to the end of spawning only while the component is enabled.
 */
using UnityEngine;

public class BaseEnemyController : EnemyController {

	private float time = 0.0f;
	private float audio_time = 0.0f;
	/// <summary>
	/// Seconds between re-issues of the previous destination in Move, measured by time, which
	/// Update advances and Move resets.
	/// </summary>
	private float dummy_time = 10.0f;
	/// <summary>
	/// Minimum seconds of accumulated firing time between two shoot sounds.
	/// </summary>
	private float audio_play_period = 3.0f;


	protected override void OnEnable () {
		base.OnEnable ();
		// OnDisable removes this same handler, so a disabled enemy is not redirected when spawning
		// ends.
		SpawnsManager.OnSpawningOver += ResetPrevDestination;
	}

	protected override void OnDisable () {
		base.OnDisable ();
		SpawnsManager.OnSpawningOver -= ResetPrevDestination;
	}


	protected override void Update () {
		time_navigation += Time.deltaTime;
		time_fire += Time.deltaTime;

		// audio_time grows only during firing frames, so the sound gap counts firing time alone.
		if (isFiring)
			audio_time += Time.deltaTime;

		Attack ();
		Move (0.0f, 0.0f);
		Turning (0.0f, 0.0f);

		// Speed in units per second from this frame's displacement, which drives the walk
		// animation.
		float velocity = (transform.position - lastPosition).magnitude / Time.deltaTime;
		MoveAnimation (velocity);
		lastPosition = transform.position;
			
		Audio ();

		time += Time.deltaTime;
	}

	void OnTriggerStay(Collider other)
	{
		if (other.tag == "Player") {
			isFiring = true;

			// fire_rate is per minute: with 120, damage lands at most every 0.5 seconds while the
			// player stays inside.
			if (time_fire >= 60.0f/cur_template.fire_rate) {
				BeeController target = other.transform.parent.GetComponent<BeeController> ();

				if (target) {
					target.ReceiveDamage (cur_template.damage);
				}

				if (audio_time > audio_play_period) {
					audioSource.PlayOneShot (shootClip);
					audio_time = 0.0f;
				}

				time_fire = 0.0f;
			}
		}
			
		if (anim) {
			anim.SetBool ("isFiring", isFiring);
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player") {
			isFiring = false;
			if (anim) {
				anim.SetBool ("isFiring", isFiring);
			}
		}
	}


	public override void Move (float h, float v)
	{
		if (target && cur_template.health > 0) {
			if (isPrevDestinationUse && time > dummy_time) {
				SetPrevDestionation (prevDestination);
				time = 0.0f;
			}

			if (isPrevDestinationUse && !isPrevDestinationCompleted) {
				if (navAgent.enabled && navAgent.destination != prevDestination) {
					navAgent.SetDestination (prevDestination);
				}

				// Within 3 units the previous destination counts as reached, and later frames fall
				// through to chasing the target.
				if ((transform.position - prevDestination).magnitude <= 3.0f) {
					isPrevDestinationCompleted = true;
				}
			} else {
				// Re-pathing is throttled to once per navigation_smooth seconds.
				if (navAgent.enabled && time_navigation >= navigation_smooth) {
					navAgent.SetDestination (target.position);
					navAgent.Resume ();
					time_navigation = 0.0f;
				}
			}


		}
	}

	public override void Turning (float x, float y)
	{
		if (target && cur_template.health > 0) {
			Vector3 targetVector = new Vector3 (target.position.x - transform.position.x, 0.0f, target.position.z - transform.position.z);

			// Only turns within 2 horizontal units of the target, blending towards it instead of
			// snapping.
			if (targetVector.magnitude <= 2.0f) {
				transform.forward = Vector3.Lerp (transform.forward, targetVector.normalized, Time.deltaTime * 3.0f);
			} 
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

	void ResetPrevDestination()
	{
		// Ends use of the previous destination and starts chasing the target, only if the agent is
		// enabled and on a navmesh.
		if (navAgent.enabled && isPrevDestinationUse && navAgent.isOnNavMesh) {
			isPrevDestinationUse = false;
			isWalking = true;
			navAgent.SetDestination (target.position);
			navAgent.Resume ();
			time_navigation = 0.0f;
		}
	}
}
