/*
 * Shows and switches the player's character. There is one GameObject per character id; ids start
 * at 1, and slot id-1 of characters holds that id's instance. Start restores the saved id and
 * loads its model through the LoadCharacter coroutine. ChangeCharacterInstantly steps the id,
 * hides the old instance, and either shows or loads the new one, or offers it in the shop when it
 * is not owned. In the MainMenu scene it also fills the stat bars and follows unlock events.
 * Elsewhere LoadCharacter passes level-scaled stats to the BeeController. OnDisable saves the
 * chosen id.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterManager : MonoBehaviour 
{

    #region Public variables

    [SerializeField]
    private GameObject[] characters;
    [SerializeField]
    private Text playerName;
    [SerializeField]
    private Text playerLevel;
    [SerializeField]
    private ShopButtonController _shopButtonControllerForCharacter;

    #endregion



    #region Private Controlling vars

    [SerializeField]
    int current_char_id = 1;
    private bool isLoaded = false;
    private bool isCharacterChanged = false;
    private string path = "Player/";
    private bool isRunChanging = false;
    private int side = 0;

    #endregion


    [SerializeField]
    Transform spawn_point;

    #region Public serialized Controlling vars

    [SerializeField]
    private SetLevel damage;
    [SerializeField]
    private SetLevel moveSpeed;
    [SerializeField]
    private SetLevel health;
    [SerializeField]
    private SetLevel fireRate;
    [SerializeField]
    private SetLevel dps;

    [SerializeField]
    private GameObject _leftArrowGameObject;

    [SerializeField]
    private GameObject _rightArrowGameObject;

    #endregion

    /// <summary>
    /// Starts as an empty delegate, so invoking it needs no subscriber.
    /// </summary>
    public static event Action OnCharacterChanged = () => { };

    private static CharacterManager _instance;

    public GameObject currentCharacter;

    private float range = 5f;

    private bool _isCharacterMenu;

    #region Property

    public bool IsCurrentCharacterAvailable
    {
        // True only when the player's owned templates contain the selected id.
        get { return SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey(current_char_id); }
    }

    public static CharacterManager Instance { get { return _instance; } }
    #endregion


    #region Monobehaivour

    void Awake()
    {
        _instance = this;
        // Menu mode is decided once, by scene name; it switches on stat display, preview prefabs
        // and the unlock subscription.
        _isCharacterMenu = Application.loadedLevelName == "MainMenu";
    }

    void OnEnable()
    {
        // Subscribing only in the menu matches the guarded unsubscribe in OnDisable, so the pair
        // stays balanced.
        if (_isCharacterMenu)
        {
            ZomBeesPlayer.OnCharacterUnlocked += OnCharacterUnlockedhandler;
        }
    }

    void Start()
    {
        StartCharacterManager();
    }

    void OnDisable()
    {
        // Stores the selection under the key that StartCharacterManager reads back on the next
        // start.
        PlayerPrefs.SetInt("PlayerCharacterID", current_char_id);

        if (SA_Singleton<PlayerData>.Instance != null)
        {
            SA_Singleton<PlayerData>.Instance.Player.SetCharacterType(current_char_id);
        }

        if (_isCharacterMenu)
        {
            ZomBeesPlayer.OnCharacterUnlocked -= OnCharacterUnlockedhandler;
        }
    }

    #endregion


    #region Public

    /// <summary>
    /// side is a step from the current id: -1 and +1 move left and right, and 0 re-applies the
    /// current character.
    /// </summary>
    public void ChangeCharacterInstantly(int side)
    {
        Debug.Log("ChangeCharacterInstantly " + side);
        // The flag is set just before it is tested, so the body runs on every call.
        isCharacterChanged = true;


        if (isCharacterChanged)
        {
            isCharacterChanged = false;

            // Moves are accepted only if the target stays within 1..characters.Length. For
            // example, with 3 characters and the current id 3, side +1 gives 4 and nothing
            // happens; side 0 always passes.
            if ((side >= 0 && current_char_id + side <= characters.Length) ||
                (side < 0 && current_char_id + side >= 1))
            {
                if (characters[current_char_id - 1] != null)
                {
                    characters[current_char_id - 1].SetActive(false);
                }

                current_char_id += side;
               
                // An owned character hides the shop button, then reuses its instance or loads it
                // if the slot is still empty.
                if (SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey(current_char_id))
                {
                    _shopButtonControllerForCharacter.gameObject.SetActive(false);
                    Debug.Log("IsCurrentCharacterAvailable true");
                    if (characters[current_char_id - 1] == null)
                        StartCoroutine(LoadCharacter(current_char_id));
                    else
                    {
                        characters[current_char_id - 1].SetActive(true);
                        isCharacterChanged = true;
                    }

                    playerLevel.text = "Level " + SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates[current_char_id].Level;

                }
                else
                {
                    Debug.Log("IsCurrentCharacterAvailable false");
                    // An unowned character is offered for purchase under its id, and its level
                    // label shows a fixed "Level 2".
                    _shopButtonControllerForCharacter.Init(InAppPurchaseType.Character, current_char_id);
                    _shopButtonControllerForCharacter.gameObject.SetActive(true);
                    playerLevel.text = "Level 2";
                    isCharacterChanged = true;
                }

                // The stat bars, arrows and listeners are updated after the id changes, so they
                // see the new character.
                SetParameters();
                CheckArrows();

                if (OnCharacterChanged != null)
                    OnCharacterChanged();
            }
        }
    }

    #endregion

    #region Private


    private void StartCharacterManager()
    {
        int count = SA_Singleton<CharactersConfig>.Instance.GetCountOFCharacters();
        // The array is freshly allocated here, so every slot starts null.
        characters = new GameObject[count];

        // GetInt yields 0 when nothing was saved; the check below then turns any id the player
        // does not own into 1.
        current_char_id = PlayerPrefs.GetInt("PlayerCharacterID");

        // Если игрок не съезжает с ума и не меняет в сохранениях айди на неизвестный, то такого не будет.
        if (!SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey(current_char_id))
        {
            current_char_id = 1;
        }

        if (playerLevel != null)
            playerLevel.text = "Level " + SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates[current_char_id].Level;

        isLoaded = true;
        // Because the array was just allocated, this branch runs on every start.
        if (characters.Length == 0 || characters[current_char_id - 1] == null)
        {
            // A character is loaded when it is owned, or when SceneCap reports an artificial
            // start.
            if (SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey(current_char_id) || SceneCap.Instance.IsArtificalStart)
            {
                StartCoroutine(LoadCharacter(current_char_id));
            }
            else
            {
                _shopButtonControllerForCharacter.gameObject.SetActive(false);
            }

            SetParameters();
        }
        CheckArrows();
        isCharacterChanged = true;
    }

    /// <summary>
    /// Only in the menu: fills the five stat bars, each scaled from 0 to its config maximum, and
    /// the name label, from the templates of the selected character and its weapon.
    /// </summary>
    private void SetParameters()
    {
        if (_isCharacterMenu)
        {
            CharacterTemplate template = new CharacterTemplate(SA_Singleton<CharactersConfig>.Instance.GetCharacterTemplate(current_char_id));
            var gun = new WeaponTemplate(SA_Singleton<WeaponsConfig>.Instance.GetWeapon(template.weapon_id));
            int playerLevel = 1;
            if (SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates.ContainsKey(current_char_id))
            {
                playerLevel = SA_Singleton<PlayerData>.Instance.Player.CharactersTemplates[current_char_id].Level;
            }
            else
            {
                playerLevel = 2;
            }

            damage.Set(gun.damage, 0f, SA_Singleton<WeaponsConfig>.Instance.maxDamage);
            moveSpeed.Set(template.moveSpeed, 0f, SA_Singleton<CharactersConfig>.Instance.maxMoveSpeed);
            health.Set(template.health, 0f, SA_Singleton<CharactersConfig>.Instance.maxHealth, string.Empty);
            fireRate.Set(gun.fireRate, 0f, SA_Singleton<WeaponsConfig>.Instance.maxFireRate);
            // Damage per second is fireRate / 60 * damage. For example, fireRate 120 and damage 10
            // give 2 * 10 = 20.
            dps.Set(gun.fireRate / 60f * gun.damage, 0f, SA_Singleton<WeaponsConfig>.Instance.maxDPS);

            if (playerName)
            {
                playerName.text = template.id;
            }
        }
    }

    /// <summary>
    /// Hides the left arrow at id 1 and the right arrow at the last id. For example, with 4
    /// characters at id 4 the left arrow shows and the right one is hidden. At id 1 the right arrow
    /// shows only if more than one character exists.
    /// </summary>
    private void CheckArrows()
    {
        if (_leftArrowGameObject == null || _rightArrowGameObject == null)
            return;

        if (current_char_id == 1)
        {
            _leftArrowGameObject.SetActive(false);
            _rightArrowGameObject.SetActive(SA_Singleton<CharactersConfig>.Instance.GetCountOFCharacters() > 1);
        }
        else
        {
            _leftArrowGameObject.SetActive(true);
            int maxID = SA_Singleton<CharactersConfig>.Instance.GetCountOFCharacters();

            if (current_char_id == maxID)
            {
                _rightArrowGameObject.SetActive(false);
            }
            else
            {
                _rightArrowGameObject.SetActive(true);
            }
        }
    }

    #endregion

    #region Events Handlers

    private void OnCharacterUnlockedhandler(int type)
    {
        // A zero step re-applies the current id, so a character just unlocked is loaded and its
        // shop button hidden.
        ChangeCharacterInstantly(0);
    }

    #endregion

    #region Coroutine

    IEnumerator LoadCharacter(int id)
    {
        isLoaded = true;
        // The short delay means the selection may already have changed by the time the load runs.
        yield return new WaitForSeconds(0.1f);
        if (characters[id - 1] == null)
        {
            CharacterTemplate template = new CharacterTemplate(SA_Singleton<CharactersConfig>.Instance.GetCharacterTemplate(id));
            // The menu loads the "Preview" variant of the prefab from the Resources folder under
            // Player/.
            string char_name = _isCharacterMenu ? template.id + "Preview" : template.id;
            var prefab = Resources.Load(path + char_name) as GameObject;
			if (spawn_point)
			{
			    // The loaded prefab is positioned before Instantiate, so the new instance appears
			    // at the spawn point, or at the origin when there is none.
			    prefab.transform.position = spawn_point.position;
			}
			else
			{
				prefab.transform.position = Vector3.zero;
			}

            characters[id-1] = Instantiate(prefab);
            // Parenting the instance to this object keeps all loaded characters together.
            characters[id-1].transform.parent = transform;
            characters[id-1].name = template.id;
            // The selection may have moved on during the delay.
            characters[id-1].SetActive(id == current_char_id);

            // Outside the menu, health and weapon damage are raised by RanksConfig for the level:
            // the SceneCap level on an artificial start, otherwise the player's level.
            if (!_isCharacterMenu)
            {
                int playerLevel;
                if (SceneCap.Instance.IsArtificalStart)
                {
                    playerLevel = SceneCap.Instance.CharacterLevel;
                }
                else
                {
                    playerLevel = SA_Singleton<PlayerData>.Instance.Player.Level;
                }

                var gun = new WeaponTemplate(SA_Singleton<WeaponsConfig>.Instance.GetWeapon(template.weapon_id));

                template.health = SA_Singleton<RanksConfig>.Instance.GetStatsIncrease(playerLevel, template.health);
                gun.damage = SA_Singleton<RanksConfig>.Instance.GetStatsIncrease(playerLevel, gun.damage);
                characters[id-1].GetComponent<BeeController>().SetPlayerParameters(template, gun);

            }
        }
        
        // Points at the slot of the current selection, which may differ from the id just loaded.
        currentCharacter = characters[current_char_id-1];
        isCharacterChanged = true;
    }

    #endregion
}
