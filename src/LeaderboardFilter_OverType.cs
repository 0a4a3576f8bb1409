/// <summary>
/// Leaderboard filter by the measured value: score, bees, kills or time.
/// </summary>
public enum LeaderboardFilter_OverType
{
    Score,
    Bees,
    Kills,
    Time
}
