/*
 * Handles the main menu. It drives menu transitions through animator triggers, starts level loads,
 * opens the leaderboard and shop, and submits a test score from the UI fields. Its static handlers
 * turn store transaction results into unlocks. Product names map to bundles, ad removal or a
 * numbered character.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    private Animator animator;
    private bool isLevelLoading;

    [SerializeField]
    private Slider volumeSlider;
    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private Dropdown dropDown;

    public Text BeesText;
    public Text LevelText;
    public Text PointsText;

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        if (SA_Singleton<AudioManager>.Instance != null)
        {
            SA_Singleton<AudioManager>.Instance.SetTheVolumeSlider(volumeSlider);
        }
    }

    void Update()
    {
        
    }

    public void LoadLevel(string level)
    {
        // The guard is never cleared in this class, so only the first load request from this menu
        // goes through.
        if (!isLevelLoading)
        {
            isLevelLoading = true;
            SA_Singleton<LevelLoader>.Instance.StartLoadLevel(level);
        }
    }

    public void ShowMenu(string triggerName)
    {
        animator.SetTrigger(triggerName);
    }

    public void ShowMainMenu()
    {
        animator.SetTrigger("MainMenu");

        // Unsubscribes itself so a later fade-out does not retrigger the main menu. ShowPurchases
        // adds it again each time.
        LeaderboardsController.OnLeaderboardsFadeOut -= ShowMainMenu;
        ShopController.OnShopFadeOut -= ShowMainMenu;
    }

    // Leaderboards
    public void ShowLeaderboards() {
        string leaderboardID = "Daily Challenge Score";
        SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(leaderboardID);
    }

    public void ShowPurchases()
    {
        SA_Singleton<ShopController>.Instance.Show();
        animator.SetTrigger("Leaderboard");
        ShopController.OnShopFadeOut += ShowMainMenu;
    }

    public void ExitApplication()
    {
        Application.Quit();
    }

    public void SubmitScore()
    {
        // The dropdown's visible caption is used directly as the leaderboard id. The score is sent
        // only when the input parses as a long.
        string leaderboardid = dropDown.captionText.text;

        long score;
        if (long.TryParse(inputField.text, out score))
            SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore(leaderboardid, score);
    }

    public void RestorePurchases()
    {
    }

    public void OnStartClick()
    {
        if (CharacterManager.Instance.IsCurrentCharacterAvailable)
        {
            LoadLevel("LevelMap");
        }
    }

    private static void OnRestoreComplete(IOSStoreKitRestoreResult res)
    {
        if (res.IsSucceeded)
        {
            IOSNativePopUpManager.showMessage("Success", "Restore Completed");
        }
    }

    private static void OnTransactionComplete(IOSStoreKitResult result)
    {
        Debug.Log("OnTransactionComplete: " + result.ProductIdentifier);
        Debug.Log("OnTransactionComplete: state: " + result.State);

        switch (result.State)
        {
            // Restored transactions unlock the same way as new purchases.
            case InAppPurchaseState.Purchased:
            case InAppPurchaseState.Restored:

                UnlockProducts(result.ProductIdentifier);

                break;
            case InAppPurchaseState.Deferred:
                break;
            case InAppPurchaseState.Failed:
                Debug.Log("Transaction failed with error, code: " + result.Error.Code);
                Debug.Log("Transaction failed with error, description: " + result.Error.Description);
                break;
        }
    }

    public static void UnlockProducts(string productName)
    {
        Debug.Log("UnlockProducts " + productName);

        InAppPurchaseType type;
        int charId = 1;

        if (productName.Contains("Character"))
        {
            type = InAppPurchaseType.Character;
            // "Character3" splits into "" and "3", giving charId 3. If no token parses, TryParse
            // leaves charId at 0.
            string[] tokens = productName.Split(new[] { "Character" }, System.StringSplitOptions.None);

            foreach (string token in tokens)
            {
                if (System.Int32.TryParse(token, out charId))
                {
                    break;
                }
            }
        } else {
            // Any other name must exactly match an InAppPurchaseType member, or Enum.Parse throws.
            type = (InAppPurchaseType) System.Enum.Parse(typeof(InAppPurchaseType), productName);
        }

        switch (type)
        {
            case InAppPurchaseType.FireBundle:
            case InAppPurchaseType.CureBundle:
            case InAppPurchaseType.IceBundle:
                SA_Singleton<PlayerData>.Instance.AddBundle(type);

                Debug.Log("Bundle " + type.ToString() + " restored!");
                break;
            case InAppPurchaseType.NoAds:
                SA_Singleton<AdsController>.Instance.DisableAds();

                Debug.Log("NoAds restored!");
                break;
            case InAppPurchaseType.Character:
                SA_Singleton<PlayerData>.Instance.Player.UnlockCharacter(charId);

                Debug.Log("Character type " + charId + " has been unlocked!");
                break;
        }
    }
}
