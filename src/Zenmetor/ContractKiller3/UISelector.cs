using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A row of options of which one is selected; a tap on an option selects it and reports its
	/// index.
	/// </summary>
	public class UISelector : MonoBehaviour
	{
		/// <summary>
		/// Passes a tap on its option object to the selector.
		/// </summary>
		private class Option : MonoBehaviour
		{
			public UISelector Selector;

			private void OnClick()
			{
				Selector.OnOptionTapped(gameObject);
			}
		}

		public List<GameObject> Options = new List<GameObject>();
		public List<GameObject> Selections = new List<GameObject>();

		private Action<int> _onSelected;
		private int _selected;

		public void Init(int selected, Action<int> onSelected)
		{
			_onSelected = onSelected;
			Show(selected);
		}

		private void Awake()
		{
			foreach (var option in Options)
			{
				option.AddComponent<Option>().Selector = this;
			}
		}

		private void OnOptionTapped(GameObject option)
		{
			int index = Options.IndexOf(option);
			if (index != _selected)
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
