using Zenmetor.Actor;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A unit in a room. At 0 hp it asks the objective to let it die; Destruct removes it.
	/// </summary>
	public class Unit : DestructibleActor
	{
		public bool IsBoss;
		public bool IsHuman = true;
		public RoomBehaviour roomBehaviour = new RoomBehaviour();

		protected override void OnZeroHP(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			GameMessenger.Get<MessageUnitReadyToDie>().Send(this, weapon, damage, hitable);
		}

		public virtual void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			GameMessenger.Get<MessageUnitDied>().Send(this, weapon, hitable);
			var room = roomBehaviour.CurrentRoom;
			Destroy(gameObject);
			if (room != null)
			{
				room.OnUnitRemoved(this);
			}
		}
	}

	/// <summary>
	/// The room a unit is in.
	/// </summary>
	public class RoomBehaviour
	{
		public Room CurrentRoom;
	}
}
