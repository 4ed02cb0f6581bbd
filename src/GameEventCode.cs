/// <summary>
/// Codes of the match events, the same as NetworkManager's Ev* codes. GameRecorder writes them as numbers into the replay log.
/// </summary>
public static class GameEventCode
{
    public const byte CARDPLAYED = 1;
    public const byte FLIPCOIN = 2;
    public const byte ATTACK = 5;
    public const byte ENDTURN = 6;
    public const byte ATTACKKEEPER = 7;
    public const byte MAGICCARDPLAYED = 8;
    public const byte SKILLPLAYED = 9;
    public const byte DRAWCARD = 10;
    public const byte DESTROYCARD = 11;
    public const byte CHATMESSAGESEND = 100;
    public const byte SURRENDER_RECEIVED = 101;
    public const byte STALLING = 102;
    public const byte MULLIGAN_END = 103;
}
