/*
 * Drives the store categories screen: it finds its category plates among its child objects in
 * Awake and refreshes them on every activation. It also sets up a separate equipment plate whose
 * badge combines five equipment categories. While active it listens for override-changed messages
 * and refreshes all badges when one arrives; deactivation unsubscribes it from every message.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StoreCategoriesScreen : BaseScreen, IPurchaisingScreen
		, Message.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		public UILabel[]		TitleLabels;
		public CategoryPlateVisual		EquipmentPlate;
		public GameObject		Background;

		private CategoryPlate[]	_plates;
		private CategoryRef		_equipmentCategory;
		
		public override string TopPanelTitle { get { return "LID_STORE_CATEGORIES_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.Store; } }
		public override bool IsCached() { return true; }

		protected override void OnActivate()
		{
			// _plates is filled in Awake, so activation relies on Awake having run first.
			foreach (var plate in _plates)
				plate.OnActivate();

			InitEquipmentPlate();
			
			foreach(UILabel label in TitleLabels)
			{
				label.ForEachUIAnimation( a => a.ForcePlay());
			}

			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			Env.playhaven.StoreLaunch();

			// Turning the background off and on again makes Unity run its OnDisable and OnEnable
			// handlers on every activation.
			Background.SetActive(false);
			Background.SetActive(true);
		}

		protected override void OnDeactivate()
		{
			// Unsubscribing from everything pairs with the subscription made on each activation,
			// so subscriptions do not pile up on this cached screen.
			GameMessenger.UnsubscribeFromAll(this);
		}

		public CategoryPlate GetPlateForCategory(string categoryId)
		{
			// Returns the first plate with a matching id, or null when none matches.
			foreach (var plate in _plates)
				if (plate.CategoryId == categoryId)
					return plate;
			return null;
		}

		public void OnOverrideChanged() 
		{
			foreach (var plate in _plates)
				plate.RefreshBadge();
			RefreshEquipmentBadge();
		}

		//-------------------------------------------------------------------
		//	Work with equipment plate
		//-------------------------------------------------------------------
		
		void InitEquipmentPlate()
		{
			EquipmentPlate.Init(ScreensManager.Instance.SwitchTo<EquipmentStoreScreen>, _equipmentCategory.lid);
			RefreshEquipmentBadge();
			EquipmentPlate.PlayAppearAnimation();
		}

		void RefreshEquipmentBadge()
		{
			var equipmentCategories = new string[] {Config.KNIVES_CATEGORY_ID,
													Config.GRENADES_CATEGORY_ID,
													Config.ROCKETS_CATEGORY_ID,
													Config.MEDKITS_CATEGORY_ID,
													Config.ARMOR_CATEGORY_ID};

			// Each category yields its badged item or null; the nulls are dropped and the lowest
			// sale order wins, e.g. items with orders 3 and 1 give the order-1 badge.
			var itemWithBadge =	(from c in equipmentCategories
								 select Env.play.GetStoreItemWithCategoryBadgeInCategory(Env.play.reference.Get<CategoryRef>(c))
								 into i
								 where i != null
								 orderby i.Get_sale_order()
								 select i).FirstOrDefault();
			// With no badged item in any equipment category, the badge is cleared by passing
			// nulls.
			if (itemWithBadge != null)
				EquipmentPlate.RefreshBadge(itemWithBadge.Get_lid_category_badge_text(),
				                            itemWithBadge.Get_category_badge_color(),
				                            itemWithBadge.Get_category_badge_text_color());
			else
				EquipmentPlate.RefreshBadge(null, null, null);
		}

		void Awake()
		{
			_plates = GetComponentsInChildren<CategoryPlate>();
			_equipmentCategory = Env.play.reference.Get<CategoryRef>(Config.EQUIPMENT_CATEGORY_ID);
		}
	}
}
