/*
 * Keeps the boost indicator panel in step with the player. Each BeeController stat event reruns
 * CheckBoosts, which asks CharacterTemplate.CompareByType whether each stat is boosted, shows or
 * hides the matching icon, and writes its stack count from PlayerData. Handlers are attached in
 * OnEnable and removed in OnDisable. The OnPlayerLoaded handler detaches itself after its first
 * call, so the initial check runs once per subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostsManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake, so the most recently awakened instance is the one the Instance property
	/// returns.
	/// </summary>
	private static BoostsManager _instance;

	/// <summary>
	/// CheckBoosts only ever switches on the toggle that matches the current bullet type; this code
	/// never switches any toggle off.
	/// </summary>
	[SerializeField]
	private Toggle fireToggle;

	[SerializeField]
	private Toggle iceToggle;

	[SerializeField]
	private Toggle cureToggle;

	[SerializeField]
	private GameObject bulletBoostGO;

	[SerializeField]
	private GameObject moveBoostGO;

	[SerializeField]
	private GameObject firerateBoostGO;

	[SerializeField]
	private GameObject damageBoostGO;

	[SerializeField]
	private GameObject multiplierBoostGO;

	[SerializeField]
	private GameObject healthBoostGO;


	/// <summary>
	/// Each stack text may be left unassigned; its display step is then skipped.
	/// </summary>
	[SerializeField]
	private Text _bulletStackCountText;
	
	[SerializeField]
	private Text _moveSpeedStackCountText;
	
	[SerializeField]
	private Text _firerateStackCountText;
		
	[SerializeField]
	private Text _damageStackCountText;
	
	[SerializeField]
	private Text _multiplierStackCountText;
		
	[SerializeField]
	private Text _healthStackCountText;

	private bool isInitialized = false;



	public static BoostsManager Instance{
		get{ return _instance;}
	}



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
		
	}


	/// <summary>
	/// Every handler added here has a matching removal in UnSubscribe; the two lists must be kept
	/// in sync so that a disabled panel stops reacting.
	/// </summary>
	void Subscribe()
	{
		BeeController.OnPlayerBulletTypeUpdated += CheckBoosts;
		BeeController.OnPlayerDamageUpdated += CheckBoosts;
		BeeController.OnPlayerFireRateUpdated += CheckBoosts;
		BeeController.OnPlayerHealthUpdated += CheckBoosts;
		BeeController.OnPlayerFireboltsCountUpdated += CheckBoosts;
		BeeController.OnPlayerMoveSpeedUpdated += CheckBoosts;
		BeeController.OnPlayerLoaded += StartCheckBoosts;
	}

	void UnSubscribe()
	{
		BeeController.OnPlayerBulletTypeUpdated -= CheckBoosts;
		BeeController.OnPlayerDamageUpdated -= CheckBoosts;
		BeeController.OnPlayerFireRateUpdated -= CheckBoosts;
		BeeController.OnPlayerHealthUpdated -= CheckBoosts;		
		BeeController.OnPlayerFireboltsCountUpdated -= CheckBoosts;
		BeeController.OnPlayerMoveSpeedUpdated -= CheckBoosts;
		BeeController.OnPlayerLoaded -= StartCheckBoosts;
	}


	/// <summary>
	/// Rebuilds every icon from the current state rather than from the event that fired, so all six
	/// stat events can share this one handler. It reads BeeController.Instance and the PlayerData
	/// singleton on every call.
	/// </summary>
	public void CheckBoosts()
	{
		if( bulletBoostGO ) // just a single check. need to be configured along with the UI in prefab.
		{
			BeeController beeController = BeeController.Instance;

			bool isBulletBoosted = CharacterTemplate.CompareByType( beeController, BoostCompareType.Bullet );


			#region Check bullet type

			// This value stays Cure when the bullet is not boosted or the bullet type matches none
			// of the cases. The bullet stack text is written only when the bullet is boosted.
			DropType dropType = DropType.BulletCureDrop; // default.

			bulletBoostGO.SetActive( isBulletBoosted ); // sholud open itself to switch between them if it a bullet boost
			
			if( isBulletBoosted )
			{
				switch( beeController.bulletTemplate.type )
				{
					case BulletType.Fire:
						fireToggle.isOn = true;
						dropType = DropType.BulletFireDrop;
					break;
					case BulletType.Ice:
						iceToggle.isOn = true;
						dropType = DropType.BulletIceDrop;
					break;
					case BulletType.Cure:
						cureToggle.isOn = true;
						dropType = DropType.BulletCureDrop;
					break;
				}
			}
			#endregion

			#region Check everything else
			bool isMoveSpeedBoosted = CharacterTemplate.CompareByType( beeController, BoostCompareType.MoveSpeed );
			moveBoostGO.SetActive( isMoveSpeedBoosted );

			bool isFirerateBoosted = CharacterTemplate.CompareByType( beeController, BoostCompareType.FireRate );
			firerateBoostGO.SetActive( isFirerateBoosted );

			bool isDamageBoosted = CharacterTemplate.CompareByType( beeController, BoostCompareType.Damage );
			damageBoostGO.SetActive( isDamageBoosted );

			bool isMultiplierBoosted = CharacterTemplate.CompareByType( beeController, BoostCompareType.Multiplier );
			multiplierBoostGO.SetActive( isMultiplierBoosted );

			bool isHealthBoosted = CharacterTemplate.CompareByType( beeController, BoostCompareType.Health );
			healthBoostGO.SetActive( isHealthBoosted );
			
			#endregion


			#region Stacks Display

			// A stat shows "MAX" when its stored boosts reach the configured stack limit, and
			// otherwise shows the count. For example, 2 stored against a limit of 3 shows "2", and
			// 3 of 3 shows "MAX". When a stat is not boosted, or has no entry in Boosts, its text
			// is left as it was.
			if( isBulletBoosted && _bulletStackCountText != null 
			   && SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey( dropType ) )
			{
				if(	SA_Singleton<PlayerData>.Instance.Boosts[dropType].Count
				   ==
				   SA_Singleton<PlayerData>.Instance.BoostsStacksCount[dropType] )
				{
					_bulletStackCountText.text = "MAX";
				}
				else
				{
					_bulletStackCountText.text = SA_Singleton<PlayerData>.Instance.Boosts[dropType].Count.ToString();
				}
			}				

			if( isMoveSpeedBoosted && _moveSpeedStackCountText != null 
			   && SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey( DropType.MoveSpeedP ) )
			{
				if(	SA_Singleton<PlayerData>.Instance.Boosts[DropType.MoveSpeedP].Count
				   ==
				   SA_Singleton<PlayerData>.Instance.BoostsStacksCount[DropType.MoveSpeedP] )
				{
					_moveSpeedStackCountText.text = "MAX";
				}
				else
				{
					_moveSpeedStackCountText.text = SA_Singleton<PlayerData>.Instance.Boosts[DropType.MoveSpeedP].Count.ToString();
				}
			}
			
			if( isFirerateBoosted && _firerateStackCountText != null 
			   && SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey( DropType.FireRateP ) )
			{
				if(	SA_Singleton<PlayerData>.Instance.Boosts[DropType.FireRateP].Count
				   ==
				   SA_Singleton<PlayerData>.Instance.BoostsStacksCount[DropType.FireRateP] )
				{
					_firerateStackCountText.text = "MAX";
				}
				else
				{
					_firerateStackCountText.text = SA_Singleton<PlayerData>.Instance.Boosts[DropType.FireRateP].Count.ToString();
				}
			}

			if( isDamageBoosted && _damageStackCountText != null 
			   && SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey( DropType.DamagePerHitP ) )
			{
				if(	SA_Singleton<PlayerData>.Instance.Boosts[DropType.DamagePerHitP].Count
				   ==
				   SA_Singleton<PlayerData>.Instance.BoostsStacksCount[DropType.DamagePerHitP] )
				{
					_damageStackCountText.text = "MAX";
				}
				else
				{
					_damageStackCountText.text = SA_Singleton<PlayerData>.Instance.Boosts[DropType.DamagePerHitP].Count.ToString();
				}
			}

			// The multiplier icon reads its stacks from the FireBoltsCount drop type.
			if( isMultiplierBoosted && _multiplierStackCountText != null 
			   && SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey( DropType.FireBoltsCount ) )
			{
				if(	SA_Singleton<PlayerData>.Instance.Boosts[DropType.FireBoltsCount].Count
				   ==
				   SA_Singleton<PlayerData>.Instance.BoostsStacksCount[DropType.FireBoltsCount] )
				{
					_multiplierStackCountText.text = "MAX";
				}
				else
				{
					_multiplierStackCountText.text = SA_Singleton<PlayerData>.Instance.Boosts[DropType.FireBoltsCount].Count.ToString();
				}
			}

			// The health icon reads its stacks from the HealthRegain drop type.
			if( isHealthBoosted && _healthStackCountText != null 
			   && SA_Singleton<PlayerData>.Instance.Boosts.ContainsKey( DropType.HealthRegain ) )
			{
				if(	SA_Singleton<PlayerData>.Instance.Boosts[DropType.HealthRegain].Count
				   ==
				   SA_Singleton<PlayerData>.Instance.BoostsStacksCount[DropType.HealthRegain] )
				{
					_healthStackCountText.text = "MAX";
				}
				else
				{
					_healthStackCountText.text = SA_Singleton<PlayerData>.Instance.Boosts[DropType.HealthRegain].Count.ToString();
				}
			}

			#endregion
		}
	}


	/// <summary>
	/// Runs the first full check once the player is loaded, then unsubscribes itself, so later
	/// loads do not trigger it again unless OnEnable subscribes it anew.
	/// </summary>
	void StartCheckBoosts()
	{
		CheckBoosts();

		BeeController.OnPlayerLoaded -= StartCheckBoosts;
	}
}
