namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A store item was bought from a store plate or panel, paid in the given currency.
	/// </summary>
	public class MessageItemBought : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemBought(string storeItemId, string currencyId);
		}

		public void Send(string storeItemId, string currencyId)
		{
			SendAll(s => (s as ISubscriber).OnItemBought(storeItemId, currencyId));
		}
	}
}
