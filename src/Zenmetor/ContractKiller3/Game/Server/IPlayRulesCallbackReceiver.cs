using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Told by PlayRules about the changes listeners may need to show.
	/// </summary>
	public interface IPlayRulesCallbackReceiver
	{
		void OnAddCountable(string itemId);
		void OnAddWeapon(string itemId);
		void OnEquipItem(string itemId);
		void OnCurrencyAmountChanged(CountableItem.Type currency, int newAmount);
		void OnAddWatchdogItem(string itemId);
	}
}
