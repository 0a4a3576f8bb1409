/// <summary>
/// Store product ids are the member names; characters are sold as Character<N>.
/// </summary>
public enum InAppPurchaseType
{
    FireBundle,
    IceBundle,
    CureBundle,
    NoAds,
    Character
}
