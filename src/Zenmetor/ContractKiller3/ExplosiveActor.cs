using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A barrel, car or crate that explodes at 0 hp and hurts the units around it.
	/// </summary>
	public class ExplosiveActor : DestructibleActor, IWeapon
	{
		public int Price;
		public string Type;
		public int Frontline;
		public float Damage = 100f;
		public float Radius = 5f;

		public bool Exploded { get; private set; }
		public bool killedWithPlayerBullet { get; private set; }

		public DamageDescription GetDamage()
		{
			return new DamageDescription(Damage);
		}

		/// <summary>
		/// The last hit's weapon is known before its health change is reported, so the
		/// destroy-object objective can end with the bullet camera.
		/// </summary>
		protected override void OnDamaged(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			killedWithPlayerBullet = weapon is PlayerWeapon;
			base.OnDamaged(weapon, damage, hitable);
		}

		/// <summary>
		/// The destroy-object objective decides when a target explodes; under other objectives
		/// it explodes at once.
		/// </summary>
		protected override void OnZeroHP(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			GameMessenger.Get<MessageTargetExplosionOccured>().Send(this);
			if (!(GameplayController.ObjectiveController.Objective is ObjectiveDestroyObject))
			{
				MakeExplosion();
			}
		}

		public void MakeExplosion()
		{
			if (Exploded)
			{
				return;
			}
			Exploded = true;
			GameMessenger.Get<GameplaySoundMessage>().Send(GameplaySoundManager.Sound.Explosion, transform.position);
			var room = GameplayController.CurrentRoom;
			foreach (var unit in room.UnitController.Units.ToArray())
			{
				if (unit.IsAlive && (unit.transform.position - transform.position).magnitude <= Radius)
				{
					unit.destructible.Hit(this);
				}
			}
			gameObject.SetActive(false);
		}
	}
}
