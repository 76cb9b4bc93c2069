/*
 * Binds to the first PlayerUnit whose health changes. On every player health change it reports the
 * current hp, truncated to an int, to the analytics calculator before the usual bar update.
 */
using Zenmetor.Actor;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class PlayerHealthInfo : UnitHealthInfo
	{
		public override void OnUnitHealthChanged( DestructibleActor actor )
		{
			if( _actor == null && actor as PlayerUnit != null )
			{
				Init(actor);
			}

			if (actor as PlayerUnit != null)
				Analytics.Calculator.SetCurrentPlayerHealth((int)actor.destructible.hp);

			base.OnUnitHealthChanged(actor);
		}
	}
}
