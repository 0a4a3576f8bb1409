/// <summary>
/// Six boost kinds, from bullet type to health; values count from zero.
/// </summary>
public enum BoostCompareType
{
    Bullet,
    MoveSpeed,
    FireRate,
    Damage,
    Multiplier,
    Health
}
