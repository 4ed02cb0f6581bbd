/// <summary>
/// Kind of club chat message. The names are the strings the server sends and stores.
/// </summary>
public enum ChatMessageType
{
    Text,
    Request,
    JoinRequest,
    JoinMessage,
    LeaveMessage,
    MatchRequest,
    ReplayMessage,
    DeleteMessage
}
