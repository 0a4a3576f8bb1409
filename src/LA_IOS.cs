/*
 * Implements the iLocalyticsUnity calls and adds SerializeArray, which joins a string array into
 * one string with DATA_SPLITTER between the elements.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class LA_IOS : iLocalyticsUnity
{
	/// <summary>
	/// Goes only between elements, never after the last one.
	/// </summary>
	public const char DATA_SPLITTER = '|';
	
	#region implemented abstract members of iLocalyticsUnity
	public void Init ()
	{
	}

	public void AppResume ()
	{
	}

	public void AppPause ()
	{	
	}

	public void SetCustomDimension (int dimension, string value)
	{
	}


	public void SetIdentifier (string identifier, string value)
	{
	}


	public void SetCustomerId (string id)
	{	
	}

	public void SetCustomerFirstName (string value)
	{	
	}

	public void SetCustomerLastName (string value)
	{	
	}

	public void SetCustomerFullName (string value)
	{	
	}

	public void SetCustomerEmail (string value)
	{

	}

	public void TagScreen (string value)
	{	
	}
		

	public void TagEvent (string eventName, Dictionary<string,string> attributes = null)
	{	
		// A null attributes dictionary returns before any lists are built.
		if (attributes == null)
			return;

		// Both lists are filled in the same enumeration pass, so index i in keys and in values
		// always comes from the same attribute pair.
		List<string> keys = new List<string> ();
		List<string> values = new List<string> ();

		foreach (var item in attributes)
		{
			keys.Add (item.Key);
			values.Add (item.Value);
		}
		
	}

	#endregion



	/// <summary>
	/// Joins {"a","b","c"} into "a|b|c"; null and empty arrays both give an empty string, and a
	/// null element adds nothing.
	/// </summary>
	public static string SerializeArray(string[] array)
	{
		if (array == null)
			return string.Empty;
		if (array.Length == 0)
			return string.Empty;
		
		string result = string.Empty;

		for (int i = 0; i < array.Length; i++) 
		{ 
			// Adding the splitter before each element except the first keeps it off both ends.
			if(i!=0) 
				result+=DATA_SPLITTER;
			result += array[i];
		}

		return result;
	}
}
