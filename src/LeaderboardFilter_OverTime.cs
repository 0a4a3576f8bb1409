/// <summary>
/// Leaderboard filter by period: daily or all time.
/// </summary>
public enum LeaderboardFilter_OverTime
{
    Daily,
    AllTime
}
