/// <summary>
/// What a skill targets, as the skill's server data sends it. A missing value is NoTarget.
/// </summary>
public enum TargetType
{
    NoTarget = 0,
    Self = 1,
    Own = 2,
    Friendly = 3,
    Enemy = 4,
    AllFriendly = 5,
    AllEnemy = 6,
    FriendlyKeeper = 7,
    EnemyKeeper = 8,
    OnPlay = 9
}
