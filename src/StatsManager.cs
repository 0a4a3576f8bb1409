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
	private StreamWriter srF;
	private StreamWriter srP;
	[SerializeField]
	private bool writeStats = false;

	private float accum = 0.0f;
	private int frames = 0;
	private float timeleft;

	void Start()
	{
		if(writeStats)
		{
			srF = new StreamWriter(Path.Combine(Application.persistentDataPath, FPSname));
			srP = new StreamWriter(Path.Combine(Application.persistentDataPath, POOLname));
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
		accum += 1f / Time.unscaledDeltaTime;
		++frames;
		
		if(writeStats)
		{
			srF.WriteLine(((int)(accum / frames)).ToString() + " ");
			srP.WriteLine(summaryEnemiesOnLevel.ToString() + " ");
		}

	}

	void OnDestroy()
	{
		if(writeStats)
		{
			srF.Close();
			srP.Close();
		}
	}

}
