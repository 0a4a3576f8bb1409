using UnityEngine;

//this script is used to for testing purpose only. You can delete this file or just deactivate the gameobject with this script, so the scene will be loaded with all the dependcies.
public class SceneCap : MonoBehaviour 
{
	private static SceneCap _instance;

	[SerializeField]
	private bool isArtificalStart = false;

	[SerializeField]
	private int levelID;

	[SerializeField]
	private int characterLevel = 1;

	private LoaderScreen loaderScreen;

	public static SceneCap Instance{
		get{ return _instance;}
	}


	public bool IsArtificalStart{
		get{ return isArtificalStart;}
	}


	public int CharacterLevel{
		get{return characterLevel;}
		set{characterLevel = value;}
	}

	void Awake()
	{
		_instance = this;

		if( !isArtificalStart ) //this is needed to let other scripts to work with data on their's Awake's. 
		{
			gameObject.SetActive( false );
			return;
		}

		SA_Singleton<LevelLoader>.Instance.SetLevelID(levelID);

		SA_Singleton<EnemiesConfig>.Instance.LoadEnemiesConfig();
		SA_Singleton<CharactersConfig>.Instance.LoadCharactersConfig();
		SA_Singleton<DaysConfig>.Instance.LoadDaysConfig();
		SA_Singleton<DropConfig>.Instance.LoadDropsConfig();
		SA_Singleton<WeaponsConfig>.Instance.LoadWeaponsConfig();
		SA_Singleton<BulletsConfig>.Instance.LoadBulletsConfig();
		SA_Singleton<LocalizationConfig>.Instance.LoadLocalizationConfig();
		SA_Singleton<RanksConfig>.Instance.LoadRanksConfigs();
		SA_Singleton<ScenesConfig>.Instance.LoadScenesConfig();

		SA_Singleton<PopUpsController>.Instance.Init();

		BeeController.OnPlayerLoaded += FadeOutAndPlayTheGame;
	}

	// to init items screens after player data is loaded.
	void FadeOutAndPlayTheGame()
	{
		int levID = SA_Singleton<LevelLoader>.Instance.levelID;

		loaderScreen = ( LoaderScreen ) FindObjectOfType( typeof( LoaderScreen ) );

		if( loaderScreen )
		{
			loaderScreen.FadeOut();
		}

		if( SpawnsManager.Instance )
		{
			SpawnsManager.Instance.StartSpawn();
		}
	}

	void Update()
	{
		
	}

	void OnDisable()
	{
		BeeController.OnPlayerLoaded -= FadeOutAndPlayTheGame;
	}

}
