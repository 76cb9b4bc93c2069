using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public static class InventoryUtils
	{
		/// <summary>
		/// The upgrades among upgradeIds that are of type T and upgrade itemId.
		/// </summary>
		public static List<T> GetUpgradesRef<T>(IReference reference, List<string> upgradeIds, string itemId) where T : UpgradeRef
		{
			List<T> result = new List<T>();
			foreach (string id in upgradeIds)
			{
				T upgrade = reference.Find<T>(id);
				if (upgrade != null && upgrade.upgradable_item_id == itemId)
				{
					result.Add(upgrade);
				}
			}
			return result;
		}
	}
}
