namespace AssemblyCSharp
{
    /// <summary>
    /// How good a magic's effect on a target is for the bot: a score, higher is better.
    /// Effects also build it from numbers, e.g. (AIMagicOutcome)(5 + attack).
    /// </summary>
    public enum AIMagicOutcome
    {
        NoEffect = 0,
        Heal = 1,
        DamageTarget = 2,
        Kill = 5,
        MultiKill = 8
    }
}
