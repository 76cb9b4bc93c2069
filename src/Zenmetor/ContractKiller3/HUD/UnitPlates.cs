using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// Puts a plate over each unit born in the mission; its grenade button shows while the player
	/// has sticky grenades. It lives in the gameplay scene, so a plate exists before the objective
	/// marks its unit.
	/// </summary>
	public class UnitPlates : MonoBehaviour, Zenmetor.Message.ISubscriber, MessageUnitBorn.ISubscriber
	{
		public const string PLATE_PATH = "GUI/HUD/Prefabs/UnitPlate";

		void Awake()
		{
			GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnUnitBorn(Unit unit, bool isWarState)
		{
			var plate = Utils.LoadAndInstantiate(PLATE_PATH).GetComponent<UnitPlate>();
			Utils.PlaceUnderAndApplyLayer(plate.gameObject, transform);
			plate.Host = unit;
			var grenade = plate.GetComponentInChildren<FragGrenadePlatePart>(true);
			if (Env.play.rules.GetAmount(CountableItem.Type.sticky_grenade) > 0)
			{
				grenade.Show();
			}
			else
			{
				grenade.Hide();
			}
		}
	}
}
