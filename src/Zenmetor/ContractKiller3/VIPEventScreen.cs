/*
 * Shows the current VIP event. It fills the event's name, the hard currency spent during it with
 * group separators, and its timer, found by the event's id. It then adds one reward plate per tier
 * in the event's own order. A plate counts as obtained when the reward's id is among the player's
 * given VIP event rewards. OnDeactivate destroys the plates, so each activation builds them again
 * from the current state.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The running VIP event: time left, hard currency spent so far and its reward tiers, a weapon
	/// tier with its own plate. A tier's badge is the reward's text id; a weapon not sold in the
	/// store is exclusive.
	/// </summary>
	public class VIPEventScreen : BaseScreen
	{
		private const string WEAPON_PLATE_PATH = "GUI/Menu/Prefabs/VIPEventWeaponRewardPlate";
		private const string REWARDS_PLATE_PATH = "GUI/Menu/Prefabs/VIPEventRewardsPlate";

		public LabelLocalization EventName;
		public LabelLocalization HCSpent;
		public WatchdogTimerPlate Timer;
		public UIScrollView ScrollView;
		public UIGrid RewardsGrid;

		public override string TopPanelTitle { get { return "LID_VIP_EVENT_SCREEN_TITLE"; } }
		public override BottomBoard.Category BottomBoardCategory { get { return BottomBoard.Category.VIP; } }

		protected override void OnActivate()
		{
			var rules = Env.play.rules;
			var vipEvent = rules.GetCurrentVIPEvent();
			if (vipEvent == null)
			{
				// With no current event, no label, timer or plate is set.
				return;
			}
			EventName.nonLocalizedText = Strings.GetString(vipEvent.lid);
			HCSpent.nonLocalizedText = rules.GetCurrentVIPEventHCSpent().ToString("n0");
			Timer.Init(Env.watchdog.GetItem(vipEvent.id));
			foreach (var reward in vipEvent.rewards)
			{
				AddPlate(reward, rules.gameState.PlayerData.GivenVIPEventRewards.Contains(reward.id));
			}
			RewardsGrid.Reposition();
		}

		protected override void OnDeactivate()
		{
			RewardsGrid.transform.DestroyChilds();
		}

		private void AddPlate(VIPEventRewardRef reward, bool obtained)
		{
			var reference = Env.play.reference;
			// A reward gets the weapon plate only when it has exactly one store item and that
			// item's id is found as a player weapon. A reward with two store items gets the
			// rewards plate even if one of them is a weapon.
			var storeItem = reward.store_item_ids.Count == 1 ? reference.Get<StoreItemRef>(reward.store_item_ids[0]) : null;
			var weapon = storeItem != null ? reference.Find<PlayerWeaponRef>(storeItem.Get_item_id()) : null;
			var plate = Utils.LoadAndInstantiate(weapon != null ? WEAPON_PLATE_PATH : REWARDS_PLATE_PATH);
			Utils.PlaceUnderAndApplyLayer(plate, RewardsGrid.transform);
			if (weapon != null)
			{
				// The hidden-in-store flag tells the plate whether the weapon is exclusive.
				plate.GetComponent<VIPEventWeaponRewardPlate>().Init(weapon, storeItem, Env.play.IsHiddenInStore(storeItem), obtained, reward.lid, reward.hc_goal, ScrollView);
			}
			else
			{
				plate.GetComponent<VIPEventRewardsPlate>().Init(reward.store_item_ids, obtained, reward.lid, reward.hc_goal, ScrollView);
			}
		}
	}
}
