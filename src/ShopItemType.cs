/// <summary>
/// Kind of shop item.
/// </summary>
public enum ShopItemType
{
    Card = 1,
    Box = 2,
    Cash = 3,
    Coins = 4
}
