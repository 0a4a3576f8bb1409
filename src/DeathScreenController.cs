/*
 * Holds the death screen's animator; Update tests for a zero time scale without acting on it.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeathScreenController : MonoBehaviour 
{

	[SerializeField]
	private Animator deathScreeAnimator;

	void Start () 
	{
	
	}

	void Update ()
	{
		if(Time.timeScale == 0) {

		}
	}

}
