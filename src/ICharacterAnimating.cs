/// <summary>
/// Animation hooks for movement speed, attacks and taking damage.
/// </summary>
public interface ICharacterAnimating
{
    void MoveAnimation(float velocity);
    void AttackAnimation();
    void ReceiveDamageAnimation();
}
