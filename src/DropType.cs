/// <summary>
/// Eight drop kinds with values 0 to 7, which the start program's count of drop settings loops
/// over.
/// </summary>
public enum DropType
{
    HealthRegain,
    MoveSpeedP,
    DamagePerHitP,
    FireRateP,
    BulletIceDrop,
    BulletFireDrop,
    BulletCureDrop,
    FireBoltsCount
}
