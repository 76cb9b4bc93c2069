/*
 * Routes direction changes to the two arrows and gives the side arrow priority: while the side
 * arrow is visible, the forward arrow is cleared.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MovementButtons : MonoBehaviour, MessageAvailableDirectionsChanged.ISubscriber
	{
		public MovementButton ForwardArrow;
		public MovementButton SideArrow;

		//=================================================================================
		void Awake()
		{
			GameMessenger.Get<MessageAvailableDirectionsChanged>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.Get<MessageAvailableDirectionsChanged>().Unsubscribe(this);
		}

		public void OnAvailableDirectionsChanged(PlayerNodeLink.SideType side, PlayerNode node)
		{
			if (side == PlayerNodeLink.SideType.Forward)
			{
				// если явно зависит от стрелки, то эта должна скрыться
				if (SideArrow.Visible)
					ForwardArrow.SetNode(null);
				else
					ForwardArrow.SetNode(node);
			}

			// SideArrow is updated before its Visible is read, and SetVisible sets _visible at
			// once, so the check already reflects the new node even though the arrow appears
			// later.
			if (side == SideArrow.CoverSide)
			{
				SideArrow.SetNode(node);
				if (SideArrow.Visible)
					ForwardArrow.SetNode(null);
			}
		}
	}
}
