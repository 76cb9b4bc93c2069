using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// Shows or hides a HUD element and tells whether it is shown.
	/// </summary>
	public class HUDElementVisibility : MonoBehaviour
	{
		public enum VisibilityStatus
		{
			Visible,
			Hidden,
		}

		public VisibilityStatus Status { get; private set; }

		void Awake()
		{
			Status = gameObject.activeSelf ? VisibilityStatus.Visible : VisibilityStatus.Hidden;
		}

		public void SetVisibility(bool visible)
		{
			Status = visible ? VisibilityStatus.Visible : VisibilityStatus.Hidden;
			gameObject.SetActive(visible);
		}
	}
}
