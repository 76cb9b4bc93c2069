using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Row of the store list for an item shown in a detail panel: its name, icon and an owned
	/// mark; a tap selects it.
	/// </summary>
	public class StoreItemTab : MonoBehaviour
	{
		public const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/StoreItemTab";

		public LabelLocalization Name;
		public StoreItemIcon Icon;
		public GameObject Owned;
		public GameObject Selected;

		private Action _onClick;

		public StoreItemRef Item { get; private set; }

		public void Init(StoreItemRef item, Action onClick)
		{
			Item = item;
			_onClick = onClick;
			Name.nonLocalizedText = Env.play.GetLocalizedName(item);
			Icon.Init(item);
			Refresh();
		}

		public void Refresh()
		{
			Owned.SetActive(Env.play.rules.gameState.Inventory.HasItem(Item.Get_item_id()));
		}

		private void OnClick()
		{
			LangUtils.InvokeEvent(_onClick);
		}
	}
}
