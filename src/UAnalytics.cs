using UnityEngine;

/// <summary>
/// Starts the game's analytics.
/// </summary>
public class UAnalytics : SA_Singleton<UAnalytics>
{
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Init()
    {
        LocalyticsUnity.Instance.Init();
    }
}
