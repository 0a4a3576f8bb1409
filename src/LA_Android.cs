/*
 * Android implementation of iLocalyticsUnity: every method is forwarded through LA_ProxyPool as a
 * static call on one fixed Java class, under the operation's name, with the caller's arguments
 * passed unchanged. The exception is TagEvent, which flattens its attribute dictionary into two
 * delimited strings first.
 */
using UnityEngine;
using System.Collections.Generic;




public class LA_Android : iLocalyticsUnity {


	private const string CLASS_NAME = "com.alvitro.la.core.LA_Proxy";


	public void Init() {
		CallActivityFunction("init");
	}

	public void AppResume() {
		CallActivityFunction("appResume");
	}
	
	public void AppPause() {
		CallActivityFunction("appPause"); 
	}

	public void SetCustomDimension(int dimension, string value) {
		CallActivityFunction("setCustomDimension", dimension, value);
	}

	public void SetIdentifier(string identifier, string value) {
		CallActivityFunction("setIdentifier", identifier, value);
	}

	public void SetCustomerId(string id) {
		CallActivityFunction("setCustomerId", id);
	}

	public void SetCustomerFirstName(string value) {
		CallActivityFunction("setCustomerFirstName", value);
	}

	public void SetCustomerLastName(string value) {
		CallActivityFunction("setCustomerLastName", value);
	}

	public void SetCustomerFullName(string value) {
		CallActivityFunction("setCustomerFullName", value);
	}

	public void SetCustomerEmail(string value) {
		CallActivityFunction("setCustomerEmail", value);
	}

	public void TagScreen(string value) {
		CallActivityFunction("tagScreen", value);
	}



	public void TagEvent(string eventName, Dictionary<string, string> attributes = null) {
		if(attributes == null) {
			// Without attributes, empty strings are sent for the keys and values, so the call
			// keeps the same three-argument shape as the attributed case.
			CallActivityFunction("tagEvent", eventName, string.Empty, string.Empty);
		} else {
			
			
			// Keys and values are filled in one pass, so index i of each list belongs to the same
			// pair; for example, {age:16, sex:male} gives keys [age, sex] and values [16, male].
			List<string> keys   = new List<string>();
			List<string> values = new List<string>();
			
			foreach(KeyValuePair<string, string> pair in attributes) {
				keys.Add(pair.Key);
				values.Add(pair.Value);
			}
			
			string serializedKeys   = SA_DataConverter.SerializeArray(keys.ToArray(), "%%%");
			string serializedValues = SA_DataConverter.SerializeArray(values.ToArray(), "%%%");
			
			
			
			CallActivityFunction("tagEvent", eventName, serializedKeys, serializedValues);
		}
	}






	private static void CallActivityFunction(string methodName, params object[] args) {

		LA_ProxyPool.CallStatic(CLASS_NAME, methodName, args);

	}



}
