/*
 * Pauses and resumes the game by setting Time.timeScale to 0 or 1 and raises OnTimeScaleChanged
 * with each new scale; the object survives scene loads and stores itself in Instance.
 */
using System;
using UnityEngine;

public class TimeManager : SA_Singleton<TimeManager>
{
    public static TimeManager Instance;
    public static event Action<float> OnTimeScaleChanged = delegate { };
    private float _initialScale = 1f;


    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        Instance = this;
    }

    public void StopTime()
    {
        SetTimeScale(0);   
    }

    public void RestoreTime()
    {
        SetTimeScale(1);
    }



    private void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
        if (OnTimeScaleChanged != null)
            OnTimeScaleChanged(scale);
    }
}
