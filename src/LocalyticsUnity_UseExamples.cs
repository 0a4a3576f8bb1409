/*
 * Demo script that initializes Localytics on start, tags a screen, an event without attributes and
 * an event with two attributes. It then offers a button that loads the second demo scene.
 */
using UnityEngine;
using System.Collections.Generic;

public class LocalyticsUnity_UseExamples : MonoBehaviour {

	void Start() {


		LocalyticsUnity.Instance.Init ();


		//simple flow event
		LocalyticsUnity.Instance.TagScreen("MainMenu");
		LocalyticsUnity.Instance.TagEvent("MyEvent");

		//flow event with attributes
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("age", "16");
		attributes.Add("sex", "male");

		LocalyticsUnity.Instance.TagEvent("LoginEvent", attributes);


	}

	void OnGUI() {

		bool click = GUI.Button(new Rect(100, 100, 200, 50), "Open Scene2");
		if(click) {
			Application.LoadLevel("LA_UseExamples2");
		}
	}
}
