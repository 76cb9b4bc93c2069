using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Counts down to the expiry of a watchdog item.
	/// </summary>
	public class WatchdogTimerPlate : MonoBehaviour
	{
		public UITimerLabel Timer;

		private WatchdogItem _item;

		public void Init(WatchdogItem item)
		{
			_item = item;
			Update();
		}

		private void Update()
		{
			if (_item != null)
			{
				Timer.UpdateTimer((int)(_item.ExpirationTime - Env.serverTime.UtcNow).TotalSeconds);
			}
		}
	}
}
