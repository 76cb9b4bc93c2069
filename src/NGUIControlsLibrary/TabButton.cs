using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// One tab: a tap selects it in the TabControl above it, unless it is locked.
	/// </summary>
	public class TabButton : MonoBehaviour
	{
		public GameObject SelectedMark;
		public List<EventDelegate> onSelected = new List<EventDelegate>();

		public bool IsSelected { get; private set; }

		public void SetSelected(bool selected)
		{
			IsSelected = selected;
			if (SelectedMark != null)
			{
				SelectedMark.SetActive(selected);
			}
		}

		public void Notify()
		{
			EventDelegate.Execute(onSelected);
		}

		private void OnClick()
		{
			var lockable = GetComponent<LockableButton>();
			if (IsSelected || (lockable != null && lockable.IsLocked()))
			{
				return;
			}
			NGUITools.FindInParents<TabControl>(transform.parent).SelectItem(this, true);
		}
	}
}
