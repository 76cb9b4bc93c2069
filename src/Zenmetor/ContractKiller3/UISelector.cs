using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A row of options of which one is selected; each option's button calls OnOptionTapped with
	/// itself. Choosing reports the option's index.
	/// </summary>
	public class UISelector : MonoBehaviour
	{
		public List<GameObject> Options = new List<GameObject>();
		public List<GameObject> Selections = new List<GameObject>();

		private Action<int> _onSelected;

		private int _selected;

		public void Init(int selected, Action<int> onSelected)
		{
			_onSelected = onSelected;
			Show(selected);
		}

		public void OnOptionTapped(GameObject option)
		{
			int index = Options.IndexOf(option);
			if (index >= 0 && index != _selected)
			{
				Show(index);
				LangUtils.InvokeEvent(_onSelected, index);
			}
		}

		private void Show(int selected)
		{
			_selected = selected;
			for (int i = 0; i < Selections.Count; ++i)
			{
				Selections[i].SetActive(i == selected);
			}
		}
	}
}
