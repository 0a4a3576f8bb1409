/*
 * Keeps player data in ObscuredPrefs, passing ints, floats and strings straight through and
 * building int arrays and key-prefixed Base64 strings on top of the string calls; each of those
 * two formats has a reader that undoes its writer.
 */
using System;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class AntiCheatToolkitPrefs: IPlayerDataLoader {

	public int GetInt(string key) {
		return ObscuredPrefs.GetInt(key);
	}
	public void SetInt(string key, int value) {
		ObscuredPrefs.SetInt(key, value);
	}
	public string GetString(string key) {
		return ObscuredPrefs.GetString(key);
	}
	public void SetString(string key, string value) {
		ObscuredPrefs.SetString(key, value);
	}
	public float GetFloat(string key) {
		return ObscuredPrefs.GetFloat(key);
	}
	public void SetFloat(string key, float value) {
		ObscuredPrefs.SetFloat(key, value);
	}
	public bool HasKey(string key) {
		return ObscuredPrefs.HasKey(key);
	}
	public int[] GetIntArray(string key) {
		
		// A missing key or an empty stored string gives an empty array.
		if(HasKey(key) && GetString(key) != string.Empty) {

			// Splits on the '|' char: "3|7|12" parses to {3, 7, 12}, and a non-numeric piece makes
			// Convert.ToInt32 throw.
			string[] values = GetString(key).Split("|"[0]);

			int[] ArrayData =  new int[values.Length];

			for(int i = 0; i < values.Length; i++) {
				ArrayData[i] = Convert.ToInt32(values[i]);
			}

			return ArrayData;

		} else {
			return new int[0];
		}
		
	}


	public void SetIntArray(string key, int[] data) {

		// An empty array writes an empty string, which GetIntArray reads as an empty array.
		if (data.Length == 0) {
			SetString(key, string.Empty);
			return;
		}

		StringBuilder dataBuilder  = new StringBuilder();

		// All but the last element get a trailing '|', so no separator ends the string.
		for (int i = 0; i < data.Length - 1; i++) {
			dataBuilder.Append(data[i]).Append("|");
		}
		dataBuilder.Append(data[data.Length - 1]);
	
		try {              
			SetString(key, dataBuilder.ToString());
		} catch(Exception e) {
			Debug.Log(e.Message);
		}
		
	}

	private void SavePrefString(string key, string value) {
		// Key "lvl" with value "5" stores the Base64 of "lvl5".
		string coded    = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(key + value));
		SetString(key, coded);
	}
	
	public string GetPrefString(string key) {
		
		if(HasKey(key)) {
			string value = GetString(key);
			if (value == string.Empty || value == String.Empty) {
				return string.Empty;
			}
			
			byte[] toDecodeByte = Convert.FromBase64String(value);
			string result = System.Text.Encoding.UTF8.GetString(toDecodeByte);
			// Strips the key prefix: "lvl5" minus the three chars of "lvl" leaves "5".
			result = result.Substring(key.Length, result.Length - key.Length);
			return result;
		} else {
			return string.Empty;
		}
		
	}

}
