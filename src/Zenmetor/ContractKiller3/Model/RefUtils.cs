/*
 * Reads typed values from the reference's common keys, and derives a base's tier and parameters
 * from the ids of the base upgrades it owns. GetInitBaseTier comes first: its tier picks the
 * BaseInfoRef row that GetInitBaseParameter and the room-set lookups read. Every method here that
 * reads common keys casts the reference to Reference, so it needs that implementation.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Common keys of the reference, and the base parameters derived from the owned base upgrades.
	/// </summary>
	public static class RefUtils
	{
		public static int GetInt(IReference reference, string key)
		{
			return GetCommon(reference, key).Value<int>();
		}

		public static float GetFloat(IReference reference, string key)
		{
			return GetCommon(reference, key).Value<float>();
		}

		/// <summary>The key's text, or null when the key is absent.</summary>
		public static string GetString(IReference reference, string key)
		{
			// Unlike the other common-key readers, an absent key returns null here instead of
			// failing the assertion in GetCommon.
			JToken value = ((Reference)reference).GetCommon(key);
			return value != null ? value.Value<string>() : null;
		}

		public static List<string> GetListOfString(IReference reference, string key)
		{
			return GetCommon(reference, key).ToObject<List<string>>();
		}

		/// <summary>
		/// The tier starts at the lowest BaseInfoRef tier and rises by one per owned tier upgrade.
		/// </summary>
		public static int GetInitBaseTier(IReference reference, List<string> baseUpgrades)
		{
			// The tier starts at the smallest tier in the table. For example, BaseInfoRef tiers 1,
			// 2 and 3 plus two owned tier upgrades give 1 + 2 = 3.
			int tier = int.MaxValue;
			foreach (BaseInfoRef info in reference.GetAll<BaseInfoRef>())
			{
				tier = Math.Min(tier, info.tier);
			}
			foreach (BaseUpgradeRef upgrade in GetBaseUpgrades(reference, baseUpgrades))
			{
				if (upgrade.parameter_type == BaseUpgradeRef.Type.tier)
				{
					tier++;
				}
			}
			return tier;
		}

		/// <summary>
		/// The tier's own value of the parameter plus the owned upgrades of that tier that raise it.
		/// </summary>
		public static float GetInitBaseParameter(IReference reference, BaseUpgradeRef.Type parameter, int tier, List<string> baseUpgrades)
		{
			BaseInfoRef info = GetBaseInfo(reference, tier);
			float value = 0f;
			switch (parameter)
			{
				case BaseUpgradeRef.Type.supply_cap:
					value = info.supply_cap;
					break;
				case BaseUpgradeRef.Type.vault_cap:
					value = info.vault_cap;
					break;
				case BaseUpgradeRef.Type.tc_generation_per_hour:
					value = info.tc_generation_per_hour;
					break;
				default:
					Assertion.Fail("Not a base parameter: " + parameter);
					break;
			}
			foreach (BaseUpgradeRef upgrade in GetBaseUpgrades(reference, baseUpgrades))
			{
				// Only upgrades of both this parameter and this tier count. For example, a tier-2
				// supply_cap of 100 with owned supply_cap upgrades of tier 1 (+20) and tier 2
				// (+30) gives 130.
				if (upgrade.parameter_type == parameter && upgrade.tier == tier)
				{
					value += upgrade.value;
				}
			}
			return value;
		}

		public static string GetCurrentBaseRoomSetGroupId(IReference reference, List<string> baseUpgrades)
		{
			return GetBaseInfo(reference, GetInitBaseTier(reference, baseUpgrades)).room_set_group;
		}

		public static string GetRandomBaseRoomSetId(IReference reference, List<string> baseUpgrades)
		{
			string group = GetCurrentBaseRoomSetGroupId(reference, baseUpgrades);
			List<BaseRoomSetRef> sets = reference.GetAll<BaseRoomSetRef>().FindAll(s => s.group == group);
			// Next(sets.Count) returns an index from 0 to Count - 1, so each set of the group is
			// equally likely. An empty group has no index to read.
			return sets[new Random().Next(sets.Count)].id;
		}

		private static BaseInfoRef GetBaseInfo(IReference reference, int tier)
		{
			BaseInfoRef info = reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
			Assertion.Check(info != null, "No BaseInfoRef for tier {0}", tier);
			return info;
		}

		private static List<BaseUpgradeRef> GetBaseUpgrades(IReference reference, List<string> baseUpgrades)
		{
			// Keeps the order and length of baseUpgrades. Get logs an error for an unknown id and
			// puts null in that place.
			return baseUpgrades.ConvertAll(id => reference.Get<BaseUpgradeRef>(id));
		}

		private static JToken GetCommon(IReference reference, string key)
		{
			JToken value = ((Reference)reference).GetCommon(key);
			Assertion.Check(value != null, "No common key {0}", key);
			return value;
		}
	}
}
