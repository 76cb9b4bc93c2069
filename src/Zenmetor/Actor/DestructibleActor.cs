using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.Destructible;

namespace Zenmetor.Actor
{
	/// <summary>
	/// An actor with hit points: reports each change and reacts once they reach 0.
	/// </summary>
	public class DestructibleActor : MonoBehaviour
	{
		public BaseDestructible destructible;

		protected virtual void Awake()
		{
			if (destructible == null)
			{
				destructible = GetComponentInChildren<BaseDestructible>(true);
			}
			destructible.onDamaged = OnDamaged;
		}

		public bool IsAlive
		{
			get { return destructible.hp > 0; }
		}

		/// <summary>
		/// Restores full hit points and reports the change, as a hit does.
		/// </summary>
		public void Heal()
		{
			destructible.Heal();
			GameMessenger.Get<MessageUnitHealthChanged>().Send(this);
		}

		protected virtual void OnDamaged(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Send(this);
			if (destructible.hp <= 0)
			{
				OnZeroHP(weapon, damage, hitable);
			}
		}

		protected virtual void OnZeroHP(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			gameObject.SetActive(false);
		}
	}
}
