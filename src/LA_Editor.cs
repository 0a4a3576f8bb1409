/*
 * No-op implementation of iLocalyticsUnity that LocalyticsUnity selects on platforms other than
 * Android and iOS, such as the editor, so its calls succeed without sending anything.
 */
using UnityEngine;
using System.Collections.Generic;


public class LA_Editor : iLocalyticsUnity {


	#region iLocalyticsUnity

	public void Init() {
	}

	public void AppResume() {
	}
	
	public void AppPause() {
	}

	public void SetCustomDimension(int dimension, string value) {
	}

	public void SetIdentifier(string identifier, string value) { 
	}

	public void SetCustomerId(string id) {
	}

	public void SetCustomerFirstName(string value) {
	}

	public void SetCustomerLastName(string value) {
	}

	public void SetCustomerFullName(string value) {
	}

	public void SetCustomerEmail(string value) {
	}

	public void TagScreen(string value) {
	}



	/// <summary>
	/// Attributes are ignored, null included.
	/// </summary>
	public void TagEvent(string eventName, Dictionary<string, string> attributes = null) {
	}

	#endregion




}
