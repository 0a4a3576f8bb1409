using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Stores player data in PlayerPrefs under the same keys, each value key-prefixed and Base64
/// encoded; int arrays are saved as '|'-joined strings.
/// </summary>
public class ObfuscatedPrefs : IPlayerDataLoader
{
    public int GetInt(string key)
    {
        int value;
        return int.TryParse(GetString(key), out value) ? value : 0;
    }

    public void SetInt(string key, int value)
    {
        SetString(key, value.ToString());
    }

    public string GetString(string key)
    {
        if (!HasKey(key))
        {
            return string.Empty;
        }
        string result = Encoding.UTF8.GetString(Convert.FromBase64String(PlayerPrefs.GetString(key)));
        // Drops the key prefix added by SetString.
        return result.Substring(key.Length);
    }

    public void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, Convert.ToBase64String(Encoding.UTF8.GetBytes(key + value)));
    }

    public bool HasKey(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    public int[] GetIntArray(string key)
    {
        return HasKey(key) && GetString(key) != string.Empty ? Array.ConvertAll(GetString(key).Split('|'), int.Parse) : new int[0];
    }

    public void SetIntArray(string key, int[] data)
    {
        // An empty array writes an empty string, which GetIntArray reads as an empty array.
        SetString(key, string.Join("|", data));
    }
}
