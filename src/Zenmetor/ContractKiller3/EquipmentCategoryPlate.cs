/*
 * Category tile that shows the category icon and an optional sale badge. Awake caches the prefab's
 * badge colours. Start resolves the category from CategoryRefId, places its icon and subscribes to
 * MessageOverrideChanged. Every override change then re-evaluates the badge until OnDestroy
 * unsubscribes.
 */
using System;

using UnityEngine;

using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EquipmentCategoryPlate : MonoBehaviour,
		Message.ISubscriber,
		MessageOverrideChanged.ISubscriber
	{
		public string							CategoryRefId;
		public GameObject						Badge;
		public LabelLocalization				BadgeLabel;
		public UIWidget							BadgeBack;
		public Transform						IconParent;

		private Model.CategoryRef			_category;

		private Color							_defaultBadgeColor;
		private Color							_defaultBadgeTextColor;

		private UILabel							_badgeLabel;



		public void OnOverrideChanged()
		{
			RefreshSale();
		}

		private void RefreshSale()
		{
			// The badge appears only when a store item with a category badge is found for the
			// category. Empty colour strings fall back to the colours cached in Awake, which Unity
			// runs before Start.
			Model.StoreItemRef storeItem = Env.play.GetStoreItemWithCategoryBadgeInCategory( _category );
			if(storeItem != null)
			{
				Badge.SetActive( true );
				BadgeLabel.nonLocalizedText =  Strings.GetString( storeItem.Get_lid_category_badge_text() );
 				string color = storeItem.Get_category_badge_color();
 				BadgeBack.color = String.IsNullOrEmpty(color) ? _defaultBadgeColor : NGUIText.ParseColor(color);
				color = storeItem.Get_category_badge_text_color();
				_badgeLabel.color = String.IsNullOrEmpty(color) ? _defaultBadgeTextColor : NGUIText.ParseColor(color);
			}
			else
			{
				Badge.SetActive( false );
			}
		}

		private void Awake()
		{
			_defaultBadgeColor = BadgeBack.color;
			_badgeLabel = BadgeLabel.gameObject.GetComponent<UILabel>();
			_defaultBadgeTextColor = _badgeLabel.color;
		}

		public virtual void Start()
		{
			_category = Env.play.reference.Get< Model.CategoryRef >( CategoryRefId );
			GameMessenger.Get< MessageOverrideChanged >().Subscribe( this );

			GameObject icon = Utils.LoadAndInstantiate( _category.icon_path );

			Utils.PlaceUnderAndApplyLayer( icon, IconParent );

			RefreshSale();
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll( this );
		}
	}
}
