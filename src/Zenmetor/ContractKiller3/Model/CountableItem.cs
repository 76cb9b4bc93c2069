using System;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Ids of the currencies and countable items; an item's id is its type name.
	/// </summary>
	public static class CountableItem
	{
		/// <summary>
		/// sc, hc, tc and time keep the numbers of ConversionRef.Type.
		/// </summary>
		public enum Type
		{
			sc = 0,
			hc = 1,
			tc = 2,
			time = 3,
			energy,
			energy_max,
			knife,
			medkit,
			law_rocket,
			sticky_grenade,
			one_energy_recharger,
			full_energy_recharger
		}

		public static string id(Type type)
		{
			return type.ToString();
		}

		public static Type fromString(string id)
		{
			return (Type)Enum.Parse(typeof(Type), id);
		}
	}

	public enum CurrencySource
	{
		IAP,
		CHEATSSKIP,
		CHEAT,
		GAME,
		STEAL_VAULT,
		STEAL_SUPPLY,
		SUPPLY,
		CONVERSION,
		VIDEOADS,
		SPONSORPAY,
		GIFTING
	}
}
