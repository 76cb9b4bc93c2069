/*
 * Fraction bar for one destructible actor's health. It receives every health-change message but
 * refreshes only for the actor set by Init, reading hp and maxHP from that actor's destructible.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class UnitHealthInfo : FractionBar, 
		MessageUnitHealthChanged.ISubscriber
	{
		protected DestructibleActor _actor;

		//==============================================
		void Start()
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Unsubscribe(this);
		}

		public virtual void OnUnitHealthChanged(DestructibleActor actor)
		{
			if (actor == _actor)
			{
				UpdateValue();
			}
		}

		public virtual void Init( DestructibleActor actor )
		{
			_actor = actor;
			UpdateValue();
			
			// UpdateValue runs before Bar.Reset, so the reset sees the new actor's value.
			Bar.Reset();
		}

		public virtual void UpdateValue()
		{
			if (_actor == null)
			{
				return;
			}

			if (_actor.destructible == null)
			{
				return;
			}
			
			SetValue(_actor.destructible.hp, _actor.destructible.maxHP);
		}
	}
}
