/*
 * Optional debug logger. When writeStats is set in the inspector, Start opens FPS.txt and POOL.txt
 * under the persistent data path. Update then appends one line to each file every frame, and
 * OnDestroy closes both. Start also sums the pool sizes of Enemy0 to Enemy7.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using EZObjectPools;

public class StatsManager : MonoBehaviour
{
	private int summaryEnemiesOnLevel = 0;
	private int summaryEnemiesOnPool = 0;
	private float updateInterval = .5F;
	private string FPSname = "FPS.txt";
	private string POOLname = "POOL.txt";
	private StreamWriter fpsWriter;
	private StreamWriter poolWriter;
	[SerializeField]
	private bool writeStats = false;

	private float accum = 0.0f;
	private int frames = 0;
	private float timeleft;

	void Start()
	{
		if(writeStats)
		{
			fpsWriter = new StreamWriter(Path.Combine(Application.persistentDataPath, FPSname));
			poolWriter = new StreamWriter(Path.Combine(Application.persistentDataPath, POOLname));
		}
		timeleft = updateInterval;
		for(int i = 0; i < 8; i++)
		{
			if(EZObjectPool.SharedPools.ContainsKey("Enemy" + i.ToString()))
				summaryEnemiesOnPool += EZObjectPool.SharedPools["Enemy" + i.ToString()].PoolSize;
		}
	}

	void Update()
	{
		timeleft -= Time.deltaTime;
		// Sums the instantaneous frame rates from unscaled delta time, so accum/frames is the mean
		// FPS since Start; for example, frames of 0.02 s and 0.01 s give (50+100)/2 = 75.
		accum += 1f / Time.unscaledDeltaTime;
		++frames;
		
		if(writeStats)
		{
			// Writes every frame, whatever the value of timeleft.
			fpsWriter.WriteLine(((int)(accum / frames)).ToString() + " ");
			poolWriter.WriteLine(summaryEnemiesOnLevel.ToString() + " ");
		}

	}

	void OnDestroy()
	{
		if(writeStats)
		{
			fpsWriter.Close();
			poolWriter.Close();
		}
	}

}
