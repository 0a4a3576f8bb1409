/*
 * Tracks one quest configured in the inspector: reaching a trigger with a given tag, killing
 * enough enemies, or picking up enough drops. On completion it raises the static OnQuestComplete
 * with questID and deactivates its own object, and OnDisable then removes its event subscriptions.
 * Which events it listens to is decided by type at enable time.
 */
using UnityEngine;

public class QuestController : MonoBehaviour {

	[SerializeField]
	private int questID;

	[SerializeField]
	private QuestType type;

	[SerializeField]
	private int itemCount;

	[SerializeField]
	private int itemCountDestination;

	[SerializeField]
	private string targetTag;

	/// <summary>
	/// An empty delegate is added at creation, so raising the event without subscribers does not
	/// hit null.
	/// </summary>
	public static event System.Action<int> OnQuestComplete = delegate(int a) {};

	private void OnEnable()
	{
		if (type == QuestType.KillZomBees)
		{
			EnemyController.OnEnemyDied += OnEnemyDiedHandler;
		}
		if (type == QuestType.GatherDrops)
		{
			Drop.OnDropPickedUp += OnDropPickedUpHandler;
		}
	}
	
	private void OnDisable()
	{
		if (type == QuestType.KillZomBees)
		{
			EnemyController.OnEnemyDied -= OnEnemyDiedHandler;
		}
		if (type == QuestType.GatherDrops)
		{
			Drop.OnDropPickedUp -= OnDropPickedUpHandler;
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if (type == QuestType.ReachPoint)
		{
			// Only colliders whose tag equals targetTag count. Other colliders are ignored.
			if (other.tag == targetTag)
			{
				if (OnQuestComplete != null)
				{
					Debug.Log("Player arrived to point "+questID);
					OnQuestComplete(questID);
					gameObject.SetActive(false);
				}
			}
		}
	}

	private void OnEnemyDiedHandler(EnemyTemplate template)
	{
		// Every death counts regardless of enemy kind. With itemCount 0 and a destination of 5,
		// the fifth kill completes the quest.
		itemCount++;
		if (itemCount >= itemCountDestination)
		{
			Debug.Log("Player got all items on quest "+questID);
			OnQuestComplete(questID);
			gameObject.SetActive(false);
		}
	}

	private void OnDropPickedUpHandler()
	{
		itemCount++;
		if (itemCount >= itemCountDestination)
		{
			Debug.Log("Player got all items on quest "+questID);
			OnQuestComplete(questID);
			gameObject.SetActive(false);
		}
	}
}
