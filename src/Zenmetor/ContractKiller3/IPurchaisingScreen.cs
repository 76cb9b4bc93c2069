namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks screens where the player buys things.
	/// </summary>
	public interface IPurchaisingScreen
	{
	}
}
