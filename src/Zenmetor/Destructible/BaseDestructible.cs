using System;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// The hit points of an actor. It is also the actor's body hitable.
	/// </summary>
	public class BaseDestructible : Hitable
	{
		public float maxHP = 100f;
		public float hp { get; protected set; }
		/// <summary>Hit points taken by the last hit.</summary>
		public float lastDeltaHP { get; private set; }

		/// <summary>Called after each hit that took hit points.</summary>
		public Action<IWeapon, DamageDescription, Hitable> onDamaged;

		protected override void Awake()
		{
			destructible = this;
			hp = maxHP;
		}

		public void ApplyDamage(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			if (hp <= 0)
			{
				return;
			}
			var before = hp;
			hp = Math.Max(0f, hp - Absorb(damage.damage));
			lastDeltaHP = before - hp;
			if (onDamaged != null)
			{
				onDamaged(weapon, damage, hitable);
			}
		}

		/// <summary>
		/// Restores the hit points to maxHP.
		/// </summary>
		public void Heal()
		{
			hp = maxHP;
		}

		/// <summary>
		/// Returns the part of the damage that reaches the hit points.
		/// </summary>
		protected virtual float Absorb(float damage)
		{
			return damage;
		}
	}
}
