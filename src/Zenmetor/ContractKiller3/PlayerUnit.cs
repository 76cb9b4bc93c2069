using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The protagonist. Its death removes it from the mission instead of destroying it.
	/// </summary>
	public class PlayerUnit : Unit
	{
		public TravelingBehaviour travelingBehaviour = new TravelingBehaviour();

		/// <summary>
		/// Reports its health as it comes into the mission, so the HUD's bars bind to it before
		/// the first hit.
		/// </summary>
		void Start()
		{
			GameMessenger.Get<MessageUnitHealthChanged>().Send(this);
		}

		public override void Destruct(IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			GameMessenger.Get<MessagePlayer>().Send(MessagePlayer.Type.ProtaginistRemoved);
		}
	}

	/// <summary>
	/// The node the protagonist stands at.
	/// </summary>
	public class TravelingBehaviour
	{
		public PlayerNode CurrentNode;
	}
}
