using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The thrown weapon (knife, grenade) the player has taken, if any: the knife button takes the
	/// knife, the next tap on the screen throws it at the aimed actor.
	/// </summary>
	public class ConsumableWeaponController : MonoBehaviour, Message.ISubscriber, MessageHUDState.ISubscriber, MessageTouch.ISubscriber
	{
		public PlayerWeapon CurrentWeapon;
		public PlayerWeapon Knife;

		void Awake()
		{
			GameMessenger.Get<MessageHUDState>().Subscribe(this);
			GameMessenger.Get<MessageTouch>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public PlayerWeapon GetCurrentWeapon()
		{
			return CurrentWeapon;
		}

		public float GetCurrentWeaponRange()
		{
			return CurrentWeapon.Range;
		}

		public void OnHUDStateChanged(HUDState state)
		{
			CurrentWeapon = state == HUDState.KnifeThrowing ? Knife : null;
		}

		public void OnTouch(MessageTouch.Type type, Vector2 position)
		{
			if (type == MessageTouch.Type.Clicked && CurrentWeapon != null && GameplayController.isGameplayActive)
			{
				var weapon = CurrentWeapon;
				CurrentWeapon = null;
				GameplayController.ConsumeItem(CountableItem.id(CountableItem.Type.knife));
				weapon.StartFiring();
				weapon.StopFiring();
			}
		}
	}
}
