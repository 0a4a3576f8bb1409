/*
 * Drives the player character. Each physics step it reads two virtual sticks, moves the rigidbody
 * with the left stick and turns the body and a separately twisting upper body. Each frame, while
 * the right stick is in use, it fires pooled bullets, aiming at the nearest enemy inside a forward
 * cone. Live stats sit in per-run character and weapon templates, rebuilt from the initial
 * templates plus active boosts from the player data singleton and any slow debuff; each rebuild
 * raises a static event so other code can react. SetPlayerParameters must run before play, because
 * the stat rebuilds read both template pairs and shooting needs a spawned gun. Damage, poison,
 * death (which freezes time scale) and revival with brief invulnerability all work on the same
 * health value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CnControls;

using DG.Tweening;
using EZObjectPools;
using UnityEngine.EventSystems;

public class BeeController : MonoBehaviour, ICharacter, IDamageSystem, IWeapon, ICharacterAnimating
{

    #region Parameters

    /// <summary>
    /// Set in Awake, so it points at the most recently awakened controller.
    /// </summary>
    public static BeeController Instance;

    /// <summary>
    /// These two are plain public delegate fields rather than events, so any code can reassign
    /// them; that is why they are null-checked before being raised.
    /// </summary>
    public static System.Action OnPlayerLoaded = () => { };
    public static System.Action<int> OnPlayerDamaged = (a) => { };
    /// <summary>
    /// Used only to scale the walking animation: the measured speed is divided by this, so 3 units
    /// per second gives a WalkingSpeed target of 0.5.
    /// </summary>
    public static float maxMoveSpeed = 6f;
    /// <summary>
    /// Every event starts with an empty handler so it can be raised without subscribers.
    /// </summary>
    public static event System.Action OnPlayerDied = ()=>{};
    public static event System.Action OnPlayerRevived = ()=>{};
    public static event System.Action OnPlayerMoveSpeedUpdated = () => { };
    public static event System.Action OnPlayerHealthUpdated = ()=>{};
    public static event System.Action OnPlayerDamageUpdated = ()=>{};
    public static event System.Action OnPlayerFireRateUpdated = ()=>{};
    public static event System.Action OnPlayerBulletTypeUpdated = () => { };
    public static event System.Action OnPlayerFireboltsCountUpdated = () => { };
    public static event System.Action<Collider> OnZoneEnter = (a) => { };
    public static event System.Action<Collider> OnZoneExit = (a) => { };
    public static bool isPlayerLoaded;
    /// <summary>
    /// Gates all stick reading, movement, turning and firing in Update and FixedUpdate; the
    /// fire-rate and audio timers keep running while it is false.
    /// </summary>
    [HideInInspector]
    public bool isControl = true;
    /// <summary>
    /// Per-action switches checked inside Move, Turning and Update respectively.
    /// </summary>
    public bool isCanMove = true;
    public bool isCanTurn = true;
    public bool isCanFire = true;
    
    /// <summary>
    /// Replaced in SetPlayerParameters by the ControlManager's right joystick when one exists;
    /// while it is null, firing depends only on the right axes.
    /// </summary>
    [SerializeField] private SimpleJoystick rightJoystik;
        
    protected AudioSource audioSource;
    [SerializeField]    private AudioClip damageClip;
    [SerializeField]    private AudioClip deathClip;
    [SerializeField]    private AudioClip shootClip;
    [SerializeField]    private AudioClip shootIceClip;
    [SerializeField]    private AudioClip shootFireClip;
    [SerializeField]    private AudioClip shootCureClip;


    [SerializeField]    private LayerMask groundLayer;
    private Rigidbody playerRigidbody;
    private Animator anim;
    private float h_l, v_l;
    private float h_r, v_r;
    private Vector3 lastPosition = Vector3.zero;
	
    [SerializeField] 	private Transform upperBody;
    /// <summary>
    /// Total twist allowed between the upper body's forward and the body's forward; Turning rotates
    /// the body once the gap exceeds half of this (60 degrees by default).
    /// </summary>
    [SerializeField]  	private float upperBodyRotateRange = 120f;

	/// <summary>
	/// Full width in degrees of the auto-aim cone; targets must lie within half of it (20 degrees
	/// by default) of the upper body's forward.
	/// </summary>
	[SerializeField]	private float aiming_range = 40f;
	/// <summary>
	/// Recomputed in SetPlayerParameters as a percentage of the initial health.
	/// </summary>
	private int damage_taken_threshold = 50;
    private int damage_taken, damage_total_taken;
    /// <summary>
    /// Maximum sideways spread, in hundredths of a unit per unit of forward, applied to each shot.
    /// </summary>
    [Range( 0f, 30f )] [SerializeField] private float fire_accuracy;
    [Range( 0f, 30f )] [SerializeField] private float fire_range = 20f;

    // temp // 
    private Transform gunBurrelEndTransform;
    [SerializeField]    private Transform gunTransform;

    private Transform target;
    private Vector3 fire_direction;
    private Ray shootRay;

    /// <summary>
    /// Minimum seconds between damage sounds, compared against audio_time.
    /// </summary>
    private float damage_soundeffect_period = 0.5f;
    /// <summary>
    /// Degrees spread across the extra bolts of a volley; divided by the bolt count to get the step
    /// between them.
    /// </summary>
    private float fire_angle = 60;

    private bool isAiming;
	private bool isTargeted;
    private bool isClicked;
	private bool isFiring;



	//weapon
	[SerializeField] protected CharacterTemplate characterTemplate;

	[SerializeField] private int _maxHealth;

	[SerializeField] protected CharacterTemplate characterTemplateInitial;

	private float audio_time = 0;

	[SerializeField] private LayerMask shootableMask;
	[SerializeField] private BulletType bulletType;

	public BulletTemplate bulletTemplate;
	[SerializeField] protected WeaponTemplate weaponTemplate;
	[SerializeField] protected WeaponTemplate weaponTemplateInitial;

	private int ammosInMagazine;

	/// <summary>
	/// Seconds since the last shot; a shot is allowed once it reaches time_between_shoots.
	/// </summary>
	private float timeFireRate;
	private float timeReloading;
	private float timeFullReload;

	private int one_minute_in_seconds = 60;
	/// <summary>
	/// Seconds per shot, derived from the per-minute fire rate.
	/// </summary>
	private float time_between_shoots;

	private bool isReloading;

	/// <summary>
	/// Active debuffs keyed by the stat they change, holding a signed fraction; UpdateMoveSpeed
	/// applies the MoveSpeedP entry.
	/// </summary>
	private Dictionary<DropType, float> _DeBuffs = new Dictionary<DropType, float>(); 

	/// <summary>
	/// While set, ReceiveDamage and Kill return immediately.
	/// </summary>
	private bool isGodMode;

	#endregion

	#region Getters

	public bool isWalking {get; private set;}
    public Vector3 velocity { get; private set; }
    /// <summary>
    /// Child of upperBody created in Awake, so its forward follows the upper body's twist; it
    /// serves as the aim and shooting direction.
    /// </summary>
    public Transform artificalForwardTransform { get; private set; }
    public bool isDead { get; private set; }

    public int Health
    {
        get { return characterTemplate.health; }
    }
    /// <summary>
    /// Recomputed by UpdateHealth as initial health plus health boosts, not read from the template.
    /// </summary>
    public int MaxHealth
    {
        get { return _maxHealth; }
    }
    public float Armor
    {
        get { return characterTemplate.armor; }
    }
    public CharacterTemplate CharacterTemplateCurrent
    {
        get { return characterTemplate; }
    }
    public CharacterTemplate CharacterTemplateInitial
    {
        get { return characterTemplateInitial; }
    }
    public int Damage
    {
        get { return weaponTemplate.damage; }
    }
    public int FireRate
    {
        get { return weaponTemplate.fireRate; }
    }
    public int FireBoltsCount
    {
        get{ return weaponTemplate.fireBoltsCount; }
    }
    public WeaponTemplate WeaponTemplateCurrent
    {
        get { return weaponTemplate; }
    }
    public WeaponTemplate WeaponTemplateInitial
    {
        get { return weaponTemplateInitial; }
    }
    public BulletType BulletTypeCurrent
    {
        get { return bulletTemplate.type; }
    }

    public int TotalTakenDamage
    {
        get { return damage_total_taken; }
    }

	#endregion

	/// <summary>
	/// Caches components, builds the aiming transform and subscribes to restore and boost events.
	/// The subscriptions are removed in OnDisable.
	/// </summary>
	void Awake()
	{
		Instance	= this;
		anim 		= GetComponent<Animator> ();

		playerRigidbody = GetComponent<Rigidbody>();

		audioSource = GetComponent<AudioSource>();

		SetArtificalForward();

		// Replaces the serialized fire range with the distance from the world origin of the main
		// camera's world point for the left-edge middle of the screen at depth zero.
		fire_range = Camera.main.ScreenToWorldPoint( new Vector3( 0, Screen.height/2, 0 ) ).magnitude;
        
		GameOverController.OnGameRestored += Reborn;
		PlayerData.OnBoostsUpdated += UpdateAllStats;
	}

	/// <summary>
	/// Stopping coroutines here also ends any running slow, poison or god-mode timer at its current
	/// point.
	/// </summary>
	void OnDisable ()
	{
		StopAllCoroutines();

		GameOverController.OnGameRestored -= Reborn;
		PlayerData.OnBoostsUpdated -= UpdateAllStats;
	}

	/// <summary>
	/// Per-frame firing and timers; stick values come from the last FixedUpdate.
	/// </summary>
	void Update()
	{
		if( isControl )
		{
			//control when player fire
			if( !GameOverController.isGameOver )
			{
				if( isCanFire )
				{
					// && binds tighter than ||, so this fires on any right-stick deflection, or on
					// the joystick being touched when one is assigned.
					if( new Vector2( h_r, v_r ).magnitude > Mathf.Epsilon || rightJoystik != null && rightJoystik.isOnJoystick )
					{
						Attack();
					}
					else
					{
						isFiring = false;
					}
				}
			}

			anim.SetBool ("isFiring", isFiring);
		}
		
		// Advanced every frame regardless of control, so a shot can be ready the moment firing
		// resumes.
		timeFireRate += Time.deltaTime;

		audio_time += Time.deltaTime;
	}

	/// <summary>
	/// Reads the sticks, measures velocity from the position change since the previous physics
	/// step, then turns, moves and animates.
	/// </summary>
	void FixedUpdate ()
	{
		if( isControl )
		{
			//get input	
			h_l = CnInputManager.GetAxisRaw("HorizontalLeft");
			v_l = CnInputManager.GetAxisRaw("VerticalLeft");	

			// The right stick drives both upper-body turning and, in Update, firing.
			h_r = CnInputManager.GetAxisRaw("HorizontalRight");
			v_r = CnInputManager.GetAxisRaw("VerticalRight");	

			//calculate velocity
			velocity = (transform.position - lastPosition)/Time.deltaTime;

			//char move and turn
			Turning (h_r, v_r);
			// Turning runs first and reads isWalking as Move left it on the previous step.
			Move (h_l, v_l);
			// Passes the measured speed, which includes external pushes, not just the stick input.
			MoveAnimation (velocity.magnitude);

			//apphy velocity last frame

			lastPosition = transform.position;
		}
	}

	/// <summary>
	/// Rebuilds health limit, speed, damage, fire rate, bullet type and bolt count without
	/// refilling health, in the same order as UpdateAllStats.
	/// </summary>
	void UpdateStats ()
	{
		UpdateHealth( 0f );
		UpdateMoveSpeed();
		UpdateDamage ();
		UpdateFireRate ();
        UpdateBulletType();
		UpdateFireBoltsCount();
	}

	#region Actions

	/// <summary>
	/// Stick input below 0.25 magnitude counts as standing still. Otherwise it adds the full move
	/// speed to the velocity in the input direction each physics step, then clamps horizontal
	/// speed.
	/// </summary>
	public void Move( float h, float v )
	{
		if( isCanMove )
		{
			Vector3 movement = new Vector3 (h, 0f, v);

			if (movement.magnitude > 0.25f)
			{	
				// Normalizing makes a half-pushed stick move as fast as a full push.
				movement = movement.normalized * characterTemplate.moveSpeed;

				// test code // #D
				if( Input.GetKey( KeyCode.LeftShift ) )
					movement *= 2;

				// VelocityChange ignores mass, so each step adds moveSpeed directly to the
				// velocity.
				playerRigidbody.AddForce (movement, ForceMode.VelocityChange); 

				Vector2 vel = new Vector2( playerRigidbody.velocity.x, playerRigidbody.velocity.z );
				// Only the horizontal part is clamped, and the vertical speed is restored, so
				// falling and jumping are unaffected. For example, a horizontal speed of 8 with
				// moveSpeed 6 is scaled down to 6.
				if( vel.magnitude > characterTemplate.moveSpeed )
				{
					vel = Vector3.ClampMagnitude( vel, characterTemplate.moveSpeed );
					playerRigidbody.velocity = new Vector3( vel.x, playerRigidbody.velocity.y, vel.y );
				}

				isWalking = true;
			}
			else
			{
				isWalking = false;
			}
		}
	}

	/// <summary>
	/// Picks one of three upper-body behaviours: track the aim target, follow the right stick, or
	/// follow the body. Afterwards it rotates the whole body if the twist exceeds its limit. Each
	/// rotation is proportional to the remaining angle, so it slows down as it closes in.
	/// </summary>
	public void Turning( float x, float y )
	{
		Vector3 face_direction = new Vector3(x, 0, y);
		// fire_direction comes from the last Attack that found a target.
		float fire_face_angle = Vector3.Angle( fire_direction, face_direction );

		//if player is in aiming, move upper body to target
		if( isAiming && fire_face_angle <= aiming_range/2f && isCanTurn)
		{
			// The dot of the upper body's up with the cross product is positive when the target is
			// to the right, giving the sign of the yaw. With a 30 degree gap, the first step turns
			// 30 × deltaTime × 20 degrees.
			float upper_body_angle_offset = Vector3.Angle( artificalForwardTransform.forward, fire_direction ); 
			float upper_body_rotate_direction_sign = Mathf.Sign( Vector3.Dot(upperBody.up, Vector3.Cross( artificalForwardTransform.forward, fire_direction)) );
			upperBody.eulerAngles = upperBody.eulerAngles + new Vector3( 0, upper_body_angle_offset * upper_body_rotate_direction_sign * Time.deltaTime * 20f, 0 );
		}
		//if player does not aiming, and has input from right joystick.
		//so that when player use artifical joystick, move upper body that side
		else if(face_direction.magnitude > 0.2f && isCanTurn)
		{
			// Same turn toward the right-stick direction at half the rate used for aiming, once
			// the stick passes a 0.2 dead zone.
			float upper_body_angle_offset = Vector3.Angle( artificalForwardTransform.forward, face_direction ); 
			float upper_body_rotate_direction_sign = Mathf.Sign( Vector3.Dot(upperBody.up, Vector3.Cross( artificalForwardTransform.forward, face_direction)) );
			upperBody.eulerAngles = upperBody.eulerAngles + new Vector3( 0, upper_body_angle_offset * upper_body_rotate_direction_sign * Time.deltaTime * 10f, 0 );
		}
		else
		{
			if (isWalking)
			{
				if (velocity.magnitude >= 0.1)
				{
					// The body itself only turns toward the left stick while it is actually moving
					// faster than 0.1.
					transform.forward = Vector3.Slerp (transform.forward, new Vector3(h_l, 0, v_l), Time.deltaTime * 13);	
				} 

			}
			//if player walking to another direction and no upper body turning involved, turning lag body smoothly towards walk direction
			float upper_body_angle_offset = Vector3.Angle( artificalForwardTransform.forward, transform.forward ); 
			float upper_body_rotate_direction_sign = Mathf.Sign( Vector3.Dot(upperBody.up, Vector3.Cross( artificalForwardTransform.forward, transform.forward)) );
			// Without aim or stick input, the upper body eases back toward the body's facing at
			// the slowest rate.
			upperBody.eulerAngles = upperBody.eulerAngles + new Vector3( 0, (upper_body_angle_offset) * upper_body_rotate_direction_sign * Time.deltaTime * 5f, 0 );
		}

		//if upper body reach turning limit, jump back
		if( Vector3.Angle( artificalForwardTransform.forward, transform.forward ) > upperBodyRotateRange/2f )
		{

			// Only the excess beyond the limit drives this turn. With the default range of 120, an
			// 80 degree twist turns the body by 20 × deltaTime × 5 degrees toward the upper body.
			float upper_body_angle_offset = Vector3.Angle( transform.forward, artificalForwardTransform.forward ); 
			float upper_body_rotate_direction_sign = Mathf.Sign( Vector3.Dot(upperBody.up, Vector3.Cross( transform.forward, artificalForwardTransform.forward)) );
			transform.eulerAngles = transform.eulerAngles + new Vector3( 0, (upper_body_angle_offset - (upperBodyRotateRange/2f)) * upper_body_rotate_direction_sign * Time.deltaTime * 5, 0 );
		}
	}

	/// <summary>
	/// WalkingSpeed eases toward the normalized speed at a rate of five per second and drops
	/// straight to zero below 0.1, so the walk animation stops without a tail.
	/// </summary>
	public void MoveAnimation( float velocity )
	{
		anim.SetBool ("isWalking", isWalking);
		float walking_speed;
		if (velocity > 0.1f) 
		{
			walking_speed = Mathf.Lerp (anim.GetFloat ("WalkingSpeed"), velocity / maxMoveSpeed, Time.deltaTime*5);
		}
		else
		{
			walking_speed = 0;
		}
		anim.SetFloat ("WalkingSpeed", walking_speed);
	}

	public void AttackAnimation ()
	{

	}

	public void ReceiveDamageAnimation ()
	{

	}

	public void KillAnimation ()
	{

	}
	#endregion
		
	#region Fire Logic

	//when player ended fired, this method should be call at last_frame
	//if player fires in the next frame last frame won't reach this point, therefore aiming will remain active
	public void Attack()
	{
		// gunBurrelEndTransform is set only by UpdateWeapon, so nothing fires until a gun has been
		// spawned.
		if(gunBurrelEndTransform != null)
		{
			bool isFoundTarget = false;
			shootRay = new Ray( gunBurrelEndTransform.position, artificalForwardTransform.forward);

			//check target list; find a closest enemy within range
			Collider[] enemies_collider = Physics.OverlapSphere( transform.position, fire_range );
			// Starts above the search radius so the first enemy inside the cone is accepted, and
			// each later one must be nearer.
			float distance = fire_range + 2;
			for( int i = 0; i < enemies_collider.Length; i++ )
			{
				if( enemies_collider[i].tag == "Enemy")
				{
					Vector3 temp_target_direction = enemies_collider[i].transform.position - transform.position;
					float angle_to_target = Vector3.Angle( artificalForwardTransform.forward, temp_target_direction);

					//check angle, if angle between fire direction and target greater than half of aiming range, with in aiming zone
					//if angle smaller, out of aiming zone
					//also check target distance, choose the closet enemy
					if( angle_to_target <= aiming_range/2f && temp_target_direction.magnitude < distance)
					{
						// target keeps its last value when no enemy qualifies; only isAiming and
						// fire_direction signal a fresh hit.
						distance = temp_target_direction.magnitude;
						target = enemies_collider[i].transform;
						//if player does not making aiming, ignore it, just set it was aiming when it find enemy
						if( !isAiming )
							isAiming = true;
						//set target
						if( !isFoundTarget )
							isFoundTarget = true;
					}
				}
			}

			// if has target found, calculate straight direction. if does not, still make aiming for fairness
			if( isFoundTarget )
			{
				// Stored for Turning, which swings the upper body toward it; the shot itself still
				// follows the upper body's forward.
				fire_direction = target.position - transform.position;
				isAiming = true;
			}
			else
			{
				// Clearing this hands turning back to the right stick or body on the next Turning
				// call.
				isAiming = false;
			}

			//add some randomness to fire direction and to make sure player fire in forward direction
			Vector3 fire_direction_temp = (artificalForwardTransform.forward + artificalForwardTransform.rotation * new Vector3(UnityEngine.Random.Range (-fire_accuracy, fire_accuracy)/100f, 0, 0)).normalized;
			shootRay.direction = fire_direction_temp;
			isFiring = true;
			TryToShoot (shootRay);
		}
	}    

	/// <summary>
	/// Fires one bolt along the ray, then pairs mirrored left and right at growing angles until the
	/// bolt count is reached. Returns false after a volley is fired and true when the shot is held
	/// back by reloading or by the interval.
	/// </summary>
	public bool TryToShoot(Ray ray)
	{            
		if (!isReloading && timeFireRate >= time_between_shoots)
		{
			// With three bolts, the step is 60 / 3 = 20 degrees, giving shots at 0, +20 and -20
			// degrees.
			float angle_delta = fire_angle/weaponTemplate.fireBoltsCount;
			float angle = angle_delta;
			Shoot (ray);
			int i = 1;
			while(i < weaponTemplate.fireBoltsCount)
			{
				// The rotation is about world up, so the side bolts stay in the horizontal plane
				// of the aim ray.
				Vector3 creationDirection = (Quaternion.AngleAxis(angle, Vector3.up) * ray.direction);
				Vector3 creationDirection2 = (Quaternion.AngleAxis(-angle, Vector3.up) * ray.direction);

				Shoot( new Ray(ray.origin, creationDirection));
				i++;
				Shoot( new Ray(ray.origin, creationDirection2));
				i++;

				angle += angle_delta;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Subtracts damage, adds it to the running total and kills at zero or below. The sound plays
	/// at most once per damage_soundeffect_period, and the health listeners are always notified.
	/// </summary>
	public void ReceiveDamage (int damage)
	{
		if( isGodMode )
			return;
		
		characterTemplate.health -= damage;
		damage_total_taken += damage;

		// Health is floored at zero so UI values never show negative.
		if (characterTemplate.health <= 0)
		{
			characterTemplate.health = 0;
			Kill();
		}

		// Hits closer together than half a second share a single sound.
		if (audio_time > damage_soundeffect_period)
		{
			audioSource.PlayOneShot (damageClip);
			audio_time = 0;
		}

        if(OnPlayerDamaged != null)
            OnPlayerDamaged(damage);

        if (OnPlayerHealthUpdated != null)
            OnPlayerHealthUpdated();
	}

    /// <summary>
    /// The isDead guard makes repeated kills raise OnPlayerDied once, until Reborn clears the flag.
    /// </summary>
    public void Kill()
	{
		if( isGodMode )
			return;
		
		if(!isDead)
		{
			isDead = true;
			anim.SetTrigger("Dead");

			// Time scale zero also pauses every WaitForSeconds coroutine here, including poison
			// and slow timers. It is skipped while a level is loading.
			if( !SA_Singleton<LevelLoader>.Instance.IsLevelLoading )
				Time.timeScale = 0f;

            if (OnPlayerDied != null)
                OnPlayerDied();
		}
    }

	/// <summary>
	/// Builds separate initial and current templates from the arguments, then rebuilds every stat
	/// from boosts and fills health. Finally it raises the stat events, resets enemy targeting and
	/// announces the player as loaded.
	/// </summary>
	public void SetPlayerParameters( CharacterTemplate charTemplate, WeaponTemplate weaponTemplate )
	{
		// Backup Player's templates
		this.characterTemplateInitial = new CharacterTemplate( charTemplate );
		this.characterTemplate = new CharacterTemplate( charTemplate );

		// Percentage of initial health. For example, 200 health with a threshold of 25 gives 50.
		damage_taken_threshold = (int)((float)characterTemplateInitial.health * characterTemplateInitial.boost_remove_threshold / 100f);       

		this.weaponTemplateInitial = new WeaponTemplate ( weaponTemplate );
		// The current weapon is built from the freshly stored initial one, so later boost changes
		// always start from the unboosted values.
		this.weaponTemplate = new WeaponTemplate( weaponTemplateInitial );

		// Must run before the refill below, because it computes _maxHealth from boosts.
		UpdateHealth (0);
		characterTemplate.health = _maxHealth;

		UpdateMoveSpeed();
		UpdateDamage ();
		UpdateFireRate ();
		UpdateFireBoltsCount();
		UpdateBulletType();
		name = charTemplate.id;

		// Sets the fire timer to a full interval, so the first shot can go out immediately.
		CalculateWeaponParameters ();

		if (OnPlayerHealthUpdated != null)
			OnPlayerHealthUpdated();
		
		if (OnPlayerDamageUpdated != null)
			OnPlayerDamageUpdated();
		
		if (OnPlayerFireRateUpdated != null)
			OnPlayerFireRateUpdated();

		if (OnPlayerMoveSpeedUpdated != null)
			OnPlayerMoveSpeedUpdated();

		//hotfix: enemy not chasing player at initial
        EnemyController.target = transform;

        if (OnPlayerLoaded != null)
            OnPlayerLoaded();
        
		// Takes the shared joystick when one exists; otherwise the serialized reference stays.
		if(ControlManager.Instance.rightJoystick)
			this.rightJoystik = ControlManager.Instance.rightJoystick;
	}

    /// <summary>
    /// Speed is the initial speed plus one bonus per active boost; an active slow then scales the
    /// result.
    /// </summary>
    public void UpdateMoveSpeed ()
    {
        float speedFromStorage = 0f;

        if (SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey(DropType.MoveSpeedP))
        {
            List<Boost> boostsForThisDrop = new List<Boost>(SA_Singleton<PlayerData>.Instance.Boosts[DropType.MoveSpeedP]);
            float bonusSpeed = SA_Singleton<DropConfig> .Instance.GetDropSetting(DropType.MoveSpeedP).GetValue();
            foreach(Boost bo in boostsForThisDrop)
            {
                if(bo.isActive)
                {
                    speedFromStorage += bonusSpeed;
                }
            }
        }
        // For example, an initial speed of 5 with one active boost worth 1 gives 6.
        characterTemplate.moveSpeed = characterTemplateInitial.moveSpeed + speedFromStorage;
        if (_DeBuffs.ContainsKey(DropType.MoveSpeedP))
        {
            // The debuff is stored negative, so a 0.5 slow turns 6 into 6 + 6 × -0.5 = 3.
            characterTemplate.moveSpeed += characterTemplate.moveSpeed * _DeBuffs[DropType.MoveSpeedP];
        }

        if (OnPlayerMoveSpeedUpdated != null)
            OnPlayerMoveSpeedUpdated();
    }

    /// <summary>
    /// Recomputes the maximum as initial health plus one bonus per active regain boost and clamps
    /// current health into range. A non-zero value also heals once by the per-second regain amount;
    /// the value's size is ignored.
    /// </summary>
    public void UpdateHealth(float value)
    {
        float healthFromStorage = 0f;
        float healthRegen = 0f;
        if (SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey(DropType.HealthRegain))
        {
            List<Boost> boostsForThisDrop = SA_Singleton<PlayerData>.Instance.Boosts[DropType.HealthRegain];
            var bonusHealth = SA_Singleton<DropConfig> .Instance.GetDropSetting(DropType.HealthRegain).GetValueAndParameter();
            float regainHealthPerSecond = bonusHealth.y;
            float regainHealth = bonusHealth.x;

            // Only the nonzero case heals; the stat rebuilds pass 0 so they never heal.
            if( value != 0 )
                healthRegen = regainHealthPerSecond;

            foreach(Boost bo in boostsForThisDrop)
            {
                if(bo.isActive)
                {
                    healthFromStorage += regainHealth;
                }
            }
        }
        // For example, an initial 100 with two active boosts of 20 each gives a maximum of 140.
        _maxHealth = (int)(characterTemplateInitial.health + healthFromStorage);

        characterTemplate.health = Mathf.Clamp( characterTemplate.health + (int)healthRegen, 0, _maxHealth);

        if (OnPlayerHealthUpdated != null)
            OnPlayerHealthUpdated();
    }

    /// <summary>
    /// Scales armor by its own value and keeps it in 0 to 1. For example, 0.4 with a value of 0.5
    /// gives 0.6; an armor of zero never changes.
    /// </summary>
    public void UpdateArmor(float value)
    {
        characterTemplate.armor = Mathf.Clamp01(characterTemplate.armor + (value * characterTemplate.armor));
    }

    /// <summary>
    /// Fire rate is shots per minute, so the interval is 60 divided by it. For example, 120 gives
    /// 0.5 seconds, and a rate of zero gives an infinite interval under float division.
    /// </summary>
    public void UpdateFireRate ()
    {
        float fireRateFromStorage = 0;
        if (SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey(DropType.FireRateP))
        {
            List<Boost> boostsForThisDrop = new List<Boost>(SA_Singleton<PlayerData>.Instance.Boosts[DropType.FireRateP]);
            float bonusFireRate = SA_Singleton<DropConfig> .Instance.GetDropSetting(DropType.FireRateP).GetValue();
            foreach(Boost bo in boostsForThisDrop)
            {
                if(bo.isActive)
                {
                    fireRateFromStorage += bonusFireRate;
                }
            }
        }
        weaponTemplate.fireRate = (int)(weaponTemplateInitial.fireRate + fireRateFromStorage);
        time_between_shoots = one_minute_in_seconds / (float)(weaponTemplate.fireRate);
        if (OnPlayerFireRateUpdated != null)
            OnPlayerFireRateUpdated();
    }

    /// <summary>
    /// Damage is the initial damage plus one bonus per active boost, truncated to an integer.
    /// </summary>
    public void UpdateDamage ()
    {
        float damageFromStorage = 0;
        if (SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey(DropType.DamagePerHitP))
        {
            List<Boost> boostsForThisDrop = new List<Boost>(SA_Singleton<PlayerData>.Instance.Boosts[DropType.DamagePerHitP]);
            float bonusDamage = SA_Singleton<DropConfig> .Instance.GetDropSetting(DropType.DamagePerHitP).GetValue();
            foreach(Boost bo in boostsForThisDrop)
            {
                if(bo.isActive)
                {
                    damageFromStorage += bonusDamage;
                }
            }
        }
        weaponTemplate.damage = (int)(weaponTemplateInitial.damage + damageFromStorage);
        if (OnPlayerDamageUpdated != null)
            OnPlayerDamageUpdated();
    }

    /// <summary>
    /// The x component becomes the tick count and the y component the damage per tick.
    /// </summary>
    public void AddPoison(Vector2 parameters)
    {
        StartCoroutine(AddPoisonDamage((int)parameters.x, (int)parameters.y));
    }

    /// <summary>
    /// Element 0 is the slow fraction and element 1 is its duration in seconds.
    /// </summary>
    public void Slow(Vector2 parameters)
    {
        StartCoroutine(SlowMovement(parameters[0], parameters[1]));
    }

    /// <summary>
    /// Only the first stored bolt boost is checked; when it is active, volleys have three bolts,
    /// otherwise one.
    /// </summary>
    public void UpdateFireBoltsCount()
    {
        if( SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey(DropType.FireBoltsCount ) 
            && SA_Singleton<PlayerData>.Instance.Boosts[DropType.FireBoltsCount].Count > 0
            && SA_Singleton<PlayerData>.Instance.Boosts[DropType.FireBoltsCount][0].isActive )
        {
            weaponTemplate.fireBoltsCount = 3;
        }
        else
        {
            weaponTemplate.fireBoltsCount = 1;
        }
        if (OnPlayerFireboltsCountUpdated != null)
            OnPlayerFireboltsCountUpdated();
    }

    /// <summary>
    /// Picks the bullet from the player data when a dynamic bullet is set, otherwise bullet 0. It
    /// then hides every gun model and spawns the matching one from the pools.
    /// </summary>
    public void UpdateBulletType()
    {      

        if (SA_Singleton<PlayerData>.Instance.isDynamicBulletModified)
        {
			int bulletID = SA_Singleton<PlayerData>.Instance.GetBulletID();
			bulletTemplate = SA_Singleton<BulletsConfig>.Instance.GetBullet( bulletID );
        }
        else
        {
			bulletTemplate = SA_Singleton<BulletsConfig>.Instance.GetBullet (0);
        }
        if (OnPlayerBulletTypeUpdated != null)
            OnPlayerBulletTypeUpdated();
        
        DisableAllChildrenInParent(gunTransform);
        string gun;
        // Bullet 0 appends the weapon ID. For example, a Fire bullet with ID 0 and weapon ID 2
        // gives "GunFire2"; other bullets just give "GunFire".
        if(bulletTemplate.ID == 0)
			gun = "Gun" + bulletTemplate.type.ToString() + weaponTemplate.ID;
        else
			gun = "Gun" + bulletTemplate.type.ToString();
        UpdateWeapon(gun);
    }

    /// <summary>
    /// With no pool by that name, nothing is spawned and the previous barrel reference stays in
    /// use.
    /// </summary>
    public void UpdateWeapon(string gun)
    {
        if( EZObjectPool.SharedPools.ContainsKey( gun ) )
        {
			GameObject weapon;
			EZObjectPool.SharedPools[gun].TryGetNextObject( gunTransform.position, Quaternion.LookRotation( artificalForwardTransform.forward ), out weapon );
            weapon.transform.parent = gunTransform;
            // The muzzle point is taken as the spawned gun's first child, so gun prefabs need it
            // at index 0.
            gunBurrelEndTransform = weapon.transform.GetChild(0).transform;
        }
    }

    public void SetControllerState(bool state)
    {
        isControl = state;
    }

    public bool GetControllerState()
    {
        return isControl;
    }

    /// <summary>
    /// Called when boosts change; it neither refills health nor resets the fire timer.
    /// </summary>
    public void UpdateAllStats()
    {
        UpdateHealth(0f);
        UpdateMoveSpeed();
        UpdateDamage();
        UpdateFireRate();
        UpdateBulletType();
        UpdateFireBoltsCount();
    }

	#endregion

	#region Setup Method

    /// <summary>
    /// This function set up artifical forward direction. It used to help player control his turning direction without look hotward by him self.
    /// </summary>
	private void SetArtificalForward()
	{
		artificalForwardTransform = new GameObject ("Artifical forward").transform;
		artificalForwardTransform.position = transform.position;
		artificalForwardTransform.forward = transform.forward;
		// Parenting to upperBody makes this transform twist with the upper body, which Turning and
		// Attack rely on.
		artificalForwardTransform.parent = upperBody;
	}

	/// <summary>
	/// A 0.2 unit downward ray from the pivot against groundLayer.
	/// </summary>
	private bool isGrounded ()
    {
        if (Physics.Raycast (transform.position, Vector3.down, 0.2f, groundLayer)) 
            return true;
        else
            return false;
    }

	/// <summary>
	/// Editor-only lines: green to the current aim target, and red along both edges of the aim
	/// cone, 10 units long.
	/// </summary>
	private void DrawAimingInfo()
	{
		if( isAiming )
		{
			Debug.DrawLine( transform.position, transform.position + fire_direction, Color.green, 0.1f);
		}
		Debug.DrawRay( transform.position, Quaternion.AngleAxis( -aiming_range/2f, Vector3.up) * artificalForwardTransform.forward * 10, Color.red, 0.1f);
		Debug.DrawRay( transform.position, Quaternion.AngleAxis( aiming_range/2f, Vector3.up) * artificalForwardTransform.forward * 10, Color.red, 0.1f);
	}

     #endregion

	#region Shoot Methods

	/// <summary>
	/// Every bolt resets the fire timer, spawns a muzzle flash under the barrel and a bullet, and
	/// plays the sound for its type. Pool keys are built from the bullet type name.
	/// </summary>
	private void Shoot (Ray ray)
	{
		timeFireRate = 0f;

        // Spawn Muzzle Flash
        GameObject muzzleFlash;
        EZObjectPool.SharedPools["ShootEffect" + bulletTemplate.type.ToString()].TryGetNextObject(ray.origin, Quaternion.LookRotation(ray.direction), out muzzleFlash);
        muzzleFlash.transform.parent = gunBurrelEndTransform;

        // Spawn a Bullet
        string bullettype = "Bullet" + bulletTemplate.type.ToString();
		// The bullet starts at the player's horizontal position but at the barrel's height.
		Vector3 creationPoint = new Vector3( transform.position.x, ray.origin.y, transform.position.z );
		GameObject currentBullet;
		EZObjectPool.SharedPools[bullettype].TryGetNextObject( creationPoint, Quaternion.LookRotation( ray.direction ), out currentBullet );
        // Passes the current weapon and bullet templates and the "Enemy" tag to the bullet.
        currentBullet.GetComponent<Bullet>().SetParameters(ray.direction, weaponTemplate, bulletTemplate, "Enemy", shootableMask);

        switch (bulletTemplate.type)
        {
            case BulletType.Cure:
                audioSource.PlayOneShot(shootCureClip);
                break;
            case BulletType.Fire:
                audioSource.PlayOneShot(shootFireClip);
                break;
            case BulletType.Ice:
                audioSource.PlayOneShot(shootIceClip);
                break;
            default:
                audioSource.PlayOneShot(shootClip);
                break;
        }
    }

    /// <summary>
    /// Setting the timer to a full interval lets the next shot fire without waiting.
    /// </summary>
    private void CalculateWeaponParameters()
    {
        time_between_shoots = one_minute_in_seconds / (float)(weaponTemplate.fireRate);
        timeFireRate = time_between_shoots;
    }
		
    /// <summary>
    /// Deactivates the direct children only; deeper children keep their own state.
    /// </summary>
    private void DisableAllChildrenInParent(Transform parent)
    {
        for(int i = 0; i < parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(false);
        }
    }
    #endregion

    #region Trigger

    /// <summary>
    /// Forwards trigger contacts to the static zone events.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        OnZoneEnter(other);
    }

    private void OnTriggerExit(Collider other)
    {
        OnZoneExit(other);
    }

    #endregion

    #region Game State Callbacks

    /// <summary>
    /// Runs on game restore; it acts only when dead. It refills stats, retargets enemies, plays the
    /// reborn animation and grants five seconds of god mode.
    /// </summary>
    void Reborn()
    {
        if(isDead)
        {
            isDead = false;
            RestoreStats();

            //hotfix: enemy not chasing player because it killed, so reset target
            EnemyController.target = transform;

			//play reborn animation
			anim.SetTrigger("Reborn");
			// Counted in scaled time, so the invulnerability only runs down while time scale is
			// above zero.
			StartCoroutine (GodModeForSeconds(5f));

            if (OnPlayerRevived != null)
                OnPlayerRevived();
        }
    }

    /// <summary>
    /// Same rebuild order as SetPlayerParameters: the health limit first, then the refill, then the
    /// other stats and the fire timer, then the listeners.
    /// </summary>
    private void RestoreStats()
    {
        UpdateHealth(0f);
        characterTemplate.health = _maxHealth;
        UpdateMoveSpeed();
        UpdateDamage();
        UpdateFireRate();
        UpdateFireBoltsCount();
        UpdateBulletType();
        CalculateWeaponParameters();


        if (OnPlayerHealthUpdated != null)
            OnPlayerHealthUpdated();

        if (OnPlayerDamageUpdated != null)
            OnPlayerDamageUpdated();

        if (OnPlayerFireRateUpdated != null)
            OnPlayerFireRateUpdated();

        if (OnPlayerMoveSpeedUpdated != null)
            OnPlayerMoveSpeedUpdated();
    }

    #endregion

    #region Boost DeBuffs

    /// <summary>
    /// Applies one slow at a time; a slow that arrives while another is active is ignored rather
    /// than stacked or extended.
    /// </summary>
    IEnumerator SlowMovement(float slow, float duration)
    {
        if (!_DeBuffs.ContainsKey(DropType.MoveSpeedP))
        {
            // Stored negative so UpdateMoveSpeed can add it as a fraction of the current speed.
            _DeBuffs.Add(DropType.MoveSpeedP, -slow);
            UpdateMoveSpeed();
            yield return new WaitForSeconds(duration);
            _DeBuffs.Remove(DropType.MoveSpeedP);
            UpdateMoveSpeed();
        }
    }

    /// <summary>
    /// Deals damage at once and then once per second, counting whole ticks. A duration of 3 gives
    /// hits at 0, 1 and 2 seconds; ticks during god mode do nothing.
    /// </summary>
    IEnumerator AddPoisonDamage(float duration, int damagePerSec)
    {
        int t = 0;
        while (t < duration)
        {
            ReceiveDamage(damagePerSec);
            yield return new WaitForSeconds(1f);
            t++;
        }
    }

	/// <summary>
	/// Blocks damage and death for the given scaled seconds.
	/// </summary>
	IEnumerator GodModeForSeconds(float duration)
	{
		isGodMode = true;
		yield return new WaitForSeconds (duration);
		isGodMode = false;
	}


	#endregion

}
