using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A HUD button that takes a special weapon (knife, LAW rocket): tapping it puts the HUD in
	/// that weapon's state.
	/// </summary>
	public class HUDStateButton : MonoBehaviour
	{
		public HUDState State;

		void OnClick()
		{
			GameMessenger.Get<MessageHUDState>().Send(State);
		}
	}
}
