using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Weapon kinds; the names are also icon file names.
	/// </summary>
	public enum WeaponType
	{
		None,
		Assault,
		Sniper,
		Rifle,
		Hgun,
		SubMachineGun,
		Heavy,
		Energy
	}

	public class WeaponRef : EntityRef, IPowerRef, ITierRef
	{
		public int power { get; set; }
		public int tier { get; set; }
	}

	public class PlayerWeaponRef : WeaponRef, IPackRef
	{
		public WeaponType type;
		public float stars;
		public string prefab_store;
		public string pack_id { get; set; }
		/// <summary>Values of the weapon parameters (see WeaponParameter), by id.</summary>
		public Dictionary<string, float> parameters = new Dictionary<string, float>();
	}

	public class PlayerWeaponTypeRef : EntityRef
	{
		public WeaponType weapon_type;
	}

	public class ArmorRef : EntityRef
	{
		/// <summary>Hits the armor takes before it is worn out.</summary>
		public int durability;
		/// <summary>Fraction of damage the armor absorbs.</summary>
		public float damage_reduction;
	}

	public class ShieldRef : EntityRef
	{
		/// <summary>Seconds of protection.</summary>
		public int duration;
	}

	public class BaseUnitSetRef : EntityRef, IPowerRef
	{
		public int power { get; set; }
	}

	/// <summary>
	/// A currency; its id is a CountableItem id. Not an ICountableRef: currencies are held apart.
	/// </summary>
	public class CurrencyRef : EntityRef
	{
	}

	/// <summary>
	/// An item held as a count in the inventory (knife, medkit, grenades, ...).
	/// </summary>
	public class CountableRef : EntityRef, ICountableRef
	{
	}

	/// <summary>
	/// A countable that refills energy when consumed; its id is a CountableItem id.
	/// </summary>
	public class EnergyRef : CountableRef
	{
		public int restored_energy_count;
	}

	/// <summary>
	/// Path of a sound effect, looked up by its key.
	/// </summary>
	public class SoundsRef : EntityRef
	{
		public string path;

		public static string GetString(IReference reference, string key)
		{
			SoundsRef sound = reference.Find<SoundsRef>(key);
			return sound != null ? sound.path : null;
		}
	}

	/// <summary>
	/// A downloadable asset pack; localization packs list the locales they hold.
	/// </summary>
	public class PackRef : EntityRef
	{
		/// <summary>Size in bytes.</summary>
		public int size;
		public List<string> locales = new List<string>();

		public bool IsLocalization()
		{
			return locales.Count > 0;
		}

		public bool ContainsLocale(string locale)
		{
			return locales.Contains(locale);
		}
	}

	public class OptionalAssetRef : EntityRef
	{
		public string tag;
		public string pack_id;
	}
}
