using System.Linq;
using Services;
using Tests.UI;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Store
{
	[Collection("Engine")]
	public class StoreTests : IClassFixture<MenuFixture>
	{
		private readonly ScreensManager _screens = ScreensManager.Instance;

		private static void Tap(GameObject button)
		{
			button.SendMessage("OnClick");
			Runner.Step();
		}

		private BigItemPlate OpenPlate(string storeItemId)
		{
			_screens.SwitchTo<LandingScreen>(true);
			Tap(_screens.BottomBoard.StoreButton.gameObject);
			var categories = Assert.IsType<StoreCategoriesScreen>(_screens.GetCurrentScreen());
			Tap(categories.EquipmentPlate.gameObject);
			var store = Assert.IsType<EquipmentStoreScreen>(_screens.GetCurrentScreen());
			return store.ItemsGrid.GetComponentsInChildren<BigItemPlate>().Single(p => p.Item.id == storeItemId);
		}

		private static int Balance(CountableItem.Type currency)
		{
			var rules = Env.play.rules;
			return currency == CountableItem.Type.sc ? rules.SoftCurrency : currency == CountableItem.Type.hc ? rules.HardCurrency : rules.ThirdCurrency;
		}

		[Theory]
		[InlineData("item_armor_light", CountableItem.Type.sc, 300)]
		[InlineData("item_knife_small_pack", CountableItem.Type.hc, 2)]
		[InlineData("item_s_grenade_small_pack", CountableItem.Type.tc, 50)]
		public void ABigPlateBuysInItsFirstPricedCurrency(string storeItemId, CountableItem.Type currency, int price)
		{
			var plate = OpenPlate(storeItemId);
			int before = Balance(currency);

			Tap(plate.BuyButton.gameObject);

			Assert.Equal(before - price, Balance(currency));
		}
	}
}
