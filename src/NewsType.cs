/// <summary>
/// Kind of news item, as the server sends it (from 1).
/// </summary>
public enum NewsType
{
}
