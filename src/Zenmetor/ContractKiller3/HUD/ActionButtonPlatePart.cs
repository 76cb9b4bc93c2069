/*
 * Base class for a unit plate's action-button parts. Awake finds the owning UnitPlate and the
 * part's HUDElementVisibility. Show and Hide go through the plate's ActionButtonController, and
 * Throw sends MessageUsableWeaponPressed with the plate's host, but only while the part is fully
 * visible.
 */
using Zenmetor.ContractKiller3.HUD;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public abstract class ActionButtonPlatePart : UnitPlatePart
	{
		private HUDElementVisibility _hudElementVisibility;

		protected override void Awake()
		{
			base.Awake();
			// The UnitPlate must sit exactly three parents above this part; with any other
			// nesting, _plate is left null.
			_plate = transform.parent.parent.parent.GetComponent<UnitPlate>();
			_hudElementVisibility = transform.GetComponent<HUDElementVisibility>();
		}

		public override void Hide()
		{
			_plate.ActionButtonController.HidePart(this);
		}

		public void SetVisibility(bool visible)
		{
			// Only a real change in active state is forwarded, so repeating the current value does
			// nothing.
			if( visible != gameObject.activeSelf )
			{
				// т.к. при отключении панельки, компоненты отключаются, пробегаемся по нему и вызываем методы
				_hudElementVisibility.SetVisibility( visible );
			}
		}

		public void Throw()
		{
			if (_hudElementVisibility.Status != HUDElementVisibility.VisibilityStatus.Visible)
				return;

			var unit = _plate.Host as Unit;
			GameMessenger.Get<MessageUsableWeaponPressed>().Send(unit);
		}

		protected override void OnShow()
		{		
			_plate.ActionButtonController.ShowPart(this);
		}
	}
}
