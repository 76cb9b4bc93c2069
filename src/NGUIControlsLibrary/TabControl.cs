using System;
using System.Collections.Generic;
using UnityEngine;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// A group of tab buttons (its children) of which at most one is selected.
	/// </summary>
	public class TabControl : MonoBehaviour
	{
		public event Action<TabButton> OnSelected;

		private List<TabButton> _items;

		public IList<TabButton> Items
		{
			get
			{
				if (_items == null)
				{
					_items = new List<TabButton>(GetComponentsInChildren<TabButton>(true));
				}
				return _items;
			}
		}

		/// <summary>
		/// Marks the button selected; with notify the button's handlers and OnSelected run.
		/// </summary>
		public void SelectItem(TabButton button, bool notify)
		{
			foreach (var item in Items)
			{
				item.SetSelected(item == button);
			}
			if (notify)
			{
				button.Notify();
				if (OnSelected != null)
				{
					OnSelected(button);
				}
			}
		}

		public void ResetSelection(bool notify)
		{
			foreach (var item in Items)
			{
				item.SetSelected(false);
			}
		}
	}
}
