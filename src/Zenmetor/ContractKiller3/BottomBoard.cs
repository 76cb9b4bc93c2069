/*
 * Drives the menu's bottom tab bar. It maps tab selections to screen switches, slides the bar in
 * and out, and keeps tab locks, badges and the VIP tab current. Awake records the resting position
 * and hooks the TabControl selection event, Start subscribes to game messages whose handlers call
 * the Refresh methods, and OnDestroy unsubscribes. Reinit is the main entry: it stores the play
 * callback, swaps the play button and the campaign tab, animates any show or hide, then updates
 * locks, badges, the VIP tab and the layout in that order. The layout is recomputed whenever the
 * VIP tab appears or disappears, because GetItems leaves it out while it is inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using zenmetor.Telbeto;
using NGUIControlsLibrary;
using UnityEngine;
using Assert = Assertion;

namespace Zenmetor.ContractKiller3
{
	#region BottomBoard
	[RequireComponent(typeof(TabControl))]
    public class BottomBoard : MonoBehaviour, MessageOverrideChanged.ISubscriber, MessageMailReceived.ISubscriber, MessageSupplyChanged.ISubscriber, MessageWatchdogItemExpired.ISubscriber, MessageWatchdogItemAdded.ISubscriber,  MessageCountableAmountChanged.ISubscriber
	{
		#region Enums
		public enum Category
		{
			None = 0,
			Home = 1,
			Store,
			Base,
			Social,
			PVP,
			VIP,
			Campaign
		}
		#endregion

		#region Fields
		public int Spacing = 20;
		public TabControl TabControl;

		public TabButton HomeButton;
		public TabButton StoreButton;
		public TabButton BaseButton;
		public TabButton SocialButton;
		public TabButton PVPButton;
		public TabButton VIPButton;
		public TabButton CampaignButton;

		public GameObject PlayButton;
		public GameObject PlayButtonShadow;
		public UILabel PlayButtonLabel;

		public GameObject StoreBadge;
		public LabelLocalization StoreBadgeLabel;

		public GameObject MapBadge;
		public LabelLocalization MapBadgeLabel;

		public GameObject SocialBadge;
		public LabelLocalization SocialBadgeLabel;

		public GameObject SupplyBadge;
		public LabelLocalization SupplyBadgeLabel;

		public WatchdogTimerPlate VIPButtonTimerPlate;
		public GameObject VIPToReward;
		public LabelLocalization VIPAmountToReward;

		private const string _path = "GUI/Menu/Prefabs/BottomBoard";
		private Action _onPlayEvent;
		private Vector2 _localPos;
		private bool _active;
		#endregion

		#region Methods
		public void Reinit(bool shouldBeActive, Action onPlay)
		{
			// These are true only on a change of state, so calling Reinit again with the same flag
			// plays no animation but still runs every refresh below.
			var activate = !_active && shouldBeActive;
			var deactivate = _active && !shouldBeActive;
			_active = shouldBeActive;

			_onPlayEvent = onPlay;
			// The play button appears only when a callback is given, and the campaign tab takes
			// its place when it is hidden.
			PlayButton.SetActive(_onPlayEvent != null);
			CampaignButton.gameObject.SetActive(!PlayButton.activeSelf);

			// The hidden position is 200 units below the resting one; for example, a resting
			// position of (0,-300) gives (0,-500).
			var miniPosition = _localPos + new Vector2(0f, -200f);

			if (activate)
			{
				// The object is activated before the slide so that it is visible while moving up
				// into place.
				gameObject.SetActive(true);
				var animation = gameObject.AddMissingComponent<Zenmetor.UIAnimation.UIAnimationMoveAbsolute>();
				animation.Setup(miniPosition, _localPos, 0f, 0.5f, Zenmetor.UIAnimation.Interpolators.EasingType.CircularOut);
				animation.ForcePlay(null);
			}
			else if (deactivate)
			{
				var animation = gameObject.AddMissingComponent<Zenmetor.UIAnimation.UIAnimationMoveAbsolute>();
				animation.Setup(_localPos, miniPosition, 0f, 0.5f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear);
				// The object is deactivated only after the slide down finishes, so the bar stays
				// visible while leaving.
				animation.ForcePlay(() => {
					gameObject.SetActive(false);
				});
			}

			// Locks go first because RefreshBadge and its sub-badges read LockableButton.IsLocked
			// to decide whether to show each badge.
			UpdateLocks();
			RefreshBadge();
			RefreshVIPButton();
			RefreshLayout();
		}
			
		public void UpdateLocks()
		{
			SetButtonLocked(HomeButton, TutorialProps.HomeLocked);
			SetButtonLocked(StoreButton, TutorialProps.StoreLocked);
			SetButtonLocked(BaseButton, TutorialProps.BaseUpgradeLocked);
			SetButtonLocked(SocialButton, TutorialProps.SocialLocked);
			SetButtonLocked(PVPButton, TutorialProps.PvPLocked);
			SetButtonLocked(CampaignButton, TutorialProps.CampaignLocked);
		}

		public void SetPlayButtonLock(bool locked)
		{
			PlayButtonShadow.SetActive(locked);
			PlayButtonLabel.alpha = locked ? 0.2f : 1f;
		}

		#region Events

		/// <summary>
		/// Each tab opens its own screen. The Base tab also passes a callback that initialises
		/// UpgradesScreen with the equipped base descriptor.
		/// </summary>
		private void OnSelected(TabButton button)
		{
			if (button == HomeButton)
			{
				ScreensManager.Instance.SwitchTo<LandingScreen>(true);
			}
			else if (button == StoreButton)
			{
				ScreensManager.Instance.SwitchTo<StoreCategoriesScreen>(true);
			}
			else if (button == BaseButton)
			{
				ScreensManager.Instance.SwitchTo<UpgradesScreen>(
					s =>
					{
						var upgradesScreen = s as UpgradesScreen;
						upgradesScreen.Init(Env.play.GetEquippedBaseDescriptor());
					}, false, true);
			}
			else if (button == SocialButton)
			{
				ScreensManager.Instance.SwitchTo<SocialScreen>(true);
			}
			else if (button == PVPButton)
			{
				ScreensManager.Instance.SwitchTo<PVPLandingScreen>(true);
			}
			else if (button == VIPButton)
			{
				ScreensManager.Instance.SwitchTo<VIPEventScreen>(true);
			}
			else if (button == CampaignButton)
			{
				GoToCampaign();
			}
		}

		public void OnPlayTapped()
		{
			// This is only reachable through the play button, which Reinit shows only when a
			// non-null callback was stored.
			_onPlayEvent();
		}
		#endregion

		#region Messages
		public void OnOverrideChanged()
		{
			RefreshVIPButton();
			RefreshBadge();
		}

		public void OnWatchdogItemExpired(string itemId)
		{
			RefreshVIPButton();
		}

		public void OnWatchdogItemAdded(string itemId)
		{
			RefreshVIPButton();
		}

		/// <summary>
		/// The VIP tab is re-evaluated only on resume, not when the app is paused.
		/// </summary>
		public void OnApplicationPause(bool pause)
		{
		    if (pause)
		        return;
		
		    RefreshVIPButton();
		}

		public void Select(Category category)
		{
			switch (category)
			{
				case Category.Home:
					TabControl.SelectItem(HomeButton, false);
					break;
				case Category.Store:
					TabControl.SelectItem(StoreButton, false);
					break;
				case Category.Base:
					TabControl.SelectItem(BaseButton, false);
					break;
				case Category.Social:
					TabControl.SelectItem(SocialButton, false);
					break;
				case Category.PVP:
					TabControl.SelectItem(PVPButton, false);
					break;
				case Category.VIP:
					TabControl.SelectItem(VIPButton, false);
					break;
				case Category.Campaign:
					TabControl.SelectItem(CampaignButton, false);
					break;
				// None clears the tab selection instead of selecting a button.
				case Category.None:
					ResetSelection();
					break;
			}
		}

		public void OnMailReceived(IEnumerable<MailMessage> messages)
		{
			// Mail is ignored while the bar is inactive; the social badge is recomputed through
			// RefreshBadge on the next Reinit.
			if (!gameObject.activeInHierarchy)
				return;

			RefreshSocialBadge();
		}

		public void OnSupplyChanged()
		{
			RefreshSupplyBadge();
		}

		public void OnCountableAmountChanged(string id, int amount)
		{
			// Only changes to the hc currency matter here, because the VIP tab shows the hc amount
			// still needed for the reward.
			if (id == Model.CountableItem.id(Model.CountableItem.Type.hc))
				RefreshVIPButton();
		}

		#endregion

		#region Unity
		private void Awake()
		{
			// The resting position is captured before any animation moves the bar; Reinit uses it
			// as the slide target and origin.
			_localPos = transform.localPosition;
			TabControl.OnSelected += OnSelected;
		}

		private void Start()
		{
			GameMessenger.Get<MessageOverrideChanged>().Subscribe(this);
			GameMessenger.Get<MessageMailReceived>().Subscribe(this);
			GameMessenger.Get<MessageSupplyChanged>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			GameMessenger.Get<MessageWatchdogItemAdded>().Subscribe(this);
			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
		#endregion

		#region Internal
		/// <summary>
		/// Tabs are yielded in TabControl order, and only the VIP tab is filtered out when it is
		/// inactive.
		/// </summary>
		private IEnumerable<GameObject> GetItems()
		{
			for (var i = 0; i < TabControl.Items.Count; ++i)
			{
				var button = TabControl.Items[i].gameObject;

				//skip VIPButton if it's not active
				if (button == VIPButton.gameObject && !button.activeSelf)
					continue;

				yield return button;
			}
		}

		private void RefreshLayout()
		{
			Assert.Check(TabControl.Items != null);

			//item spacing = Spacing

			var screenWidth = Utils.GetWidth();
			// Home counts as one width unit and every other tab as two, so n tabs share 2n-1 units
			// after n+1 Spacing gaps. For example, width 1000, Spacing 20 and 5 tabs give 1000-120
			// = 880, split into 9 units.
			var numItems = GetItems().Count();
			// Despite its name, this is the width left for the buttons once all gaps are removed.
			var totalSpacingWidth = screenWidth - Spacing * (numItems + 1);
			var unitButtonWidth = totalSpacingWidth / (numItems*2-1);
			var doubleButtonWidth = unitButtonWidth * 2;

			// The layout starts at the left screen edge, with the origin at the screen centre.
			// Each step adds one Spacing gap before the tab and half the button width on each side of
			// its centre; the last gap is left after the last tab.
			var x = -screenWidth / 2;

			foreach (var button in GetItems())
			{
				var buttonWidth = button == HomeButton.gameObject ? unitButtonWidth : doubleButtonWidth;

				x += Spacing + buttonWidth / 2;

				var pos = button.transform.localPosition;
				pos.x = x;
				button.transform.localPosition = pos;

				var box = button.GetComponent<BoxCollider>().size;
				box.x = buttonWidth;
				button.GetComponent<BoxCollider>().size = box;
				// The cast truncates any fractional width for the sprite, while the collider keeps
				// the exact value.
				button.GetComponent<UISprite>().width = (int) buttonWidth;

				x += buttonWidth / 2;
			}
		}

		public void RefreshSocialBadge()
		{
			// While a tutorial is running there are no messages, so the count is 0 and the badge
			// stays hidden.
			var messages = Env.tutorial == null ? Env.mailDispatcher.LastReceivedMailMessages : null;

			// Only unread messages whose subject is "Defense" are counted.
			var unreadAttacksCount = messages?.Count(m => !m.isRead && m.subject == "Defense") ?? 0;

			var badgeVisible = unreadAttacksCount > 0 && !SocialButton.gameObject.GetComponent<LockableButton>().IsLocked();

			SocialBadge.SetActive(badgeVisible);

			// The label is updated even while the badge is hidden.
			SocialBadgeLabel.nonLocalizedText = unreadAttacksCount.ToString();

			// The flag makes the battle-log dialog open only once: the first time the badge is
			// visible while the flag is still unset.
			if (badgeVisible && !Env.staticData.NewAttackBattleLogShowed)
			{
				Env.staticData.NewAttackBattleLogShowed = true;
				NewBattleLogDialog.Create(messages);
			}
		}


		private void ResetSelection()
		{
			TabControl.ResetSelection(false);
		}

		private void GoToCampaign()
		{
			ScreensManager.Instance.SwitchTo<PVECampaignScreen>(null, true, true);
		}

        /// <summary>
        /// The store and map badges are shown only when there is a badged item or chapter and the
        /// matching tab is unlocked. Their text is set only when they are visible.
        /// </summary>
        private void RefreshBadge()
		{
			var storeItem = Env.play.GetStoreItemWithBadgeInStore();
			var storeBadgeVisible = storeItem != null && !StoreButton.gameObject.GetComponent<LockableButton>().IsLocked();
			StoreBadge.SetActive(storeBadgeVisible);
			if (storeBadgeVisible)
			{
				StoreBadgeLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(storeItem.Get_lid_store_badge_text());
			}

			var chapter = Env.play.GetChapterWithBadge();
			var mapBadgeVisible = chapter != null && !CampaignButton.gameObject.GetComponent<LockableButton>().IsLocked();
			MapBadge.SetActive(mapBadgeVisible);
			if (mapBadgeVisible)
			{
				MapBadgeLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(chapter.Get_lid_badge_text());
			}

			RefreshSocialBadge();
			RefreshSupplyBadge();
		}

		private void SetButtonLocked(TabButton button, bool locked)
		{
			var lockable = button.GetComponent<LockableButton>();
			lockable.SetLocked(locked);
		}

		private void RefreshSupplyBadge()
		{
			// All four conditions must hold: the collector is full, the promotion is unlocked, the
			// Home tab is unlocked, and the current screen is not LandingScreen.
			SupplyBadge.SetActive(
				Env.supplyCollector.full && 
					!TutorialProps.CollectSupplyPromotionLocked &&
					!HomeButton.gameObject.GetComponent<LockableButton>().IsLocked() &&
					ScreensManager.Instance.GetCurrentScreen().GetType() != typeof(LandingScreen));
			SupplyBadgeLabel.nonLocalizedText = "!";
		}

		/// <summary>
		/// The VIP tab is shown only when a current VIP event exists and the watchdog has an item
		/// for its id. The layout is recomputed only when this changes the tab's visibility.
		/// </summary>
		private void RefreshVIPButton()
		{
			var wasActive = VIPButton.gameObject.activeSelf;

			var activeVipEvent = Env.play.rules.GetCurrentVIPEvent();
		    var item = activeVipEvent == null ? null : Env.watchdog.GetItem(activeVipEvent.id);

			VIPButton.gameObject.SetActive(item != null);
			if (item != null)
			{
				VIPButtonTimerPlate.Init(item);

				var diff = Env.play.GetHCToVIPReward();
				VIPToReward.SetActive(diff > 0);
				if (diff > 0)
				{
					// The "n0" format adds group separators and no decimals; for example, 12345
					// becomes "12,345" under an English culture.
					VIPAmountToReward.nonLocalizedText = diff.ToString("n0");
				}

				// The popup is attempted on every refresh while the event item exists.
				Env.events.TryShowNewVIPEventPopup();
			}

			if (wasActive != VIPButton.gameObject.activeSelf)
			{
				RefreshLayout();
			}
		}

		private void Update()
		{
			// Runs every frame: gifting is shown whenever the campaign tab is hidden, that is,
			// whenever Reinit was given a play callback.
			AAds_Wrapper.Instance.ShowOrHideGifting(!CampaignButton.gameObject.activeSelf);
		}

		#endregion
		#endregion
	}
	#endregion
}
