/// <summary>
/// How an offer is paid, as the server sends it. real is a store (real money) purchase.
/// </summary>
public enum PaymentResourceType
{
    coins = 1,
    cash = 2,
    real = 3
}
