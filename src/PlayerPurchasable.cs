/// <summary>
/// Data holder for one purchasable player card: its id, price and card type, a maximum card count
/// with its own price, and a blocked flag, all set once by the constructor.
/// </summary>
public class PlayerPurchasable
{
	public int id;
	public int price;
	public CardType type;
	public int max_cards;
	public int max_cards_price;
	public bool blocked;

	public PlayerPurchasable(int id, int price, CardType type, int max_cards, int max_cards_price, bool blocked)
	{
		this.id = id;
		this.price = price;
		this.type = type;
		this.max_cards = max_cards;
		this.max_cards_price = max_cards_price;
		this.blocked = blocked;
	}
}
