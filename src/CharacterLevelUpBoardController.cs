/*
 * Fills the character board with the selected character's name, the player's level and an
 * experience bar. It refreshes on ZomBeesPlayer stat, level-up and character-change events while
 * enabled. Start does the first fill and is run again when the character changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterLevelUpBoardController : MonoBehaviour 
{
	[SerializeField]
	private Text _nameText;

	[SerializeField]
	private Text _levelText;

	[SerializeField]
	private Image _experienceBarImage;


	void OnEnable()
	{
		ZomBeesPlayer.OnStatsUpdated += OnStatsUpdatedHandler;
		ZomBeesPlayer.OnLevelUp += OnLevelUpHandler;
		ZomBeesPlayer.OnCharacterChanged += OnCharacterChangedHandler;
	}

	void OnDisable()
	{
		ZomBeesPlayer.OnStatsUpdated -= OnStatsUpdatedHandler;
		ZomBeesPlayer.OnLevelUp -= OnLevelUpHandler;
		ZomBeesPlayer.OnCharacterChanged -= OnCharacterChangedHandler;
	}

	void Start ()
	{
		// switch active name text to player's selected character
		if( _nameText != null )
		{
			// PlayerPrefs.GetInt returns 0 when the key has never been saved; the character
			// template for that id is then looked up as is.
			int playerCharacterID = PlayerPrefs.GetInt("PlayerCharacterID");
			string characterName = SA_Singleton<CharactersConfig>.Instance.GetCharacterTemplate( playerCharacterID ).id;

			_nameText.text = characterName;
		}

		// set stats values
		OnStatsUpdatedHandler();
		// The level label takes its first value from PlayerData; after that, level-up events
		// update it.
		OnLevelUpHandler( SA_Singleton<PlayerData>.Instance.Player.Level );
	}

	public void UpdateCharater()
	{
	}

	/// <summary>
	/// The bar shows progress between the current level's points and the next level's points. For
	/// example, with prev 100, next 300 and 150 points, the fill is (150-100)/(300-100) = 0.25.
	/// </summary>
	void OnStatsUpdatedHandler()
	{
		int playerLevel = SA_Singleton<PlayerData>.Instance.Player.Level;

		// The top rank has no next one, so its bar stays full.
		if( playerLevel >= SA_Singleton<RanksConfig>.Instance.Ranks.Count )
		{
			_experienceBarImage.fillAmount = 1f;
			return;
		}

		uint playerPoints = SA_Singleton<PlayerData>.Instance.Player.Points;
		
		uint playerPointsPrev = SA_Singleton<RanksConfig>.Instance.GetPointsByLevel( playerLevel );
		uint playerPointsNext = SA_Singleton<RanksConfig>.Instance.GetPointsByLevel( playerLevel + 1 );

		// The uint subtractions are cast to int before the float division.
		int currentLevelPoints = (int)(playerPoints - playerPointsPrev );
		int nextLevelPoints = (int)(playerPointsNext - playerPointsPrev );

		_experienceBarImage.fillAmount = (float)currentLevelPoints / (float)nextLevelPoints;
	}

	void OnLevelUpHandler( int level )
	{
		_levelText.text = level.ToString();
	}

	void OnCharacterChangedHandler( int type)
	{
		this.Start();
	}
}
