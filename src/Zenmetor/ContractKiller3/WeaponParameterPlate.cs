using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One weapon parameter: its name ("LID_WEAPON_PARAM_" plus the upper-case id) and value.
	/// </summary>
	public class WeaponParameterPlate : MonoBehaviour
	{
		public LabelLocalization Name;
		public LabelLocalization Value;

		public void Init(PlayerWeaponDescriptor weapon, string parameterId)
		{
			Name.nonLocalizedText = Strings.GetString("LID_WEAPON_PARAM_" + parameterId.ToUpperInvariant());
			Value.nonLocalizedText = weapon.GetParameter(parameterId).ToString("0.##");
		}

		/// <summary>
		/// The four parameters shown for a weapon type, as the store shows them.
		/// </summary>
		public static string[] GetParameterIds(WeaponType type)
		{
			switch (type)
			{
				case WeaponType.Heavy:
					return Ids(WeaponParameter.Type.damage, WeaponParameter.Type.fire_rate, WeaponParameter.Type.clip_size, WeaponParameter.Type.overheat_time);
				case WeaponType.Energy:
					return Ids(WeaponParameter.Type.damage_per_charge, WeaponParameter.Type.charges_per_second, WeaponParameter.Type.clip_size, WeaponParameter.Type.max_charges);
				default:
					return Ids(WeaponParameter.Type.damage, WeaponParameter.Type.fire_rate, WeaponParameter.Type.clip_size, WeaponParameter.Type.reload_time);
			}
		}

		private static string[] Ids(params WeaponParameter.Type[] types)
		{
			return System.Array.ConvertAll(types, WeaponParameter.id);
		}
	}
}
