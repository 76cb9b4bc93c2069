using UnityEngine;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An enemy: while its room is at war it shoots the protagonist every FireInterval seconds.
	/// </summary>
	public class BaseAIUnit : Unit, IWeapon
	{
		public float Damage = 5f;
		public float FireInterval = 2f;

		float _nextShot;

		public DamageDescription GetDamage()
		{
			return new DamageDescription(Damage);
		}

		protected virtual void Update()
		{
			var room = roomBehaviour.CurrentRoom;
			if (room == null || !room.IsAtWar || !IsAlive || !GameplayController.isGameplayActive)
			{
				// Enemies open fire at slightly different moments.
				_nextShot = Time.time + FireInterval * GameplayUtils.Rand.Range(0.5f, 1.5f);
				return;
			}
			if (Time.time >= _nextShot)
			{
				_nextShot = Time.time + FireInterval;
				Shoot();
			}
		}

		protected virtual void Shoot()
		{
			var protagonist = GameplayController.PlayerController.Protagonist;
			if (protagonist.IsAlive)
			{
				protagonist.destructible.Hit(this);
			}
		}
	}
}
