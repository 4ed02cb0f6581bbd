/// <summary>
/// Rarity of a card. The numbers are 1-based, as the server sends them and the sprites are named.
/// </summary>
public enum CardRarity
{
    Common = 1,
    Rare = 2,
    Epic = 3,
    Legendary = 4
}
