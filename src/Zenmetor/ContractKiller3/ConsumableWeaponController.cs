using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The thrown or fired weapon the player has taken, if any: the knife button takes the knife,
	/// the next tap on the screen throws it at the aimed actor; the rocket button takes the LAW
	/// rocket, which the next fire launches; either use returns the HUD to normal play. A plate's
	/// grenade button throws a sticky grenade.
	/// </summary>
	public class ConsumableWeaponController : MonoBehaviour, Message.ISubscriber, MessageHUDState.ISubscriber, MessageTouch.ISubscriber, MessageUsableWeaponPressed.ISubscriber
	{
		public PlayerWeapon CurrentWeapon;
		public PlayerWeapon Knife;
		public PlayerWeapon LawRocket;
		public PlayerWeapon Grenade;
		public float GrenadeRadius = 3f;

		void Awake()
		{
			GameMessenger.Get<MessageHUDState>().Subscribe(this);
			GameMessenger.Get<MessageTouch>().Subscribe(this);
			GameMessenger.Get<MessageUsableWeaponPressed>().Subscribe(this);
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
			CurrentWeapon = state == HUDState.KnifeThrowing ? Knife : state == HUDState.LawRocketShooting ? LawRocket : null;
			// The firing crosshair shows only while the firearm is in hand.
			GameMessenger.Get<MessageCrosshairVisibility>().Send(state == HUDState.Normal);
		}

		public void OnTouch(MessageTouch.Type type, Vector2 position)
		{
			if (type == MessageTouch.Type.Clicked && CurrentWeapon != null && CurrentWeapon == Knife && GameplayController.isGameplayActive)
			{
				Use(CountableItem.id(CountableItem.Type.knife));
			}
		}

		/// <summary>
		/// Fire launches the taken rocket instead of the firearm, if the player has one.
		/// </summary>
		public bool TryFireRocket()
		{
			string rocket = CountableItem.id(CountableItem.Type.law_rocket);
			if (CurrentWeapon == null || CurrentWeapon != LawRocket || !GameplayController.isGameplayActive || Env.play.rules.GetAmount(rocket) == 0)
			{
				return false;
			}
			Use(rocket);
			return true;
		}

		/// <summary>
		/// The grenade button of a unit's plate throws a sticky grenade at that unit; it hurts
		/// every unit of the room within GrenadeRadius.
		/// </summary>
		public void OnUsableWeaponPressed(Unit unit)
		{
			string grenade = CountableItem.id(CountableItem.Type.sticky_grenade);
			if (!GameplayController.isGameplayActive || Env.play.rules.GetAmount(grenade) == 0)
			{
				return;
			}
			GameplayController.ConsumeItem(grenade);
			foreach (var other in unit.roomBehaviour.CurrentRoom.UnitController.Units.ToArray())
			{
				if (other.IsAlive && (other.transform.position - unit.transform.position).magnitude <= GrenadeRadius)
				{
					other.destructible.Hit(Grenade);
				}
			}
		}

		void Use(string itemId)
		{
			var weapon = CurrentWeapon;
			CurrentWeapon = null;
			GameplayController.ConsumeItem(itemId);
			weapon.StartFiring();
			weapon.StopFiring();
			GameMessenger.Get<MessageHUDState>().Send(HUDState.Normal);
		}
	}
}
