/// <summary>
/// Reward holding CardData, whose rarity and isNew flag BoxOpenAnimation reads.
/// </summary>
public class CardReward : RewardBase 
{

	public CardData cd;

	public CardReward(CardData cd, int amount)
	{
		this.cd = cd;
		this.amount = amount;
	}
}
