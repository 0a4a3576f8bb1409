/*
 * Turns on Unity's profiler at Start, writing a binary log to a file under the persistent data
 * path.
 */
using UnityEngine;

public class ProfilerManager : MonoBehaviour {

	// Use this for initialization
	void Start () {
		this.StartRecord();
	}

    private void StartRecord()
    {
		Profiler.logFile = Application.persistentDataPath + "/profilerLogInstantiate.txt";
		Profiler.enableBinaryLog = true;
		Profiler.enabled = true;
	}
}
