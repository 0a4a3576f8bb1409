/*
 * The shop prefab is loaded and instantiated only on the first Show; later calls reopen the same
 * screen, which keeps its single OnClose subscription, and the controller lives across scene
 * loads.
 */
using System;
using UnityEngine;

/// <summary>
/// Opens the shop screen (Resources/Shop); OnShopFadeOut is raised when it closes.
/// </summary>
public class ShopController : SA_Singleton<ShopController>
{
    public static event Action OnShopFadeOut = delegate { };

    private ScreenMessage _shopScreen;

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Show()
    {
        if (_shopScreen == null)
        {
            GameObject prefab = Resources.Load("Shop") as GameObject;
            _shopScreen = Instantiate(prefab).GetComponent<ScreenMessage>();
            _shopScreen.OnClose += OnShopScreenClose;
        }
        // The shop opens without pausing the game.
        _shopScreen.Show(false);
    }

    private void OnShopScreenClose()
    {
        OnShopFadeOut();
    }
}
