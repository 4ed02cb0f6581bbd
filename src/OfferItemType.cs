/// <summary>
/// What an offer item gives, as the server sends it.
/// </summary>
public enum OfferItemType
{
    coins = 1,
    cash = 2,
    box = 3
}
