/*
 * Drives the menu's social screen through its own buttons and plates, one fresh menu per test.
 * OpenSocial is the usual entry: it always starts from the landing screen and checks that a
 * SocialScreen comes up. Battle log tests either read the inbox the menu already holds or empty
 * the shared grid and feed mail straight to BattleLog.OnMailReceived, so counts cover only that
 * mail. Revenge tests go from a defense plate into the duel scene and back through the result
 * dialog. Leaderboard tests log in to the back-end client and post scores before switching tabs,
 * and the dialog tests create result and reward dialogs directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using Zenmetor.Localization;
using zenmetor.Telbeto;
using Tests.UI;
using Object = UnityEngine.Object;

namespace Tests.Social
{
	/// <summary>
	/// Every class in the Engine collection drives the same engine and its static state, and xUnit
	/// runs the tests of one collection one at a time.
	/// </summary>
	[Collection("Engine")]
	public class SocialTests : InMenu
	{
		// Read on each use: a duel reloads the menu and its manager.
		private static ScreensManager _screens { get { return ScreensManager.Instance; } }

		/// <summary>
		/// Switching to the landing screen first puts the bottom board's social button on screen,
		/// whatever an earlier step left open. The 2 s of frames let the switch finish, and IsType
		/// fails the test unless the current screen is then a SocialScreen.
		/// </summary>
		private SocialScreen OpenSocial()
		{
			_screens.SwitchTo<LandingScreen>(true);
			// SendMessage calls the button's OnClick handler the same way a tap does.
			_screens.BottomBoard.SocialButton.SendMessage("OnClick");
			Runner.Run(2f);
			return Assert.IsType<SocialScreen>(_screens.GetCurrentScreen());
		}

		/// <summary>
		/// Finds a child by its slash-separated path under root and clicks it, then runs 2 s of
		/// frames so the screen can react. A wrong path makes Find return null, and the test fails
		/// there.
		/// </summary>
		private static void Tap(Component root, string path)
		{
			root.transform.Find(path).gameObject.SendMessage("OnClick");
			Runner.Run(2f);
		}

		[Fact]
		public void BattleLogShowsTheMailAndOffersRevengeOnlyForAPlainLoss()
		{
			var social = OpenSocial();

			Assert.Empty(Runner.Errors);
			Assert.Equal(2, social.UIGrid.GetComponentsInChildren<AttackLogPlate>().Length);
			var defenses = social.UIGrid.GetComponentsInChildren<DefenseLogPlate>();
			Assert.Equal(4, defenses.Length);
			// Once the mail has loaded, neither the loading plate nor the error plate may still be
			// showing.
			Assert.False(social.BattleLog.loadingPlate.activeSelf);
			Assert.False(social.BattleLog.errorPlate.activeSelf);
			// The offline inbox holds one lost defense that was not itself a revenge: Kasha's.
			Assert.Equal(new[] { "Kasha" }, defenses.Where(d => d.RevengeButton.activeSelf).Select(d => d.Name.nonLocalizedText));
			foreach (var d in defenses)
			{
				// A lost defense shows its brag row and is 160 high; a won one hides the row and
				// is 80 high. The plate's height follows that row.
				Assert.Equal(!d.DefenseWon, d.BragPlate.activeSelf);
				Assert.Equal(d.DefenseWon ? 80 : 160, d.GetHeight());
			}
			// EndsWith leaves room for text before the localized LID_NOTHING string in the first
			// lost defense's brag line.
			Assert.EndsWith(Strings.GetString("LID_NOTHING"), defenses.First(d => !d.DefenseWon).BragText.nonLocalizedText);
		}

		[Fact]
		public void BattleLogKeepsOnlyTheNewestRowsUpToTheLimit()
		{
			// The limit comes from the reference data, so the test follows whatever value that
			// data holds.
			int max = RefUtils.GetInt(Env.play.reference, "max_battlelog_messages_count");
			var social = OpenSocial();
			// Empties the grid and steps one frame so the plates are gone before the injected rows
			// are counted.
			social.UIGrid.transform.DestroyChilds();
			Runner.Step();
			// Every message reuses one encoded attack body with empty reward data, because only
			// the number and order of the rows are checked.
			string body = JSONCodec.Encode(new AttackBody { data = new RewardData() }, true);
			// Sends max + 2 messages, message i dated i minutes ahead, so the last one is the
			// newest. With a limit of 20, messages log0 to log21 arrive, and 20 rows should remain
			// with P21 first.
			var mail = Enumerable.Range(0, max + 2).Select(i => new MailMessage
			{
				id = "log" + i, subject = "Attack", body = body, isRead = true,
				fromPlayerInfo = new PlayerInfo("p" + i, "P" + i), createDate = DateTime.UtcNow.AddMinutes(i)
			});

			social.BattleLog.OnMailReceived(mail);

			var rows = social.UIGrid.GetComponentsInChildren<AttackLogPlate>();
			Assert.Equal(max, rows.Length);
			// Row 0 is the newest message, so rows run newest first and the two oldest messages
			// are the ones dropped.
			Assert.Equal("P" + (max + 1), rows[0].Name.nonLocalizedText);
		}

		[Fact]
		public void RevengeOnAPlayerTheServerDoesNotKnowSaysSo()
		{
			var social = OpenSocial();
			social.UIGrid.transform.DestroyChilds();
			Runner.Step();
			social.BattleLog.OnMailReceived(new[] { new MailMessage
			{
				// A defense body with default fields, from a player id that, by the test's name,
				// the server does not know.
				id = "lost", subject = "Defense", body = JSONCodec.Encode(new DefenseBody(), true), isRead = true,
				fromPlayerInfo = new PlayerInfo("uid_Stranger", "Stranger"), createDate = DateTime.UtcNow
			} });

			// Calls the plate's handler directly instead of sending a click.
			social.UIGrid.GetComponentInChildren<DefenseLogPlate>().OnRevengeTapped();
			Runner.Run(2f);

			// If no dialog opened, FindObjectOfType returns null and the next line fails.
			var dialog = Object.FindObjectOfType<StandardDialog>();
			Assert.Equal(Strings.GetString("LID_CANNOT_REVENGE_TITLE"), dialog.Title.nonLocalizedText);
			// The social screen stays current: no duel starts.
			Assert.Same(social, _screens.GetCurrentScreen());
		}

		/// <summary>Taps revenge on Kasha's lost defense, the one plain loss of the offline inbox.</summary>
		private void RevengeOnKasha()
		{
			var social = OpenSocial();
			// First picks the one defense whose revenge button shows and throws if none does. The
			// 5 s of frames let the duel scene load.
			social.UIGrid.GetComponentsInChildren<DefenseLogPlate>().First(d => d.RevengeButton.activeSelf).OnRevengeTapped();
			Runner.Run(5f);
		}

		[Fact]
		public void RevengeOnAnAttackerOfTheInboxIsADuelAgainstThem()
		{
			RevengeOnKasha();

			// loadedLevelName names the scene now loaded; the duel runs in the HUD scene.
			Assert.Equal("HUD", Application.loadedLevelName);
			Assert.True(PrototypeGame.Mission.IsPVP);
			Assert.Equal("Kasha", Env.staticData.OpponentName);
			// The duel's opponent id is the attacker's player id, the name with a uid_ prefix.
			Assert.Equal("uid_Kasha", Env.play.rules.gameState.ActiveDuelData.opponentId);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void TheDuelsAttackMailShowsInTheBattleLogUnderTheMailIdKeptForTheBrag()
		{
			RevengeOnKasha();
			// The exit input sent through the game messenger leaves the duel. Its result dialog
			// then appears, and Next leads back to the menu.
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
			Runner.Run(3f);
			Object.FindObjectOfType<ResultDialog>().OnNextTapped();
			Runner.Run(5f);

			var rows = OpenSocial().UIGrid.GetComponentsInChildren<BaseLogPlate>();
			// The two attacks from the inbox plus the duel's new attack mail make 3 attack rows.
			// The duel's row comes first, named after the opponent.
			Assert.Equal(3, rows.OfType<AttackLogPlate>().Count());
			Assert.IsType<AttackLogPlate>(rows[0]);
			Assert.Equal("Kasha", rows[0].Name.nonLocalizedText);
			List<MailMessage> inbox = null;
			// GetMail answers through its callback, so inbox stays null until the following second
			// of frames has run.
			Env.mail.GetMail(l => inbox = l, null);
			Runner.Run(1f);
			// The brag data kept after the duel holds the attack mail's id, and Single fails
			// unless exactly one inbox message has that id.
			Assert.Equal("Attack", inbox.Single(m => m.id == Env.play.rules.gameState.BragData.mailId).subject);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void LeaderboardTabReplacesTheLogWithRanksAndTintsThePlayer()
		{
			// The offline build never logs in to the back end; the test does, and posts a score.
			zenmetor.Telbeto.Telbeto.Instance.Login(ok => { });
			// Posts a score of 77 for the player on the active board before the screen opens, so
			// the tab has a rank to load.
			Env.telbeto.SetLeaderboardPlayerEntry(Env.play.GetLeaderboardName(), 77, null);
			var social = OpenSocial();

			Tap(social, "Tabs/2. LeaderboardsButton");

			// On the leaderboard tab the grid holds no log plates and the battle log is hidden.
			Assert.Empty(social.UIGrid.GetComponentsInChildren<BaseLogPlate>());
			Assert.False(social.BattleLog.gameObject.activeSelf);
			var row = Assert.Single(social.UIGrid.GetComponentsInChildren<LeaderboardPlate>());
			Assert.Equal("1", row.Position.nonLocalizedText);
			Assert.Equal("77", row.Score.nonLocalizedText);
			// Only the player's own row gets its border tinted with PlayerColor.
			Assert.Equal(row.PlayerColor, row.Border.color);
			Assert.Equal("LeaderboardSocial", social.GetScreenName());

			// Ranked past the row after the list, the player gets the pinned plate instead.
			int max = Env.staticData.MaxPlayersInLeaderboard;
			var sdk = zenmetor.Telbeto.Telbeto.Instance;
			string me = sdk.udid;
			// Loop i = 0 to max logs in max + 1 rivals scoring 100 + i. At i = max + 1 it logs
			// back in as the player and posts 77, so the player ranks max + 2. With max 50, rivals
			// 0 to 50 score 100 to 150 and the player is 52nd.
			for (int i = 0; i <= max + 1; i++)
			{
				// A cleared session and a new udid make each Login act as a different player.
				sdk.session = null;
				sdk.udid = i <= max ? "rival" + i : me;
				sdk.Login(ok => { });
				Env.telbeto.SetLeaderboardPlayerEntry(Env.play.GetLeaderboardName(), i <= max ? 100 + i : 77, null);
			}
			// Switching away and back makes the tab load the new ranks.
			Tap(social, "Tabs/1. BattleLogButton");
			Tap(social, "Tabs/2. LeaderboardsButton");

			// The list stops at max rows. The player, ranked beyond it, appears only on the pinned
			// low plate with position max + 2.
			Assert.Equal(max, social.UIGrid.GetComponentsInChildren<LeaderboardPlate>().Length);
			Assert.True(social.Leaderboards.PlayerLowPlate.gameObject.activeSelf);
			Assert.Equal((max + 2).ToString(), social.Leaderboards.PlayerLowPlate.Position.nonLocalizedText);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void LeaderboardTabSelectedAgainBeforeItsRanksArriveShowsEachRowOnce()
		{
			// A board of its own, so the rows of the other tests' players stay off it.
			Env.play.rules.gameState.PlayerData.ActiveLeaderboards = new List<string> { "TopScoreVP_" + Guid.NewGuid().ToString("N") };
			zenmetor.Telbeto.Telbeto.Instance.Login(ok => { });
			Env.telbeto.SetLeaderboardPlayerEntry(Env.play.GetLeaderboardName(), 77, null);
			var social = OpenSocial();

			// All three clicks are sent within one frame, so the second leaderboard request goes
			// out before the first one's ranks arrive. A single plate shows that the two answers
			// do not add rows twice.
			foreach (string tab in new[] { "Tabs/2. LeaderboardsButton", "Tabs/1. BattleLogButton", "Tabs/2. LeaderboardsButton" })
			{
				social.transform.Find(tab).gameObject.SendMessage("OnClick");
			}
			Runner.Run(2f);

			Assert.Single(social.UIGrid.GetComponentsInChildren<LeaderboardPlate>());
		}

		[Fact]
		public void EventRewardDialogsShowRankItemsOrScoreCurrencyAndClaimCloses()
		{
			int claims = 0;
			// The rank dialog gets rank 1 and a callback that counts claims; the score dialog gets
			// no callback.
			var rank = PVPEventRewardDialog.CreateForRank(Env.play.reference.Get<PVPEventRewardRef>("event_reward_place_1"), 1, () => claims++);
			var score = PVPEventRewardDialog.CreateForScore(Env.play.reference.Get<PVPEventRewardRef>("event_reward_score_100"));
			Runner.Run(3f);

			// The first-place reward shows exactly one item plate, and that item is a weapon.
			var item = Assert.Single(rank.RewardForRank.OneItem.GetComponentsInChildren<PVPEventRewardPlate>());
			Assert.True(item.WeaponGroup.activeSelf);
			Assert.True(score.SCGroup.activeSelf);
			Assert.False(score.TCGroup.activeSelf);
			// The score reward pays 500 in soft currency and shows no third-currency group.
			Assert.Equal("500", score.SCAmount.nonLocalizedText);

			rank.OnClaimTapped();
			Runner.Run(1f);
			Assert.Equal(1, claims);
			// Unity's == reports a destroyed object as null while the C# reference is still set,
			// so this checks that claiming destroyed the dialog.
			Assert.True(rank == null);
			score.OnClaimTapped();
			Runner.Run(1f);
			Assert.True(score == null);
		}

		[Fact]
		public void WonDuelResultShowsTheLootAndNextSendsTheBragThenCloses()
		{
			int closed = 0;
			// Brag data for an opponent and a mail id makes the won result offer the brag input.
			Env.play.rules.SetBragData("bot_1", "mail1");
			// The third-currency vault and supply loot, 30 + 20, show as 50 on the first reward
			// plate.
			var result = ResultDialog.CreateFromDuel(new RewardData { Win = true, ThirdCurrencyVault = 30, ThirdCurrencySupply = 20, VictoryPoints = 2 }, () => closed++);
			Runner.Run(3f);

			Assert.Equal(Strings.GetString("LID_VICTORY"), result.Title.nonLocalizedText);
			Assert.Equal("50", result.RewardPlatePositions[0].GetComponentInChildren<RewardPlate>().rewardAmountLabel.nonLocalizedText);
			Assert.True(result.BragInput.gameObject.activeSelf);

			// GG is the brag text. Next sends it, clears the brag data, calls the close callback
			// once and destroys the dialog.
			result.BragInput.value = "GG";
			result.OnNextTapped();
			Runner.Run(1f);
			Assert.Equal(1, closed);
			Assert.True(result == null);
			Assert.True(Env.play.rules.gameState.BragData.IsEmpty());
		}
	}
}
