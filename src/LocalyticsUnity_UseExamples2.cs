/*
 * Second demo scene. It calls Init again, which does nothing after the first call, then tags its
 * own screen and events, and offers a button that loads the first demo scene.
 */
using UnityEngine;
using System.Collections.Generic;


public class LocalyticsUnity_UseExamples2 : MonoBehaviour {

	void Start() {
		

		LocalyticsUnity.Instance.Init ();



		//simple flow event
		LocalyticsUnity.Instance.TagScreen("GamePlay");
		LocalyticsUnity.Instance.TagEvent("Scene2Opended");


		//flow event with attributes
		Dictionary<string, string> attributes = new Dictionary<string, string>();
		attributes.Add("age", "16");
		attributes.Add("sex", "male");

		LocalyticsUnity.Instance.TagEvent("Scene2OpendedWithAttributes", attributes);


	}

	void OnGUI() {

		bool click = GUI.Button(new Rect(100, 100, 200, 50), "Go Back");
		if(click) {
			Application.LoadLevel("LA_UseExamples");
		}
	}
}
