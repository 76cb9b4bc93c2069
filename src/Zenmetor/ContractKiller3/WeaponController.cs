using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's firearms; the first one is taken at the start.
	/// </summary>
	public class WeaponController : MonoBehaviour
	{
		public PlayerWeapon CurrentWeapon { get; private set; }

		void Awake()
		{
			CurrentWeapon = GetComponentInChildren<PlayerWeapon>(true);
		}

		void Start()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(CurrentWeapon);
		}
	}
}
