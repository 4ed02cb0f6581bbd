/// <summary>
/// State of a box slot, as the server sends it. Idle, WaitingTimeout and ReadyToOpen index the 1-based box backgrounds.
/// </summary>
public enum BoxStatus
{
    Empty = 0,
    Idle = 1,
    WaitingTimeout = 2,
    ReadyToOpen = 3
}
