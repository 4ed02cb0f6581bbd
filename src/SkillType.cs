/// <summary>
/// Skill constants. Passive effects carry no amount of their own.
/// </summary>
public static class SkillType
{
    public const int Passive = 0;
}
