using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Watches the timed items of the game state (upgrades in progress, shields, offers, events):
	/// finds them; once an item's time is up on the server clock, it finishes the item through Play
	/// (a timed upgrade is granted) and sends MessageWatchdogItemExpired. Removing items is left to
	/// the rules.
	/// </summary>
	public class Watchdog : Service
	{
		private readonly HashSet<WatchdogItem> _expired = new HashSet<WatchdogItem>();

		private List<WatchdogItem> Items
		{
			get
			{
				return Env.play.rules.gameState.WatchdogItems;
			}
		}

		/// <summary>
		/// The newest item with the id, or null.
		/// </summary>
		public WatchdogItem GetItem(string id)
		{
			return Items.FindLast(item => item.Id == id);
		}

		/// <summary>
		/// The newest item whose reference entry is of the given type (e.g. ShieldRef), or null.
		/// </summary>
		public WatchdogItem GetItemOfType(Type type)
		{
			return Items.FindLast(item => type.IsInstanceOfType(Env.play.reference.Find<EntityRef>(item.Id)));
		}

		public override void Update()
		{
			base.Update();
			if (!Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				return;
			}
			List<WatchdogItem> items = Items;
			_expired.RemoveWhere(item => !items.Contains(item));
			DateTime now = Env.serverTime.UtcNow;
			foreach (WatchdogItem item in items.ToArray())
			{
				if (item.ExpirationTime <= now && _expired.Add(item))
				{
					Env.play.FinishWatchdogForItem(item);
					GameMessenger.Get<MessageWatchdogItemExpired>().Send(item.Id);
				}
			}
		}
	}
}
