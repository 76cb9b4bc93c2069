/*
 * Keeps the current weapon's HUD scope on screen. Each weapon-change start hides and forgets the
 * previous scope. For a non-null weapon, it then places that weapon's HudScope under this object
 * and activates it.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class ScopesHandler : MonoBehaviour, MessagePlayerWeaponChangeStarted.ISubscriber
	{
		GameObject _scope;

		//==============================================================
		#region Monobehaviour
		void Start()
		{
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
		#endregion
		//==============================================================
		//==============================================================
		#region Messages handling
		public void OnPlayerWeaponChangeStarted(PlayerWeapon weapon)
		{
			HideCurrentScope();
			
			if (weapon != null)
			{
				ShowScopeFrom(weapon);
			}
		}
		#endregion
		//==============================================================
		//==============================================================
		#region Private methods
		void HideCurrentScope()
		{
			if (_scope != null)
			{
				// The old scope is only deactivated; it stays under whatever parent it was given.
				_scope.SetActive(false);
			}
			// Cleared even when already null, so a null weapon leaves no scope tracked.
			_scope = null;
		}

		void ShowScopeFrom(PlayerWeapon weapon)
		{
			_scope = weapon.HudScope;
			Utils.PlaceUnderAndApplyLayer(_scope, transform);
			_scope.SetActive(true);
		}
		#endregion
		//==============================================================
	}
}
