/// <summary>
/// Base reward type: stores the amount subclasses set and returns it through GetAmount.
/// </summary>
public class RewardBase 
{
	// PROTECTED
	protected int amount;

	public int GetAmount() 
	{
		return this.amount;
	}
}
