/// <summary>
/// Turn constants.
/// </summary>
public class TurnData
{
    public static class TurnOwner
    {
        public const int HOST = 0;
    }
}
