/// <summary>
/// Bullet effects: Hit poisons on Fire, slows on Ice and adds nothing for the others.
/// </summary>
public enum BulletType
{
    Normal,
    Fire,
    Ice,
    Cure
}
