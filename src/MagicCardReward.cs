/// <summary>
/// Card-data reward like CardReward, but shown by the magic card animation.
/// </summary>
public class MagicCardReward : RewardBase 
{
	public CardData cd;

	public MagicCardReward(CardData cd, int amount)
	{
		this.cd = cd;
		this.amount = amount;
	}
}
