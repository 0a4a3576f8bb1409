/*
 * Buy subscribes to the billing manager's static purchase event and then starts the purchase. The
 * handler unsubscribes itself on the first answer it gets. Init can replace the type and parameter
 * set in the inspector, and the product id is built from them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Buys one product through billing. A paid purchase unlocks it and raises OnPurchaseFlowFinished.
/// Product ids are the InAppPurchaseType names; characters are Character[N].
/// </summary>
public class ShopButtonController : MonoBehaviour
{
    public static event Action<InAppPurchaseType, int> OnPurchaseFlowFinished = delegate { };

    [SerializeField]
    private InAppPurchaseType _type;
    [SerializeField]
    private int _parameter;

    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            // Without a Button component, Buy must be called from elsewhere.
            button.onClick.AddListener(Buy);
        }
    }

    public void Init(InAppPurchaseType type, int parameter)
    {
        _type = type;
        _parameter = parameter;
    }

    public void Buy()
    {
        // The handler is subscribed before Purchase, so an answer raised during the call is still
        // caught.
        UM_InAppPurchaseManager.OnPurchaseFlowFinished += OnPurchaseFlowFinishedHandler;
        SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(ProductId);
    }

    private string ProductId
    {
        // For example, Character with parameter 2 gives Character2; every other type uses its own
        // name, such as NoAds.
        get { return _type == InAppPurchaseType.Character ? "Character" + _parameter : _type.ToString(); }
    }

    private void OnPurchaseFlowFinishedHandler(UM_PurchaseResult result)
    {
        // Unsubscribing first keeps later purchase flows from reaching this button.
        UM_InAppPurchaseManager.OnPurchaseFlowFinished -= OnPurchaseFlowFinishedHandler;
        if (result.isSuccess)
        {
            MainMenuController.UnlockProducts(result.product.id);
            // The event carries this button's type and parameter, not values parsed from the
            // product id.
            OnPurchaseFlowFinished(_type, _parameter);
        }
        else
        {
            Debug.Log("Purchase of " + result.product.id + " is not paid");
        }
    }
}
