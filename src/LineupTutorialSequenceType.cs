/// <summary>
/// The steps of the lineup tutorial.
/// </summary>
public enum LineupTutorialSequenceType
{
    SelectCard,
    SelectUseButton,
    SelectLinedUpCard
}
