using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Disables every enabled button but the tutorial elements and the open dialogs, so only what a
	/// step points at can be tapped; Restore enables them again.
	/// </summary>
	public static class TutorialColliders
	{
		public static object Disable()
		{
			var disabled = new List<UIButton>();
			foreach (UIButton button in Object.FindObjectsOfType(typeof(UIButton)))
			{
				if (button.isEnabled && button.GetComponent<TutorialElement>() == null && button.GetComponentInParent<ModalDialogContent>() == null)
				{
					button.isEnabled = false;
					disabled.Add(button);
				}
			}
			return disabled;
		}

		public static void Restore(object state)
		{
			foreach (var button in (List<UIButton>)state)
			{
				if (button != null)
				{
					button.isEnabled = true;
				}
			}
		}
	}
}
