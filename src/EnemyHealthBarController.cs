using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EnemyHealthBarController : MonoBehaviour 
{
	[SerializeField]
	private Image _fillImage;

	[SerializeField]
	private Image _backFillImage;
	
	[SerializeField]
	private Animator _animator;

	private EnemyController _enemyController;

	private bool isShowing = false;

	// Vectors that store HUD look direction
	// Used to match HUD direction to the camera's one
	private Vector3 _defaultLook = new Vector3 (0, .5f, -.5f);



	void Awake()
	{
		_enemyController = transform.parent.GetComponent<EnemyController>();
	}

	void OnEnable()
	{
		if( _enemyController == null )
		{
			return;
		}

		_enemyController.OnEnemyDamaged += OnEnemyDamagedHandler;
		_animator.SetTrigger("FadeOut");
	}

	void OnDisable()
	{
		if( _enemyController == null )
		{
			return;
		}
		
		_enemyController.OnEnemyDamaged -= OnEnemyDamagedHandler;
	}

	void Update ()
	{
		transform.forward = _defaultLook;
	}

	// is the special event (named function in animation view) , triget when the animation of this object is ended.
	public void OnAnimationFadeOut()
	{
		isShowing = false;
	}

	void OnEnemyDamagedHandler()
	{
		StartCoroutine( DamageReceiveIndication(.25f, .5f) );
	}

	IEnumerator DamageReceiveIndication(float fadeInDuration, float timeDelay )
	{
		if( _enemyController == null )
		{
			yield break;
		}

		float currentHealth = _enemyController.CurrentTemplate.health;
		float initialHealth = _enemyController.InitialTemplate.health;
		
		if( !isShowing && currentHealth > 0 )
		{
			isShowing = true;
			_animator.SetTrigger("FadeIn");
			yield return new WaitForSeconds( fadeInDuration );
		}
		
		// Update image fill.
		_fillImage.fillAmount = currentHealth / initialHealth;
		
		// Wait a bit.
		yield return new WaitForSeconds( timeDelay );
		
		// Update backimage fill.
		_backFillImage.fillAmount = currentHealth / initialHealth;
	}
}
