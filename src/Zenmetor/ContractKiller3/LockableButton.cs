using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A button that can be locked: locked, it shows its lock and does not react.
	/// </summary>
	public class LockableButton : MonoBehaviour
	{
		public GameObject Lock;

		private bool _locked;

		public void SetLocked(bool locked)
		{
			_locked = locked;
			if (Lock != null)
			{
				Lock.SetActive(locked);
			}
			var button = GetComponent<UIButton>();
			if (button != null)
			{
				button.isEnabled = !locked;
			}
		}

		public bool IsLocked()
		{
			return _locked;
		}
	}
}
