using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Tests.UI;

namespace Tests.Social
{
	[Collection("Engine")]
	public class SocialTests : IClassFixture<MenuFixture>
	{
		private readonly ScreensManager _screens = ScreensManager.Instance;

		private SocialScreen OpenSocial()
		{
			_screens.SwitchTo<LandingScreen>(true);
			_screens.BottomBoard.SocialButton.SendMessage("OnClick");
			Runner.Run(2f);
			return Assert.IsType<SocialScreen>(_screens.GetCurrentScreen());
		}

		private static void Tap(Component root, string path)
		{
			root.transform.Find(path).gameObject.SendMessage("OnClick");
			Runner.Run(2f);
		}

		[Fact]
		public void BattleLogShowsTheMailAndOffersRevengeOnlyForAPlainLoss()
		{
			int errors = Runner.Errors.Count;
			var social = OpenSocial();

			Assert.Equal(errors, Runner.Errors.Count);
			Assert.Equal(2, social.UIGrid.GetComponentsInChildren<AttackLogPlate>().Length);
			var defenses = social.UIGrid.GetComponentsInChildren<DefenseLogPlate>();
			Assert.Equal(4, defenses.Length);
			Assert.False(social.BattleLog.loadingPlate.activeSelf);
			Assert.False(social.BattleLog.errorPlate.activeSelf);
			// The offline inbox holds one lost defense that was not itself a revenge: Kasha's.
			Assert.Equal(new[] { "Kasha" }, defenses.Where(d => d.RevengeButton.activeSelf).Select(d => d.Name.nonLocalizedText));
			foreach (var d in defenses)
			{
				Assert.Equal(!d.DefenseWon, d.BragPlate.activeSelf);
				Assert.Equal(d.DefenseWon ? 80 : 160, d.GetHeight());
			}
			Assert.EndsWith(Strings.GetString("LID_NOTHING"), defenses.First(d => !d.DefenseWon).BragText.nonLocalizedText);
		}

		[Fact]
		public void RevengeOnAPlayerTheServerCannotFindSaysSo()
		{
			var social = OpenSocial();
			var kasha = social.UIGrid.GetComponentsInChildren<DefenseLogPlate>().First(d => d.RevengeButton.activeSelf);

			kasha.OnRevengeTapped();
			Runner.Run(2f);

			var dialog = Object.FindObjectOfType<StandardDialog>();
			Assert.Equal(Strings.GetString("LID_CANNOT_REVENGE_TITLE"), dialog.Title.nonLocalizedText);
			Assert.Same(social, _screens.GetCurrentScreen());
			dialog.Destroy();
		}

		[Fact]
		public void LeaderboardTabReplacesTheLogWithRanksAndTintsThePlayer()
		{
			int errors = Runner.Errors.Count;
			// The offline build never logs in to the back end; the test does, and posts a score.
			zenmetor.Telbeto.Telbeto.Instance.Login(ok => { });
			Env.telbeto.SetLeaderboardPlayerEntry(Env.play.GetLeaderboardName(), 77, null);
			var social = OpenSocial();

			Tap(social, "Tabs/2. LeaderboardsButton");

			Assert.Empty(social.UIGrid.GetComponentsInChildren<BaseLogPlate>());
			Assert.False(social.BattleLog.gameObject.activeSelf);
			var row = Assert.Single(social.UIGrid.GetComponentsInChildren<LeaderboardPlate>());
			Assert.Equal("1", row.Position.nonLocalizedText);
			Assert.Equal("77", row.Score.nonLocalizedText);
			Assert.Equal(row.PlayerColor, row.Border.color);
			Assert.Equal("LeaderboardSocial", social.GetScreenName());
			Assert.Equal(errors, Runner.Errors.Count);
		}

		[Fact]
		public void EventRewardDialogsShowRankItemsOrScoreCurrencyAndClaimCloses()
		{
			int claims = 0;
			var rank = PVPEventRewardDialog.CreateForRank(Env.play.reference.Get<PVPEventRewardRef>("event_reward_place_1"), 1, () => claims++);
			var score = PVPEventRewardDialog.CreateForScore(Env.play.reference.Get<PVPEventRewardRef>("event_reward_score_100"));
			Runner.Run(3f);

			var item = Assert.Single(rank.RewardForRank.OneItem.GetComponentsInChildren<PVPEventRewardPlate>());
			Assert.True(item.WeaponGroup.activeSelf);
			Assert.True(score.SCGroup.activeSelf);
			Assert.False(score.TCGroup.activeSelf);
			Assert.Equal("500", score.SCAmount.nonLocalizedText);

			rank.OnClaimTapped();
			Runner.Run(1f);
			Assert.Equal(1, claims);
			Assert.True(rank == null);
			score.OnClaimTapped();
			Runner.Run(1f);
			Assert.True(score == null);
		}

		[Fact]
		public void WonDuelResultShowsTheLootAndNextSendsTheBragThenCloses()
		{
			int closed = 0;
			Env.play.rules.SetBragData("bot_1", "mail1");
			var result = ResultDialog.CreateFromDuel(new RewardData { Win = true, ThirdCurrencyVault = 30, ThirdCurrencySupply = 20, VictoryPoints = 2 }, () => closed++);
			Runner.Run(3f);

			Assert.Equal(Strings.GetString("LID_VICTORY"), result.Title.nonLocalizedText);
			Assert.Equal("50", result.RewardPlatePositions[0].GetComponentInChildren<RewardPlate>().rewardAmountLabel.nonLocalizedText);
			Assert.True(result.BragInput.gameObject.activeSelf);

			result.BragInput.value = "GG";
			result.OnNextTapped();
			Runner.Run(1f);
			Assert.Equal(1, closed);
			Assert.True(result == null);
			Assert.True(Env.play.rules.gameState.BragData.IsEmpty());
		}
	}

	/// <summary>Its own menu: the test fills the offline inbox past the limit.</summary>
	[Collection("Engine")]
	public class BattleLogLimitTests : IClassFixture<MenuFixture>
	{
		[Fact]
		public void BattleLogKeepsOnlyTheNewestRowsUpToTheLimit()
		{
			int max = RefUtils.GetInt(Env.play.reference, "max_battlelog_messages_count");
			// Each call delivers one attack and one defense report.
			for (int i = 0; i < max / 2 + 1; i++)
			{
				global::Services.MailOffline.TestReceiveMessage();
			}
			ScreensManager.Instance.SwitchTo<SocialScreen>(true);
			Runner.Run(2f);
			var social = (SocialScreen)ScreensManager.Instance.GetCurrentScreen();

			Assert.Equal(max, social.UIGrid.GetComponentsInChildren<BaseLogPlate>().Length);
		}
	}
}
