/// <summary>
/// Languages the game knows: English and Russian.
/// </summary>
public enum LanguageCode
{
    EN,
    RU
}
