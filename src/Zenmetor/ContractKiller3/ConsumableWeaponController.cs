using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The thrown weapon (knife, grenade) the player has taken, if any.
	/// </summary>
	public class ConsumableWeaponController : MonoBehaviour
	{
		public PlayerWeapon CurrentWeapon;

		public PlayerWeapon GetCurrentWeapon()
		{
			return CurrentWeapon;
		}

		public float GetCurrentWeaponRange()
		{
			return CurrentWeapon.Range;
		}
	}
}
