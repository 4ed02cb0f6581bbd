/*
 * Data holder for one cash item, whose id, name, amount and price are set once by the constructor.
 */
using SimpleJSON;

public class CashPurchasable
{
	public int id;
	public string name;
	public int amount;
	public int price;

	public CashPurchasable(int id, string name, int amount, int price)
	{
		this.id = id;
		this.name = name;
		this.amount = amount;
		this.price = price;
	}
}
