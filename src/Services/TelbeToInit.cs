namespace Services
{
	/// <summary>
	/// First operation of the update flow: initialises the back-end session and starts connecting.
	/// Requests that need the connection wait for it themselves, so this succeeds at once.
	/// </summary>
	public class TelbeToInit : NetworkOperation
	{
		protected override void Execute()
		{
			Env.telbeto.Initialize(Env.ids.cgsCode, Env.ids.gameCode);
			Env.telbeto.Connect();
			Succeed();
		}
	}
}
