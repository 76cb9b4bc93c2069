using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Follows the third-currency supply that the equipped base accrues (tc_generation_per_hour, up
	/// to supply_cap) and sends MessageSupplyChanged when its fill or fullness changes. It stands
	/// still while a collect is on its way to the server. A new base descriptor sends MessageBaseUpgraded.
	/// </summary>
	public class SupplyCollector : Service
	{
		public const float RefreshPeriodSec = 1f;

		private BaseDescriptor _base;
		private bool _waitingCollect;
		private float _sinceRefresh;

		public bool full { get; private set; }

		/// <summary>Accrued supply as a part of supply_cap, 0 to 1.</summary>
		public float supplyPercent { get; private set; }

		/// <summary>Vault capacity (vault_cap) of the equipped base.</summary>
		public int maxVaultForSupply { get; private set; }

		public override void StartUp()
		{
			base.StartUp();
			UpdateBaseDescriptor();
		}

		public void UpdateBaseDescriptor()
		{
			_base = Env.play.GetEquippedBaseDescriptor();
			List<string> upgrades = Env.play.rules.gameState.Inventory.GetBaseUpgrades();
			int tier = RefUtils.GetInitBaseTier(Env.play.reference, upgrades);
			maxVaultForSupply = (int)RefUtils.GetInitBaseParameter(Env.play.reference, BaseUpgradeRef.Type.vault_cap, tier, upgrades);
			Refresh();
			GameMessenger.Get<MessageBaseUpgraded>().Send();
		}

		public void PauseServiceOnWaitingCollect()
		{
			_waitingCollect = true;
		}

		public void Collect()
		{
			_waitingCollect = false;
			Refresh();
		}

		public override void Update()
		{
			base.Update();
			_sinceRefresh += Env.realTime.Delta;
			if (_sinceRefresh >= RefreshPeriodSec && !_waitingCollect && Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				Refresh();
			}
		}

		private void Refresh()
		{
			_sinceRefresh = 0f;
			int supply = Env.play.rules.GetAvailableSupply(Env.serverTime.UtcNow);
			bool isFull = supply >= _base.supply_cap;
			float percent = isFull ? 1f : (float)supply / _base.supply_cap;
			if (isFull != full || percent != supplyPercent)
			{
				full = isFull;
				supplyPercent = percent;
				GameMessenger.Get<MessageSupplyChanged>().Send();
			}
		}
	}
}
