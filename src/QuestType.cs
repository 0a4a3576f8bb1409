/// <summary>
/// Quest goals: reach a point, kill ZomBees or gather drops.
/// </summary>
public enum QuestType
{
    ReachPoint,
    KillZomBees,
    GatherDrops
}
