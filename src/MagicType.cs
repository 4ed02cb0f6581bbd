/// <summary>
/// Kind of magic card.
/// </summary>
public enum MagicType
{
    MagicBoost = 1,
    ShockMagic = 2,
    AreaShockMagic = 3,
    HealMagic = 4,
    AreaHealMagic = 5,
    BoostKeeperMagic = 6,
    KeeperShockMagic = 7,
    KeeperHealMagic = 8,
    DefenseBoostMagic = 9,
    AttackBoostMagic = 10
}
