/*
 * Runs the character selection screen. The arrows step current_char_id within 1..charactersCount,
 * and each step shows a preview model, the character's stats scaled by level, and either an
 * enabled set button for owned characters or a shop button for locked ones. LoadCharacter
 * instantiates each preview once from Resources under Player/<id>Preview, parents it to this
 * object and caches it in characters. Show must run first, because ChangeCharacterInstantly does
 * nothing while isShow is false; the first Show also calls Init to select the saved character.
 * SetButtonClick stores the choice in PlayerPrefs and PlayerData.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class CharacterStatsInfoController : MonoBehaviour 
{
	[SerializeField]
	private Text _nameText;

	[SerializeField]
	private Text _levelText;

	[SerializeField]
	private Text _damageText;

	[SerializeField]
	private Text _speedText;

	[SerializeField]
	private Text _healthText;

	[SerializeField]
	private Text _attackrateText;

	[SerializeField]
	private Text _dpsText;

	[SerializeField]
	private ShopButtonController _shopButtonControllerForCharacter;

	[SerializeField]
	private Button _setButton;

	[SerializeField]
	private GameObject _leftArrowGameObject;

	[SerializeField]
	private GameObject _rightArrowGameObject;

	/// <summary>
	/// Set by LoadCharacter to the cached preview of current_char_id, or null if that preview is
	/// not loaded yet.
	/// </summary>
	public GameObject currentCharacter;
	private bool isLoaded = false;
	private bool isCharacterChanged = false;
	private int side;

	[SerializeField]
	private Transform spawn_point;
	private ScreenMessage _screenMessage;
	private bool isInited = false;
	private bool isShow = false;

	[SerializeField]
	private Dictionary<int, GameObject> characters = new Dictionary<int, GameObject>();

	private int current_char_id = 1;



	/// <summary>
	/// The default of 4 is replaced in Awake by the configured character count, which bounds arrow
	/// navigation.
	/// </summary>
	private int charactersCount = 4;
	private const string path = "Player/";

	void Awake()
	{
		_screenMessage = GetComponent<ScreenMessage>();

		charactersCount = SA_Singleton<CharactersConfig>.Instance.GetCountOFCharacters();



	}

	void OnEnable()
	{
		ZomBeesPlayer.OnCharacterUnlocked += OnCharacterUnlockedhandler;
	}

	void OnDisable()
	{
		ZomBeesPlayer.OnCharacterUnlocked -= OnCharacterUnlockedhandler;
	}

	public void LeftArrowClick()
	{
		ChangeCharacterInstantly( -1 );
	}

	public void RightArrowClick()
	{
		ChangeCharacterInstantly( 1 );
	}


	public void Show()
	{
		isShow = true;
		
		_screenMessage.CustomShow( false , "FadeInCharacterStats"  );

		if( !isInited )
		{
			isInited = true;
			Init();
		}
		else
		{
			// On later shows, the cached preview that Hide switched off is switched back on.
			if( isLoaded && characters.ContainsKey( current_char_id ) )
			{
				characters[current_char_id].SetActive( true );
			}
		}
	}

	public void Hide()
	{
		isShow = false;

		if( characters.ContainsKey( current_char_id ) )
		{
			characters[current_char_id].SetActive( false );
		}

		_screenMessage.CustomHide( "FadeOutCharacterStats");
	}

	public void SetButtonClick()
	{
		if( SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey( current_char_id ) )
		{
			PlayerPrefs.SetInt( "PlayerCharacterID", current_char_id );
			SA_Singleton<PlayerData>.Instance.Player.SetCharacterType( current_char_id );

			Hide();
		}
	}


	private void ChangeCharacterInstantly(int side)
	{
		if(!isShow)
			return;

		isCharacterChanged = true;
		
		if ( isCharacterChanged )
		{
			isCharacterChanged = false;
			
			// A step of +1 at id 4 of 4 gives 5, which is over the count, so nothing changes. A
			// step of 0 always passes the first clause, which lets the unlock handler refresh the
			// current character in place.
			if( (side >= 0 && current_char_id + side <= charactersCount) || (side < 0 && current_char_id + side >= 1))
			{
				if(characters.ContainsKey(current_char_id))
					characters[current_char_id].SetActive(false);
				
				current_char_id += side;
								
				// Ownership is decided by the player's CharactersTemplates having this id. An
				// owned character gets its preview and the set button; any other character gets
				// the shop button.
				if( SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey( current_char_id) )
				{
					_shopButtonControllerForCharacter.gameObject.SetActive( false );
					Debug.Log("IsCurrentCharacterAvailable true");
					
					if( !characters.ContainsKey(current_char_id))
					{
						StartCoroutine(LoadCharacter( current_char_id ));
					}
					else
					{
						characters[current_char_id].SetActive(true);
						isCharacterChanged = true;						
					}
					
					_setButton.interactable = true;
				}
				else
				{
					Debug.Log("IsCurrentCharacterAvailable false");
					
					if( characters.ContainsKey(current_char_id - side) )
						characters[current_char_id - side].SetActive(false);
					
					// Points the shop button at buying this character id.
					_shopButtonControllerForCharacter.Init( InAppPurchaseType.Character, current_char_id );
					_shopButtonControllerForCharacter.gameObject.SetActive( true );
					isCharacterChanged = true;
					
					_setButton.interactable = false;
				}

				SetParameters();
				CheckArrows();
			}			
		}
	}
	
	private void Init()
	{
		// This local shadows the field of the same name; only the field bounds the arrows.
		int charactersCount = SA_Singleton<CharactersConfig>.Instance.GetCountOFCharacters();
		
		current_char_id = PlayerPrefs.GetInt("PlayerCharacterID");
		
		// An unsaved preference reads as 0 and falls back to character 1, as does any out-of-range
		// id.
		if( current_char_id < 1 || current_char_id > charactersCount )
		{
			current_char_id = 1;
		}
		
		isLoaded = true;

		if( !characters.ContainsKey( current_char_id ) )
		{
			StartCoroutine(LoadCharacter( current_char_id ));
		}

		isCharacterChanged = true;
		
		SetParameters();
		CheckArrows();
	}
	
	/// <summary>
	/// Characters the player does not own are displayed as level 2. Health and damage are scaled
	/// for the level through RanksConfig.GetStatsIncrease before display.
	/// </summary>
	private void SetParameters()
	{
		CharacterTemplate character = new CharacterTemplate( SA_Singleton<CharactersConfig>.Instance.GetCharacterTemplate( current_char_id ) );
		WeaponTemplate weapon = new WeaponTemplate( SA_Singleton<WeaponsConfig>.Instance.GetWeapon( character.weapon_id ) );

		int currentLevel;

		if( SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey( current_char_id ) )
		{
			currentLevel = SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates[ current_char_id ].Level;
		}
		else
		{
			currentLevel = 2;
		}

		character.health = SA_Singleton<RanksConfig>.Instance.GetStatsIncrease( currentLevel, character.health );
		weapon.damage = SA_Singleton<RanksConfig>.Instance.GetStatsIncrease( currentLevel, weapon.damage );

		_nameText.text                  = character.id;
		_levelText.text                 = SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey( current_char_id ) ? SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates[ current_char_id ].Level.ToString() : "2";
		_damageText.text                = weapon.damage.ToString();
		_speedText.text                 = character.moveSpeed.ToString(".0");
		_healthText.text                = character.health.ToString();
		_attackrateText.text            = weapon.fireRate.ToString(".0");
		// DPS treats fireRate as shots per minute. For example, fireRate 120 with damage 10 gives
		// 120/60*10 = 20.0. The ".0" format drops the leading zero below 1, so 0.5 displays as
		// ".5".
		_dpsText.text           		= ( weapon.fireRate / 60f * weapon.damage ).ToString(".0");
	}
	
	/// <summary>
	/// At the first id, the left arrow is hidden and the right arrow is shown only if there is more
	/// than one character. At the last id, the right arrow is hidden.
	/// </summary>
	private void CheckArrows()
	{
		if( current_char_id == 1 )
		{
			_leftArrowGameObject.SetActive( false );
			_rightArrowGameObject.SetActive( SA_Singleton<CharactersConfig>.Instance.GetCountOFCharacters() > 1 );
			return;
		}
		else
		{
			_leftArrowGameObject.SetActive( true );
		}
		
		int charactersCount = SA_Singleton<CharactersConfig>.Instance.GetCountOFCharacters();
		
		if( current_char_id == charactersCount )
		{
			_rightArrowGameObject.SetActive( false );
		}
		else
		{
			_rightArrowGameObject.SetActive( true );
		}
	}

	/// <summary>
	/// A step of 0 re-evaluates the current id, so a character that was just unlocked switches from
	/// the shop button to the set button.
	/// </summary>
	void OnCharacterUnlockedhandler( int type )
	{
		if(isShow)
			ChangeCharacterInstantly( 0 );
	}
	
	/// <summary>
	/// Waits 0.1 s and then checks the cache again, because the id may already have been loaded.
	/// The prefab asset's position is set before instantiation so that the instance appears at
	/// spawn_point, or at the origin if none is assigned. The new preview stays active only if it
	/// is still the current id, since the user may have moved on during the wait, and it is
	/// switched off if the screen was hidden meanwhile.
	/// </summary>
	IEnumerator LoadCharacter( int id )
	{

		isLoaded = true;
		
		yield return new WaitForSeconds( 0.1f );
		
		if( !characters.ContainsKey( id ) )
		{			
			CharacterTemplate characterTemplate = new CharacterTemplate(SA_Singleton<CharactersConfig>.Instance.GetCharacterTemplate( id ));
			string char_name = characterTemplate.id + "Preview";
			GameObject prefab = Resources.Load(path + char_name) as GameObject;
			
			if(spawn_point)
			{
				prefab.transform.position = spawn_point.position;
			}
			else
			{
				prefab.transform.position = Vector3.zero;
			}
			
			GameObject character = Instantiate(prefab);
			character.transform.SetParent(transform);
			characters.Add(id, character);
			characters[id].transform.parent = transform;
			characters[id].name = characterTemplate.id;
			characters[id].SetActive( id == current_char_id );

		}
		
		characters.TryGetValue( current_char_id, out currentCharacter );
		isCharacterChanged = true;
		
		if(isShow == false)
			if(characters.ContainsKey(current_char_id))
				characters[current_char_id].SetActive(false);
	}
}
