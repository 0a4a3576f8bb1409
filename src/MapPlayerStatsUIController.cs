/*
 * Fills the bee, level and points labels from player data the first time player stats are reported
 * saved. The handler removes itself after one update, so later saves do not refresh the labels.
 * The saved result flag is ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapPlayerStatsUIController : MonoBehaviour
{
    public Text BeesText;
    public Text LevelText;
    public Text PointsText;

    private void Awake() {
        ST_WebServerManager.OnPlayerStatsSaved += HandleOnPlayerStatsSaved;
    }

    void OnDisable() {
        ST_WebServerManager.OnPlayerStatsSaved -= HandleOnPlayerStatsSaved;
    }

    private void HandleOnPlayerStatsSaved(bool res) {
        UpdatePlayerStatsUI();
    }

    private void UpdatePlayerStatsUI() {
        // Unsubscribes on first call, so the labels show the values as of that save.
        ST_WebServerManager.OnPlayerStatsSaved -= HandleOnPlayerStatsSaved;

        BeesText.text = SA_Singleton<PlayerData>.Instance.Player.Bees.ToString();
        LevelText.text = SA_Singleton<PlayerData>.Instance.Player.Level.ToString();
        PointsText.text = SA_Singleton<PlayerData>.Instance.Player.Points.ToString();
    }
}
