/// <summary>
/// State of the club box, as the server sends it.
/// </summary>
public enum ClanBoxStatus
{
    Waiting = 0,
    InProgress = 1,
    CanOpen = 2
}
