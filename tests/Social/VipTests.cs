/*
 * Starts the VIP event for a mission as a win of that mission would, marks the first reward tier
 * as given, and opens the event screen. The tiers list one and two parts, the given tier fades to
 * half alpha while the other stays opaque, and the weapon plate's details button opens its details
 * dialog.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Tests.UI;

namespace Tests.Social
{
	[Collection("Engine")]
	public class VipTests : InMenu
	{
		[Fact]
		public void VIPEventScreenListsTheTiersFadesObtainedOnesAndShowsWeaponDetails()
		{
			// The event starts as a win of its mission starts it.
			PlayRulesVIPEvent.CheckForVIPEventsForMission(Env.play.rules, Env.play.reference.Get<MissionRef>("mission_1_03"), Env.serverTime.UtcNow);
			// Marking vip_reward_1 as given is what fades the first tier to 0.5 alpha.
			Env.play.rules.gameState.PlayerData.GivenVIPEventRewards.Add("vip_reward_1");

			ScreensManager.Instance.SwitchTo<VIPEventScreen>(true);
			Runner.Run(1f);
			var grid = Assert.IsType<VIPEventScreen>(ScreensManager.Instance.GetCurrentScreen()).RewardsGrid;

			var tiers = grid.GetComponentsInChildren<VIPEventRewardsPlate>();
			Assert.Equal(new[] { 1, 2 }, tiers.Select(t => t.GetComponentsInChildren<VIPEventRewardPartPlate>().Length));
			Assert.Equal(new[] { 0.5f, 1f }, tiers.Select(t => t.GetComponent<UIWidget>().alpha));
			Assert.Equal("-10% damage", tiers[1].GetComponentsInChildren<VIPEventRewardPartPlate>()[1].ItemAmount.nonLocalizedText);

			grid.GetComponentInChildren<VIPEventWeaponRewardPlate>().OnDetailsTapped();
			Runner.Run(1f);
			Assert.NotNull(Object.FindObjectOfType<VIPEventWeaponDetailsDialog>());
		}
	}
}
