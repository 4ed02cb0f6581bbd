/// <summary>
/// Result of a match for the user, sent to and read from the server as int.
/// </summary>
public enum GameResult
{
    Lose = 0,
    Win = 1,
    Draw = 2
}
