/// <summary>
/// The steps of the guided tutorial match.
/// </summary>
public enum TutorialSequenceType
{
    Welcome,
    PlayCard,
    CardInfo,
    AttackPlayer,
    AttackKeeper,
    PlayMagic,
    EndTurn,
    WaitForTurnStart,
    CombatExplanation,
    PlayerFree,
    SecondHalf
}
