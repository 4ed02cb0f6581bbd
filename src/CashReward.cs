/// <summary>
/// Reward holding only an amount; shown with Common tint, never new.
/// </summary>
public class CashReward : RewardBase 
{
	public CashReward(int amount)
	{
		this.amount = amount;
	}	
}
