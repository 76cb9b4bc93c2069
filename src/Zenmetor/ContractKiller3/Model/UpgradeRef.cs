using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// An upgrade of the item upgradable_item_id; level counts within its tier.
	/// </summary>
	public class UpgradeRef : TreeNodeRef, IPowerRef, ITierRef
	{
		public string upgradable_item_id;
		public int power { get; set; }
		public int level;
		public int tier { get; set; }
	}

	public class WeaponUpgradeRef : UpgradeRef
	{
		/// <summary>What the upgrade adds to each weapon parameter, by id.</summary>
		public Dictionary<string, float> parameters = new Dictionary<string, float>();
	}

	/// <summary>
	/// Raises one base parameter by value; a "tier" upgrade moves the base to the next tier.
	/// </summary>
	public class BaseUpgradeRef : UpgradeRef
	{
		public enum Type
		{
			tier,
			supply_cap,
			vault_cap,
			tc_generation_per_hour
		}

		public Type parameter_type;
		public float value;
	}

	/// <summary>
	/// Upgrade level N of a tier needs UpgradeCounts[N-1] upgrades of the item already.
	/// </summary>
	public class UpgradeRequirementsRef : EntityRef
	{
		public string upgradable_item_id;
		public int upgrade_tier;
		public List<int> UpgradeCounts = new List<int>();
	}

	/// <summary>
	/// The base parameters of one tier before upgrades, and the room set group it uses.
	/// </summary>
	public class BaseInfoRef : EntityRef
	{
		public int tier;
		public float steal_from_vault;
		public float steal_from_supply;
		public float supply_cap;
		public float vault_cap;
		public float tc_generation_per_hour;
		public string room_set_group;
	}

	public class BaseRoomSetRef : EntityRef
	{
		public class RoomSet
		{
			public WeaponType Weapon1;
		}

		public string group;
		public List<RoomSet> roomSets = new List<RoomSet>();
	}
}
