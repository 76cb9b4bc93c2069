/*
 * Buys items through the menu's store tiles, plates and dialogs, then checks the currencies in
 * PlayRules together with what the boards and plates show. Helpers open a tile from the landing
 * screen, find a plate or weapon panel by its store item id, and tap the last buy button under a
 * plate. Apply changes currency or energy both locally and on the server so the two agree before a
 * purchase. Tests that write the save read it back through ModelFixture.Saved. Tests that change
 * shared static state, such as the store lock or the price schedule, restore it in finally blocks.
 */
using System.Linq;
using Services;
using Tests.Model;
using Tests.UI;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Tests.Store
{
	/// <summary>
	/// Store, offer and board jobs from the menu's own buttons, in the game the menu fixture boots.
	/// Each test boots its own game, a new player's (500 sc, 20 hc, 100 tc, the first sniper rifle).
	/// </summary>
	[Collection("Engine")]
	public class StoreTests : InMenu
	{
		/// <summary>
		/// Read once in the constructor, after the InMenu base has booted this test's game.
		/// </summary>
		private readonly ScreensManager _screens;
		private readonly PlayRules _rules;

		public StoreTests()
		{
			_screens = ScreensManager.Instance;
			_rules = Env.play.rules;
		}

		/// <summary>
		/// Runs only one frame after the click. Callers that wait for the network or for a dialog
		/// run more frames themselves.
		/// </summary>
		internal static void Tap(GameObject button)
		{
			button.SendMessage("OnClick");
			Runner.Step();
		}

		internal static void BuyOn(Component plate)
		{
			// A plate can hold several buy buttons. The last one in hierarchy order is tapped, and
			// Last throws if there is none.
			Tap(plate.GetComponentsInChildren<ButtonBuy>().Last().gameObject);
			Runner.Run(1f);
		}

		private static T Top<T>() where T : ModalDialogContent
		{
			return Assert.IsType<T>(ModalDialog.Top);
		}

		/// <summary>Applies a cheat here and on the server, as an ad reward does.</summary>
		private void Apply(Cheat cheat)
		{
			// The cheat is applied to the local rules at server time and sent to the server as
			// well, with its answer ignored, so both sides hold the same amounts.
			_rules.Cheat(cheat, Env.serverTime.UtcNow);
			Env.cgs.SendCmd_cheat(new Cmd_cheat.Request.Parameters { cheat = cheat }, r => { });
			Runner.Step();
		}

		/// <summary>Opens a tile of the store's categories screen.</summary>
		private T OpenTile<T>(string tile) where T : StoreScreen
		{
			_screens.SwitchTo<LandingScreen>(true);
			Tap(_screens.BottomBoard.StoreButton.gameObject);
			var categories = Assert.IsType<StoreCategoriesScreen>(_screens.GetCurrentScreen());
			Tap(categories.transform.Find(tile).gameObject);
			return Assert.IsType<T>(_screens.GetCurrentScreen());
		}

		private BigItemPlate Plate(string storeItemId)
		{
			// Single throws unless exactly one equipment plate has that store item id.
			return OpenTile<EquipmentStoreScreen>("Equipment").ItemsGrid.GetComponentsInChildren<BigItemPlate>().Single(p => p.Item.id == storeItemId);
		}

		private StoreScreenContentWeapon Weapon(string storeItemId)
		{
			var store = OpenTile<StoreScreen>("Weapons");
			// Select shows the item's content panel, and exactly one weapon panel must then be
			// present.
			store.Select(storeItemId);
			return store.Contents.OfType<StoreScreenContentWeapon>().Single();
		}

		[Fact]
		public void ABigPlateBuysInItsFirstPricedCurrencyAndTheBoardsShowTheNewAmounts()
		{
			int before = _rules.ThirdCurrency;
			var plate = Plate("item_s_grenade_small_pack");
			var category = _screens.GetCurrentScreen().transform.Find("Categories/Grenades").GetComponent<CountableCategoryPlate>();
			Assert.True(category.AmountZero.activeSelf);

			Tap(plate.BuyButton.gameObject);
			Runner.Run(2f);

			// The small grenade pack costs 50 third currency.
			Assert.Equal(before - 50, _rules.ThirdCurrency);
			Assert.Equal(plate.Item.Get_amount(), _rules.GetAmount(plate.Item.Get_item_id()));
			// The top board formats the amount with n0, the same format used here.
			Assert.Equal((before - 50).ToString("n0"), _screens.TopBoard.ThirdCurrencyLabel.GetComponent<UILabel>().text);
			Assert.True(category.AmountPositive.activeSelf);
			Assert.Equal(plate.Item.Get_amount().ToString(), category.AmountPositiveLabel.GetComponent<UILabel>().text);
		}

		[Fact]
		public void ArmorIsBoughtWithSoftCurrencyAndEquipped()
		{
			var plate = Plate("item_armor_light");

			Tap(plate.BuyButton.gameObject);

			// The light armor costs 300 of the new player's 500 soft currency, leaving 200.
			Assert.Equal(200, _rules.SoftCurrency);
			Assert.True(_rules.gameState.Inventory.IsItemEquipped("armor_light"));
			Assert.False(plate.BuyButton.gameObject.activeSelf);
			Assert.True(plate.EquippedPlate.activeSelf);
		}

		[Fact]
		public void AWeaponShortOfSoftCurrencyIsBoughtByConversionAndEquipped()
		{
			// The weapon costs 300 soft currency more than the player has. The conversion spends
			// all 500 soft currency and pays the rest at the converted hard-currency price,
			// leaving 20 - hcPrice.
			int hcPrice = _rules.GetConvertedHCPrice(CountableItem.Type.sc, 300);
			var panel = Weapon("item_assault_01");

			BuyOn(panel.TopButtonPosition);
			var dialog = Top<CurrencyConversionDialog>();
			// BuyOn on the dialog taps its own buy button to confirm the conversion.
			BuyOn(dialog);

			Assert.True(dialog == null);
			Assert.Equal(0, _rules.SoftCurrency);
			Assert.Equal(20 - hcPrice, _rules.HardCurrency);
			Assert.True(_rules.gameState.Inventory.IsItemEquipped("weapon_assault_01"));
			Assert.True(panel.EquippedPlate.activeSelf);
		}

		[Fact]
		public void ClosingTheConversionDialogBuysNothingAndItsPvPButtonLeadsToPvP()
		{
			Apply(new Cheat { clearCurrency = true });
			// With currency cleared and only 10 third currency, the 50 the grenade pack costs is
			// out of reach, so the conversion dialog opens.
			Apply(new Cheat { addTC = 10, addHC = 20 });
			var plate = Plate("item_s_grenade_small_pack");

			BuyOn(plate);
			var dialog = Top<CurrencyConversionDialog>();
			Assert.True(dialog.GoToPVPButton.activeSelf);
			// For this shortfall the dialog offers PvP and hides the base upgrade route.
			Assert.False(dialog.GoToBaseUpgradeButton.activeSelf);
			Tap(dialog.transform.Find("CloseButton").gameObject);

			Assert.True(dialog == null);
			Assert.Equal(10, _rules.ThirdCurrency);
			Assert.Equal(0, _rules.GetAmount("sticky_grenade"));

			// A second attempt opens the dialog again, this time to follow its PvP button.
			BuyOn(plate);
			Tap(Top<CurrencyConversionDialog>().GoToPVPButton);

			Assert.IsType<PVPLandingScreen>(_screens.GetCurrentScreen());
		}

		[Fact]
		public void ShortOfHardCurrencyTheBankOpensAndItsPurchaseEndsCancelled()
		{
			Apply(new Cheat { clearCurrency = true });
			// One hard currency is too little for the knife pack, so the bank opens instead of a
			// purchase.
			Apply(new Cheat { addHC = 1 });
			var plate = Plate("item_knife_small_pack");

			Tap(plate.BuyButton.gameObject);
			Runner.Run(1f);
			var bank = Top<BankDialog>();
			Tap(bank.Grid.GetComponentInChildren<BankIAPPlate>().transform.Find("ButtonBuy").gameObject);
			// Waits up to 5 s for the purchase's answer, which ends in the cancelled-transaction
			// dialog with hard currency unchanged and no wait dialog left.
			Assert.True(Runner.RunUntil(() => ModalDialog.Top is StandardDialog, 5f));

			var dialog = Top<StandardDialog>();
			Assert.Equal(Strings.GetString("LID_CANCELLED_TRANSACTION_TITLE"), dialog.Title.nonLocalizedText);
			Assert.Equal(1, _rules.HardCurrency);
			Assert.Null(Object.FindObjectOfType<DialogWait>());
		}

		[Fact]
		public void AnItemPackGrantsItsContents()
		{
			var plate = OpenTile<StoreScreen>("Packs").ItemsGrid.GetComponentsInChildren<ItemPackContentPlate>().Single(p => p.Item.id == "pack_offer_sniper");

			BuyOn(plate);

			Assert.Equal(0, _rules.HardCurrency);
			Assert.True(_rules.gameState.Inventory.HasWeapon("weapon_sniper_02"));
			// The sniper pack spends all 20 hard currency and grants the weapon and 3 knives,
			// after which a story dialog is on top.
			Assert.Equal(3, _rules.GetAmount("knife"));
			Assert.IsType<StoryDialog>(ModalDialog.Top);
		}

		[Fact]
		public void AMysteryBoxListsWhatItMayDropAndBuyingItGrantsOneOfThem()
		{
			var panel = OpenTile<StoreScreen>("Boxes").Contents.OfType<StoreScreenContentMysteryBox>().Single();

			// The box lists its three possible drops in this order.
			Assert.Equal(new[] { "item_knife_small_pack", "item_medkit_small_pack", "item_sniper_02" }, panel.ItemsGrid.GetComponentsInChildren<MysteryBoxContentItemPlate>().Select(p => p.Item.id));

			BuyOn(panel);

			// The box costs 10 of the 20 hard currency.
			Assert.Equal(10, _rules.HardCurrency);
			// A pack drop adds 3 of its item and the weapon counts once, so exactly one drop gives
			// 1. For example, a knife drop gives 3 / 3 = 1, plus 0 for the medkit and 0 for the
			// weapon.
			int drops = _rules.GetAmount("knife") / 3 + _rules.GetAmount("medkit") / 3 + (_rules.gameState.Inventory.HasWeapon("weapon_sniper_02") ? 1 : 0);
			Assert.Equal(1, drops);
			// The Drop area shows the one item that was dropped, and the inventory must hold it.
			var dropped = panel.transform.Find("Drop").GetComponentsInChildren<MysteryBoxContentItemPlate>().Single().Item;
			Assert.True(_rules.gameState.Inventory.HasItem(dropped.Get_item_id()));
			Assert.Null(Object.FindObjectOfType<DialogWait>());
		}

		[Fact]
		public void AnOwnedWeaponsUpgradeButtonOpensItsUpgradesWhereOneIsBought()
		{
			var panel = Weapon("item_sniper_01");

			Tap(panel.UpgradeButton);
			var upgrades = Assert.IsType<UpgradesScreen>(_screens.GetCurrentScreen());
			BuyOn(upgrades.UpgradesGrid.GetComponentsInChildren<UpgradePlate>().First());

			// The scope upgrade costs 200 soft currency and starts a timed watchdog item instead
			// of finishing at once.
			Assert.Equal(300, _rules.SoftCurrency);
			Assert.NotNull(Env.watchdog.GetItem("item_upgrade_sniper_01_scope"));

			// The speed-up costs the time left converted to hard currency: 3 with ~600 s left, 2 with ~300 s.
			var speedUp = upgrades.UpgradesGrid.GetComponentsInChildren<UpgradePlate>().First().GetComponentInChildren<ButtonBuy>();
			Assert.Equal("3", speedUp.Number.nonLocalizedText);
			// After 300 s of frames the remaining time converts to 2 hard currency.
			Runner.Run(300f);
			Assert.Equal("2", speedUp.Number.nonLocalizedText);
			Tap(speedUp.gameObject);
			Runner.Run(1f);

			// The speed-up costs 2 of the 20 hard currency, leaving 18, and completes the upgrade.
			Assert.Equal(18, _rules.HardCurrency);
			Assert.True(_rules.IsUpgradePurchaised("upgrade_sniper_01_scope"));
		}

		[Fact]
		public void TheTopBoardsEnergyButtonSellsARefillThatIsThenUsed()
		{
			Apply(new Cheat { clearEnergy = true });

			Tap(_screens.TopBoard.transform.Find("EnergyButton").gameObject);
			// After clearing energy, exactly one energy plate is not Full.
			var plate = Top<EnergyDialog>().GetComponentsInChildren<EnergyItemPlate>().Single(p => !p.Full);
			BuyOn(plate);

			// The refill costs 5 hard currency (20 to 15) and goes into stock as one item.
			Assert.Equal(15, _rules.HardCurrency);
			Assert.Equal("1", plate.Amount.nonLocalizedText);

			Tap(plate.ButtonUse);

			// Using the refill moves it from stock into energy, and the plate shows its buy button
			// again.
			Assert.Equal(1, _rules.GetEnergy());
			Assert.Equal(0, _rules.GetAmount("energy"));
			Assert.True(plate.ButtonBuy.gameObject.activeSelf);
		}

		[Fact]
		public void ARefillGivenWhileTheEnergyDialogIsOpenShowsOnItsPlate()
		{
			Apply(new Cheat { clearEnergy = true });
			Tap(_screens.TopBoard.transform.Find("EnergyButton").gameObject);
			var plate = Top<EnergyDialog>().GetComponentsInChildren<EnergyItemPlate>().Single(p => !p.Full);

			// Grants the refill directly while the dialog is open; the plate updates without the
			// dialog being reopened.
			Env.play.RewardItem(plate.Item, CountableItem.Type.hc);

			Assert.Equal("1", plate.Amount.nonLocalizedText);
			Assert.True(plate.ButtonUse.activeSelf);
		}

		[Fact]
		public void TheStoreBadgeShowsOnItsTabTileAndCategoryUnlessTheTabIsLocked()
		{
			var board = _screens.BottomBoard;
			// StoreLocked is static, so the finally block unlocks the store again whatever
			// happens.
			TutorialProps.StoreLocked = true;
			try
			{
				_screens.SwitchTo<LandingScreen>(true);
				Tap(board.StoreButton.gameObject);

				// Tapping the locked store button leaves the landing screen current and shows its
				// lock, and the badge stays hidden.
				Assert.IsType<LandingScreen>(_screens.GetCurrentScreen());
				Assert.True(board.StoreButton.GetComponent<LockableButton>().Lock.activeSelf);
				Assert.False(board.StoreBadge.activeSelf);
			}
			finally
			{
				TutorialProps.StoreLocked = false;
			}

			// Switching again refreshes the bottom board, which now shows the NEW badge.
			_screens.SwitchTo<LandingScreen>(true);
			Assert.True(board.StoreBadge.activeSelf);
			Assert.Equal("NEW", board.StoreBadgeLabel.nonLocalizedText);
			Tap(board.StoreButton.gameObject);
			var tile = Assert.IsType<StoreCategoriesScreen>(_screens.GetCurrentScreen()).EquipmentPlate;
			Assert.True(tile.BadgeLabel.gameObject.activeSelf);
			Assert.Equal("NEW", tile.BadgeLabel.nonLocalizedText);
			Tap(tile.gameObject);
			var knives = _screens.GetCurrentScreen().transform.Find("Categories/Knives").GetComponent<CountableCategoryPlate>();
			Assert.True(knives.Badge.activeSelf);
			Assert.Equal("NEW", knives.BadgeLabel.nonLocalizedText);
		}

		[Fact]
		public void AOneTimePackOfferAfterALostMissionShowsOnce()
		{
			// Removes any PlayerPrefs entry under the offer's id left by an earlier run, so the
			// first call can show the offer.
			PlayerPrefs.DeleteKey("offer_starter_after_loss");
			// mission_1_02 is set as the last played mission, the lost mission the offer follows.
			_rules.gameState.LastPlayedMissionID = "mission_1_02";

			Env.play.TryToShowOneTimeOffer();
			var dialog = Top<OneTimeOfferDialogPack>();
			Assert.Equal("pack_starter", dialog.GetComponentInChildren<ItemPackContentPlate>().Item.id);
			Tap(dialog.transform.Find("CloseButton").gameObject);
			// After the first showing is closed, a second call shows nothing.
			Env.play.TryToShowOneTimeOffer();

			Assert.Null(Object.FindObjectOfType<OneTimeOfferDialogPack>());
		}

		[Fact]
		public void AVideoOffersWaitDialogHoldsItsRewardMailUntilClosed()
		{
			var wait = CVAOfferDialog.Create(null, CVAOfferDialog.DialogType.WAIT);
			// While a wait dialog is open, Create with WAIT returns that same dialog.
			Assert.Same(wait, CVAOfferDialog.Create(null, CVAOfferDialog.DialogType.WAIT));
			var mail = new zenmetor.Telbeto.MailMessage { id = "cva-1", subject = "CVAOffer", body = "{\"offersIds\": [\"cva_pve_win\"]}" };

			// The reward mail arrives while the wait dialog is open. No knives are granted until
			// it closes; then 3 arrive and a REWARD dialog replaces it.
			Env.play.AddRewardFrom(new[] { mail });
			Assert.Equal(0, _rules.GetAmount("knife"));
			Tap(wait.transform.Find("CloseButton").gameObject);

			Assert.Equal(3, _rules.GetAmount("knife"));
			Assert.Equal(CVAOfferDialog.DialogType.REWARD, Top<CVAOfferDialog>().cvaDialogType);
			Assert.Null(CVAOfferDialog.GetActiveWaitDialog());
		}

		[Fact]
		public void RatingFromTheRatePromptIsRecordedAndClosesIt()
		{
			Tap(RateMeDialog.Create().transform.Find("RateButton").gameObject);
			Runner.Run(1f);

			Assert.True(_rules.gameState.RatedOrDenied);
			Assert.Null(Object.FindObjectOfType<RateMeDialog>());
		}

		[Fact]
		public void APlateOnSaleShowsBothPricesAndCountsDownToTheSaleEnd()
		{
			System.DateTime now = Env.serverTime.UtcNow;
			// A schedule that sells the light armor for 150 soft currency, starting 1 s from
			// server time and ending an hour later. The 3 s run lets the sale start.
			string schedule = "{\"patches\":[{\"changes\":[{\"id\":\"item_armor_light\",\"property\":\"new_price_SC\",\"value\":150}]," +
				"\"timings\":[{\"start\":\"" + now.AddSeconds(1).ToString("o") + "\",\"end\":\"" + now.AddHours(1).ToString("o") + "\"}]}]}";
			try
			{
				Env.overrides.Init(System.Text.Encoding.UTF8.GetBytes(schedule), Env.OnOverrideChanged);
				Runner.Run(3f);
				var plate = Plate("item_armor_light");
				string left = plate.SaleTimer.Label.nonLocalizedText;
				// Two more seconds must change the countdown label.
				Runner.Run(2f);

				Assert.False(plate.BuyButton.gameObject.activeSelf);
				Assert.Equal("300", plate.BuyButtonSale.RegularPrice.nonLocalizedText);
				Assert.True(plate.SaleTimer.gameObject.activeInHierarchy);
				Assert.NotEqual(left, plate.SaleTimer.Label.nonLocalizedText);

				BuyOn(plate.BuyButtonSale);

				// The sale price is paid: 500 - 150 = 350.
				Assert.Equal(350, _rules.SoftCurrency);
			}
			finally
			{
				// Loads an empty schedule and refreshes the references, so later tests see regular
				// prices.
				Env.overrides.Init(System.Text.Encoding.UTF8.GetBytes("{}"), Env.OnOverrideChanged);
				Env.play.RefreshAllReferences();
			}
		}

		[Fact]
		public void AWeaponInAMysteryBoxRedirectsToTheBox()
		{
			var panel = Weapon("item_sniper_02");

			Assert.Equal(Strings.GetString("LID_GO_TO_MYSTERY"), panel.RedirectButtonLabel.nonLocalizedText);
			// A weapon sold only in a box gets no buy button, only the redirect.
			Assert.Null(panel.TopButtonPosition.GetComponentInChildren<ButtonBuy>());
			Tap(panel.RedirectButton);

			var store = Assert.IsType<StoreScreen>(_screens.GetCurrentScreen());
			// The redirect opens the store on the box_weapons tab with the box panel showing.
			Assert.Equal("box_weapons", store.GetComponentsInChildren<StoreItemTab>().Single(t => t.Selected.activeSelf).Item.id);
			Assert.True(store.Contents.OfType<StoreScreenContentMysteryBox>().Single().gameObject.activeSelf);
		}

		[Fact]
		public void TheEquipmentStoreSellsTheShieldWhichThePvPShieldPlateThenShowsOn()
		{
			Tap(Plate("item_shield_day").BuyButton.gameObject);
			Runner.Run(1f);
			Tap(_screens.BottomBoard.PVPButton.gameObject);
			var plate = _screens.GetCurrentScreen().GetComponentInChildren<ShieldPlate>();

			// The day shield costs 10 of the 20 hard currency, and the save matches.
			Assert.Equal(10, _rules.HardCurrency);
			Assert.Equal("10", _screens.TopBoard.HardCurrencyLabel.GetComponent<UILabel>().text);
			Assert.Equal(10, ModelFixture.Saved().Inventory.HardCurrency);
			Assert.Contains(ModelFixture.Saved().WatchdogItems, i => i.Id == "shield_day");
			Assert.Equal("Shield is ON", plate.Status.nonLocalizedText);
			// The shield lasts a day, so its timer starts at 23:59:5 followed by the last seconds
			// digit.
			Assert.StartsWith("23:59:5", plate.Timer.Timer.Label.nonLocalizedText);
		}

		[Fact]
		public void TheBaseTileSellsABaseUnitSetWhichBecomesTheBasesSet()
		{
			// The 400 added to the new player's 100 third currency is exactly the set's price,
			// leaving 0.
			Apply(new Cheat { addTC = 400 });
			var plate = OpenTile<StoreScreen>("Base").ItemsGrid.GetComponentsInChildren<BigItemPlate>().Single(p => p.Item.id == "item_unitset_elite");

			Tap(plate.BuyButton.gameObject);
			Runner.Run(1f);

			Assert.Equal(0, _rules.ThirdCurrency);
			Assert.True(plate.EquippedPlate.activeSelf);
			Assert.Equal("unitset_elite", Env.play.GetEquippedBaseDescriptor().unitSetId);
			GameState saved = ModelFixture.Saved();
			Assert.Equal(0, saved.Inventory.ThirdCurrency);
			Assert.Equal("unitset_elite", saved.Inventory.GetEquippedBaseUnitSet());
		}

		[Fact]
		public void HeavyArmorOnABigPlateIsBoughtForHardCurrencyAtLevelOneAndSaved()
		{
			// The heavy armor can be bought at level one; it costs all 20 hard currency.
			Assert.Equal(1, _rules.GetPlayerLevel());
			var plate = Plate("item_armor_heavy");

			Tap(plate.BuyButton.gameObject);
			Runner.Run(1f);

			Assert.Equal(0, _rules.HardCurrency);
			Assert.True(plate.EquippedPlate.activeSelf);
			GameState saved = ModelFixture.Saved();
			Assert.Equal(0, saved.Inventory.HardCurrency);
			Assert.Equal("armor_heavy", saved.Inventory.EquippedArmor);
		}

		[Fact]
		public void TheTopBoardTitlesAStoreAndItsBackButtonReturnsToTheCategories()
		{
			OpenTile<EquipmentStoreScreen>("Equipment");
			var top = _screens.TopBoard;

			Assert.Equal(Strings.GetString("LID_CATEGORY_EQUIPMENT"), top.Title.nonLocalizedText);
			// Back returns to the categories, which show their own title and no back button.
			Tap(top.BackButton);

			Assert.IsType<StoreCategoriesScreen>(_screens.GetCurrentScreen());
			Assert.Equal(Strings.GetString("LID_STORE_CATEGORIES_SCREEN_TITLE"), top.Title.nonLocalizedText);
			Assert.False(top.BackButton.activeSelf);
		}

		[Fact]
		public void ATwoButtonDialogLabelsItsButtonsAndRunsTheTappedChoice()
		{
			int yes = 0, no = 0;
			var dialog = StandardDialog.CreateTwoButton("T", "M", () => yes++, () => no++, "BUY", "LATER");

			Assert.True(dialog.YesNoGroup.activeSelf);
			Assert.Equal("BUY", dialog.transform.Find("YesNoGroup/ButtonYes/Label").GetComponent<UILabel>().text);
			Assert.Equal("LATER", dialog.transform.Find("YesNoGroup/ButtonNo/Label").GetComponent<UILabel>().text);
			Tap(dialog.transform.Find("YesNoGroup/ButtonNo").gameObject);

			// The tuple compares both counters at once: No ran once, Yes never ran, and the dialog
			// is destroyed.
			Assert.Equal((0, 1), (yes, no));
			Assert.True(dialog == null);
		}
	}
}
