/// <summary>
/// Leaderboard filter by whose scores are shown: friends or everyone.
/// </summary>
public enum LeaderboardFilter_OverPeople
{
    Friends,
    All
}
