/*
 * Applies the game's rules to a player's GameState, using an IReference of static definitions for
 * levels, store items, missions, upgrades, conversions and offers. Every rule reads those
 * definitions and changes the one shared _gameState: experience and level-ups, store purchase
 * checks and grants, currency gains and spending (with hc conversion), energy and supply that
 * build up over time, missions, duels, upgrades, shields and offers. Timed effects are
 * WatchdogItem entries with an expiration time; they carry upgrade timers, limited-time offers and
 * shields. Most changes notify the IPlayRulesCallbackReceiver, and economy events go to
 * Env.kontagent. Mission and duel calls must come in order: StartMission before FinishMission, and
 * StoreDuelData before StartDuel and FinishDuel, because the later calls read ActiveMissionID or
 * ActiveDuelData.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Holds one GameState and the reference data. Every public rule changes that same instance,
	/// which only AssignGameState or the deleteSave cheat replace.
	/// </summary>
	public class PlayRules
	{
		#region public variables
		public GameState gameState { get { return _gameState; } }
		public IReference reference { get { return _ref; } }

		/// <summary>
		/// Logger for mission, duel and reward messages; its constructor gives it the name under
		/// which this class's messages are reported.
		/// </summary>
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.PlayRules");
			}
		}
		#endregion

		#region private fields
		private GameState _gameState;
		private IReference _ref;
		/// <summary>
		/// Told about equips, added weapons and countables, currency balance changes and new
		/// watchdog items, so outside code can follow state changes.
		/// </summary>
		private IPlayRulesCallbackReceiver _callbackReceiver;
		#endregion

		#region constructors
		public PlayRules(IReference reference, GameState gameState, IPlayRulesCallbackReceiver callbackReceiver)
		{
			_ref = reference;
			_callbackReceiver = callbackReceiver;
			// AssignGameState runs after the fields are set; _gameState is still null here, so the
			// incoming state's nickname is kept as it is.
			AssignGameState(gameState);
		}
		#endregion

		#region public properties
		public int SoftCurrency
		{
			get { return _gameState.Inventory.SoftCurrency; }
		}

		public int HardCurrency
		{
			get { return _gameState.Inventory.HardCurrency; }
		}

		public int ThirdCurrency
		{
			get { return _gameState.Inventory.ThirdCurrency; }
		}
		#endregion

		#region public methods
		/// <summary>
		/// Replaces the whole state but keeps the local nickname. Whenever the previous state had a
		/// non-null nickname, that nickname and its nicknameChanged flag overwrite the incoming
		/// state's values. Example: local "Ace" and incoming "Bob" give a new state named "Ace".
		/// </summary>
		public void AssignGameState(GameState gameState)
		{
			// keep the nickname if we have it locally and the assigned game state doesn't have one
			string oldNickname = null;
			// This starting value matters only when a previous state exists, because oldNickname
			// stays null otherwise and nothing is copied.
			bool oldNicknameChanged = gameState.nicknameChanged;
			if (_gameState != null)
			{
				oldNickname = _gameState.nickname;
				oldNicknameChanged = _gameState.nicknameChanged;
			}
			
			_gameState = gameState;

			if (oldNickname != null)
			{
				_gameState.nickname = oldNickname;
				_gameState.nicknameChanged = oldNicknameChanged;
			}
		}

		/// <summary>
		/// Counts the purchase and adds its default price to RealMoneySpent before granting the
		/// linked store item. fromIap = true makes a currency item be logged with
		/// CurrencySource.IAP.
		/// </summary>
		public void PurchaseIAP(IAPRef iap)
		{
			float iap_price = iap.Get_default_price();
			AppLogger.Info("Trying to buy iap: {0} product: {1} price: {2}", iap.id, iap.Get_product_id(), iap_price);
			_gameState.PlayerData.IAPsPurchased += 1;
			_gameState.PlayerData.RealMoneySpent += iap_price;
			StoreItemRef storeItem = this.reference.Get<StoreItemRef>(iap.Get_store_item_id());
			AddStoreItemGeneric(storeItem, true);
		}

		public int GetPlayerLevel()
		{
			return GetPlayerLevelRef().level_index;
		}

		public PlayerLevelRef GetPlayerLevelRef()
		{
			// The level is never stored; it is derived each time from the current Experience
			// total.
			return GetLevelRef(_ref, _gameState.PlayerData.Experience);
		}

		public RewardRef GetLevelUpReward(int level)
		{
			return GetLevelUpReward(_ref, level);
		}

		/// <summary>
		/// Picks the highest level_index among the levels whose level_experience is at or below the
		/// given XP. Example: levels 1@0, 2@100 and 3@250 with 180 XP leave levels 1 and 2 as
		/// candidates, so level 2 is returned. The assertion fires when no level qualifies.
		/// </summary>
		private static PlayerLevelRef GetLevelRef(IReference reference, int experience)
		{
			List<PlayerLevelRef> levels = reference.GetAll<PlayerLevelRef>().FindAll(
				l => (l.level_experience <= experience));
			Assertion.Check(levels.Count > 0, "Cannot find PlayerLevelRef for XP {0}!", experience);
			PlayerLevelRef maxLevel = null;
			foreach (var item in levels)
			{
				if ((maxLevel == null) || (item.level_index > maxLevel.level_index))
				{
					maxLevel = item;
				}
			}
			return maxLevel;
		}

		private static RewardRef GetLevelUpReward(IReference reference, int level)
		{
			return GetPlayerLevelRef(reference, level).level_reward;
		}

		/// <summary>
		/// Looks a level up by its level_index, not by experience; Find returns null when no level
		/// has that index.
		/// </summary>
		public static PlayerLevelRef GetPlayerLevelRef(IReference reference, int level)
		{
			return reference.GetAll<PlayerLevelRef>().Find(lev => lev.level_index == level);
		}

		/// <summary>
		/// Every level crossed is handled on its own: analytics, the level's reward and its
		/// limited-time offers. Example: going from level 3 to 5 handles 4, then 5. A reward's xp
		/// calls AddExperience again. Because this call has already stored the new experience, the
		/// nested call starts at newLevel and handles only the levels above it.
		/// </summary>
		public void AddExperience(int experience, DateTime now)
		{
			int oldLevel = GetPlayerLevel();
			_gameState.PlayerData.Experience += experience;
			int newLevel = GetPlayerLevel();
			if (newLevel > oldLevel)
			{
				for (int level = oldLevel + 1; level <= newLevel; level++ )
				{
					Env.kontagent.PROG__LEVEL_UP(level);
					RewardRef levelUpReward = this.GetLevelUpReward(level);
					if (levelUpReward != null)
					{
						GiveReward(levelUpReward, now);
					}

					CheckForNewLimitedTimeOffersForLevel(level, now);
				}

				// Resetting the find count makes GetPvpFindPrice start again at the first entry of
				// the new level's price list.
				_gameState.consecutivePvpFinds = 0;
			}
		}

		public bool CanBeBought(string itemId, CountableItem.Type currency, int price, DateTime currentTime)
		{
			return CanBeBought(itemId, currency, price, false, currentTime);
		}

		/// <summary>
		/// Checks a purchase the client asks for at a stated price. An hc purchase of a timed item
		/// is an acceleration when the target is an upgrade that is already owned, or when a timer
		/// for this store item is already running. An acceleration must cover the hc value of the
		/// remaining time. Any other purchase must match the listed price exactly and must not be
		/// level-locked for that currency. Both kinds then need enough currency, possibly through
		/// conversion.
		/// </summary>
		public bool CanBeBought(string itemId, CountableItem.Type currency, int price, bool allowConversion, DateTime currentTime)
		{
			StoreItemRef item = _ref.Get<StoreItemRef>(itemId);

			EntityRef itemRef = _ref.Find<EntityRef>(item.Get_item_id());
			bool isHC = currency == CountableItem.Type.hc;
			bool isTimed = item.Get_timer() > 0;
			bool isTimedHC = isHC && isTimed;
			// An owned upgrade fails IsUpgradeAvailable, and so CanBeBought(item, false); this
			// flag lets a timed hc purchase of it through as an acceleration.
			bool isUpgradeHC = ((itemRef is UpgradeRef) && isTimedHC && IsUpgradePurchaised(itemRef.id));


			if (!CanBeBought(item, false) && !isUpgradeHC) // false means we do not check for item level
			{
				return false;
			}

			int convertedPrice = 0;			
			WatchdogItem watchdogItem = GetWatchdogItem(item.id);
			bool isAcceleration = isUpgradeHC ||
			    (watchdogItem != null) && isTimedHC;
			// The remaining timer seconds are priced through the time-to-hc ConversionRef. When
			// isUpgradeHC holds but no timer runs, convertedPrice stays 0.
			if (isAcceleration && watchdogItem != null)
			{
				//  is timed upgrade for hc
				//  calculate what price for this acceleration in HC
				convertedPrice = GetConvertedHCPrice(CountableItem.Type.time, (int)(watchdogItem.ExpirationTime - currentTime).TotalSeconds);
			}
			int playerLevel = GetPlayerLevel();
			if (isAcceleration)
			{
				// An acceleration still honours the hc level lock, but it is not checked against
				// the configured price.
				if ((convertedPrice < 0 ) ||
				    (GetLock(item, currency) > playerLevel))
				{
					return false;
				}
			}
			else
			{
				if (IsPurchaisingLocked(item, currency, playerLevel))
				{
					return false;
				}
			}
			if (isAcceleration)
			{
				// The stated price may be higher than the computed cost of the remaining time, but
				// it must be positive and at least that cost.
				if ( (convertedPrice > price)	||
				     (price <= 0) 				)
				{
					return false;
				}
			}
			else
			{
				// Prices are compared exactly, so a client that still shows a regular price after
				// a new price was set is refused.
				if (GetPrice(item, currency) != price)
				{
					return false;
				}
			}
			// With conversion allowed, a shortfall can be covered by spending hc; otherwise the
			// player must hold the full amount.
			if ((allowConversion && !HasEnoughCurrencyWithConversion(currency, price)) ||
				(!allowConversion && !HasEnoughCurrency(currency, price)))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Hidden items are never buyable. The level check is optional because the
		/// currency-specific checks in the other overload replace it. The last gate asks whether
		/// the player can take one more of the underlying entity.
		/// </summary>
		public bool CanBeBought(StoreItemRef item, bool shouldCheckLevel)
		{
			if (item.Get_hidden())
			{
				return false;
			}
			if (shouldCheckLevel)
			{
				int playerLevel = GetPlayerLevel();
				if (IsPurchaisingLocked(item, playerLevel))
				{
					return false;
				}
			}
			if (!CanBeAdded(item.Get_item_id()))
			{
				return false;
			}
			return true;
		}

		public bool CanArmorBeAdded(string id)
		{
			ArmorRef armorRef = reference.Get<ArmorRef>(id);
			return CanArmorBeAdded(armorRef);
		}
        
        /// <summary>
        /// Armor can be added when it isn't owned, or when the owned copy has taken at least its
        /// durability in damage. Example: durability 100 with 100 damage suffered returns true; 99
        /// returns false.
        /// </summary>
        public bool CanArmorBeAdded(ArmorRef armorRef)
        {
            ArmorData armorData = _gameState.Inventory.GetArmor(armorRef.id);
			if (armorData == null)
			{
				return true;
			}
			else
			{
				return armorData.SufferedDamage >= armorRef.durability;
			}
        }

		/// <summary>
		/// Decides by entity type whether one more can go into the inventory. Countables, weapons
		/// and base unit sets ask the inventory, armor uses the durability rule, and upgrades must
		/// be unowned and unlocked. Shields, currencies, mission sets, mystery boxes and item packs
		/// are always accepted. Any other type, or an id that isn't found, fails the assertion and
		/// returns false.
		/// </summary>
		public bool CanBeAdded(string id)
		{
			EntityRef entityRef = _ref.Find<EntityRef>(id);
			Assertion.Check(entityRef != null);
			// ICountableRef is tested first, so an entity that also matches a later type is
			// treated as a countable.
			if (entityRef is ICountableRef)
			{
				return _gameState.Inventory.CanCountableBeAdded(id);
			}
			if (entityRef is ArmorRef)
			{
				return CanArmorBeAdded(entityRef as ArmorRef);
			}
			if (entityRef is WeaponRef)
			{
				return _gameState.Inventory.CanWeaponBeAdded(id);
			}
			if (entityRef is BaseUnitSetRef)
			{
				return _gameState.Inventory.CanBaseUnitSetBeAdded(id);
			}
			if (entityRef is UpgradeRef)
			{
				return IsUpgradeAvailable(id);
			}
			if (entityRef is ShieldRef)
			{
				return true;
			}
			if (entityRef is CurrencyRef)
			{
				return true;
			}
			if (entityRef is MissionsSetRef)
			{
				return true;
			}
			if (entityRef is MysteryBoxRef)
			{
				return true;
			}
			if (entityRef is ItemPackRef)
			{
                return true;
			}

            Assertion.Fail();
			return false;
		}

		/// <summary>
		/// An item is locked only when it is locked in all three currencies. Example: sc price 0,
		/// hc price 50 with lock 10, tc price 0, at player level 12: hc is open, so the item is not
		/// locked.
		/// </summary>
		public bool IsPurchaisingLocked(StoreItemRef item, int playerLevel)
		{
			return IsPurchaisingLocked(item, CountableItem.Type.sc, playerLevel) &&
				IsPurchaisingLocked(item, CountableItem.Type.hc, playerLevel) &&
				IsPurchaisingLocked(item, CountableItem.Type.tc, playerLevel);
		}

		/// <summary>
		/// A currency is locked when the item has no positive price in it or when that currency's
		/// level lock is above the player's level.
		/// </summary>
		public bool IsPurchaisingLocked(StoreItemRef item, CountableItem.Type currency, int playerLevel)
		{
			return GetPrice(item, currency) <= 0 || GetLock(item, currency) > playerLevel;
		}

		public bool HasEnoughCurrency(CountableItem.Type currency, int price)
		{
			return GetLackOfCurrency(currency, price) <= 0;
		}

		/// <summary>
		/// Enough currency, or a shortfall that can be bought with hc the player already holds.
		/// </summary>
		public bool HasEnoughCurrencyWithConversion(CountableItem.Type currency, int price)
		{
			if (HasEnoughCurrency(currency, price))
			{
				return true;
			}
			else
			{
				int lackOfCurrency = GetLackOfCurrency(currency, price);
				return CanConvertCurrency(currency, lackOfCurrency);
			}	
		}

		/// <summary>
		/// A conversion needs a ConversionRef from the currency to hc with at least two points; the
		/// hc cost of the shortfall is then compared with the hc balance.
		/// </summary>
		public bool CanConvertCurrency(CountableItem.Type currency, int amount)
		{
			if (IsConversionToHCAvailable(currency, amount))
			{
				int hcNeeded = GetConvertedHCPrice(currency, amount);
				return HasEnoughCurrency(CountableItem.Type.hc, hcNeeded);				
			}
			else
			{
				return false;
			}
		}

		public bool IsConversionToHCAvailable(CountableItem.Type currency, int amount)
		{
			// The enum cast works by numeric value, so CountableItem.Type and ConversionRef.Type
			// need matching values for each currency.
			return IsConvertionAvailable((ConversionRef.Type)currency, ConversionRef.Type.hc, amount);
		}

		public int GetConvertedHCPrice(CountableItem.Type currency, int amount)
		{
			return GetConvertedValue((ConversionRef.Type)currency, (ConversionRef.Type)CountableItem.Type.hc, amount);
		}
		
		/// <summary>
		/// Returns how much is missing, never negative. Example: price 120 with 100 sc gives 20;
		/// with 150 sc it gives 0. An unknown currency fails the assertion and counts as no
		/// shortfall.
		/// </summary>
		public int GetLackOfCurrency(CountableItem.Type currency, int price)
		{
			int diff = 0;
			switch (currency)
			{
				case CountableItem.Type.sc:
					diff = price - SoftCurrency;
					break;

				case CountableItem.Type.hc:
					diff = price - HardCurrency;
					break;

				case CountableItem.Type.tc:
					diff = price - ThirdCurrency;
					break;

				default:
					Assertion.Fail("Unacceptable currency");
					return 0;
			}
			return diff > 0 ? diff : 0;
		}


		/// <summary>
		/// A positive new price overrides the regular price. Example: new price 0 and regular price
		/// 80 give 80; a new price of 60 gives 60.
		/// </summary>
		public int GetPrice(StoreItemRef item, CountableItem.Type currency)
		{
			int newPrice = GetNewPrice(item, currency);
			if (newPrice > 0)
			{
				return newPrice;
			}
			else
			{
				return GetRegularPrice(item, currency);
			}
		}

		public int GetNewPrice(StoreItemRef item, CountableItem.Type currency)
		{
			switch (currency)
			{
				case CountableItem.Type.sc:
					return item.Get_new_price_SC();
				case CountableItem.Type.hc:
					return item.Get_new_price_HC();
				case CountableItem.Type.tc:
					return item.Get_new_price_TC();
				default:
					Assertion.Fail("Unacceptable currency");
					// After the assertion, int.MaxValue makes an unknown currency look too
					// expensive for any comparison.
					return int.MaxValue;
			}
		}

		public int GetRegularPrice(StoreItemRef item, CountableItem.Type currency)
		{
			switch (currency)
			{
				case CountableItem.Type.sc:
					return item.Get_price_SC();
				case CountableItem.Type.hc:
					return item.Get_price_HC();
				case CountableItem.Type.tc:
					return item.Get_price_TC();
				default:
					Assertion.Fail("Unacceptable currency");
					return int.MaxValue;
			}
		}

		public int GetLock(StoreItemRef item, CountableItem.Type currency)
		{
			switch (currency)
			{
				case CountableItem.Type.sc:
					return item.Get_level_lock_SC();
				case CountableItem.Type.hc:
					return item.Get_level_lock_HC();
				case CountableItem.Type.tc:
					return item.Get_level_lock_TC();
				default:
					Assertion.Fail("Unacceptable currency");
					return 0;
			}
		}

		/// <summary>
		/// Grants with analytics on and fromIap off, so a currency item is logged with
		/// CurrencySource.CHEATSSKIP.
		/// </summary>
		public void RewardItem(StoreItemRef storeItem)
		{
			AddStoreItemGeneric(storeItem, false, true);	// fromIap = false means that it is not from iap. It doesn't mean anything here
		}

		private void AddStoreItemGeneric(StoreItemRef storeItem, bool fromIap)
		{
			AddStoreItemGeneric(storeItem, fromIap, true);
		}

		/// <summary>
		/// Grants one store item by the type of the entity it points to. Weapons are matched as
		/// PlayerWeaponRef. Types without a branch, such as upgrades, shields, mystery boxes and
		/// item packs, are not granted here. For a currency, the amount is the store item's amount
		/// and the currency type is parsed from the entity id.
		/// </summary>
		private void AddStoreItemGeneric(StoreItemRef storeItem, bool fromIap, bool withAnalytic)
		{
			EntityRef entityRef = this.reference.Get<EntityRef>(storeItem.Get_item_id());
			if (entityRef is ArmorRef)
			{
				AddBoughtArmor(storeItem, withAnalytic);
			}
			else if (entityRef is PlayerWeaponRef)
			{
				AddBoughtWeapon(storeItem, withAnalytic);
			}
			else if (entityRef is BaseUnitSetRef)
			{
				AddBoughtBaseUnitSet(storeItem, withAnalytic);
			}
			else if (entityRef is ICountableRef)
            {
				AddBoughtCountable(storeItem, withAnalytic);
			}
			else if (entityRef is CurrencyRef)
			{
				AddCurrency(
					storeItem.Get_amount(),
					CountableItem.fromString(entityRef.id),
					fromIap ? CurrencySource.IAP : CurrencySource.CHEATSSKIP, withAnalytic);
			}
		}

		public void SetLastRequestTime(DateTime lastRequestSendingTime)
		{
			_gameState.lastRequestTime = lastRequestSendingTime;
		}

		public void AddCheatArmor(string id)
		{
			_gameState.Inventory.AddArmor(CreateArmorData(id));
		}

		public int GetAmount(CountableItem.Type type)
		{
			return GetAmount(CountableItem.id(type));
		}

		public int GetAmount(string id)
		{
			return _gameState.Inventory.GetCountableItemCount(id);
		}

		/// <summary>
		/// Zero damage succeeds without touching any armor. Otherwise the equipped armor must exist
		/// and its total damage must stay within durability. Example: durability 100 with 70
		/// suffered accepts 30 (total 100) but fails the assertion on 31 and changes nothing.
		/// </summary>
		public bool SetArmorSufferedDamageAfterMission(float sufferedDamage)
		{
			if (sufferedDamage == 0f)
			{
				return true;
			}
					
			ArmorData equippedArmor = _gameState.Inventory.GetEquippedArmor();
			ArmorRef equippedArmorRef = equippedArmor != null ? _ref.Find<ArmorRef>(equippedArmor.Id) : null;
			if (equippedArmor != null && (equippedArmorRef.durability >= equippedArmor.SufferedDamage + sufferedDamage))
			{
				equippedArmor.SufferedDamage += sufferedDamage;
				return true;
			}
			else
			{
				Assertion.Fail("WRONG CALCULATE SUFFERED DAMAGE!");
				return false;
			}
		}

		/// <summary>
		/// Armor and base unit sets are equipped and reported directly. Weapons go through
		/// EquipWeapon, which changes and reports only when equipping is allowed. Other entity
		/// types do nothing.
		/// </summary>
		public void EquipItem(string id)
		{
			EntityRef entityRef = _ref.Get<EntityRef>(id);
			if (entityRef is ArmorRef)
			{
				_gameState.Inventory.EquipArmor(entityRef.id);
				_callbackReceiver.OnEquipItem(id);
				return;
			}
			PlayerWeaponRef playerWeaponRef = entityRef as PlayerWeaponRef;
			if (playerWeaponRef != null)
			{
				EquipWeapon(playerWeaponRef.id);
				return;
			}
			BaseUnitSetRef baseUnitSetRef = entityRef as BaseUnitSetRef;
			if (baseUnitSetRef != null)
			{
				_gameState.Inventory.EquipBaseUnitSet(entityRef.id);
				_callbackReceiver.OnEquipItem(id);
				return;
			}
		}

		public bool CanItemBeEquipped(string id)
		{
			EntityRef entityRef = _ref.Get<EntityRef>(id);
			if (entityRef is ArmorRef)
			{
				return _gameState.Inventory.CanArmorBeEquipped(entityRef.id);
			}
			if (entityRef is PlayerWeaponRef)
			{
				return _gameState.Inventory.CanWeaponBeEquipped(entityRef.id);
			}
			if (entityRef is BaseUnitSetRef)
			{
				return _gameState.Inventory.CanBaseUnitSetBeEquipped(entityRef.id);
			}
			return false;
		}

		/// <summary>
		/// Clears a mission or duel left over from an earlier session, so the next StartMission or
		/// StoreDuelData begins from a clean state.
		/// </summary>
		public void StartGame()
		{
			// sometimes something goes wrong, let's try to fix it
			// first - remove active mission ID from the previous game
			if (_gameState.ActiveMissionID != null)
			{
				Logger.Info("ActiveMissionID was set to {0}, resetting...", _gameState.ActiveMissionID);
				_gameState.ActiveMissionID = null;
			}
			if (_gameState.ActiveDuelData != null)
			{
				Logger.Info("Active duel present, opponentId = {0}, resetting...", _gameState.ActiveDuelData.opponentId);
				_gameState.ActiveDuelData = null;
			}
		}

		/// <summary>
		/// Applies each set field of the cheat in the order written. addExp may be negative because
		/// any non-zero value is applied. deleteSave replaces the state with a new initial one, so
		/// changes made earlier in the same call are lost, while the energy, currency and
		/// lose-streak steps after it act on the new state.
		/// </summary>
		public void Cheat(Cheat cheat, DateTime now)
		{
			if (cheat.addSC > 0)
			{
				AddCurrency(cheat.addSC, CountableItem.Type.sc, CurrencySource.CHEAT);
			}
			if (cheat.addHC > 0)
			{
				AddCurrency(cheat.addHC, CountableItem.Type.hc, CurrencySource.CHEAT);
			}
			if (cheat.addTC > 0)
			{
				AddCurrency(cheat.addTC, CountableItem.Type.tc, CurrencySource.CHEAT);
			}
			if (cheat.addExp != 0)
			{
				AddExperience(cheat.addExp, now);
			}
			if (cheat.setAP > 0)
			{
				_gameState.AP = cheat.setAP;
			}
			if (cheat.addTCSupply > 0)
			{
				// Added supply is capped at the base's current supply_cap.
				_gameState.PlayerData.SupplyCount = Math.Min(_gameState.PlayerData.SupplyCount + cheat.addTCSupply, (int)GetInitBaseParameter(BaseUpgradeRef.Type.supply_cap));
			}
			if (cheat.setPvpWinPoints > 0)
			{
				_gameState.pvpWinPoints = cheat.setPvpWinPoints;
			}
			if (!string.IsNullOrEmpty(cheat.purchaseIAP))
			{
				IAPRef iap = _ref.Get<IAPRef>(cheat.purchaseIAP);
				PurchaseIAP(iap);
			}
			if (cheat.deleteSave)
			{
				_gameState = GameStateFactory.CreateInitial(_ref);
			}
            if (cheat.clearEnergy)
            {
                ClearEnergy();
            }
            if (cheat.clearCurrency)
            {
                ClearCurrency();
            }
            // resetLoseStreak takes priority; setLoseStreak is used only when no reset is asked
            // for.
            if (cheat.resetLoseStreak)
            {
                _gameState.LoseCount = 0;
            }
            else if (cheat.setLoseStreak > 0)
            {
                _gameState.LoseCount = cheat.setLoseStreak;
            }
		}

		/// <summary>
		/// Missions that are also walled-garden bots cost one energy unless PvP is free in the
		/// tutorial, and they reset the find price. ActiveMissionID must be set here because
		/// FinishMission, GetRewardsForCurrentMission and GetCVAOffer read it.
		/// </summary>
		public void StartMission(string missionID, DateTime startTime)
		{
			if (_ref.Find<PVPWalledGardenBotRef>(missionID) != null)
			{
				if (!gameState.TutorialData.PVPIsFree())
				{
					ConsumeOneEnergy(startTime);
				}
				_gameState.consecutivePvpFinds = 0;		// engage opponent, reset the find price					
			}
			Logger.Info("Mission {0} started", missionID);
			_gameState.ActiveMissionID = missionID;
			_gameState.LastPlayedMissionID = missionID;
		}

		/// <summary>
		/// Counts the owned upgrades whose upgradable_item_id is this item; an item the player
		/// doesn't own always reports 0.
		/// </summary>
		public int GetUpgradesNumber(string itemId)
		{
			if (!_gameState.Inventory.HasItem(itemId))
			{
				return 0;
			}
			int result = 0;
			List<string> upgrades = _gameState.Inventory.GetAllUpgrades();
			foreach (string id in upgrades)
			{
				UpgradeRef upgradeRef = _ref.Get<UpgradeRef>(id);
				if (upgradeRef.upgradable_item_id == itemId)
				{
					result += 1;
				}
			}
			return result;
		}

		/// <summary>
		/// A mission is playable when its requirements are met, nothing locks it, and it is either
		/// not yet completed or is the current repeatable mission of its set with its timer
		/// expired.
		/// </summary>
		private bool IsMissionAvailable(string id, DateTime utcNow)
		{
			return (!IsMissionCompleted(id) ||
			        ((IsMissionCurrentMissionInSet(id) && !IsMissionLockedByTimer(id, utcNow)))) &&
			       (IsMissionRequirementsMet(id) &&
				   !IsMissionLocked(id));
		}

		public bool IsMissionLockedByTimer(string id, DateTime utcNow)
		{
			return IsMissionLockedByTimer(id, utcNow, _gameState.PlayerData.CompletedMissions_02);
		}

		/// <summary>
		/// A repeatable mission stays locked for reset_timer seconds after its recorded completion.
		/// Example: completed at 12:00:00 with reset_timer 3600 means locked until 13:00:00. Only
		/// CompletedRepeatableMissionData entries carry a time; plain completions never lock by
		/// timer.
		/// </summary>
		public bool IsMissionLockedByTimer(string id, DateTime utcNow, List<CompletedMissionData> completedMissions)
		{
			MissionRef mission = _ref.Get<MissionRef>(id);
			if (mission.reset_timer > 0)
			{
				CompletedRepeatableMissionData data = completedMissions.Find(m => m.Id == mission.id) as CompletedRepeatableMissionData;
				if (data != null)
				{
					DateTime completionTime = data.CompletionTime + new TimeSpan(0, 0, mission.reset_timer);
					if (utcNow < completionTime)
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool IsMissionCompleted(string id)
		{
			return IsMissionCompleted(id, _gameState.PlayerData.CompletedMissions_02);
		}

		public bool IsMissionCompleted(string id, ICollection<CompletedMissionData> completedMissions)
		{
			foreach (var item in completedMissions)
			{
				if (item.Id == id)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Trial missions and missions without a weapon requirement are always allowed. Otherwise
		/// an equipped weapon of the required type must reach weapon_power_required, with its
		/// upgrades counted.
		/// </summary>
		public bool IsMissionRequirementsMet(string id)
		{
			bool isAllowed = true;
			MissionRef mission = _ref.Get<MissionRef>(id);
			if (mission.mission_type != MissionType.trial && 
				mission.weapon_required != WeaponType.None)
			{
				PlayerWeaponRef weapon = GetEquippedWeaponByType(mission.weapon_required);
				if (weapon != null)
				{
					isAllowed = GetPower(weapon.id, weapon) >= mission.weapon_power_required;
				}
				else
				{
					isAllowed = false;
				}
			}
			return isAllowed;
		}

		private bool IsMissionLocked(string id)
		{
			return IsMissionLocked(id, _gameState.PlayerData.CompletedMissions_02);
		}

		/// <summary>
		/// Locked when any tree parent is not among the completed ids, or when a completed mission
		/// lists this id in its obsolete_missions_list.
		/// </summary>
		public bool IsMissionLocked(string id, ICollection<CompletedMissionData> completedMissions)
		{
			List<string> earned = new List<string>();
			foreach (var data in completedMissions)
			{
				earned.Add(data.Id);
			}

			// check tree dependencies
			if (!IsTreeNodeRefParentsEarned(id, earned))
			{
				return true;
			}

			// check locked lists
			foreach (var key in earned)
			{
				if (IsMissionLockedByOther(id, key))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Every parent must appear in the given id list. Missions pass completed mission ids here;
		/// upgrades pass owned upgrade ids.
		/// </summary>
		private bool IsTreeNodeRefParentsEarned(string id, ICollection<string> earned)
		{
			TreeNodeRef cur = _ref.Get<TreeNodeRef>(id);
			foreach (var parent in cur.Parents)
			{
				if (!earned.Contains(parent.id))
				{
					return false;
				}
			}
			return true;
		}

		private bool IsMissionLockedByOther(string baseMission, string lockedByMission)
		{
			return _ref.Get<MissionRef>(lockedByMission).obsolete_missions_list.Contains(baseMission);
		}

		private void CheckForNewLimitedTimeOffersForLevel(int level, DateTime now)
		{
			List<LimitedTimeOfferRef> limitedTimeOfferRefs = _ref.GetAll<LimitedTimeOfferRef>();
			foreach (var limitedTimeOfferRef in limitedTimeOfferRefs)
			{
				// Only offers with a positive level that equals the level just reached start, each
				// as a watchdog lasting duration_hours.
				if (limitedTimeOfferRef.level > 0 && limitedTimeOfferRef.level == level)
				{
					AddWatchdogItem(limitedTimeOfferRef.id, now.AddHours(limitedTimeOfferRef.duration_hours));
				}
			}
		}

		/// <summary>
		/// Starts every offer tied to this mission id as a timed watchdog, the same way as the
		/// level-based offers.
		/// </summary>
		private void CheckForNewLimitedTimeOffersForMission(MissionRef mission, DateTime now)
		{
			List<LimitedTimeOfferRef> limitedTimeOfferRefs = _ref.GetAll<LimitedTimeOfferRef>();
			foreach (var limitedTimeOfferRef in limitedTimeOfferRefs)
			{
				if (!string.IsNullOrEmpty(limitedTimeOfferRef.mission_id) && limitedTimeOfferRef.mission_id == mission.id)
				{
					AddWatchdogItem(limitedTimeOfferRef.id, now.AddHours(limitedTimeOfferRef.duration_hours));
				}
			}
		}

		/// <summary>
		/// Moves each repeatable completion in the set back by the longest reset_timer in the set,
		/// so no timer lock in it remains. Example: timers of 600 and 3600 seconds move every
		/// completion in the set back one hour.
		/// </summary>
		public void UnlockRepeatableMissionsSet(string id)
		{
			MissionsSetRef set = _ref.Get<MissionsSetRef>(id);
			TimeSpan maxTimeSpan = new TimeSpan(
				0, 0, set.missions.Select(m => m.reset_timer).Max());
			foreach (var completedMission in _gameState.PlayerData.CompletedMissions_02)
			{
				// get mission reference. If this completedMission is not in the set, skip it
				if ((completedMission is CompletedRepeatableMissionData) &&
				    set.missions.Exists(m => m.id == completedMission.Id))
				{
					(completedMission as CompletedRepeatableMissionData).CompletionTime -= maxTimeSpan;
				}
			}
		}

		public bool IsMissionCurrentMissionInSet(string id)
		{
			return IsMissionCurrentMissionInSet(id, gameState.PlayerData.CompletedMissions_02);
		}

		/// <summary>
		/// The current mission of a set is the first mission, in set order, that was never
		/// completed. If every mission has been completed, it is the repeatable one completed
		/// longest ago. Example: set A, B, C with only A and B done gives C. All done at 10:00,
		/// 9:00 and 11:00 gives B. Completed entries without a time are skipped.
		/// </summary>
		public bool IsMissionCurrentMissionInSet(string id, ICollection<CompletedMissionData> completedMissions)
		{
			MissionRef mission = _ref.Get<MissionRef>(id);
			if (mission.missions_set_ref == null)
			{
				return false;
			}

			MissionRef activeMission = null;
			// Starting at DateTime.MaxValue makes the first timed completion always become the
			// candidate.
			DateTime maxTime = System.DateTime.MaxValue;
			foreach (var missionInSet in mission.missions_set_ref.missions)
			{
				// search CompletedMissionData for that mission
				var completed = completedMissions.FirstOrDefault(m => m.Id == missionInSet.id);
				if (completed == null)
				{
					// if mission was not completed, set this one as active
					activeMission = missionInSet;
					break;
				}
				else if (completed is CompletedRepeatableMissionData)
				{					
					// if mission was completed - find the active one - the one completed most time ago
					CompletedRepeatableMissionData repeatableMissionData = (completed as CompletedRepeatableMissionData);
					DateTime completionTime = repeatableMissionData.CompletionTime;
					if (completionTime < maxTime)
					{
						// the mission was completed earlier than anyone before, set the mission active
						activeMission = missionInSet;
						maxTime = completionTime;
					}
				}
			}

			return activeMission == mission;
		}

		/// <summary>
		/// Power is the item's base power plus the power of each owned upgrade for it; it is 0 when
		/// the ref is null or the item isn't owned.
		/// </summary>
		public int GetPower(string id, IPowerRef iPowerRef)
		{
			int power = 0;
			if ((iPowerRef != null) && _gameState.Inventory.HasItem(id))
			{
				power = iPowerRef.power;
				List<string> upgrades = _gameState.Inventory.GetAllUpgrades();
				List<UpgradeRef> upgradeRefs = InventoryUtils.GetUpgradesRef<UpgradeRef>(_ref, upgrades, id);
				foreach (var upgradeRef in upgradeRefs)
				{
					power += upgradeRef.power;
				}
			}
			return power;
		}

		public bool IsUpgradePurchaised(string id)
		{
			return _gameState.Inventory.HasUpgrade(id);
		}

		/// <summary>
		/// An upgrade is locked until all its tree parents are owned. A level 0 upgrade is then
		/// open. A higher level needs at least UpgradeCounts[level - 1] owned upgrades for the same
		/// item, from the requirements of the upgrade's tier. Example: level 2 with counts [1, 3]
		/// needs 3 owned upgrades for that item.
		/// </summary>
		public bool IsUpgradeLocked(string id)
		{
			// check parents
			if (!IsTreeNodeRefParentsEarned(id, _gameState.Inventory.GetAllUpgrades()))
			{
				return true;
			}
			UpgradeRef upgradeRef = _ref.Get<UpgradeRef>(id);
			int level = upgradeRef.level;
			if (level == 0)
			{	// 0 level upgrade is unlocked everytime
				return false;
			}
			string itemId = upgradeRef.upgradable_item_id;

			// get all upgrade requirements
			UpgradeRequirementsRef upgradeRequirements = _ref.GetAll<UpgradeRequirementsRef>().
				Find(r => r.upgradable_item_id == itemId && r.upgrade_tier == upgradeRef.tier);
			return (GetUpgradesNumber(itemId) < upgradeRequirements.UpgradeCounts[level - 1]);
		}

		public bool IsUpgradeAvailable(string id)
		{
			return (!IsUpgradePurchaised(id) && !IsUpgradeLocked(id));
		}

		/// <summary>
		/// A win records the completion and may start mission-linked offers and VIP events. The
		/// outcome's reward is given on a win or a loss. The optional offer is chosen while
		/// ActiveMissionID is still set, because GetCVAOffer reads it; the id is cleared only at
		/// the end.
		/// </summary>
		public void FinishMission(bool win, bool offerVideoAvailable, DateTime completeTime)
		{
			Logger.Info("Mission finished: {0}", _gameState.ActiveMissionID);
			MissionRef mission = _ref.Get<MissionRef>(_gameState.ActiveMissionID);
			if (win)
			{
				//	mark mission as done
				int completedMissionIndex = _gameState.PlayerData.CompletedMissions_02.FindIndex(m => m.Id == mission.id);
				CompletedMissionData newData = null;
				if (mission.reset_timer > 0)
				{
					// we need a new data packets with mission completion time where we actually have it
					newData = new CompletedRepeatableMissionData(mission.id, completeTime);
				}
				else
				{
					newData = new CompletedMissionData(mission.id);
				}
				// Removing the old entry keeps one completion per mission and refreshes the
				// completion time of a repeatable mission.
				if (completedMissionIndex >= 0)
				{
					_gameState.PlayerData.CompletedMissions_02.RemoveAt(completedMissionIndex);
				}
				_gameState.PlayerData.CompletedMissions_02.Add(newData);

                CheckForNewLimitedTimeOffersForMission(mission, completeTime);
                PlayRulesVIPEvent.CheckForVIPEventsForMission(this, mission, completeTime);
			}

            GiveReward(GetRewardsForCurrentMission(win), completeTime);
            
			if (offerVideoAvailable)
			{
				CVAOfferRef offer = GetCVAOffer(win);
				if (offer != null)
				{
					AddWatchdogItem(offer.id, completeTime.AddHours(offer.periodInHours));
				}
			}
            
			// erase the ActiveMissionID meaning that we're not playing anymore
			_gameState.ActiveMissionID = null;
		}

		public void RemoveMission(CompletedMissionData mission)
		{
			_gameState.PlayerData.CompletedMissions_02.Remove(mission);
		}

		public RewardRef GetRewardsForCurrentMission(bool win)
		{
			MissionRef mission = _ref.Get<MissionRef>(_gameState.ActiveMissionID);
			// A mission with no reward set for the outcome gives an empty reward.
			return _ref.Find<RewardRef>(win ? mission.reward_id_win : mission.reward_id_lose) ?? new RewardRef();
		}

		/// <summary>
		/// ActiveDuelData must already be stored by StoreDuelData, because it is read and changed
		/// here. Starting an attack ends any shield the player has.
		/// </summary>
		public void StartDuel(string mailID, DateTime startTime)
		{
			Logger.Info("Duel with  {0} started, mailId = {1}", _gameState.ActiveDuelData.opponentId, mailID);
			_gameState.ActiveDuelData.revengeMailId = mailID;
			_gameState.consecutivePvpFinds = 0;		// engage opponent, reset the find price

			if (!gameState.TutorialData.PVPIsFree())
			{
				ConsumeOneEnergy(startTime);
			}

			RemoveAllShields(startTime);			
		}

		/// <summary>
		/// The restoration clock starts when spending begins from full energy; otherwise the
		/// running clock is kept so partial progress is not lost.
		/// </summary>
		private void ConsumeOneEnergy(DateTime consumeTime)
		{
			int energyMax = GetMaxEnergy();
			if (_gameState.PlayerData.EnergyBars == energyMax)
			{
				//	if we got max and begin consuming energy, then this moment becomes the beginning of restoration process
				_gameState.PlayerData.LastEnergyWaistOrRestore = consumeTime;
			}
			_gameState.PlayerData.EnergyBars -= 1;			
		}

		/// <summary>
		/// A win adds victory points and records a revenge mail. Event score rewards come from the
		/// score range this duel's AP covers. AP and the win streak change only while an event is
		/// current. Experience and both stolen tc amounts are then added. ActiveDuelData is cleared
		/// last because GetCVAPVPOffer reads it.
		/// </summary>
		public void FinishDuel(RewardData reward, bool offerVideoAvailable, DateTime now)
		{
			Logger.Info("Duel finished, reward: {0}", reward);
			if (reward.Win)
			{
				_gameState.pvpWinPoints += RefUtils.GetInt(_ref, "vp_win");

				if (_gameState.ActiveDuelData.revengeMailId != null)
				{
					_gameState.RevengedMails.Add(new RevengedMailData() { Id = _gameState.ActiveDuelData.revengeMailId });
				}
			}
			
			// Example: AP 90 and reward.AP 20 give every reward with a score above 90 and up to
			// 110. The list is empty when no event is current.
			List<PVPEventRewardRef> rewards = GetCurrentEventScoreReward(_gameState.AP, _gameState.AP + reward.AP);
			foreach (var rew in rewards)
			{
				GiveReward(rew, now);
			}
			
			if (!string.IsNullOrEmpty(_gameState.PlayerData.CurrentEventName))
			{
				if (reward.Win)
				{
					_gameState.consecutiveWins++;
				}
				else
				{
					_gameState.consecutiveWins = 0;
				}
				_gameState.AP += reward.AP;
			}

			AddExperience(reward.Experience, now);
			AddCurrency(reward.ThirdCurrencyVault, CountableItem.Type.tc, CurrencySource.STEAL_VAULT);
			AddCurrency(reward.ThirdCurrencySupply, CountableItem.Type.tc, CurrencySource.STEAL_SUPPLY);
			
			if (offerVideoAvailable)
			{
				CVAOfferRef offer = GetCVAPVPOffer(reward.Win);
				if (offer != null)
				{
                    if(offer.energyEventType != CVAOfferRef.EnergyEventType.FullLost)
				    {
					    AddWatchdogItem(offer.id, now.AddHours(offer.periodInHours));
					
				    }else
				    {
						gameState.isFullEngergyCVAViewed = true;
						List<CVAOfferRef> energyEvoryTimeCvaOffer = GetAvailableCVAOffersByType((int) CVAOfferRef.MissionType.Energy, CVAOfferRef.MissionResultType.None, CVAOfferRef.EnergyEventType.EveryTime);
						if(energyEvoryTimeCvaOffer.Count > 0)
						{
							AddWatchdogItem(energyEvoryTimeCvaOffer[0].id, now.AddHours(energyEvoryTimeCvaOffer[0].periodInHours));
						}
					}
				}
			}
			
			_gameState.ActiveDuelData = null;
		}

		/// <summary>
		/// Rewards come only while CurrentEventName is set; otherwise the list is empty.
		/// </summary>
		public List<PVPEventRewardRef> GetCurrentEventScoreReward(long scorePrev, long scoreCurrent)
		{
            string telbeToEventName = _gameState.PlayerData.CurrentEventName;

			List<PVPEventRewardRef> rewards = new List<PVPEventRewardRef>();
			if (!string.IsNullOrEmpty(telbeToEventName))
			{
				rewards = GetRewardsForParticipating(telbeToEventName, scorePrev, scoreCurrent);
			}

            return rewards;
		}

		public void RegisterPVPResult(bool win)
		{
			if (win)
			{
				_gameState.PlayerData.Wins++;
			}
			else
			{
				_gameState.PlayerData.Loses++;
			}
		}

		/// <summary>
		/// The assertion only checks that the armor id exists; the new ArmorData has just its Id
		/// set.
		/// </summary>
		private ArmorData CreateArmorData(string id)
		{
			ArmorRef armorRef = _ref.Find<ArmorRef>(id);
			Assertion.Check(armorRef != null, "Not found reference id: " + id + " for: " + typeof(ArmorRef).Name);
			return new ArmorData {Id = id};
		}

		public void AddBoughtArmor(StoreItemRef storeItem)
		{
			AddBoughtArmor(storeItem, true);
		}

		public void AddBoughtArmor(StoreItemRef storeItem, bool withAnalytic)
		{
			_gameState.Inventory.AddArmor(CreateArmorData(storeItem.Get_item_id()));
			if (withAnalytic)
			{
				Env.kontagent.ECO__ITEM_SOURCE(storeItem);
			}
		}

		public void AddBoughtWeapon(StoreItemRef storeItem)
		{
			AddBoughtWeapon(storeItem, true);
		}

		public void AddBoughtWeapon(StoreItemRef storeItem, bool withAnalytic)
		{
			string itemId = storeItem.Get_item_id();
			_gameState.Inventory.AddWeapon(itemId);
			_callbackReceiver.OnAddWeapon(itemId);
			if (withAnalytic)
			{
				Env.kontagent.ECO__ITEM_SOURCE(storeItem);
			}
		}

		public void AddBoughtBaseUnitSet(StoreItemRef storeItem)
		{
			AddBoughtBaseUnitSet(storeItem, true);
		}

		public void AddBoughtBaseUnitSet(StoreItemRef storeItem, bool withAnalytic)
		{
			_gameState.Inventory.AddBaseUnitSet(storeItem.Get_item_id());
			if (withAnalytic)
			{
				Env.kontagent.ECO__ITEM_SOURCE(storeItem);
			}
		}

		public void AddBoughtCountable(StoreItemRef storeItem)
		{
			AddBoughtCountable(storeItem, true);
		}

		public void AddBoughtCountable(StoreItemRef storeItem, bool withAnalytic)
		{
			string itemId = storeItem.Get_item_id();
			_gameState.Inventory.AddCountableItem(itemId, storeItem.Get_amount());
			_callbackReceiver.OnAddCountable(itemId);
			if (withAnalytic)
			{
				Env.kontagent.ECO__ITEM_SOURCE(storeItem);
			}
		}

		/// <summary>
		/// An untimed item is granted now. A timed item paid in hc ends at once: any running timer
		/// is removed and the upgrade is granted unless it is owned. A timed item paid in another
		/// currency starts a watchdog for Get_timer seconds, and FinishWatchdogForItem grants it
		/// when that timer expires. The assertion refuses a second timer for the same item.
		/// </summary>
		public void BuyWeaponUpgrade(StoreItemRef item, CountableItem.Type currency, DateTime currentTime)
		{
			WatchdogItem watchdogItem = GetWatchdogItem(item.id);
			if (item.Get_timer() <= 0 || currency == CountableItem.Type.hc)
			{
				if (item.Get_timer() > 0f)
				{
					if (watchdogItem != null)
					{
						_gameState.WatchdogItems.Remove(watchdogItem);
					}
					if (!IsUpgradePurchaised(item.Get_item_id()))
					{
						AddBoughtWeaponUpgrade(item);
					}
				}
				else
				{
					AddBoughtWeaponUpgrade(item);
				}
			}
			else
			{
				Assertion.Check(watchdogItem == null, "You try to start double timer for upgrade " + item.id);
				AddWatchdogItem(item.id, currentTime.AddSeconds(item.Get_timer()));
			}
		}

		public void AddBoughtWeaponUpgrade(StoreItemRef storeItem)
		{
			AssignWeaponUpgrade(storeItem.Get_item_id());
		}

		/// <summary>
		/// Same flow as BuyWeaponUpgrade for base upgrades, which grant through
		/// AddBoughtBaseUpgrade.
		/// </summary>
		public void BuyBaseUpgrade(StoreItemRef item, CountableItem.Type currency, DateTime currentTime)
		{
			WatchdogItem watchdogItem = GetWatchdogItem(item.id);
			if (item.Get_timer() <= 0 || currency == CountableItem.Type.hc)
			{
				if (item.Get_timer() > 0f)
				{
					if (watchdogItem != null)
					{
						_gameState.WatchdogItems.Remove(watchdogItem);	
					}
					if (!IsUpgradePurchaised(item.Get_item_id()))
					{
						AddBoughtBaseUpgrade(item);	
					}
				}
				else
				{
					AddBoughtBaseUpgrade(item);	
				}
			}
			else
			{
				Assertion.Check(watchdogItem == null, "You try to start double timer for upgrade " + item.id);
				AddWatchdogItem(item.id, currentTime.AddSeconds(item.Get_timer()));
			}
		}

		public void AddBoughtBaseUpgrade(StoreItemRef storeItem)
		{
			AssignBaseUpgrade(storeItem.Get_item_id());

            Analytics.Calculator.BaseUpgradeWasAdded();
		}

		/// <summary>
		/// Logs the pack, then grants each contained store item that CanBeAdded accepts; items
		/// already at their limit are skipped.
		/// </summary>
		public void AddBoughtItemPack(ItemPackRef itemPack)
		{
			Env.kontagent.ECO__ITEM_SOURCE(itemPack);
			foreach(string curRefId in itemPack.store_item_ids)
			{
				StoreItemRef curItem = reference.Get<StoreItemRef>(curRefId);
				if (CanBeAdded(curItem.Get_item_id()))
				{
					AddStoreItemGeneric(curItem, false);					
				}
			}
		}

		/// <summary>
		/// Runs when a timer expires and grants a base or weapon upgrade unless it is already
		/// owned. Watchdogs for offers, shields or non-upgrade items change nothing here, and the
		/// watchdog entry is not removed.
		/// </summary>
		public void FinishWatchdogForItem(WatchdogItem item)
		{
			StoreItemRef storeItemRef = reference.Find<StoreItemRef>(item.Id);
			if (storeItemRef != null)
			{
				UpgradeRef upgradeRef = reference.Find<UpgradeRef>(storeItemRef.Get_item_id());
				if (upgradeRef != null && upgradeRef is BaseUpgradeRef)
				{
					if (!IsUpgradePurchaised(upgradeRef.id))
					{
						AddBoughtBaseUpgrade(storeItemRef);
					}
				}
				else if (upgradeRef != null && upgradeRef is WeaponUpgradeRef)
				{
					if (!IsUpgradePurchaised(upgradeRef.id))
					{
						AddBoughtWeaponUpgrade(storeItemRef);
					}
				}
			}
		}

		/// <summary>
		/// The room set group is compared before and after adding; a new random room set is chosen
		/// only when the upgrade moves the base into another group.
		/// </summary>
		public void AssignBaseUpgrade(string upgrade_id)
		{
			string groupBefore = RefUtils.GetCurrentBaseRoomSetGroupId(reference, _gameState.Inventory.GetBaseUpgrades());

			_gameState.Inventory.AddBaseUpgrade(upgrade_id);

			string groupAfter = RefUtils.GetCurrentBaseRoomSetGroupId(reference, _gameState.Inventory.GetBaseUpgrades());

			if (groupBefore != groupAfter)
			{
                _gameState.Inventory.SetBaseRoomSet(RefUtils.GetRandomBaseRoomSetId(reference, _gameState.Inventory.GetBaseUpgrades()));
			}
		}

		public void AssignWeaponUpgrade(string upgrade_id)
		{
			_gameState.Inventory.AddWeaponUpgrade(upgrade_id);
		}

		/// <summary>
		/// Removes every existing shield before adding the new one, so only one shield timer
		/// remains.
		/// </summary>
		public void EquipShield(StoreItemRef item, DateTime startTime)
		{
			ShieldRef shieldItemRef = _ref.Get<ShieldRef>(item.Get_item_id());
			RemoveAllShields(startTime);
			AddShield(shieldItemRef, startTime);
			_callbackReceiver.OnEquipItem(shieldItemRef.id);
		}

		public void GiveRewardForMysteryBox(string rewardItemId)
		{
			StoreItemRef item = _ref.Find<StoreItemRef>(rewardItemId);
			if ((item != null) && CanBeGranted(item.Get_item_id()))
			{
				AddStoreItemGeneric(item, false, false);
			}
		}

		/// <summary>
		/// Armor is always grantable, even when an owned copy is not worn out; other entities
		/// follow CanBeAdded.
		/// </summary>
		public bool CanBeGranted(string item)
		{
			EntityRef entityRef = _ref.Get<EntityRef>(item);
			return CanBeAdded(entityRef.id) ||
				entityRef is ArmorRef;
		}

		/// <summary>
		/// Brings energy up to date and returns it. Whole restore periods since the last spend or
		/// restore are added, up to the maximum. Example: max 5, 2 bars, energy_restore_time 600
		/// and 1500 seconds passed give 2 bars (4 in all). The clock moves forward 1200 seconds,
		/// keeping 300 seconds of progress toward the next bar.
		/// </summary>
		public int GetEnergyParamsByTime(DateTime now)
		{
            int energyBars = _gameState.PlayerData.EnergyBars;
			int energyMax = GetMaxEnergy();
            DateTime lastEnergyWaistOrRestore = _gameState.PlayerData.LastEnergyWaistOrRestore;
			if (energyBars < energyMax)
			{
				// we need to count energy bars restored
				double secondsPassed = (now - lastEnergyWaistOrRestore).TotalSeconds;
				int timeToRestoreOne = RefUtils.GetInt(_ref, "energy_restore_time");
				int restoredEnergy = (int)(secondsPassed / timeToRestoreOne);
				// now recalculate bars amount. Don't exceed ref value
				int energyRestored = (restoredEnergy < (energyMax - energyBars)) ? restoredEnergy : (energyMax - energyBars);
				if (energyRestored > 0)
				{
					energyBars += energyRestored;
					TimeSpan spentToRestore = new TimeSpan(0, 0, energyRestored * timeToRestoreOne);
					lastEnergyWaistOrRestore += spentToRestore;
					UpdateEnergyParams(energyBars, lastEnergyWaistOrRestore);
				}
			}
            return energyBars;
		}

		public bool CanConsumeEnergy()
		{
			return _gameState.PlayerData.EnergyBars > 0;
		}

		/// <summary>
		/// Keeps every active leaderboard name. The current event is the last leaderboard whose
		/// name isn't "TopScoreVP", and its leaderboard field is stored as CurrentEventName. With
		/// no such leaderboard the name becomes empty, which turns off event AP and event rewards.
		/// </summary>
		public void UpdateLeaderboardsParams(List<LeaderboardInfo> activeLeaderboards, DateTime lastLeaderboardSync)
		{
			List<string> leaderboardsTelbeToName = new List<string>();
			bool foundEvent = false;
			foreach (var leaderboard in activeLeaderboards)
			{
				leaderboardsTelbeToName.Add(leaderboard.leaderboardTelbeToName);

				//  we suppose that there won't be two events going simultaneously
				//  if it'll happen - there will be cause to change to List<string>
				if (leaderboard.leaderboardTelbeToName != "TopScoreVP")
				{
					_gameState.PlayerData.CurrentEventName = leaderboard.leaderboard;
					foundEvent = true;
				}
			}

			if (!foundEvent)
			{
				_gameState.PlayerData.CurrentEventName = String.Empty;	// if no event found, set event name to empty
			}
            _gameState.PlayerData.ActiveLeaderboards = leaderboardsTelbeToName;
            _gameState.PlayerData.LastLeaderboardSync = lastLeaderboardSync;
		}

		public void SetGameSettings(bool musicEnabled, bool soundsEnabled, int sensivityLevel, bool notificationsEnabled)
		{
			_gameState.gameSettingsData.MusicEnabled = musicEnabled;
			_gameState.gameSettingsData.SoundsEnabled = soundsEnabled;
			_gameState.gameSettingsData.SensivityLevel = sensivityLevel;
			_gameState.gameSettingsData.NotificationsEnabled = notificationsEnabled;
		}

		/// <summary>
		/// Adds all three currencies even when they are zero; a zero amount still notifies the
		/// callback but logs no analytics. Reward xp can level the player up, which may give
		/// further rewards through AddExperience. Store items are granted only where CanBeAdded
		/// accepts them.
		/// </summary>
		public void GiveReward(RewardRef reward, DateTime now)
		{
			Logger.Info("Got reward: {0}", reward.id);
			AddCurrency(reward.sc, CountableItem.Type.sc, CurrencySource.GAME);
			AddCurrency(reward.hc, CountableItem.Type.hc, CurrencySource.GAME);
			AddCurrency(reward.tc, CountableItem.Type.tc, CurrencySource.GAME);
			_gameState.pvpWinPoints += reward.vp;
			AddExperience(reward.xp, now);
			if (reward.store_item_ids.Count > 0)
			{
				foreach (string itemId in reward.store_item_ids)
				{
					StoreItemRef curItem = _ref.Get<StoreItemRef>(itemId);
					if (CanBeAdded(curItem.Get_item_id()))
					{
						AddStoreItemGeneric(curItem, false);					
					}
				}
			}
		}

		public void StoreDuelData(DuelData duelData)
		{
			_gameState.ActiveDuelData = duelData;
		}

		public void ChangeNickname(string nickname)
		{
			_gameState.nickname = nickname;
			_gameState.nicknameChanged = true;
		}

		public void SetTutorialStep(TutorialData.Step tutorialStep)
		{
			PlayRulesTutorial.SetStep(this, tutorialStep);
		}		

		public void ProcessAchievement(AchievementRef.Type achievementType, string achievementData)
		{
			PlayRulesAchievements.ProcessAchievement(this, achievementType, achievementData);
		}
		
		public void ResetAchievements()
		{
			PlayRulesAchievements.ResetAchievements(this);
		}

		public VIPEventRef GetCurrentVIPEvent()
		{
			PlayRulesVIPEvent.RefreshVIPEvent(this);
			return PlayRulesVIPEvent.GetCurrentVIPEvent(this);
		}

		public int GetCurrentVIPEventHCSpent()
		{
			return PlayRulesVIPEvent.GetCurrentVIPEventHCSpent(this);
		}

		public void GiveVIPEventReward(string rewardId)
		{
			VIPEventRewardRef rewardRef = this.reference.Find<VIPEventRewardRef>(rewardId);
			PlayRulesVIPEvent.GiveReward(this, rewardRef);
		}

		public void OnRatedOrDeniedButtonPressed()
		{
			_gameState.RatedOrDenied = true;
		}

		public void ProcessFindingOpponent()
		{
			if (!gameState.TutorialData.PVPIsFree())
			{
				// Each paid search moves GetPvpFindPrice one step further along the level's price
				// list.
				_gameState.consecutivePvpFinds++;
			}
		}

		public void AddCurrency(int amount, CountableItem.Type currency, CurrencySource source)
		{
			AddCurrency(amount, currency, source, true);
		}

		/// <summary>
		/// Adds to the chosen balance, reports the new balance and logs positive gains. tc is
		/// capped at the vault capacity. Example: vault_cap 1000 with 950 held and 100 added adds
		/// 50 and logs 50. When tc is already above the cap, the amount becomes negative, nothing
		/// is added and nothing is logged.
		/// </summary>
		public void AddCurrency(int amount, CountableItem.Type currency, CurrencySource source, bool withAnalytic)
		{
			int currentAmount = 0;
			switch (currency)
			{
				case CountableItem.Type.hc:
					_gameState.Inventory.AddHardCurrency(amount);
					currentAmount = _gameState.Inventory.HardCurrency;
					break;

				case CountableItem.Type.sc:
					_gameState.Inventory.AddSoftCurrency(amount);
					currentAmount = _gameState.Inventory.SoftCurrency;
					break;

				case CountableItem.Type.tc:
					int maxCapacity = (int)GetInitBaseParameter(BaseUpgradeRef.Type.vault_cap);
					if (amount + _gameState.Inventory.ThirdCurrency > maxCapacity)
					{
						amount = maxCapacity - _gameState.Inventory.ThirdCurrency;
					}
					_gameState.Inventory.AddThirdCurrency(amount > 0 ? amount : 0);
					currentAmount = _gameState.Inventory.ThirdCurrency;
					break;

				default:
					Assertion.Fail();
					break;
			}
			_callbackReceiver.OnCurrencyAmountChanged(currency, currentAmount);
			if (amount > 0 && withAnalytic)
			{
				Env.kontagent.ECO__CURRENCY_ACQUIRED(amount, currency, source);
			}
		}

		/// <summary>
		/// Conversion covers the shortfall with hc: hc for the missing part is spent and logged as
		/// a conversion sink, the missing part is logged as acquired, and only the part the player
		/// holds is taken. Example: price 120 sc with 100 held takes the hc value of 20 sc and 100
		/// sc.
		/// </summary>
		public void ConsumeCurrency(StoreItemRef item, CountableItem.Type currency, int amount, bool withConversion)
		{
			if (withConversion)
			{
				int lackOfCurrency = GetLackOfCurrency(currency, amount);
				int hcNeeded = GetConvertedHCPrice(currency, lackOfCurrency);
				ConsumeCurrency(null, CountableItem.Type.hc, hcNeeded);
				Env.kontagent.ECO__CURRENCY_SINK(hcNeeded, CountableItem.Type.hc, currency == CountableItem.Type.sc ? Services.Kontagent.SINK_REASON.CONV_SC : Services.Kontagent.SINK_REASON.CONV_3C);
				Env.kontagent.ECO__CURRENCY_ACQUIRED(lackOfCurrency, currency, CurrencySource.CONVERSION);
				ConsumeCurrency(null, currency, amount - lackOfCurrency);
				if (item != null)
				{
					Env.kontagent.ECO__CURRENCY_SINK(amount, currency, item);
				}
			}
			else
			{
				ConsumeCurrency(item, currency, amount);
			}
		}

		/// <summary>
		/// Zero or negative amounts return at once, with no callback and no analytics. hc spending
		/// also feeds the VIP event state.
		/// </summary>
		public void ConsumeCurrency(StoreItemRef item, CountableItem.Type currency, int amount)
		{
			if (amount <= 0)
			{
				return;
			}
			int currentAmount = 0;
			switch (currency)
			{
				case CountableItem.Type.sc:
					_gameState.Inventory.ConsumeSoftCurrency(amount);
					currentAmount = _gameState.Inventory.SoftCurrency;
					break;

				case CountableItem.Type.hc:
					_gameState.Inventory.ConsumeHardCurrency(amount);
					currentAmount = _gameState.Inventory.HardCurrency;
					PlayRulesVIPEvent.UpdateVIPEventState(this, amount);

					break;

				case CountableItem.Type.tc:
					_gameState.Inventory.ConsumeThirdCurrency(amount);
					currentAmount = _gameState.Inventory.ThirdCurrency;
					break;

				default:
					Assertion.Fail();
					break;
			}
			_callbackReceiver.OnCurrencyAmountChanged(currency, currentAmount);
			if (item != null)
			{
				Env.kontagent.ECO__CURRENCY_SINK(amount, currency, item);
			}
		}

		public void ClearCurrency()
		{
			_gameState.Inventory.ClearCurrency();
		}

		public bool CanRefillEnergy(bool full)
		{
			return (HardCurrency >= GetRefillEnergyPrice(full));
		}

		/// <summary>
		/// Charges the hc refill price, then fills energy to the maximum or adds one bar.
		/// </summary>
		public void RefillEnergyForHC(bool full)
		{
			StoreItemRef refillEnergyItem = GetRefillEnergyItem(full);
			ConsumeCurrency(refillEnergyItem, CountableItem.Type.hc, GetRefillEnergyPrice(full));
			Env.kontagent.ECO__ITEM_SOURCE(refillEnergyItem);
			if (full)
			{
                SetEnergyToMax();
			}
			else
			{
				_gameState.PlayerData.EnergyBars += 1;
			}
		}

		public bool CanConsumeItem(CountableItem.Type type)
		{
			return (GetAmount(type) > 0);
		}

		/// <summary>
		/// Uses one energy item and adds its restored_energy_count, clamped at the maximum.
		/// </summary>
		public void ConsumeEnergyItem(CountableItem.Type type)
		{
			_gameState.Inventory.ConsumeItem(CountableItem.id(type), 1);
			_gameState.PlayerData.EnergyBars += _ref.Get<EnergyRef>(CountableItem.id(type)).restored_energy_count;
			if (_gameState.PlayerData.EnergyBars > GetMaxEnergy())
			{
				_gameState.PlayerData.EnergyBars = GetMaxEnergy();
			}
		}

		private void SetEnergyToMax()
		{
			_gameState.PlayerData.EnergyBars = GetMaxEnergy();
		}

        private void ClearEnergy()
        {
            _gameState.PlayerData.EnergyBars = 0;
        }

		/// <summary>
		/// Goes backwards so RemoveAt doesn't skip entries. If a removed shield lasted at least
		/// until pvpUnBlockTime, so it was what kept the player protected, protection ends now, or
		/// when the latest attack on the base finishes if that is still ahead. Example: shield
		/// until 18:00, unblock time 18:00, attack running until 15:30 and now 15:00: unblock time
		/// becomes 15:30.
		/// </summary>
		private void RemoveAllShields(DateTime curTime)
		{
			for (int index = _gameState.WatchdogItems.Count - 1; index >= 0; index--)
			{
				WatchdogItem item = _gameState.WatchdogItems[index];
                    EntityRef entityRef = _ref.Get<EntityRef>(item.Id);
                if (entityRef is ShieldRef)
				{
					_gameState.WatchdogItems.RemoveAt(index);
				
					//  if this shield couldn't protect base from attack (pvpUnBlockTime is more) - then we remove shield immediately with all its protection time		
					if (item.ExpirationTime >= _gameState.PlayerData.pvpUnBlockTime)	
					{
						//  if while our shield were enabled someone attack us - then we should wait until those time ends
						if (curTime < _gameState.PlayerData.baseAttackedMaxTimeOfFinish)
						{
							_gameState.PlayerData.pvpUnBlockTime = _gameState.PlayerData.baseAttackedMaxTimeOfFinish;	
						}
						else
						{					
							_gameState.PlayerData.pvpUnBlockTime = curTime;
						}
					}
				}
			}
		}

		/// <summary>
		/// pvpUnBlockTime is only moved later here, never earlier.
		/// </summary>
		private void AddShield(ShieldRef shield, DateTime startTime)
		{
			DateTime watchdogExpirationTime = startTime.AddSeconds(shield.duration);
			if (_gameState.PlayerData.pvpUnBlockTime < watchdogExpirationTime)
			{
				_gameState.PlayerData.pvpUnBlockTime = watchdogExpirationTime;
			}
			AddWatchdogItem(shield.id, watchdogExpirationTime);
		}

		/// <summary>
		/// Returns the first equipped weapon of that type, or null; a missing weapon ref fails the
		/// assertion.
		/// </summary>
		public PlayerWeaponRef GetEquippedWeaponByType(WeaponType weaponType)
		{
			List<string> list = this._gameState.Inventory.GetEquippedWeaponIds();
			foreach (var key in list)
			{
                var weaponRef = this._ref.Find<PlayerWeaponRef>(key);
              	Assertion.Check(weaponRef != null);
				if (weaponRef.type == weaponType)
				{
					return weaponRef;
				}
			}
			return null;
		}

		public List<WeaponRef> GetWeaponItems()
		{
			List<WeaponRef> result = new List<WeaponRef>();
			foreach (var id in _gameState.Inventory.GetAllWeapons())
			{
                PlayerWeaponRef wepRef = _ref.Find<PlayerWeaponRef>(id);
                Assertion.Check(wepRef != null, "Can't find weapon reference by id = {0}.", id);
                result.Add(wepRef);
			}
			return result;
		}

		private void UpdateEnergyParams(int energyBars, DateTime lastEnergyWaistOrRestore)
		{
			_gameState.PlayerData.EnergyBars = energyBars;
			_gameState.PlayerData.LastEnergyWaistOrRestore = lastEnergyWaistOrRestore;
		}

		/// <summary>
		/// What can be collected now is the smaller of the built-up supply and the free vault
		/// space; a full vault gives 0.
		/// </summary>
		public int GetCollectableSupplyCount(DateTime currentTime)
		{
			int available = GetAvailableSupply(currentTime);
			int delta = (int)GetInitBaseParameter(BaseUpgradeRef.Type.vault_cap) - _gameState.Inventory.ThirdCurrency;
			if (delta > 0)
			{
				return Math.Min(delta, available);
			}
			return 0;
		}

		/// <summary>
		/// The tc added is still capped by the vault in AddCurrency, while SupplyCount drops by the
		/// full requested amount, never below zero.
		/// </summary>
		public void CollectSupply(int supplyCount)
		{
			if (supplyCount > 0)
			{
				AddCurrency(supplyCount, CountableItem.Type.tc, CurrencySource.SUPPLY);
                _gameState.PlayerData.SupplyCount -= Math.Min(supplyCount, _gameState.PlayerData.SupplyCount);
			}
		}

		/// <summary>
		/// Supply builds up at tc_generation_per_hour, taken per millisecond, and the state changes
		/// only once more than one unit has built up. The whole units are added up to supply_cap,
		/// and the timestamp is moved back to keep the fractional part. Example: 360 per hour is
		/// 0.0001 per ms; after 15000 ms one unit is added and the timestamp is set 5000 ms before
		/// now.
		/// </summary>
		public int GetAvailableSupply(DateTime current)
		{
			long deltaMs = (long)(current - _gameState.PlayerData.LastTimeOfCollectSupply).TotalMilliseconds;
			float speed = GetInitBaseParameter(BaseUpgradeRef.Type.tc_generation_per_hour) / 3600000f;
			if (deltaMs * speed > 1f)
			{
				float availableFloat = _gameState.PlayerData.SupplyCount + (deltaMs) * speed;
                _gameState.PlayerData.SupplyCount = Math.Min((int)availableFloat, (int)GetInitBaseParameter(BaseUpgradeRef.Type.supply_cap));
				_gameState.PlayerData.LastTimeOfCollectSupply = current.AddMilliseconds(
					(int)Math.Round(-deltaMs % (1f / speed)));
			}
			return _gameState.PlayerData.SupplyCount;
		}

		private float GetStolenPercentVault()
		{
			int tier = RefUtils.GetInitBaseTier(reference, _gameState.Inventory.GetBaseUpgrades());
			BaseInfoRef baseInfoRef = reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
			return baseInfoRef.steal_from_vault;
		}

		private float GetStolenPercentSupply()
		{
			int tier = RefUtils.GetInitBaseTier(reference, _gameState.Inventory.GetBaseUpgrades());
			BaseInfoRef baseInfoRef = reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
			return baseInfoRef.steal_from_supply;
		}

		/// <summary>
		/// The tier parameter returns the base's current tier itself; other parameters are looked
		/// up for that tier and the owned base upgrades.
		/// </summary>
		private float GetInitBaseParameter(BaseUpgradeRef.Type paramType)
		{
			int tier = RefUtils.GetInitBaseTier(reference, _gameState.Inventory.GetBaseUpgrades());
			if (paramType == BaseUpgradeRef.Type.tier)
			{
				return tier;
			}
            return RefUtils.GetInitBaseParameter(reference, paramType, tier, _gameState.Inventory.GetBaseUpgrades());
		}

		/// <summary>
		/// Unequips the equipped weapon of the same type first, so at most one weapon per type
		/// stays equipped. Nothing happens when the inventory refuses to equip.
		/// </summary>
		public void EquipWeapon(string id)
		{
			if (_gameState.Inventory.CanWeaponBeEquipped(id))
			{
				PlayerWeaponRef newItemRef = _ref.Find<PlayerWeaponRef>(id);
				Assertion.Check(newItemRef != null);
				WeaponType weaponType = newItemRef.type;
				WeaponRef weaponItemRef = GetEquippedWeaponByType(weaponType);
				if (weaponItemRef != null)
				{
					_gameState.Inventory.UnequipWeapon(weaponItemRef.id);
				}
				_gameState.Inventory.EquipWeapon(id);
				_callbackReceiver.OnEquipItem(id);
			}
		}

		/// <summary>
		/// Resets event AP and the win streak, then gives the reward whose place range holds the
		/// final rank, if one exists.
		/// </summary>
		public PVPEventRewardRef PVPEventFinished(long rank, string eventName, DateTime now)
		{
			_gameState.AP = 0;
			_gameState.consecutiveWins = 0;
			PVPEventRewardRef reward = GetRewardForPlace(eventName, rank);
			if (reward != null)
			{
				GiveReward(reward, now);
			}
			return reward;
		}

		public List<PVPEventRewardRef> GetRewardsForEvent(string eventId)
		{
			return _ref.Get<PVPEventRef>(eventId).rewards;
		}

		public void SetBragData(string opponentId, string mailId)
		{
			this.gameState.BragData.opponentId = opponentId;
			this.gameState.BragData.mailId = mailId;
		}

		public void ResetBragData()
		{
			this.gameState.BragData.Reset();
		}

		public PVPEventRewardRef GetRewardForPlace(string eventId, long place)
		{
			// Both ends of the place range are inclusive; the first matching reward wins.
			return GetRewardsForEvent(eventId).Find(reward => (reward.place_from <= place) && (reward.place_to >= place));
		}		

		private List<PVPEventRewardRef> GetRewardsForParticipating(string eventId, long scorePrev, long scoreCurrent)
		{
			// The score range is open at the previous score and closed at the current one, so a
			// reward is never given twice across consecutive duels.
			return GetRewardsForEvent(eventId).FindAll(reward => (reward.score > scorePrev) && (reward.score <= scoreCurrent));
		}

		/// <summary>
		/// SpecifyKind only relabels the time as UTC without converting it. Duplicate ids are not
		/// checked.
		/// </summary>
		public void AddWatchdogItem(string itemId, DateTime expirationTimeUtc)
		{
			expirationTimeUtc = DateTime.SpecifyKind(expirationTimeUtc, DateTimeKind.Utc);
			_gameState.WatchdogItems.Add(new WatchdogItem() { Id = itemId, ExpirationTime = expirationTimeUtc });
			_callbackReceiver.OnAddWatchdogItem(itemId);
		}

		public void RemoveWatchdogItems(string itemId)
		{
			_gameState.WatchdogItems.RemoveAll(w => (w.Id == itemId));
		}

		public WatchdogItem GetWatchdogItem(string itemId)
		{
			return _gameState.WatchdogItems.Find(wdi => wdi.Id == itemId);
		}

		public int GetRefillEnergyPrice(bool full)
		{
			return GetPrice(GetRefillEnergyItem(full), CountableItem.Type.hc);
		}

		/// <summary>
		/// The price grows with consecutive finds and stays at the last entry. Example: prices [0,
		/// 10, 20] with 5 finds cost 20. It is free while PvP is free in the tutorial.
		/// </summary>
		public int GetPvpFindPrice()
		{
			if (gameState.TutorialData.PVPIsFree())
			{
				return 0;
			}

			List<int> prices = GetPlayerLevelRef().pvp_find_prices_int;
			int ind = _gameState.consecutivePvpFinds;
			if (ind >= prices.Count)
			{
				ind = prices.Count - 1;
			}
			return prices[ind];
		}

		public CountableItem.Type GetPvpFindCurrency()
		{
			return CountableItem.fromString(RefUtils.GetString(_ref, "pvp_find_currency"));
		}

		public StoreItemRef GetRefillEnergyItem(bool full)
		{
			string refillEnergyItemId = CountableItem.id(full ? CountableItem.Type.energy_max : CountableItem.Type.energy);
			StoreItemRef refillEnergyItem = GetStoreItemOf(refillEnergyItemId);
			Assertion.Check(refillEnergyItem != null, "There should be {0}!", refillEnergyItemId);
			return refillEnergyItem;
		}

		public StoreItemRef GetStoreItemOf(string id)
		{
			return this._ref.GetAll<StoreItemRef>().Find(
				(StoreItemRef itemRef) => (itemRef.Get_item_id().Equals(id)));
		}

		public int GetMaxEnergy()
		{
			return RefUtils.GetInt(_ref, "energy_max_bars");
		}

		public int GetEnergy()
		{
			return _gameState.PlayerData.EnergyBars;
		}
		
		public int GetPlayerExp()
		{
			return _gameState.PlayerData.Experience;
		}

		/// <summary>
		/// Bots whose id appears among completed missions count as beaten. The rest are sorted by
		/// order, lowest first, and the first is returned, or null when all are beaten.
		/// </summary>
		public PVPWalledGardenBotRef GetCurrentWalledGardenBot()
		{
			List<PVPWalledGardenBotRef> botsAvailable = new List<PVPWalledGardenBotRef>(_ref.GetAll<PVPWalledGardenBotRef>());
			_gameState.PlayerData.CompletedMissions_02.ForEach(mission => 
			{
				PVPWalledGardenBotRef botBeaten = _ref.Find<PVPWalledGardenBotRef>(mission.Id);
				if (botBeaten != null)
				{
					botsAvailable.Remove(botBeaten);
				}
			});
			botsAvailable.Sort((x, y) => { if (x.order > y.order) { return 1; } else { return -1; } });
			if (botsAvailable.Count > 0)
			{
				return botsAvailable[0];
			}
			return null;
		}
		
		public OpponentStats CreateWalledGardenOpponent(PVPWalledGardenBotRef botRef)
		{
			OpponentBase baseInfo = new OpponentBase { UnitSetId = botRef.unit_set_id, Upgrades = new List<string>() };
            OpponentStats opponent = new OpponentStats { name = string.Empty, level = botRef.level, victoryPoints = botRef.VP, baseData = baseInfo };
			
			return opponent;
		}
		
		/// <summary>
		/// The opponent's win and loss points mirror the player's: the player's loss reward points
		/// are what the opponent gains on a win.
		/// </summary>
		public DuelData CreateWalledGardenDuelData(PVPWalledGardenBotRef botRef)
		{
			RewardRef rewardRefWin = _ref.Get<RewardRef>(botRef.reward_id_win);
			RewardRef rewardRefLose = _ref.Get<RewardRef>(botRef.reward_id_lose);
			 
            DuelData duelData = new DuelData { opponentRoomSetId = botRef.room_set_id, resultSelf = new DuelResultData{victoryPointsOnWin = rewardRefWin.vp, victoryPointsOnLose = rewardRefLose.vp, tcVaultRewardWin = rewardRefWin.tc}, resultOpponent = new DuelResultData{victoryPointsOnWin = rewardRefLose.vp, victoryPointsOnLose = rewardRefWin.vp}};
			
			return duelData;
		}

		/// <summary>
		/// Only missions that are not walled-garden bots and do not block offers qualify. The kind
		/// (assault or plain PvE) comes from the first wave set's first weapon. The flags are
		/// OR-ed, so offers tagged as general PVE or as that kind both match.
		/// </summary>
		public CVAOfferRef GetCVAOffer(bool win)
		{
			MissionRef mission = _ref.Find<MissionRef>(_gameState.ActiveMissionID);
			if (mission != null &&
				_ref.Find<PVPWalledGardenBotRef>(mission.id) == null &&
				mission.block_cva == false)
			{
				CVAOfferRef.MissionType missionType = (mission.room_wave_sets.First().Weapon1 == WeaponType.Assault) 
                                                  ? CVAOfferRef.MissionType.PvEAssault 
                                                  : CVAOfferRef.MissionType.PvE;
				CVAOfferRef.MissionResultType missionResultType = (win) ? CVAOfferRef.MissionResultType.Win : CVAOfferRef.MissionResultType.Lose;

				List<CVAOfferRef> cvaOffers = GetAvailableCVAOffersByType((int)CVAOfferRef.MissionType.PVE | (int)missionType, missionResultType,
				                                                     	  CVAOfferRef.EnergyEventType.None);
				if (cvaOffers.Count > 0)
				{
					return cvaOffers.First();
				}
			}
			return null;
		}

		/// <summary>
		/// No offer during the tutorial. With no energy left, an energy offer comes first: FullLost
		/// until one has been viewed, then EveryTime. Otherwise a PvP offer is chosen from the
		/// opponent's room set and the outcome.
		/// </summary>
		public CVAOfferRef GetCVAPVPOffer(bool win)
		{
            if(gameState.TutorialData.InProgress())
            {
                return null;
            }
			if (_gameState.PlayerData.EnergyBars == 0)
			{
				List<CVAOfferRef> cvaOffers = GetAvailableCVAOffersByType((int)CVAOfferRef.MissionType.Energy, CVAOfferRef.MissionResultType.None, (_gameState.isFullEngergyCVAViewed ? CVAOfferRef.EnergyEventType.EveryTime : CVAOfferRef.EnergyEventType.FullLost));
				if (cvaOffers.Count > 0)
				{
					return cvaOffers.First();
				}	
			}
						
			BaseRoomSetRef bot = _ref.Get<BaseRoomSetRef>(_gameState.ActiveDuelData.opponentRoomSetId);
			CVAOfferRef.MissionType missionType = (bot.roomSets.First().Weapon1 == WeaponType.Assault) ? CVAOfferRef.MissionType.PvPAssault : CVAOfferRef.MissionType.PvP;
			CVAOfferRef.MissionResultType missionResultType = (win) ? CVAOfferRef.MissionResultType.Win : CVAOfferRef.MissionResultType.Lose;
			List<CVAOfferRef> cvaOffersPvp = GetAvailableCVAOffersByType((int)CVAOfferRef.MissionType.PVP | (int)missionType, missionResultType, CVAOfferRef.EnergyEventType.None);
			if (cvaOffersPvp.Count > 0)
			{
				return cvaOffersPvp.First();		
			}
			return null;
		}

		/// <summary>
		/// Matches the energy event type and result exactly, and the mission type as a bit mask.
		/// Offers that already have a running watchdog are left out, so one offer can't be started
		/// twice.
		/// </summary>
		public List<CVAOfferRef> GetAvailableCVAOffersByType(int missionType, CVAOfferRef.MissionResultType missionResultType, CVAOfferRef.EnergyEventType energyType)
		{
			List<CVAOfferRef> allOffers = _ref.GetAll<CVAOfferRef>();
			return allOffers.FindAll(of => (of.energyEventType == energyType) && (((int)of.missionType & missionType) != 0) &&
			                         (of.missionResult == missionResultType) && (GetWatchdogItem(of.id) == null));
		}

		public string GetCVAOfferIdByAdcolonyZoneId(string zoneId)
		{
			// Each entry in adColonyZoneIds is a key resolved through RefUtils.GetString before
			// comparing; no match gives an empty string.
			CVAOfferRef cvaOffer = _ref.GetAll<CVAOfferRef>().Find(of => (of.adColonyZoneIds.Any(s => (RefUtils.GetString(_ref, s) == zoneId))));
			return (cvaOffer != null) ? cvaOffer.id : string.Empty;
		}

		public void GetCVAOfferReward(string offerId, DateTime now)
		{
			CVAOfferRef offer = _ref.Find<CVAOfferRef>(offerId);
			if (offer != null)
			{
				RewardRef reward = _ref.Find<RewardRef>(offer.rewardItemId);
				if (reward != null)
				{					
					GiveReward(reward, now);
				}
			}
		}

		public bool IsConvertionAvailable(ConversionRef.Type fromType, ConversionRef.Type toType, int val)
		{
			ConversionRef convertionRef = GetConversionRef(fromType, toType);
			return convertionRef != null && convertionRef.points.Count > 1;
		}

		/// <summary>
		/// Reads a piecewise-linear table: the first point whose value is above val ends the
		/// segment, the result is interpolated from the previous point, and it is rounded up.
		/// Example: points (60,10) and (3600,100) with val 600 give 10 + 90/3540 × 540 ≈ 23.7, so
		/// 24. When val is past the last point, the last two points are extended.
		/// </summary>
		public int GetConvertedValue(ConversionRef.Type fromType, ConversionRef.Type toType, int val)
		{
			Assertion.Check(IsConvertionAvailable(fromType, toType, val));
			ConversionRef convertionRef = GetConversionRef(fromType, toType);
			ConversionRef.Point prevPoint = null;
			ConversionRef.Point curPoint = new ConversionRef.Point();
			for (int i = 0; i < convertionRef.points.Count; i++)
			{
				prevPoint = curPoint;
				curPoint = convertionRef.points[i];
				if (curPoint.value > val)
				{
					break;
				}
			}
			int ret = (int)Math.Ceiling(
                    (float)(curPoint.result - prevPoint.result) / (float)(curPoint.value - prevPoint.value)
                    * (val - prevPoint.value)
                    + prevPoint.result);
			return ret;
		}

		private ConversionRef GetConversionRef(ConversionRef.Type fromType, ConversionRef.Type toType)
		{
			return this._ref.GetAll<ConversionRef>().Find(
				(ConversionRef r) => (fromType == r.from_type && toType == r.to_type));
		}
		#endregion
	}
}
