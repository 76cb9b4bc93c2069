/*
 * Holds a player's holdings as public lists, a dictionary and currency totals that other code may
 * also read or set directly, with small methods that keep the usual rules over them. The Can...
 * checks and the changing methods are separate: AddWeapon, EquipWeapon, EquipArmor, AddBaseUnitSet
 * and the like do no checking of their own, so callers run the matching Can... check first.
 * HasItem and IsItemEquipped cut across every kind of holding, and the Get... list methods hand
 * out copies except GetAllWeapons, which returns the live list.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// What the player owns and has equipped: currencies, countables, weapons, armor, the base and
	/// the upgrades.
	/// </summary>
	public class InventoryRef
	{
		/// <summary>The most of one countable the inventory holds.</summary>
		public const int MaxCountableItemCount = 999;

		public int SoftCurrency;
		public int HardCurrency;
		public int ThirdCurrency;
		/// <summary>
		/// Counts by countable id; an entry stays when its count falls to zero, so having a key
		/// does not mean the item is held.
		/// </summary>
		public Dictionary<string, int> Countables = new Dictionary<string, int>();
		public List<string> Weapons = new List<string>();
		public List<string> EquippedWeapons = new List<string>();
		public List<ArmorData> Armors = new List<ArmorData>();
		public string EquippedArmor;
		public List<string> BaseUnitSets = new List<string>();
		public string EquippedBaseUnitSet;
		public string BaseRoomSet;
		public List<string> BaseUpgrades = new List<string>();
		public List<string> WeaponUpgrades = new List<string>();

		#region currency
		public void AddSoftCurrency(int amount) { SoftCurrency += amount; }
		public void AddHardCurrency(int amount) { HardCurrency += amount; }
		public void AddThirdCurrency(int amount) { ThirdCurrency += amount; }
		public void ConsumeSoftCurrency(int amount) { SoftCurrency -= amount; }
		public void ConsumeHardCurrency(int amount) { HardCurrency -= amount; }
		public void ConsumeThirdCurrency(int amount) { ThirdCurrency -= amount; }

		public void ClearCurrency()
		{
			SoftCurrency = 0;
			HardCurrency = 0;
			ThirdCurrency = 0;
		}
		#endregion

		#region countables
		/// <summary>
		/// Absent ids count as 0; a null id makes Dictionary.TryGetValue throw
		/// ArgumentNullException.
		/// </summary>
		public int GetCountableItemCount(string id)
		{
			int count;
			return Countables.TryGetValue(id, out count) ? count : 0;
		}

		public void AddCountableItem(string id, int count)
		{
			// Adds to the current count, starting from 0 for a new id: with 3 held, adding 2
			// stores 5.
			Countables[id] = GetCountableItemCount(id) + count;
		}

		public void AddCountableItem(CountableItem.Type type, int count)
		{
			AddCountableItem(CountableItem.id(type), count);
		}

		public void ConsumeItem(string id, int count = 1)
		{
			Countables[id] = GetCountableItemCount(id) - count;
		}

		/// <summary>
		/// Compares only the count held now with MaxCountableItemCount: 998 held gives true, 999
		/// gives false.
		/// </summary>
		public bool CanCountableBeAdded(string id)
		{
			return GetCountableItemCount(id) < MaxCountableItemCount;
		}

		public bool HasItem(string id)
		{
			// Currencies and BaseRoomSet are not consulted; a countable counts only while its
			// count is above zero.
			return HasWeapon(id) || HasArmor(id) || BaseUnitSets.Contains(id) || HasUpgrade(id) || GetCountableItemCount(id) > 0;
		}

		public bool IsItemEquipped(string id)
		{
			return EquippedWeapons.Contains(id) || EquippedArmor == id || EquippedBaseUnitSet == id;
		}
		#endregion

		#region weapons
		public bool HasWeapon(string id) { return Weapons.Contains(id); }
		public void AddWeapon(string id) { Weapons.Add(id); }
		public bool CanWeaponBeAdded(string id) { return !HasWeapon(id); }
		public bool CanWeaponBeEquipped(string id) { return HasWeapon(id) && !EquippedWeapons.Contains(id); }
		public void EquipWeapon(string id) { EquippedWeapons.Add(id); }
		public void UnequipWeapon(string id) { EquippedWeapons.Remove(id); }
		public List<string> GetEquippedWeaponIds() { return new List<string>(EquippedWeapons); }
		public IEnumerable<string> GetAllWeapons() { return Weapons; }
		#endregion

		#region armor
		/// <summary>
		/// A new copy of an armor already owned replaces the worn one.
		/// </summary>
		public void AddArmor(ArmorData armor)
		{
			// Dropping every armor with the same Id first keeps one entry per id, and
			// EquippedArmor, which stores only the id, then resolves to the new copy.
			Armors.RemoveAll(a => a.Id == armor.Id);
			Armors.Add(armor);
		}

		public ArmorData GetArmor(string id) { return Armors.Find(a => a.Id == id); }
		public bool HasArmor(string id) { return GetArmor(id) != null; }
		/// <summary>
		/// Null when nothing is equipped or when the equipped id names no owned armor.
		/// </summary>
		public ArmorData GetEquippedArmor() { return EquippedArmor != null ? GetArmor(EquippedArmor) : null; }
		public void EquipArmor(string id) { EquippedArmor = id; }
		public bool CanArmorBeEquipped(string id) { return HasArmor(id) && EquippedArmor != id; }
		#endregion

		#region base
		public void AddBaseUnitSet(string id) { BaseUnitSets.Add(id); }
		public bool CanBaseUnitSetBeAdded(string id) { return !BaseUnitSets.Contains(id); }
		public bool CanBaseUnitSetBeEquipped(string id) { return BaseUnitSets.Contains(id) && EquippedBaseUnitSet != id; }
		public void EquipBaseUnitSet(string id) { EquippedBaseUnitSet = id; }
		public string GetEquippedBaseUnitSet() { return EquippedBaseUnitSet; }
		public string GetBaseRoomSet() { return BaseRoomSet; }
		public void SetBaseRoomSet(string id) { BaseRoomSet = id; }
		#endregion

		#region upgrades
		public void AddBaseUpgrade(string id) { BaseUpgrades.Add(id); }
		public void AddWeaponUpgrade(string id) { WeaponUpgrades.Add(id); }
		public List<string> GetBaseUpgrades() { return new List<string>(BaseUpgrades); }
		public List<string> GetWeaponUpgrades() { return new List<string>(WeaponUpgrades); }

		public List<string> GetAllUpgrades()
		{
			// Base upgrades come first, then weapon upgrades, in a new list the caller may change.
			List<string> all = new List<string>(BaseUpgrades);
			all.AddRange(WeaponUpgrades);
			return all;
		}

		public bool HasUpgrade(string id) { return BaseUpgrades.Contains(id) || WeaponUpgrades.Contains(id); }
		#endregion
	}
}
