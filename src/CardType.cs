/// <summary>
/// Player card or magic card, as the server sends it.
/// </summary>
public enum CardType
{
    Player = 1,
    Magic = 2
}
