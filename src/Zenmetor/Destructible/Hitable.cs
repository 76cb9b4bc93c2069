using UnityEngine;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// A part of an actor that can be hit; the damage goes to the destructible that owns it.
	/// </summary>
	public class Hitable : MonoBehaviour
	{
		public BaseDestructible destructible;
		public float DamageMultiplier = 1f;

		protected virtual void Awake()
		{
			if (destructible == null)
			{
				destructible = GetComponentInParent<BaseDestructible>();
			}
		}

		public void Hit(IWeapon weapon)
		{
			var damage = weapon.GetDamage();
			destructible.ApplyDamage(weapon, new DamageDescription(damage.damage * DamageMultiplier), this);
		}
	}
}
