using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A HUD button (fire, pause, zoom, movement arrows): pressing and releasing it sends its input.
	/// </summary>
	public class HUDInputButton : MonoBehaviour
	{
		public MessageInput.Type Input;

		void OnPress(bool pressed)
		{
			GameMessenger.Get<MessageInput>().Send(Input, pressed);
		}
	}
}
