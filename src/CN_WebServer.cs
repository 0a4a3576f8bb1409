using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// Posts packages to the game server as JSON and hands the replies and failures to the managers.
/// </summary>
public class CN_WebServer : SA_Singleton<CN_WebServer> {

	// The server's address; a host points it at its own server.
	public static string ServerAddress = "http://127.0.0.1:8080/";

	void Awake() {
		DontDestroyOnLoad(gameObject);
	}

	public static int CurrentTimeStamp {
		get {
			return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}

	public void Send(CN_BasePackage package) {
		StartCoroutine(SendRequest((WS_BasePackage)package));
	}

	IEnumerator SendRequest(WS_BasePackage package) {
		Dictionary<string, object> post = new Dictionary<string, object>();
		post.Add("id", package.Id);
		post.Add("time", package.TimeStamp);
		post.Add("data", package.GenerateData());
		if (package.AuthenticationRequired) {
			post.Add("session", SessionManager.SessionId);
		}

		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers.Add("Content-Type", "application/json");
		WWW www = new WWW(ServerAddress, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(post)), headers);

		// The time-out counts real time, so a paused game still gives up on a silent server.
		float deadline = Time.realtimeSinceStartup + package.Timeout;
		while (!www.isDone && Time.realtimeSinceStartup < deadline) {
			yield return null;
		}

		WS_RequestResult result = new WS_RequestResult();
		result.Package = package;
		result.www = www;
		if (!www.isDone) {
			result.Status = WS_RequestStatus.Timeout;
		} else if (!string.IsNullOrEmpty(www.error)) {
			result.Status = WS_RequestStatus.Failed;
		} else {
			result.Status = WS_RequestStatus.Success;
		}

		if (result.Status == WS_RequestStatus.Success) {
			CN_BaseServerPackage pack = new CN_BaseServerPackage(www.text);
			CN_WebServerManager.HandleResponce(pack);
			NonMonoSingleton<ST_WebServerManager>.Instance.HandleResponce(pack);
		} else {
			CN_WebServerManager.HandlePackageError(result);
			NonMonoSingleton<ST_WebServerManager>.Instance.HandlePackageError(result);
		}
	}
}
