using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Ids of the weapon parameters the store shows.
	/// </summary>
	public static class WeaponParameter
	{
		public enum Type
		{
			damage,
			fire_rate,
			clip_size,
			reload_time,
			overheat_time,
			damage_per_charge,
			charges_per_second,
			max_charges
		}

		public static string id(Type type)
		{
			return type.ToString();
		}
	}

	/// <summary>
	/// A player weapon with a set of its upgrades: its power and parameters with those upgrades.
	/// </summary>
	public class PlayerWeaponDescriptor : IUpgradableParameterInfoProvider
	{
		private readonly List<WeaponUpgradeRef> _upgrades;

		public PlayerWeaponDescriptor(string id, List<WeaponUpgradeRef> upgrades)
		{
			Id = id;
			_upgrades = upgrades;
		}

		public string Id { get; private set; }

		public IPowerRef Ref
		{
			get { return Env.play.reference.Get<PlayerWeaponRef>(Id); }
		}

		public int GetUpgradesCount()
		{
			return _upgrades.Count;
		}

		/// <summary>
		/// The weapon's value of the parameter plus what each upgrade adds to it.
		/// </summary>
		public float GetParameter(string parameterId)
		{
			float value;
			Env.play.reference.Get<PlayerWeaponRef>(Id).parameters.TryGetValue(parameterId, out value);
			foreach (WeaponUpgradeRef upgrade in _upgrades)
			{
				float added;
				if (upgrade.parameters.TryGetValue(parameterId, out added))
				{
					value += added;
				}
			}
			return value;
		}
	}
}
