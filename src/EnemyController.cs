/*
 * Runs an enemy's life cycle. It holds a copied template of stats, takes damage and timed slow and
 * poison effects, and on death plays a sound and a random death animation, spawns a drop, raises a
 * static event and fades the mesh out before deactivating. Enabling the object starts
 * ChangeObjectState with state true, which also fetches the NavMeshAgent, Animator and Rigidbody,
 * so SetParameters works only after that has run. Damage flows from ReceiveDamage through
 * UpdateHealth to Kill, and Kill runs the same coroutine with state false. Subclasses supply Move,
 * Turning and Attack, which are empty here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyController : MonoBehaviour, ICharacter, IDamageSystem, ICharacterAnimating
{
	/// <summary>
	/// Raised once per death with the current template; being static, one subscriber hears every
	/// enemy.
	/// </summary>
	public static event Action<EnemyTemplate> OnEnemyDied = x => { };
	public event Action OnEnemyDamaged = () => { };

    /// <summary>
    /// Shared by every enemy, since it is static; subclasses aim and path toward it.
    /// </summary>
    public static Transform target;
	public EnemyTemplate InitialTemplate { get { return init_template; } }
	public EnemyTemplate CurrentTemplate { get { return cur_template; } }

	private Coroutine poisonCoroutine; 

	private int enemyLevelID;

	protected Rigidbody enemyRigidbody;
	protected Animator anim;
	private float move_blend;

	protected NavMeshAgent navAgent;
    [SerializeField]
    protected Collider hitBoxAttack;
    [SerializeField]
	protected Collider hitBox;

	protected bool isWalking;
	protected bool isFiring;
    protected bool isDead;

    protected EnemyTemplate init_template;
    [SerializeField]
    protected EnemyTemplate cur_template;

	private Image shadow;

    private float max_anim_speed = 3f;
    protected float navigation_smooth = 0.1f;
    protected float time_navigation;
    protected float time_fire;
    private float max_navAgent_speed = 6f;
	private bool isTimeToRotate;

	protected Vector3 lastPosition;

	protected Vector3 prevDestination;
	protected bool isPrevDestinationCompleted;
	protected bool isPrevDestinationUse;

    [SerializeField]
    private List<Texture> textures;
    [SerializeField]
    private List<Color> colors;
    [SerializeField]
    private Image minimapIcon;
	private Renderer rendererComponent;

    [SerializeField]
    private SkinnedMeshRenderer[] _meshRenderers;

    [SerializeField]
    private Material _opaqueMaterial;
    [SerializeField]
    private Material _transparentMaterial;

    // Audio
    
    protected AudioSource audioSource;
	protected AudioSource idleAudioSource;
	[SerializeField]
	protected AudioClip movementClip = null;
    [SerializeField]
    protected AudioClip damageClip = null;
    [SerializeField]
    protected AudioClip deathClip = null;
	[SerializeField]
	protected AudioClip shootClip = null;

    private Coroutine _slowCoroutine;

	/// <summary>
	/// Template ids per level band; SetLevelTexture divides the id by this to pick a texture and
	/// minimap colour.
	/// </summary>
	protected int LevelStep = 30;

	private void Awake()
	{
		rendererComponent = GetComponentInChildren<Renderer>();

        audioSource = GetComponent<AudioSource>();

        // Get idle audio source (Child componet)
        for (int i = 0; i < transform.childCount; i++)
        {
            // Only direct children are searched, and the first one with an AudioSource becomes the
            // idle source; the root's own source is kept for one-shot sounds.
            AudioSource childAudioSource = transform.GetChild(i).GetComponent<AudioSource>();
            if (childAudioSource != null)
            {
                idleAudioSource = childAudioSource;
                break;
            }
        }
    }

	protected virtual void OnEnable()
    {
        // StartCoroutine runs the coroutine up to its first yield at once, so the components are
        // fetched and the hit boxes re-enabled before OnEnable returns; the NavMeshAgent is
        // re-enabled only after the 0.1 second wait.
        StartCoroutine(ChangeObjectState(gameObject, true, 0.1f));
    }

    protected virtual void Update()
    {	
    }

    protected virtual void OnDisable()
    {
        // Clears any pending destination so a reused object starts without one.
        prevDestination = Vector3.zero;
        isPrevDestinationUse = false;
    }

    /// Функция передвижения
    /// <param name="h">направление по X</param>
    /// <param name="v">направление по Y</param>
    public virtual void Move(float h, float v)
    {
    }

    /// <summary>
    /// Функция поворота
    /// </summary>
    /// <param name="x">первый параметр</param>
    /// <param name="y">второй параметр</param>
    public virtual void Turning(float x, float y)
    {
    }

    /// Анимация движения
    /// <param name="velocity">скорость движения</param>
    public void MoveAnimation(float velocity)
    {
		// Speeds at or below 0.1 count as standing, which keeps tiny position jitter from
		// triggering the walk animation.
		if (velocity > 0.1f)
        {
            isWalking = true;
			move_blend = 1f;
			anim.SetFloat("WalkingSpeed", move_blend);
        }
		else
        {
			isWalking = false;
        }
		anim.SetBool("isWalking", isWalking);
    }

    /// Анимация атаки
    public void AttackAnimation()
    {
    }

    /// Анимация нанесения урона
    public void ReceiveDamageAnimation()
    {
    }

    /// Функция атаки
    public virtual void Attack()
    {
    }

    public void ReceiveDamage(int damage)
    {
		audioSource.PlayOneShot(damageClip);
        // Damage is passed negated because UpdateHealth only acts on negative values; a damage of
        // 0 changes nothing but still plays the sound and raises the event.
        UpdateHealth(-damage);

        if (OnEnemyDamaged != null)
        {
            OnEnemyDamaged();
        }
    }

    /// Функция для передачи значений в начале
    /// <param name="template">шаблон с начальными параметрами</param>
    public void SetParameters(EnemyTemplate template)
    {
        // Needs navAgent, which is assigned only in ChangeObjectState, so this must follow
        // OnEnable.
        navAgent.speed = template.moveSpeed;
        // Two separate copies: init_template keeps the starting values for resets and drops, while
        // cur_template is the one that damage and speed changes alter.
        init_template = new EnemyTemplate(template);
        cur_template = new EnemyTemplate(template);

        SetLevelTexture(cur_template, LevelStep);
    }

    /// Функция для установки скорости передвижения
    /// <param name="value">скорость передвижения</param>
    public void SetMoveSpeed(int value)
    {
        // Zero and negative speeds are ignored; the NavMeshAgent speed is not touched here.
        if(value > 0)
            cur_template.moveSpeed = value;
    }

	public void UpdateMoveSpeed(float value, out int diff)
	{
		// Truncates toward zero: moveSpeed 5 and value -0.5 give diff -2, so speed becomes 3;
		// callers undo the change by passing -diff back.
		diff = (int)(cur_template.moveSpeed * value);
        UpdateMoveSpeed(diff);
    }

	public void UpdateMoveSpeed(int value)
	{
		cur_template.moveSpeed += value;
		navAgent.speed = cur_template.moveSpeed;
	}

	public void UpdateHealth(int value)
    {
		// Если урон.
		if (value < 0)
		{
			cur_template.health += value;

			// Если кончилось здоровье.
			if (cur_template.health <= 0)
            {
                Kill();
			}
		}
    }

	/// Метод для уничтожения врага
	public void Kill()
	{
        // Guards against a second death when damage keeps arriving after health reached zero.
        if (!isDead)
        {
            isDead = true;

			audioSource.PlayOneShot(deathClip);

            // Integer Range excludes the upper bound, so the animator receives 1, 2 or 3.
            int index = UnityEngine.Random.Range(1, 4);
            anim.SetFloat("DeathAnimation", index);

            if (navAgent.isOnNavMesh)
                navAgent.Stop();

            navAgent.enabled = false;

			// Waits 3 seconds while the fade runs, then deactivates the object.
			StartCoroutine(
                ChangeObjectState(gameObject, false, 3f)
			);
            // The drop uses the starting template and spawns one unit above the enemy.
            DropManager.Instance.TrySpawnDrop(init_template, transform.position + Vector3.up);
            if (OnEnemyDied != null)
            {
                OnEnemyDied(cur_template);
            }
        }
	}

    /// <summary>
    /// Функция для ввода эффекта замедления
    /// </summary>
    /// <param name="parameters">значения замедления, { slow value, duration }</param>
    public void Slow(Vector2 parameters)
    {
        // Restoring the initial speed before the new slow starts keeps slows from compounding,
        // since the stopped coroutine never undoes its own change.
        if(_slowCoroutine != null)
        {
            StopCoroutine(_slowCoroutine);

            SetMoveSpeed(init_template.moveSpeed);
        }

        // parameters.x is the slow fraction and parameters.y the duration in seconds.
        _slowCoroutine = StartCoroutine(SlowMovement(parameters.x, parameters.y));
	}

	public void AddPoison(Vector2 parameters)
	{
        if(poisonCoroutine != null)
        {
            StopCoroutine(poisonCoroutine);
        }

        // x is the number of one-second ticks and y the damage per tick; a new poison replaces the
        // old one rather than adding to it.
        poisonCoroutine = StartCoroutine(AddPoisonDamage((int)parameters.x, (int)parameters.y));
	}

    public void SetPrevDestionation(Vector3 position)
    {
        prevDestination = position;
        isPrevDestinationCompleted = false;
        isPrevDestinationUse = true;
    }

    private void SetLevelTexture(EnemyTemplate template, int level_step)
    {
        if (textures.Count > 0 && colors.Count > 0)
        {
            // Integer division: id 65 with a step of 30 gives level 2; an index past the end of
            // either list leaves that part unchanged.
            enemyLevelID = template.id / level_step;

            if (enemyLevelID < textures.Count)
                rendererComponent.material.SetTexture("_MainTex", textures[enemyLevelID]);
            if (enemyLevelID < colors.Count)
                minimapIcon.color = colors[enemyLevelID];
        }
    }

    private void SetLevelTextureToMaterial(int textureID, ref Material material)
    {
        material.SetTexture("_MainTex", textures[textureID]);
    }

    private void ChangeMaterialOfMeshRenderers(Material material)
    {
        for(int i = 0; i < _meshRenderers.Length; i++)
        {
            _meshRenderers[i].material = material;
        }
    }

    private void SetMaterialTransparency(ref Material material, float alpha)
    {
        material.color = new Color(material.color.r, material.color.g, material.color.b, alpha);
    }

    private void SetMoveSpeed(float speed)
	{
		cur_template.moveSpeed = speed; 
	}

    protected IEnumerator ChangeObjectState(UnityEngine.Object obj, bool state, float delay)
    {
        if(navAgent == null)
            navAgent = GetComponent<NavMeshAgent>(); 
		if(anim == null)
			anim = GetComponent<Animator>();
        if(enemyRigidbody == null)
            enemyRigidbody = GetComponent<Rigidbody>();

		shadow = null;

        if (shadow)
            shadow = GetComponentInChildren<Image>();

		// Dead while disabling and alive while enabling, so Kill's guard resets on revival.
		isDead = !state;
        if (shadow)
            shadow.enabled = state;
        // The agent is switched off at once on death but switched back on only after the delay on
        // revival.
        if (navAgent && !state)
            navAgent.enabled = state;
        if (hitBoxAttack)
            hitBoxAttack.enabled = state;
        if (hitBox)
			hitBox.enabled = state;

        if (!state)
        {
            anim.SetTrigger("Death");
		}
        else
        {
            anim.SetTrigger("Reborn");
        }

        // Death animation with disappearing
		if (!state)
		{
            // Swaps to the transparent material and reapplies the level texture so the fade keeps
            // the enemy's look.
            ChangeMaterialOfMeshRenderers(_transparentMaterial);
            SetLevelTextureToMaterial(enemyLevelID, ref _transparentMaterial);

            // The 1.5 second fade fits inside Kill's 3 second delay, before SetActive(false) stops
            // all of the object's coroutines.
            StartCoroutine(FadeOut(1.5f));

            yield return new WaitForSeconds(delay);
		}
		else
		{
			
            ChangeMaterialOfMeshRenderers(_opaqueMaterial);
            SetLevelTextureToMaterial(enemyLevelID, ref _opaqueMaterial);
            // Restores full alpha on the transparent material for the next death.
            SetMaterialTransparency(ref _transparentMaterial, 1f);

            yield return new WaitForSeconds(delay);

            if (navAgent && state)
                navAgent.enabled = state;
		}

		// Kinematic while alive, so physics moves the body only after death.
		enemyRigidbody.isKinematic = state;

        gameObject.SetActive(state);

        if (navAgent == null)
            Debug.Log("navagent - null " + name);
        if (anim == null)
            Debug.Log("anim - null " + name);
    }

	private IEnumerator SlowMovement(float slow, float duration)
    {
		int init_diff; 
        // slow is negated: speed 6 with slow 0.5 gives init_diff -3 and speed 3; after the wait,
        // adding 3 back returns it to 6.
        UpdateMoveSpeed(-slow, out init_diff);
		yield return new WaitForSeconds(duration);

		UpdateMoveSpeed(-init_diff);

        // Clearing the handle tells Slow that no effect is active.
        this._slowCoroutine = null;
    }

    private IEnumerator SlowAttack()
	{
		return null;
	}

	private IEnumerator AddPoisonDamage(float duration, int damagePerSec)
	{
        int t = 0;

        // Damage comes before the first wait, so duration 3 deals three hits at 0, 1 and 2
        // seconds; each hit goes through ReceiveDamage and can kill.
        while (t < duration)
        {
            ReceiveDamage(damagePerSec);

            yield return new WaitForSeconds(1.0f);

            t++;
        }
	}

    private IEnumerator FadeOut(float duration)
	{
        if (_meshRenderers.Length == 0 || _transparentMaterial == null || _opaqueMaterial == null)
            yield break;

		Color start = _transparentMaterial.color;
        Color end = new Color(_transparentMaterial.color.r, 
                              _transparentMaterial.color.g,
                              _transparentMaterial.color.b, 0.0f);

        float t = 0;
        
        while (t < duration)
        {
            // Fraction of the fade from 0 toward 1; the loop ends before reaching 1, so the final
            // colour is set after it.
            float normalizedTime = t / duration;

            for (int i = 0; i < _meshRenderers.Length; ++i)
            {
                // Each renderer's material gets the colour interpolated from the transparent
                // material's colour to the same colour with alpha 0.
                _meshRenderers[i].material.color = Color.Lerp(start, end, normalizedTime);
            }

            yield return null;

            t += Time.deltaTime;
        }

        for (int i = 0; i < _meshRenderers.Length; ++i)
        {
            _meshRenderers[i].material.color = end;
        }
	}
}
