/*
 * Runs a menu tile that opens the store at one category. Awake resolves the CategoryRef from the
 * Inspector id and caches the visual component. OnActivate wires the click handler, shows the
 * category badge, plays the appear animation and unlocks the tile. While SetLocked(true) is in
 * effect, clicks are ignored.
 */
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(CategoryPlateVisual))]
	public class CategoryPlate : MonoBehaviour
	{
		public string CategoryRefId;

		private bool _locked;

		private CategoryPlateVisual _visual;

		public void OnActivate()
		{
			_visual.Init(SwitchToStore, Category.lid);

			RefreshBadge();
			_visual.PlayAppearAnimation();

			// The tile is unlocked only after activation, so clicks are accepted once OnActivate
			// has run.
			SetLocked(false);
		}

		public void SetLocked(bool locked)
		{
			_locked = locked;
		}

		public string CategoryId
		{
			get
			{
				return Category.id;
			}
		}

		public CategoryRef Category { get; private set; }

		public void OnOverrideChanged()
		{
			RefreshBadge();
		}

		private void Awake()
		{
			Category = Env.play.reference.Get<CategoryRef>(CategoryRefId);

			_visual = GetComponent<CategoryPlateVisual>();
		}

		public void RefreshBadge()
		{
			StoreItemRef storeItem = Env.play.GetStoreItemWithCategoryBadgeInCategory(Category);
			if (storeItem != null)
			{
				_visual.RefreshBadge(storeItem.Get_lid_category_badge_text(), storeItem.Get_category_badge_color(), storeItem.Get_category_badge_text_color());
			}
			else
			{
				// Passing null hides the badge label.
				_visual.RefreshBadge(null, null, null);
			}
		}

		private void SwitchToStore()
		{
			if (_locked)
			{
				return;
			}

			// The store screen is initialized with this category's id once the screen manager
			// switches to it.
			ScreensManager.Instance.SwitchTo<StoreScreen>(s => (s as StoreScreen).Init(Category.id, false));
		}
	}
}
