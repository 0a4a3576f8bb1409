/*
 * Fills one leaderboard row: Set writes rank, name, avatar and a formatted score from a UM_Score,
 * and Reset restores placeholder text. Update keeps trying to apply the player's small photo until
 * it is available, showing a default sprite meanwhile. The three-argument Set replaces the rank
 * text with a position supplied by the caller.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerScoreLeaderboardTemplate : MonoBehaviour
{
    [SerializeField]
    private Text _playerRank;
    [SerializeField]
    private Image _playerAvatar;
    [SerializeField]
    private Text _playerName;
    [SerializeField]
    private Text _playerLevel;
    [SerializeField]
    private Text _beeName;
    [SerializeField]
    private Text _playerScore;
   
    private bool _isAvatarSeted = false;
    private UM_Player _player;
    [SerializeField]
    private Sprite _defaultSprite;

    /// <summary>
    /// Polls every frame because the photo may not be loaded yet when the row is set. Once the
    /// photo is applied, the flag stops further work, and until then the default sprite is
    /// reassigned each frame.
    /// </summary>
    void Update()
    {
        if (!_isAvatarSeted && _player != null && _player.SmallPhoto != null)
        {
            _playerAvatar.sprite = Sprite.Create(_player.SmallPhoto, new Rect(0, 0, _player.SmallPhoto.width, _player.SmallPhoto.height), new Vector2(0.5f, 0.5f));
            _isAvatarSeted = true;
        }
        else if (!_isAvatarSeted && _defaultSprite != null)
        {
            _playerAvatar.sprite = _defaultSprite;
        }
    }

    public void Set(UM_Score score, LeaderboardFilter_OverType type)
    {
        _isAvatarSeted = false;
        if (type == LeaderboardFilter_OverType.Time)
        {
            Debug.Log("Set UI for " + (score.Player != null ? score.Player.Name : "null") + " with score " + score.LongScore);
        }
        else
        {
            Debug.Log("Set UI for " + (score.Player != null ? score.Player.Name : "null") + " with score " + score.TimeScore);
        }

        // A score that is invalid, has LongScore of 0 or below, or has a zero TimeScore leaves the
        // row as it was.
        if ((score != null) && (!score.IsValid) || (score.LongScore <= 0) || (score.TimeScore == System.TimeSpan.Zero))
        {
            return;
        }

        if (score.Player != null)
        {
            _player = score.Player;
            _isAvatarSeted = false;
        }
        else
        {
            Debug.Log("Player is null !!!!");
        }

        if(_playerRank != null) _playerRank.text = score.Rank.ToString();
        if (_playerAvatar != null && score.Player.SmallPhoto != null)
        {
            _playerAvatar.sprite = Sprite.Create(score.Player.SmallPhoto, new Rect(0, 0, score.Player.SmallPhoto.width, score.Player.SmallPhoto.height), new Vector2(0.5f, 0.5f));
        }
        if (_playerName != null) _playerName.text = score.Player.Name;
        if (_playerScore != null)
        {
            // Daily time boards show raw whole seconds. All-time time boards go through
            // FormatNumber with one decimal, and other types with two.
            if (type == LeaderboardFilter_OverType.Time)
            {
                if (score.LeaderboardId.Contains("Daily"))
                {
                    _playerScore.text = ((int)score.TimeScore.TotalSeconds).ToString();
                }
                else
                {
                    _playerScore.text = FormatNumber((long)score.TimeScore.TotalSeconds, "0.#");

                }
            }
            else
            {
                _playerScore.text = FormatNumber(score.LongScore, "0.##");
            }


        }
    }

    public void Set(UM_Score score, LeaderboardFilter_OverType type, int index)
    {
        _isAvatarSeted = false;
        Set(score, type);
        // The caller's position overwrites the service rank that Set just wrote.
        _playerRank.text = (index.ToString());
    }

    public void Reset()
    {
        // Placeholder text shows on a row that is reset but whose Set returned early.
        if (_playerRank != null) _playerRank.text = "-1";
        if (_playerName != null) _playerName.text = "PlayerName";
        if (_playerScore != null) _playerScore.text = "-1";
    }

    /// <summary>
    /// Shortens large counts with a suffix. Example: 1,234,000 with 0.# gives 1.2M, 2,500 with 0.##
    /// gives 2.5K, and values under 1000 print as plain integers.
    /// </summary>
    static string FormatNumber(long NumberCount, string accuracy)
    {
        if (NumberCount >= 1000000)
        {
            return (NumberCount / 1000000.0).ToString(accuracy + "M");
        }
        if (NumberCount >= 1000)
        {
            return (NumberCount / 1000.0).ToString(accuracy + "K");
        }
        else
        {
            return NumberCount.ToString();
        }
    }
}
