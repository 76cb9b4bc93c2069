using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Store of one category. Items a detail panel is for (weapons) are listed as tabs and shown in
	/// that panel when selected; item packs get a pack plate and every other item a big plate.
	/// </summary>
	public class StoreScreen : BaseScreen, IPurchaisingScreen
	{
		private const int PACK_PLATE_WIDTH = 900;

		public UIGrid ItemsGrid;
		public List<StoreScreenContent> Contents = new List<StoreScreenContent>();

		private string _categoryId;
		private bool _showHidden;
		private string _selectedId;
		private readonly List<StoreItemTab> _tabs = new List<StoreItemTab>();
		private bool _listed;

		public override string TopPanelTitle
		{
			get { return Env.play.reference.Get<CategoryRef>(TitleCategoryId).lid; }
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.Store; }
		}

		public override bool HasBackButton
		{
			get { return true; }
		}

		/// <summary>
		/// Opens the store on a category; items hidden in the store are listed only with showHidden.
		/// </summary>
		public void Init(string categoryId, bool showHidden)
		{
			_categoryId = categoryId;
			_showHidden = showHidden;
		}

		/// <summary>
		/// Selects the listed item whose item id (or store item id) is itemId.
		/// </summary>
		public void Select(string itemId)
		{
			_selectedId = itemId;
			if (_listed)
			{
				ShowSelected();
			}
		}

		protected virtual string TitleCategoryId
		{
			get { return _categoryId; }
		}

		protected virtual IEnumerable<string> Categories
		{
			get { return new[] { _categoryId }; }
		}

		protected override void OnActivate()
		{
			var categories = Categories.ToList();
			var items = Env.play.reference.GetAll<StoreItemRef>()
				.Where(i => categories.Contains(i.Get_category_id()) && (_showHidden || !Env.play.IsHiddenInStore(i)))
				.OrderBy(i => categories.IndexOf(i.Get_category_id())).ThenBy(i => i.Get_order());
			foreach (var item in items)
			{
				AddPlate(item);
			}
			ItemsGrid.Reposition();
			_listed = true;
			if (_selectedId == null && _tabs.Count > 0)
			{
				_selectedId = _tabs[0].Item.id;
			}
			ShowSelected();
		}

		protected override void OnDeactivate()
		{
			_listed = false;
			_tabs.Clear();
			ItemsGrid.transform.DestroyChilds();
			foreach (var content in Contents)
			{
				if (content.gameObject.activeSelf)
				{
					content.Deactivate();
				}
			}
		}

		private void AddPlate(StoreItemRef item)
		{
			if (Contents.Exists(c => c.IsForStoreItem(item)))
			{
				var tab = Utils.LoadAndInstantiate(StoreItemTab.RESOURCE_PATH).GetComponent<StoreItemTab>();
				Utils.PlaceUnderAndApplyLayer(tab.gameObject, ItemsGrid.transform);
				tab.Init(item, () => Select(item.id));
				_tabs.Add(tab);
			}
			else if (item is ItemPackRef)
			{
				var plate = ItemPackContentPlate.Create();
				Utils.PlaceUnderAndApplyLayer(plate.gameObject, ItemsGrid.transform);
				plate.Init(item as ItemPackRef, PACK_PLATE_WIDTH, null);
			}
			else
			{
				var plate = BigItemPlate.Create();
				Utils.PlaceUnderAndApplyLayer(plate.gameObject, ItemsGrid.transform);
				plate.Init(item);
			}
		}

		private void ShowSelected()
		{
			var selected = _tabs.Find(t => t.Item.id == _selectedId || t.Item.Get_item_id() == _selectedId);
			foreach (var tab in _tabs)
			{
				tab.Selected.SetActive(tab == selected);
			}
			if (selected != null)
			{
				Contents.Find(c => c.IsForStoreItem(selected.Item)).Show(selected.Item, Env.play.rules.GetPlayerLevel(), RefreshTabs);
			}
		}

		private void RefreshTabs()
		{
			_tabs.ForEach(t => t.Refresh());
		}
	}
}
