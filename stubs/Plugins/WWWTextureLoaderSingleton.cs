// Stands in for the plug-in's texture loader (WWWTextureLoaderSingleton): loads a texture from a
// URL through WWW and raises OnLoad with it, or with null on error. It lives through scene loads.
using System;
using System.Collections;
using UnityEngine;

public class WWWTextureLoaderSingleton : MonoBehaviour {

	public event Action<Texture2D> OnLoad = delegate {};

	public static WWWTextureLoaderSingleton Create() {
		return new GameObject("WWWTextureLoader").AddComponent<WWWTextureLoaderSingleton>();
	}

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public void LoadTexture(string url) {
		StartCoroutine(LoadCoroutine(url));
	}

	private IEnumerator LoadCoroutine(string url) {
		WWW www = new WWW(url);
		yield return www;
		OnLoad(string.IsNullOrEmpty(www.error) ? www.texture : null);
	}
}
