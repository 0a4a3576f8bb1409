/// <summary>
/// Character controls: move on two axes, turn, attack and be killed.
/// </summary>
public interface ICharacter
{
    void Move(float h, float v);
    void Turning(float x, float y);
    void Attack();
    void Kill();
}
