/*
 * Drives a ranged enemy each frame. It measures distance and line of sight to the shared target,
 * chases it with the NavMeshAgent while out of range or blocked, and turns toward it when it has a
 * clear shot. It sets the animator's firing flag when the fire timer and aim allow. Attack runs
 * before Move and Turning in Update because it sets the range flag and aim direction they read.
 * Shoot pulls a muzzle effect and a bullet from named object pools and resets the fire timer.
 * Start picks a random bullet template from the current template, so SetParameters must run first.
 */
using UnityEngine;

public class RangeEnemyController : EnemyController
{
    [SerializeField]
    private LayerMask shootableMask;
    [SerializeField]
	private Transform gunTransform;
	[SerializeField]
	private LayerMask blockLayer;
    [SerializeField]
	private BulletType bulletType;
	[SerializeField]
	private string custom_bullet_name;
    [SerializeField]
    private int bulletSpeed;
    [SerializeField]
    private float firing_range = 10;

	private BulletTemplate bulletTemplate;

	private bool isPlayerInAttackRange;
	private Vector3 fire_direction;

	private bool isShooted;

	// Use this for initialization
	void Start()
	{
        // Integer Range excludes the upper bound, so any entry of parameters can be picked.
        int rand_index = Random.Range(0, cur_template.parameters.Length);
        bulletTemplate = BulletsConfig.Instance.GetBullet(cur_template.parameters[rand_index]);
	}

	// Update is called once per frame
	protected override void Update()
	{
        time_navigation += Time.deltaTime;
        time_fire += Time.deltaTime;

        Attack();
        Move(0, 0);
        Turning(0, 0);

        // Speed is estimated from how far the object moved since the last frame, not read from the
        // agent.
        float velocity = (transform.position - lastPosition).magnitude / Time.deltaTime;
        MoveAnimation(velocity);

        lastPosition = transform.position;

        Audio();
    }

	public override void Attack()
	{
        
        if (target)
        {
            fire_direction = (target.position - transform.position).normalized;
            float dis = (target.position - transform.position).magnitude;

            if (dis <= firing_range)
            {   
				// Within range, the target still counts as out of reach if a blocking collider
				// stands in front of it, which makes Move keep chasing.
				isPlayerInAttackRange = isOnFiringView(target.position);
                
            }
            else
            {
                isPlayerInAttackRange = false;
            }

            // fire_rate is shots per minute, so 120 gives a gap of 0.5 seconds; the enemy must
            // also face within 10 degrees of the target.
            if (time_fire > 60f / cur_template.fire_rate && Vector3.Angle(fire_direction, transform.forward) < 10)
            {
				isFiring = true;

            }
            else
            {
                isFiring = false;
				
            }
            anim.SetBool("isFiring", isFiring);
            
        }
	}

	public override void Move(float h, float v)
    {
        if (target && !isPlayerInAttackRange && !isDead)
        {
            // Repathing is limited to once per navigation_smooth seconds, 0.1 by default.
            if (navAgent.enabled && time_navigation >= navigation_smooth)
            {
                isWalking = true;
                navAgent.SetDestination(target.position);
                navAgent.Resume();
                time_navigation = 0;
            }
            
        }
        else
        {
            if(navAgent.isOnNavMesh)
                navAgent.Stop();
            isWalking = false;
        }
    }

	public override void Turning(float x, float y)
    {
        if (target && isPlayerInAttackRange)
        {
			// Rotates a fraction of the way each frame, so facing converges over several frames,
			// which feeds the 10 degree check in Attack.
			transform.forward = Vector3.Slerp(transform.forward, fire_direction, Time.deltaTime * 15);
        }
    }

	private bool isOnFiringView(Vector3 position)
    {
		// Is target in fire view?
        RaycastHit[] hits;
        float target_dis = (target.position - gunTransform.position).magnitude;
		
        // Casts from the gun up to firing_range; a block-layer hit nearer than the target, for
        // example a wall at 4 with the target at 7, hides the target.
        hits = Physics.RaycastAll(new Ray(gunTransform.position, position - gunTransform.position), firing_range);
        if (hits.Length > 0)
        {
            foreach (RaycastHit hit in hits)
            {
                if (IsInLayerMask(hit.transform.gameObject, blockLayer))
                {
                    float dis = hit.distance;
                    if (dis < target_dis)
                    {
                        return false;
                    }
                }
            }
        }
        return true;
    }

    private bool IsInLayerMask(GameObject obj, LayerMask layerMask)
    {
        // Layer 8 gives bit 256; the object is in the mask when that bit is set.
        var objLayerMask = (1 << obj.layer);
        if ((layerMask.value & objLayerMask) > 0)
            // Returns true if not 0.
            return true;
        else
            // Returns false if 0.
            return false;
    }
    #region Shooting

    private void Shoot()
    {
        time_fire = 0;
		GameObject go;
		EZObjectPools.EZObjectPool.SharedPools["ShootEffect" + bulletType].TryGetNextObject(gunTransform.position,
				Quaternion.LookRotation(gunTransform.forward), out go);
        go.transform.parent = gunTransform;

		string bulletPrefab;
		// An empty custom name falls back to the bullet type, so the pool key is Bullet plus one
		// of the two values.
		if (custom_bullet_name == string.Empty)
		{
			bulletPrefab = "Bullet" + bulletType;
		}
		else
		{
			bulletPrefab = "Bullet" + custom_bullet_name;
		}


		EZObjectPools.EZObjectPool.SharedPools[bulletPrefab].TryGetNextObject(gunTransform.position, 
			Quaternion.identity, out go);

		go.GetComponent<Bullet>().SetParameters(gunTransform.forward, cur_template, bulletTemplate, "Player", shootableMask);

		audioSource.PlayOneShot(shootClip);

		if(bulletType == BulletType.Fire)
		{
			Debug.Log("Fire");
		}

        isShooted = false;
    }

    #endregion

	private void Audio()
	{
        if (isWalking)
        {

            // The clip is assigned only when it differs, and Play is called only when stopped, so
            // the sound is not restarted each frame.
            if (idleAudioSource.clip != movementClip)
                idleAudioSource.clip = movementClip;

            if (!idleAudioSource.isPlaying)
                idleAudioSource.Play();
        }
        else
        {
            idleAudioSource.Stop();
        }
	}
}
