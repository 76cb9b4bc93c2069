/*
 * Sets up the player's firearm. Awake finds the child weapon and initialises it from the first
 * equipped weapon id; Start then announces the weapon and, for ammo weapons, its dispersion as the
 * accuracy.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's firearm, set up as the first equipped weapon with its upgrades.
	/// </summary>
	public class WeaponController : MonoBehaviour
	{
		public PlayerWeapon CurrentWeapon { get; private set; }

		void Awake()
		{
			CurrentWeapon = GetComponentInChildren<PlayerWeapon>(true);
			var equipped = Env.play.rules.gameState.Inventory.GetEquippedWeaponIds();
			// With nothing equipped the weapon stays uninitialised, yet Start still announces it.
			if (equipped.Count > 0)
			{
				CurrentWeapon.Init(Env.play.reference.Get<PlayerWeaponRef>(equipped[0]), Env.player.GetWeapon(equipped[0]));
			}
		}

		void Start()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(CurrentWeapon);
			var ammoWeapon = CurrentWeapon as AmmoWeapon;
			if (ammoWeapon != null)
			{
				GameMessenger.Get<MessagePlayerAccuracyChanged>().Send(ammoWeapon.Dispersion);
			}
		}
	}
}
