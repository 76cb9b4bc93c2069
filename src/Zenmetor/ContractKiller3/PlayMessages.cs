using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An IAP was granted.
	/// </summary>
	public class MessageIAPPurchaised : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnIAPPurchaised();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnIAPPurchaised());
		}
	}

	/// <summary>
	/// A timer started for an item (upgrade, shield, offer, event).
	/// </summary>
	public class MessageWatchdogItemAdded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWatchdogItemAdded(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll(s => (s as ISubscriber).OnWatchdogItemAdded(itemId));
		}
	}

	/// <summary>
	/// The energy bars changed.
	/// </summary>
	public class MessageEnergyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyChanged(int amount);
		}

		public void Send(int amount)
		{
			SendAll(s => (s as ISubscriber).OnEnergyChanged(amount));
		}
	}

	/// <summary>
	/// A purchase was given up for lack of currency.
	/// </summary>
	public class MessageBuyOperationFailed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBuyOperationFailed();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnBuyOperationFailed());
		}
	}

	/// <summary>
	/// A weapon was added to the inventory.
	/// </summary>
	public class MessageWeaponAdded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWeaponAdded(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll(s => (s as ISubscriber).OnWeaponAdded(itemId));
		}
	}

	/// <summary>
	/// An item was equipped.
	/// </summary>
	public class MessageItemEquipped : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemEquipped(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll(s => (s as ISubscriber).OnItemEquipped(itemId));
		}
	}

	/// <summary>
	/// A weapon upgrade finished.
	/// </summary>
	public class MessageWeaponUpgradeBought : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWeaponUpgradeBought(WeaponUpgradeRef upgrade);
		}

		public void Send(WeaponUpgradeRef upgrade)
		{
			SendAll(s => (s as ISubscriber).OnWeaponUpgradeBought(upgrade));
		}
	}

	/// <summary>
	/// The player's experience changed.
	/// </summary>
	public class MessageExperienceChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnExperienceChanged(int exp);
		}

		public void Send(int exp)
		{
			SendAll(s => (s as ISubscriber).OnExperienceChanged(exp));
		}
	}

	/// <summary>
	/// A base upgrade was added.
	/// </summary>
	public class MessageBaseUpgraded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBaseUpgraded();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnBaseUpgraded());
		}
	}
}
