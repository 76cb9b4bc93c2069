namespace Zenmetor.ContractKiller3.Base
{
	/// <summary>
	/// Shared dialog colours; the dialogs only name it through a using alias so far.
	/// </summary>
	public static class Colors
	{
	}
}
