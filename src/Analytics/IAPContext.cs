using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	/// <summary>
	/// What the analytics events of one in-app purchase report: the product, where it was bought
	/// and, on failure, the store's error code.
	/// </summary>
	public class IAPContext
	{
		public enum Origin
		{
			STORE
		}

		public IAPRef iap;
		public Origin origin;
		public int failCode;
	}

	/// <summary>
	/// An item granted outside the store (e.g. an event reward), for the item-source event.
	/// </summary>
	public class EconomyContext
	{
		public string itemId;
		public string itemCategoryId;
		public int itemAmount;
	}
}
