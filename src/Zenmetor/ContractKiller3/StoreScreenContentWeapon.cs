/*
 * Shows one weapon in the store. OnActivate resolves the store item's entity as a weapon, loads
 * its store model when the asset bundle is current, fills four parameter plates by weapon type,
 * and shows power, tier and the controls. Refresh re-runs UpdateButtons after a purchase, after
 * equipping, and on each leaderboards-updated message received while active. The _weapon field
 * exists only between OnActivate and OnDeactivate. A purchase goes through Env.play.TryToBuy with
 * Buy as its callback, which then equips the weapon when the rules allow.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public class StoreScreenContentWeapon : StoreScreenContent, Message.ISubscriber, MessageLeaderboardsUpdated.ISubscriber
	{
		public LabelLocalization ItemName;
		public LabelLocalization PowerLabelLocalization;
		public LabelLocalization MaxPowerLabelLocalization;
		public UILabel PowerLabel;
		public Color PowerColor;
		public Color UpgradedPowerColor;
		public GameObject TierPlate;
		public LabelLocalization TierLabel;
		public List<WeaponParameterPlate> Parameters;
		public GameObject EquipButton;
		public GameObject EquippedPlate;
		public GameObject UpgradeButton;
		public GameObject RedirectButton;
		public LabelLocalization RedirectButtonLabel;
		public LabelLocalization OrLabel;
		public GameObject LockedPlate;
		public LabelLocalization LockedLabel;
		public StoreScreenModelRotator ModelRotator;
		public Transform TopButtonPosition;
		public Transform BottomButtonPosition;

		/// <summary>
		/// Assigned in OnActivate and nulled in OnDeactivate; UpdatePower, UpdateTier and OnUpgrade
		/// check it for null before use.
		/// </summary>
		private PlayerWeaponRef _weapon;

		public override bool IsForStoreItem(StoreItemRef storeItem)
		{
			// Matches only when the referenced entity is a PlayerWeaponRef; a null lookup result
			// also yields false, because `is` is false for null.
			string id = storeItem.Get_item_id();
			EntityRef item = Env.play.reference.Get<EntityRef>(id);
			return item is PlayerWeaponRef;
		}

		public override void Refresh()
		{
			base.Refresh();
			UpdateButtons();
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			// Paired with UnsubscribeFromAll in OnDeactivate, so leaderboard refreshes reach this
			// view only while it is active.
			GameMessenger.Get<MessageLeaderboardsUpdated>().Subscribe(this);

			string id = _storeItem.Get_item_id();
			_weapon = Env.play.reference.Get<EntityRef>(id) as PlayerWeaponRef;
			// The model loads only when the bundle is UpToDate; any other status clears the
			// rotator, and UpdateButtons then hides all controls for the same status.
			if (_bundleStatus == DLC.AssetBundlePack.Status.UpToDate)
			{
				ModelRotator.Init(_weapon.prefab_store);
			}
			else
			{
				ModelRotator.Clear();
			}
			bool hasWeapon = Env.play.rules.gameState.Inventory.HasWeapon(_weapon.id);
			var reference = Env.play.reference;
			var weaponUpgrades = Env.play.rules.gameState.Inventory.GetWeaponUpgrades();
			var upgrades = InventoryUtils.GetUpgradesRef<WeaponUpgradeRef>(reference, weaponUpgrades, id);
			// An owned weapon shows the player's own descriptor; an unowned one gets a new
			// descriptor built from its id and the upgrade refs matching that id in the inventory.
			var descriptor = hasWeapon ? GetDescriptor() : new PlayerWeaponDescriptor(id, upgrades);

			// Each listed type fills exactly four slots: Heavy swaps reload time for overheat
			// time, and Energy shows per-charge damage, charge rate and max charges. Any other
			// type leaves the plates as they were.
			Assertion.Check(Parameters.Count == 4);
			switch (_weapon.type)
			{
				case WeaponType.Assault:
				case WeaponType.Sniper:
					Parameters[0].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.damage));
					Parameters[1].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.fire_rate));
					Parameters[2].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.clip_size));
					Parameters[3].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.reload_time));
					break;
				case WeaponType.Heavy:
					Parameters[0].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.damage));
					Parameters[1].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.fire_rate));
					Parameters[2].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.clip_size));
					Parameters[3].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.overheat_time));
					break;
				case WeaponType.Energy:
					Parameters[0].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.damage_per_charge));
					Parameters[1].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.charges_per_second));
					Parameters[2].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.clip_size));
					Parameters[3].Init(descriptor, WeaponParameter.id(WeaponParameter.Type.max_charges));
					break;
			}

			ModelRotator.gameObject.SetActive(true);

			ItemName.nonLocalizedText = Env.play.GetLocalizedName(_storeItem);

			UpdatePower();
			UpdateTier();

			UpdateButtons();
		}

		protected override void OnDeactivate()
		{
			base.OnDeactivate();

			GameMessenger.UnsubscribeFromAll(this);
			ModelRotator.Clear();

			_weapon = null;
		}

		protected override Transform GetBuyButtonPosition()
		{
			// With no buy buttons yet the next one goes to TopButtonPosition; with one or more it
			// goes to BottomButtonPosition.
			return _buyButtons.Count == 0 ? TopButtonPosition : BottomButtonPosition;
		}

		protected override void OnBuy(CountableItem.Type currency, int price)
		{
			Env.play.TryToBuy(_storeItem, currency, price, true, Buy);
		}

		protected void Buy(StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion)
		{
			// The purchase is recorded first, so the inventory holds the weapon before equipping
			// is checked and before Refresh redraws the owned state.
			Env.play.BuyWeapon(storeItem, currency, price, withConversion);
			EquipIfPossible();
			Refresh();
			OnRefreshInvoked();
			UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
			GameMessenger.Get<MessageItemBought>().Send(storeItem.id, CountableItem.id(currency));
		}

		void UpdatePower()
		{
			if (_weapon != null)
			{
				int weaponPower = Env.play.GetShownPower(_weapon);
				// The colour marks whether any upgrade is applied, while the label shows the shown
				// power rather than the base power.
				PowerLabel.color = Env.play.IsWeaponUpgraded(_weapon.id) ? UpgradedPowerColor : PowerColor;
				PowerLabelLocalization.nonLocalizedText = weaponPower.ToString();
				// Base power plus the power of all upgrades; for example 120 plus 30 gives a
				// maximum of 150.
				var maxPower = _weapon.power + Env.play.GetMaxUpgradesPower(_weapon.id);
				MaxPowerLabelLocalization.nonLocalizedText = maxPower.ToString();
			}
		}

		void UpdateTier()
		{
			// Without a weapon the tier is 0, which hides the plate, although the label is still
			// formatted.
			float tier = _weapon != null ? Env.play.GetTier(_weapon.id) : 0;
			TierPlate.SetActive(tier > 0);
			TierLabel.nonLocalizedText = Strings.GetStringFormat("LID_TIER", tier);
		}

		void UpdateButtons()
		{
			var id = _storeItem.Get_item_id();
			InventoryRef inventory = Env.play.rules.gameState.Inventory;
			bool exists = inventory.HasItem(id);
			// Counts as equipped only when the item is also owned.
			bool isEquipped = inventory.IsItemEquipped(id) && exists;

			bool showRedirect = false;
			if (_storeItem.Get_redirect_enabled())
			{
				MysteryBoxRef mbox = Env.play.GetMysteryBoxWithContent(_storeItem);
				PVPEventRef eventRef = Env.play.GetCurrentEventWithReward(_storeItem);
				ItemPackRef pack = Env.play.GetItemPackWithContent(_storeItem);
				// A redirect is offered only for an unowned item found in a mystery box, a current
				// event reward or an item pack.
				showRedirect = (eventRef != null || mbox != null || pack != null) && !exists;
				if (showRedirect)
				{
					// The label follows the same priority as OnRedirect: mystery box, then event,
					// then pack.
					RedirectButtonLabel.nonLocalizedText = mbox != null ? Strings.GetString("LID_GO_TO_MYSTERY") : eventRef != null ? Strings.GetString("LID_GO_TO_EVENT") : Strings.GetString("LID_GO_TO_SPECIAL");
				}
			}
			RedirectButton.SetActive(showRedirect);

			int neccessaryLevel = Env.play.GetUnlockLevel(_storeItem);
			// A redirect takes precedence over the level lock, so a redirectable item never shows
			// the lock plate.
			bool showLocked = !exists && neccessaryLevel > _level && !showRedirect;
			LockedPlate.SetActive(showLocked);
			if (showLocked)
			{
				LockedLabel.nonLocalizedText = Strings.GetStringFormat("LID_LOCK_LEVEL", neccessaryLevel);
				HideBuyButtons();
			}
			else if (Env.play.rules.CanBeAdded(id) && !showRedirect)
			{
				GenerateBuyButtons();
			}
			else
			{
				HideBuyButtons();
			}

			bool showEquip = exists && !isEquipped;
			EquipButton.SetActive(showEquip);
			EquippedPlate.SetActive(isEquipped);

			bool showUpgrade = exists && !TutorialProps.HideWeaponUpgrade;
			SetUpgradeButtonVisible(showUpgrade);

			// The "or" label appears only between exactly two buy buttons.
			OrLabel.gameObject.SetActive(_buyButtons.Count == 2);

			// This runs last, so an outdated bundle overrides every state set above; buy buttons
			// are disabled rather than hidden.
			if (_bundleStatus != DLC.AssetBundlePack.Status.UpToDate)
			{
				HideAllControls();
			}
		}

		protected override void HideBuyButtons()
		{
			base.HideBuyButtons();
			// Keeps the "or" label from staying visible once no buy buttons are shown.
			OrLabel.gameObject.SetActive(false);
		}

		void HideAllControls()
		{
			EquipButton.SetActive(false);
			EquippedPlate.SetActive(false);
			LockedPlate.SetActive(false);
			SetUpgradeButtonVisible(false);
			_buyButtons.ForEach(b => b.SetEnabled(false));
		}

		void SetUpgradeButtonVisible(bool visible)
		{
			UpgradeButton.SetActive(visible);
		}

		PlayerWeaponDescriptor GetDescriptor()
		{
			return Env.player.GetWeapon(_storeItem.Get_item_id());
		}

		public void OnEquip()
		{
			// After equipping, this refreshes the view and also calls OnRefreshInvoked, the same
			// sequence Buy uses.
			Equip();
			Refresh();
			OnRefreshInvoked();
		}

		void EquipIfPossible()
		{
			if (Env.play.rules.CanItemBeEquipped(_storeItem.Get_item_id()))
			{
				Equip();
			}
		}

		void Equip()
		{
			Env.play.EquipItem(_weapon.id);
		}

		public void OnUpgrade()
		{
			if (_weapon != null)
			{
				var descriptor = GetDescriptor();
				// The player's descriptor, with its current upgrades, is passed to the upgrades
				// screen when the switch initialises it.
				Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(descriptor));
			}
			else
			{
				Assertion.Fail("Can't upgrade item {0}!", _storeItem);
			}
		}

		public void OnRedirect()
		{
			// Sources are checked in the order used for the redirect label, and the first match
			// decides the screen; when none matches, nothing happens.
			MysteryBoxRef mbox = Env.play.GetMysteryBoxWithContent(_storeItem);
			if (mbox != null)
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
				{
					(s as StoreScreen).Init(mbox.Get_category_id(), false);
					(s as StoreScreen).Select(mbox.Get_item_id());
				});
				return;
			}
			PVPEventRef e = Env.play.GetCurrentEventWithReward(_storeItem);
			if (e != null)
			{
				ScreensManager.Instance.SwitchTo<PVPLandingScreen>();
				return;
			}
			ItemPackRef pack = Env.play.GetItemPackWithContent(_storeItem);
			if (pack != null)
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(s =>
				{
					(s as StoreScreen).Init(pack.Get_category_id(), false);
					(s as StoreScreen).Select(pack.Get_item_id());
				});
				return;
			}
		}
		#region Message event handlers

		public void OnLeaderboardsUpdated()
		{
			// Refresh re-runs UpdateButtons, so the controls are rebuilt from the current
			// inventory and redirect state.
			Refresh();
		}
		#endregion
	}
}
