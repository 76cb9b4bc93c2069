/*
 * Shows one matched PvP opponent next to the player's best weapon for that range, and lets the
 * player pay to search again or start the fight. OnActivate loads the lock duration and the
 * hard-fight coefficient from reference data, fills the player side and starts the expiry timer.
 * Setup fills the opponent, reward and button state from a findOpponent response, and
 * SetupOpponentPanel uses the coefficient loaded in OnActivate. Update watches the timer and sends
 * the player back once it runs out. The _startingAttack flag blocks new searches and a second
 * attack once an attack has begun.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {

	public class PVPMatchupScreen : BaseScreen {

		public LabelLocalization RangeTitle;
		public GameObject	ShortRangeIcon;
		public GameObject	LongRangeIcon;
		public WidgetsCenterer	RangeTitleCenterer;

		public LabelLocalization	RewardValue;

		public LabelLocalization	PlayerName;
		public LabelLocalization	PlayerVictoryPointsValue;
		public LabelLocalization	PlayerAttackPower;
		public ItemStarsPlate		PlayerStarsPlate;

		public StoreBuyButton		FindNewTargetButton;
		public GameObject           FindNewTargetButtonWithPriceBlock;
		public GameObject           FindNewTargetButtonWithoutPriceBlock;

		public LabelLocalization	EnemyName;
		public LabelLocalization	EnemyVictoryPointsValue;
		public LabelLocalization	EnemyAttackPower;
		public LabelLocalization	EnemyAttackPowerTitle;
		public ItemStarsPlate		EnemyStarsPlate;
		public GameObject			RedBorder;

		public LabelLocalization	AttackButtonLabel;
		public GameObject		AttackWithPrice;
		public GameObject		AttackWithoutPrice;

		public UIAnimationAutoPlay NewTargetAnimations;
		public UIAnimationAutoPlay StartFightAnimations;

		public Color	HardFightColor;
		public Color	NormalFightColor;

		public GameObject	Blocker;

		/// <summary>
		/// Runs at most once: OnAttack invokes it and then clears it, so it must be assigned again
		/// for a later attack.
		/// </summary>
		public Action OneTimeAttackHandler;

		/// <summary>
		/// Last accepted opponent response; GoToPvPOpponent and GoToPvPBot build the mission from
		/// it.
		/// </summary>
		private Cmd_findOpponent.Response	_response;
		private float		_powerCoeffForHardFight;
		private float		_menuLockDuration;
		/// <summary>
		/// Realtime deadline for this matchup; zero means no deadline, because Update only checks
		/// positive values.
		/// </summary>
		private float		_screenValidUntil;
		private CountableItem.Type	_currency;
		private int			_price;
		private bool		_startingAttack = false;

		public override string TopPanelTitle { get { return "LID_PVP_MATCHUP_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.None; } }
		public override bool IsCached() { return true; }

		protected override void OnActivate()
		{
			_startingAttack = false;

			_menuLockDuration = RefUtils.GetFloat(Env.play.reference, "attack_lock_duration_menu");
			_powerCoeffForHardFight = RefUtils.GetFloat(Env.play.reference, "power_coeff_for_hard_pvp");

			SetupPlayerPanel();
			UpdateScreenValidTime();
		}

		public void Setup(Cmd_findOpponent.Response response)
		{
			// Currency and price are read again on every Setup, so each new opponent shows the
			// current search cost on the button.
			_currency = Env.play.rules.GetPvpFindCurrency();
			_price = Env.play.rules.GetPvpFindPrice();

			FindNewTargetButton.InitRegular(_currency, _price, 0, OnFindNext);
			// Exactly one of the two button layouts is active: the free layout at price 0, the
			// priced layout above 0.
			FindNewTargetButtonWithoutPriceBlock.SetActive(_price == 0);
			FindNewTargetButtonWithPriceBlock.SetActive(_price > 0);
			
			SetupAttackButton();

			_response = response;
			SetupOpponentPanel(_response.opponentStats, _response.duelData.opponentRoomSetId);
			DuelResultData result = _response.duelData.resultSelf;
			// The reward shown is the win value from both sources, e.g. a vault reward of 40 plus
			// a supply reward of 10 shows 50.
			SetupRewardPanel(result.tcVaultRewardWin + result.tcSupplyRewardWin);

			NewTargetAnimations.Play();

			// A walled-garden bot matchup hides the search button, so the player cannot search for
			// another opponent.
			if(Env.play.rules.GetCurrentWalledGardenBot() != null)
			{
				FindNewTargetButton.gameObject.SetActive(false);
			}
			else
			{
				FindNewTargetButton.gameObject.SetActive(true);
			}
		}

		void Start()
		{
			// Start runs once, so the skip-frame setting applies to the new-target animations for
			// the whole life of the cached screen.
			NewTargetAnimations.collectedAnimations.ForEach(a => a.SetSkipFrame(2));
		}

		void Update()
		{
			// Realtime is used, so the lock keeps counting while game time is scaled or paused.
			if (_screenValidUntil > 0 && Time.realtimeSinceStartup > _screenValidUntil)
			{
				// The deadline is cleared before the dialog is created, so only one expiry dialog
				// appears.
				_screenValidUntil = 0;
				StandardDialog.CreateOK(Strings.GetString("LID_LOCK_EXPIRED_TITLE"), Strings.GetString("LID_LOCK_EXPIRED_MESSAGE"), ScreensManager.Instance.GoBack);
			}
		}

		public void OnFindNext()
		{
			// The deadline is cleared before the guard, so the timer stops even when a search is
			// refused during an attack; a search refused for lack of currency puts it back.
			float validUntil = _screenValidUntil;
			_screenValidUntil = 0;
			
			if (_startingAttack) return;

			// Matchmaking is reported before the request, and the failure callback reports a
			// separate failure event.
			Env.kontagent.PROG__MATCH_MAKING(false);

			// Auto-resolve stays off during the search and is turned back on in either callback.
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			Env.play.TryToFindOpponent(
					(currency, price, withConversion) => {
						// The currency, price and conversion flag come from TryToFindOpponent's
						// callback, not from the cached _currency and _price fields.
						Env.play.FindOpponent(null, currency, price, withConversion, (response) => {
							OnOpponentFound(response);
							DialogWait.HideModal();
							Env.netflow.EnableAutoResolver();
						});
					},
					() => {
						DialogWait.HideModal();
						Env.netflow.EnableAutoResolver();
						// Restoring the saved value revives the old deadline, so a refused search
						// does not extend the lock.
						_screenValidUntil = validUntil;
						Env.kontagent.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_ENOUGH_MONEY);
					});
		}

		public void OnAttack()
		{
			if (_startingAttack) return;

			// The expiry timer stops first, so the lock-expired dialog cannot interrupt the fight
			// transition.
			_screenValidUntil = 0;

			_startingAttack = true;
			if (OneTimeAttackHandler != null) 
			{
				OneTimeAttackHandler();
				OneTimeAttackHandler = null;
			}

			ScreensManager.StartFrom<PVPLandingScreen>();
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();

			// A bot fight needs no server duel start, so the wait dialog is hidden at once and the
			// transition begins.
			if (Env.play.rules.GetCurrentWalledGardenBot() != null) 
			{
				DialogWait.HideModal();	
				StartCoroutine(StartFightCorutine(GoToPvPBot));
			}
			else 
			{
				// For a real opponent the transition begins only after StartDuel calls back.
				Env.play.StartDuel(null, () => 
				{
					DialogWait.HideModal();
					StartCoroutine(StartFightCorutine(GoToPvPOpponent));
				});
			}
		}

		void OnOpponentFound(Cmd_findOpponent.Response response)
		{
			// A response without opponent stats counts as "not found"; the dialog then leads back,
			// and the current screen is left unchanged.
			if (response.opponentStats == null)
			{
				Env.kontagent.PROG__MATCH_MAKING_FAIL(Analytics.Calculator.FindOpponentFailReason.NOT_FOUND);

				ShowNotFoundDialog();
			}
			else
			{
				Setup(response);
				// A successful search restarts the lock, e.g. realtime 50 s plus a 30 s lock
				// duration gives a deadline of 80 s.
				UpdateScreenValidTime();
			}
		}
		
		void UpdateScreenValidTime()
		{
			_screenValidUntil = Time.realtimeSinceStartup + _menuLockDuration;
			// During the tutorial the deadline is forced to zero, so the matchup never expires.
			if (TutorialProps.InProgress)
			{
				_screenValidUntil = 0;
			}
		}

		static bool FreeAttack()
		{
			return TutorialProps.PVPIsFree;
		}

		void SetupAttackButton()
		{
			if (FreeAttack())
			{
				AttackWithPrice.SetActive(false);
				AttackWithoutPrice.SetActive(true);
				return;
			}
			AttackWithPrice.SetActive(true);
			AttackWithoutPrice.SetActive(false);

			AttackButtonLabel.nonLocalizedText = "-1";
		}

		/// <summary>
		/// The blocker stops further input, and turning off caching lets the screen be dropped once
		/// the fight starts.
		/// </summary>
		IEnumerator StartFightCorutine(Action startAction)
		{
			Blocker.SetActive(true);
			DisableCaching();

			StartFightAnimations.Play();
			// The wait checks once per frame, at the end of the frame, until the start-fight
			// animation finishes; only then does the mission start.
			while (StartFightAnimations.IsPlaying())
			{
				yield return new WaitForEndOfFrame();
			}

			startAction();
			yield return null;
		}

		void ShowNotFoundDialog()
		{
			StandardDialog.CreateOK(Strings.GetString("LID_CANNOT_FIND_OPPONENT_TITLE"), Strings.GetString("LID_CANNOT_FIND_OPPONENT_MESSAGE"), ScreensManager.Instance.GoBack);
		}

		void GoToPvPOpponent()
		{
			// The opponent's upgrade ids are resolved against reference data for its unit set
			// before the base descriptor is built.
			List<BaseUpgradeRef> upgrades = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, 
				                                                                              _response.opponentStats.baseData.Upgrades, 
				                                                                              _response.opponentStats.baseData.UnitSetId);

			PrototypeGame.Mission = MissionDescriptor.CreatePVP(new BaseDescriptor(_response.duelData.opponentRoomSetId, _response.opponentStats.baseData.UnitSetId, upgrades,_response.opponentStats.level),  
				                                                _response.opponentStats.weapons,
				                                                _response.opponentStats.weaponUpgrades,
				                                                false);


			Env.kontagent.PROG__MISSION_STARTED__PVP(_response.opponentStats.victoryPoints);
			
			PrototypeGame.Start();
		}

		void GoToPvPBot()
		{
			// The bot mission uses empty upgrade and weapon-upgrade lists and the current bot's id
			// in place of the opponent's upgrades.
			PrototypeGame.Mission = MissionDescriptor.CreatePVPWalledGarden(new BaseDescriptor(_response.duelData.opponentRoomSetId, _response.opponentStats.baseData.UnitSetId, new List<BaseUpgradeRef>(),_response.opponentStats.level),  
				                                                _response.opponentStats.weapons,
				                                                new List<string>(),
				                                                Env.play.rules.GetCurrentWalledGardenBot().id);
			
			PrototypeGame.Start();
		}

		void SetupPlayerPanel()
		{
			PlayerName.nonLocalizedText			= Env.play.rules.gameState.nickname;
			PlayerVictoryPointsValue.nonLocalizedText	= Env.play.rules.gameState.pvpWinPoints.ToString();
		}

		void SetupOpponentPanel(OpponentStats opponentStats, string opponentRoomSetId)
		{
			// The opponent name is also stored in shared static data, so code outside this screen
			// can read it.
			Env.staticData.OpponentName = opponentStats.name;

			EnemyName.nonLocalizedText = opponentStats.name;
			EnemyVictoryPointsValue.nonLocalizedText = opponentStats.victoryPoints.ToString();

			BaseUnitSetRef unitSetRef = Env.play.reference.Get<BaseUnitSetRef>(opponentStats.baseData.UnitSetId);
			BaseRoomSetRef roomSetRef = Env.play.reference.Get<BaseRoomSetRef>(opponentRoomSetId);
			
			// The range depends only on Weapon1 of the room set's first entry: Assault means short
			// range, and any other type means long range.
			WeaponType firstWeaponType = roomSetRef.roomSets.First().Weapon1;
			bool shortRange = firstWeaponType == WeaponType.Assault;

			var upgradesRef		= InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(Env.play.reference, opponentStats.baseData.Upgrades, unitSetRef.id);
			var baseDescriptor	= new BaseDescriptor(opponentRoomSetId, opponentStats.baseData.UnitSetId, upgradesRef);
			
			int attackPower = 0; 			
			PVPWalledGardenBotRef currentBot = Env.play.rules.GetCurrentWalledGardenBot();

			if(currentBot == null)
			{
				// A real opponent's power is the base descriptor's power rounded to an int; a bot
				// uses its fixed power from reference data.
				attackPower = Mathf.RoundToInt(baseDescriptor.power);
			}
			else
			{
				attackPower = currentBot.power;
			}

			EnemyAttackPower.nonLocalizedText = attackPower.ToString();
			// A bot always shows one star; a real opponent shows its base tier.
			EnemyStarsPlate.SetCount(currentBot == null ? baseDescriptor.Tier : 1);

			SetupRangePanel(shortRange);

			// The player's weapons are chosen to fit the range: Hgun or SubMachineGun for short
			// range, Sniper or Rifle for long range.
			PlayerWeaponRef slot1Weapon = Env.play.rules.GetEquippedWeaponByType(shortRange ? WeaponType.Hgun : WeaponType.Sniper);
			PlayerWeaponRef slot2Weapon = Env.play.rules.GetEquippedWeaponByType(shortRange ? WeaponType.SubMachineGun : WeaponType.Rifle);
			
			// The slot-1 weapon wins when slot 2 is empty or is strictly weaker, e.g. powers 80
			// and 95 pick slot 2, and a tie also picks slot 2.
			PlayerWeaponRef playerWeapon = slot2Weapon == null || (Env.play.GetPower(slot1Weapon) > Env.play.GetPower(slot2Weapon)) ? slot1Weapon : slot2Weapon;

			int playerPower = Env.play.GetPower(playerWeapon);

			PlayerAttackPower.nonLocalizedText = playerPower.ToString();
			PlayerStarsPlate.SetCount(playerWeapon);

			// The fight is hard when the enemy's power exceeds the player's power times the
			// coefficient, e.g. 130 > 100 × 1.2 = 120 shows the red border.
			bool isHardFightWithOpponent = attackPower > playerPower * _powerCoeffForHardFight;

			RedBorder.SetActive(isHardFightWithOpponent);
			
			EnemyName.label.color = isHardFightWithOpponent ? HardFightColor : NormalFightColor;
			EnemyAttackPowerTitle.label.color = isHardFightWithOpponent ? HardFightColor : NormalFightColor;
			EnemyAttackPower.label.color = isHardFightWithOpponent ? HardFightColor : NormalFightColor;
		}

		void SetupRewardPanel(int amount)
		{
			RewardValue.nonLocalizedText = amount.ToString();
		}

		void SetupRangePanel(bool shortRange) {
			ShortRangeIcon.SetActive(shortRange);
			LongRangeIcon.SetActive(!shortRange);

			RangeTitle.nonLocalizedText = shortRange ? Strings.GetString("LID_SHORT_RANGE_ASSAULT") : Strings.GetString("LID_LONG_RANGE_ASSAULT");
			// Centering runs after the text changes, because the two titles can differ in width.
			RangeTitleCenterer.Center();
		}
	}
}
