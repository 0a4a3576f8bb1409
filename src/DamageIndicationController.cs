/*
 * Flashes the damage vignette whenever BeeController reports player damage. Each hit restarts a
 * timer, and Update keeps the image enabled until about vignetteDelay (0.5 s) of unscaled time has
 * passed, so the flash also ends while time is paused.
 */
using UnityEngine;
using UnityEngine.UI;

public class DamageIndicationController : MonoBehaviour 
{
	private static DamageIndicationController _instance;

	[SerializeField]
	private Image damageVignette;

	[SerializeField]
	private float damageShowTime;


	private bool isDamageVignetteShowing;
	private float timeVignette = 0;
	private float vignetteDelay = 0.5f;

	void Awake()
	{
		_instance = this;
	}

	void OnEnable()
	{
		Subscribe();
	}

	void OnDisable()
	{
		UnSubscribe();
	}


	void Start()
	{
	}

	void Update()
	{
		if(isDamageVignetteShowing)
		{
			if(timeVignette >= vignetteDelay)
			{
				timeVignette = 0;
				isDamageVignetteShowing = false;
			}
			
			timeVignette += Time.unscaledDeltaTime;
		}

		if( damageVignette )
		{
			damageVignette.enabled = isDamageVignetteShowing;
		}
	}

			
	/// <summary>
	/// The damage amount is ignored; a hit during a flash simply restarts the 0.5 s window.
	/// </summary>
	public void ShowDamageVignette ( int damage  )
	{
		isDamageVignetteShowing = true;
		timeVignette = 0;
	}


	void Subscribe()
	{
		BeeController.OnPlayerDamaged += ShowDamageVignette;
	}

	void UnSubscribe()
	{
		BeeController.OnPlayerDamaged -= ShowDamageVignette;

	}

}
