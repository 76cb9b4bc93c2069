using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A base as it stands: its room set, its unit set and the upgrades it has, with the
	/// parameters they give.
	/// </summary>
	public class BaseDescriptor : IUpgradableParameterInfoProvider
	{
		public readonly string roomSetId;
		public readonly string unitSetId;
		public readonly List<BaseUpgradeRef> upgrades;
		/// <summary>The owner's level.</summary>
		public readonly int level;
		public readonly int Tier;
		public readonly float supply_cap;
		public readonly float tc_generation_per_hour;
		/// <summary>The unit set's power plus its upgrades' power.</summary>
		public readonly float power;

		public BaseDescriptor(string roomSetId, string unitSetId, List<BaseUpgradeRef> upgrades, int level = 0)
		{
			IReference reference = Env.play.reference;
			List<string> upgradeIds = upgrades.ConvertAll(u => u.id);
			this.roomSetId = roomSetId;
			this.unitSetId = unitSetId;
			this.upgrades = upgrades;
			this.level = level;
			Tier = RefUtils.GetInitBaseTier(reference, upgradeIds);
			supply_cap = RefUtils.GetInitBaseParameter(reference, BaseUpgradeRef.Type.supply_cap, Tier, upgradeIds);
			tc_generation_per_hour = RefUtils.GetInitBaseParameter(reference, BaseUpgradeRef.Type.tc_generation_per_hour, Tier, upgradeIds);
			BaseUnitSetRef unitSet = reference.Get<BaseUnitSetRef>(unitSetId);
			int upgradesPower = 0;
			upgrades.ForEach(u => upgradesPower += u.power);
			power = unitSet.power + upgradesPower;
		}

		public string Id
		{
			get { return unitSetId; }
		}

		public IPowerRef Ref
		{
			get { return Env.play.reference.Get<BaseUnitSetRef>(unitSetId); }
		}
	}
}
