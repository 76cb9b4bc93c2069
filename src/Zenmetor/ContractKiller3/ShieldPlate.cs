/*
 * Shows whether the player has a shield. It subscribes to watchdog add and expire messages on
 * Start and unsubscribes on destroy. It reads the shield item from the watchdog to set the status
 * text and start the timer.
 */
using UnityEngine;
using ISubscriber = Zenmetor.Message.ISubscriber;

namespace Zenmetor.ContractKiller3
{
	public class ShieldPlate : MonoBehaviour, ISubscriber,
		                          MessageWatchdogItemAdded.ISubscriber, MessageWatchdogItemExpired.ISubscriber
	{
		public LabelLocalization Status;
		public WatchdogTimerPlate Timer;

		private Zenmetor.ContractKiller3.Game.Server.WatchdogItem _item;

		private void Start()
		{
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemAdded>().Subscribe(this);

			UpdateFromWatchdog();
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnWatchdogItemExpired(string itemId)
		{
			// Only the expiry of the tracked shield turns the status off.
			if ((_item != null) && _item.Id.Equals(itemId))
			{
				SetItemPresence(false);
			}
		}

		public void OnWatchdogItemAdded(string itemId)
		{
			// Any added item triggers a fresh lookup, because the added id is not checked against
			// shields.
			UpdateFromWatchdog();
		}

		private void UpdateFromWatchdog()
		{
			_item = Env.watchdog.GetItemOfType(typeof(Zenmetor.ContractKiller3.Model.ShieldRef));

			bool hasShield = (_item != null);

			if (hasShield)
			{
				// The timer is initialised only when a shield exists.
				Timer.Init(_item);
			}

			SetItemPresence(hasShield);
		}

		private void SetItemPresence(bool enabled)
		{
			Status.nonLocalizedText = enabled ? "Shield is ON" : "Shield is OFF";
		}

	}

}
