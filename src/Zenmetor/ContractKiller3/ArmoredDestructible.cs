using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's hit points behind an armor that takes the damage first.
	/// </summary>
	public class ArmoredDestructible : BaseDestructible
	{
		public Armor armor = new Armor();

		public Armor GetArmor()
		{
			return armor;
		}

		protected override float Absorb(float damage)
		{
			return damage - armor.Absorb(damage);
		}
	}

	/// <summary>
	/// The equipped armor: it soaks its share of each hit until its durability is used up;
	/// SufferedDamage sums what it soaked during the mission.
	/// </summary>
	public class Armor
	{
		public float durability;
		public float maxDurability;
		public float damageReduction;

		public Armor()
		{
		}

		public Armor(ArmorRef armorRef, ArmorData armorData)
		{
			maxDurability = armorRef.durability;
			durability = armorRef.durability - armorData.SufferedDamage;
			damageReduction = armorRef.damage_reduction;
		}

		public float SufferedDamage { get; private set; }

		public float GetDurability()
		{
			return durability;
		}

		public float GetMaxDurability()
		{
			return maxDurability;
		}

		public float Absorb(float damage)
		{
			var absorbed = System.Math.Min(durability, damage * damageReduction);
			durability -= absorbed;
			SufferedDamage += absorbed;
			return absorbed;
		}
	}
}
