/// <summary>
/// Reward holding only an amount of coins; never flagged as new.
/// </summary>
public class CoinsReward : RewardBase
{
	public CoinsReward(int amount)
	{
		this.amount = amount;
	}	
}
