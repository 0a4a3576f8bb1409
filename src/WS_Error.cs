/*
 * Wraps a read-only text description of a web service error.
 */
using UnityEngine;

public class WS_Error {

	private string _Describtion;

	public WS_Error(string describtion) {
		_Describtion = describtion;
	}


	public string Describtion {
		get {
			return _Describtion;
		}
	}
}
