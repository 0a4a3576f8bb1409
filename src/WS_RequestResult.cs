/*
 * Plain holder pairing a sent package with its status and WWW request.
 */
using UnityEngine;


public class WS_RequestResult {
	public WS_BasePackage Package;
	public WS_RequestStatus Status;
	public WWW www;
}
