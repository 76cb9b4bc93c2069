using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// A part of a unit plate: an icon or an action button.
	/// </summary>
	public class UnitPlatePart : MonoBehaviour
	{
		protected UnitPlate _plate;

		protected virtual void Awake()
		{
			_plate = GetComponentInParent<UnitPlate>();
		}

		public void Show()
		{
			OnShow();
		}

		public virtual void Hide()
		{
			gameObject.SetActive(false);
		}

		protected virtual void OnShow()
		{
			gameObject.SetActive(true);
		}
	}
}
