/// <summary>
/// Popups the game can show: rate us, share and invite friends.
/// </summary>
public enum PopUpType
{
    RateUs,
    Share,
    InviteFriends
}
