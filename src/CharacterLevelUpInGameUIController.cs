using UnityEngine;
using UnityEngine.UI;

public class CharacterLevelUpInGameUIController : MonoBehaviour 
{
	[SerializeField]
	private Text _levelText;

	[SerializeField]
	private Animator _levelUpPopUpAnimatorController;

	// Vectors that store HUD look direction
	// Used to match HUD direction to the camera's one
	private Vector3 _defaultLook = new Vector3 (0, -1, .5f);

	PlayClipOneShot _soundPlayer;



	void Awake()
	{
		_soundPlayer = GetComponent< PlayClipOneShot>();
	}

	void OnEnable()
	{
		ZomBeesPlayer.OnLevelUp += OnLevelUpHandler;
	}

	void OnDisable()
	{
		ZomBeesPlayer.OnLevelUp -= OnLevelUpHandler;
	}

	void Update ()
	{
		transform.forward = _defaultLook;
	}

	void OnLevelUpHandler( int level )
	{
		// just in case.
		if( _soundPlayer )
		{
			_soundPlayer.Play();
		}

		_levelText.text = level.ToString();

		_levelUpPopUpAnimatorController.SetTrigger( "FadeIn" );
	}
}
