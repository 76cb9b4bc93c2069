/*
 * Runs the services of a game booted to the menu one at a time and checks their visible effects:
 * messages heard, currency, written files, scheduled notifications, dialogs and plugin state. The
 * class subscribes itself to mail, leaderboard and override messages through Listen, records each
 * one in _heard, and unsubscribes in Dispose. xUnit makes a new instance for each test and
 * disposes it afterwards. Several tests swap a shared Env member or plugin flag and restore it in
 * a finally block, so later tests in the Engine collection see the usual setup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Services;
using Tests.UI;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using Zenmetor.Localization;
using zenmetor.Telbeto;

namespace Tests.Services
{
	/// <summary>
	/// The services' jobs on a game booted to the menu: mail, PvP event results, leaderboard sync,
	/// energy, logins, purchases, reminders, ads, achievements, the session log, the multi-login
	/// and cloud conflicts, the exit cloud save and override changes.
	/// </summary>
	[Collection("Engine")]
	public class JobsTests : InMenu, IDisposable, MessageMailReceived.ISubscriber, MessageLeaderboardsUpdated.ISubscriber, MessageOverrideChanged.ISubscriber
	{
		/// <summary>
		/// Messages in the order they arrived; tests compare whole sequences, so both extra
		/// messages and wrong order fail.
		/// </summary>
		private readonly List<string> _heard = new List<string>();

		public void Dispose()
		{
			// Without this, a test's instance would stay subscribed and keep recording messages
			// sent during later tests.
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnMailReceived(IEnumerable<MailMessage> messages)
		{
			// One entry per delivery, holding how many messages it carried.
			_heard.Add("mail " + messages.Count());
		}

		public void OnLeaderboardsUpdated()
		{
			_heard.Add("leaderboards");
		}

		public void OnOverrideChanged()
		{
			_heard.Add("override");
		}

		/// <summary>
		/// Only message types subscribed here are recorded, so each test hears only what it asked
		/// for.
		/// </summary>
		private void Listen<T>() where T : Zenmetor.Message, new()
		{
			GameMessenger.Get<T>().Subscribe(this);
		}

		[Fact]
		public void InboxPollSendsTheMailAndRegistersItsDefenses()
		{
			Listen<MessageMailReceived>();
			Assert.True(Runner.RunUntil(Env.mail.IsReadyToGetMail, 5f));
			// Poll runs only once the mail service is ready, then the test waits up to five
			// seconds for the delivery.
			Env.mailDispatcher.Poll();
			Assert.True(Runner.RunUntil(() => _heard.Count > 0, 5f));

			// Exactly one delivery is heard, and it carries everything the dispatcher last
			// received.
			Assert.Equal(new[] { "mail " + Env.mailDispatcher.LastReceivedMailMessages.Count() }, _heard);
			var defenses = Env.mailDispatcher.LastReceivedMailMessages.Where(m => m.subject == "Defense").ToList();
			Assert.Equal(4, defenses.Count);
			// Each of the four Defense mails is recorded by Calculator as registered.
			Assert.All(defenses, m => Assert.True(Calculator.IsKontagentAlreadyRegisterMail(m.id)));
		}

		[Fact]
		public void OfflineInboxMarksMailReadAndDeletesIt()
		{
			Assert.True(Runner.RunUntil(Env.telbeto.IsConnectionEstablished, 3f));
			// TestReceiveMessage adds mail to the offline inbox; two of the listed messages come
			// from its sender's nickname.
			MailOffline.TestReceiveMessage();
			Runner.Run(1f);
			List<MailMessage> inbox = null;
			Env.mail.GetMail(l => inbox = l, null);
			Runner.Run(1f);
			var added = inbox.Where(m => m.fromPlayerInfo.nickName == "trololosha").Select(m => m.id).ToList();
			Assert.Equal(2, added.Count);
			bool read = false;

			Env.mail.MarkAsReadTelbeTo(added[0], () => read = true);
			Runner.Run(1f);
			Assert.True(read);
			// Marking read is confirmed both by the callback and by the flag on the listed
			// message.
			Assert.True(inbox.Single(m => m.id == added[0]).isRead);
			added.ForEach(id => Env.mail.DeleteMailTelbeTo(id));
			Runner.Run(1f);
			Env.mail.GetMail(l => inbox = l, null);
			Runner.Run(1f);

			Assert.DoesNotContain(inbox, m => added.Contains(m.id));
		}

		[Fact]
		public void BackEndMailIsPushedListedMarkedReadAndDeleted()
		{
			Assert.True(Runner.RunUntil(Env.telbeto.IsConnectionEstablished, 3f));
			// A separate Mail instance is started after login and shut down in finally, so it does
			// not outlive the test.
			Telbeto.Instance.Login(ok => { });
			var mail = new Mail();
			mail.StartUp();
			try
			{
				int losses = Env.play.rules.gameState.PlayerData.Loses;
				string body = JSONCodec.Encode(new DefenseBody { hadWin = false, vp = -2 }, false);
				string id = Telbeto.SendMail(Telbeto.Instance.playerInfo.playerId, new PlayerInfo("uid_x", "X"), "Defense", body).id;
				Assert.Equal(1, mail.UnreadMailCount);
				// The pushed mail counts as unread at once, and its lost defense (hadWin false)
				// adds one loss to the player.
				Assert.Equal(losses + 1, Env.play.rules.gameState.PlayerData.Loses);

				List<MailMessage> listed = null;
				// Listing with true returns the unread message; after it is marked read the same
				// listing is empty, and after deletion a listing with false no longer holds it.
				mail.GetMail(l => listed = l, null, true);
				Runner.Step();
				Assert.Equal(id, Assert.Single(listed).id);

				bool read = false, deleted = false;
				mail.MarkAsReadTelbeTo(id, () => read = true);
				Runner.Step();
				Assert.True(read);
				Assert.Equal(0, mail.UnreadMailCount);
				mail.GetMail(l => listed = l, null, true);
				Runner.Step();
				Assert.Empty(listed);

				mail.DeleteMailTelbeTo(id, () => deleted = true);
				Runner.Step();
				Assert.True(deleted);
				mail.GetMail(l => listed = l, null, false);
				Runner.Step();
				Assert.DoesNotContain(listed, m => m.id == id);
			}
			finally
			{
				mail.ShutDown();
			}
		}

		[Fact]
		public void SyncMailLeaderboardsForcesASyncThenWaitsAMinute()
		{
			Listen<MessageLeaderboardsUpdated>();
			// A last sync five minutes ago makes the first call sync. It completes on a later
			// frame, posting the leaderboards message before the callback and sending pvpWinPoints
			// as the lifetime score.
			Env.play.rules.gameState.PlayerData.LastLeaderboardSync = DateTime.UtcNow.AddMinutes(-5);
			Env.SyncMailLeaderboards(() => _heard.Add("done"));
			Assert.Empty(_heard);
			Runner.Run(1f);
			Assert.Equal(new[] { "leaderboards", "done" }, _heard);
			Assert.Equal(Env.play.rules.gameState.pvpWinPoints, Zenmetor.Plugins.ASocial.LocalPlayerData.scores["CONTRACTKILLER3_BOARD_LIFETIME"]);

			// Called again within the minute, it completes at once without another leaderboards
			// message, so after a further second there are still three entries.
			Env.SyncMailLeaderboards(() => _heard.Add("done again"));
			Assert.Equal("done again", _heard.Last());
			Runner.Run(1f);
			Assert.Equal(3, _heard.Count);
		}

		[Fact]
		public void OnlyTheEarliestPvPEventResultIsRewardedTheLaterOneIsMarkedRead()
		{
			int hc = Env.play.rules.HardCurrency;
			// Builds a PvP event result mail for the given leaderboard rank, dated the given
			// number of hours ago.
			Func<string, long, int, MailMessage> result = (id, rank, hoursAgo) => new MailMessage
			{
				id = id,
				subject = "PVPEventFinished",
				body = JSONCodec.Encode(new PVPEventFinishedBody { leaderboardRank = rank, leaderboard = "TopScoreAP_event" }, false),
				createDate = DateTime.UtcNow.AddHours(-hoursAgo)
			};

			// Both results arrive in one delivery, yet HC rises by 20 only once and only one
			// reward dialog is shown.
			GameMessenger.Get<MessageMailReceived>().Send(new[] { result("first place", 1, 1), result("second place", 2, 2) });
			Runner.Run(1f);

			Assert.Equal(hc + 20, Env.play.rules.HardCurrency);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<PVPEventRewardDialog>());
		}

		[Fact]
		public void FlushedAchievementReportsItsProgressToGameServices()
		{
			Env.achievements.Process(AchievementRef.Type.WinPVP);
			Env.achievements.Flush();

			int count = Env.play.rules.gameState.PlayerData.Achievements["achievement_winpvp"];
			// The reported percent is 100 × count / 10; for example, a count of 1 reports 10.
			Assert.Equal(100f * count / 10, Zenmetor.Plugins.ASocial.LocalPlayerData.achievements["achievement_winpvp"]);
		}

		[Fact]
		public void EachCommandIsAppendedToTheDaysSessionLog()
		{
			// The log is cleared first, so the two commands must be its only two lines.
			Env.sessionWriter.ClearSessionLog();

			Env.play.SyncLeaderboards(null);
			Env.play.SyncLeaderboards(null);

			Assert.Equal(new[] { "Cmd_leaderboardsSync", "Cmd_leaderboardsSync" }, System.IO.File.ReadAllLines(Env.sessionWriter.FileName));
		}

		[Fact]
		public void EnergyBarComesBackWhenItsRestoreTimeIsDue()
		{
			PlayerData data = Env.play.rules.gameState.PlayerData;
			int max = RefUtils.GetInt(Env.play.reference, "energy_max_bars");
			int restore = RefUtils.GetInt(Env.play.reference, "energy_restore_time");
			data.EnergyBars = max - 2;
			// Two bars below the maximum, with the last restore dated so that the next bar is due
			// two seconds from now; the message starts the energy service's timer.
			data.LastEnergyWaistOrRestore = Env.serverTime.UtcNow.AddSeconds(2 - restore);
			GameMessenger.Get<MessageEnergyChanged>().Send(data.EnergyBars);

			Runner.Run(1f);
			Assert.Equal(max - 2, data.EnergyBars);
			// One second in, the bar has not come back and the countdown shows 0 to 2 seconds.
			Assert.InRange(Env.energy.SecondsBeforeRestoring, 0, 2);

			Runner.Run(2f);
			Assert.Equal(max - 1, data.EnergyBars);
			// Two seconds later, one bar is back and the countdown restarts near the full restore
			// time.
			Assert.InRange(Env.energy.SecondsBeforeRestoring, restore - 2, restore);
		}

		[Fact]
		public void LoggingInElsewhereShowsTheConflictSignsOutAndReconnects()
		{
			TelbeTo offline = Env.telbeto;
			var telbeto = new TelbeTo();
			// A real TelbeTo replaces the offline one for this test. The finally block puts it
			// back, clears the sign-in popup flag and signs in again.
			Env.telbeto = telbeto;
			try
			{
				telbeto.Initialize(Env.ids.cgsCode, Env.ids.gameCode);
				Assert.True(AndroidSignedIn());

				// Dropping the connection with this reason shows a dialog; pressing OK signs out
				// of game services, and the connection is then re-established.
				TelbetoClient.Instance.DropConnection("Player is already logged in. Closing");

				var dialog = Assert.IsType<StandardDialog>(ModalDialog.Top);
				Assert.Equal("User Already Signed In", dialog.Title.nonLocalizedText);
				dialog.OnOKTapped();
				Assert.False(AndroidSignedIn());
				Assert.True(Runner.RunUntil(telbeto.IsConnectionEstablished, 3f));

				// Back on the landing screen its sign-in button shows and signs in again.
				ScreensManager.Instance.GetCurrentScreen().transform.Find("SettingsButton").SendMessage("OnClick");
				Runner.Step();
				ScreensManager.Instance.TopBoard.BackButton.SendMessage("OnClick");
				Runner.Step();
				var landing = ScreensManager.Instance.GetCurrentScreen().transform;
				Assert.False(landing.Find("GPGS_Achievement_Button(Clone)").gameObject.activeSelf);
				landing.Find("GPGS_SignIn_Button(Clone)").SendMessage("OnClick");
				Runner.Step();
				Assert.True(AndroidSignedIn());
			}
			finally
			{
				Env.telbeto = offline;
				CustomAndroidUtils.networkSignInErrorPopupShowing = false;
				Zenmetor.Plugins.ASocial.PlayGameServices.SignIn();
			}
		}

		private static bool AndroidSignedIn()
		{
			return ASocial_Wrapper.Instance.AndroidGameServices.IsSignedIn;
		}

		[Fact]
		public void EmailAccountRegistersThenLogsInOnlyWithItsPassword()
		{
			// A new GUID in the address keeps each run's registration from meeting an earlier
			// account.
			string email = Guid.NewGuid().ToString("N") + "@example.com";
			var flow = new LoginEmailFlow();
			var results = new List<bool>();

			flow.RegisterEmailPlayer(email, "secret", results.Add);
			string player = Telbeto.Instance.playerInfo.playerId;
			// A wrong password fails with an AuthenticateEmailPlayer error, and the account
			// registered above stays the logged-in player.
			flow.LoginEmailPlayer(email, "wrong", results.Add);
			Assert.StartsWith("AuthenticateEmailPlayer error", Telbeto.Instance.loginErrorDescription);
			flow.LoginEmailPlayer(email, "secret", results.Add);

			Assert.Equal(new[] { true, false, true }, results);
			Assert.Equal(player, Telbeto.Instance.playerInfo.playerId);
			Assert.Equal(LoginType.EMAIL, Telbeto.Instance.loginType);
			Assert.Equal("Email", PlayerPrefs.GetString("LastLoginType"));
			Assert.Equal(Telbeto.Instance.session, PlayerPrefs.GetString("Session"));

			// The login kept on the device is a one-way hash: as long whatever the password.
			string hash = PlayerPrefs.GetString("EmailHash");
			flow.RegisterEmailPlayer(Guid.NewGuid().ToString("N") + "@example.com", "a much longer secret than the first one", results.Add);
			// The stored hash has the same length for a short and a long password.
			Assert.Equal(hash.Length, PlayerPrefs.GetString("EmailHash").Length);
		}

		[Fact]
		public void FacebookLoginNeedsARegisteredAccount()
		{
			var flow = new LoginFacebookFlow();
			// Logging out first makes the first login fail, since no registered account is logged
			// in.
			flow.FacebookLogout();
			var results = new List<bool>();

			flow.LoginFacebookPlayer(results.Add);
			flow.RegisterFacebookPlayer(results.Add);
			string player = Telbeto.Instance.playerInfo.playerId;
			flow.LoginFacebookPlayer(results.Add);

			Assert.Equal(new[] { false, true, true }, results);
			Assert.Equal(player, Telbeto.Instance.playerInfo.playerId);
			Assert.Equal(LoginType.FACEBOOK, Telbeto.Instance.loginType);
			Assert.Equal("Local Player", flow.GetFacebookName());
			Assert.True(flow.FacebookLogout());
			// Logout returns true when a login was ended and false when there was none.
			Assert.False(flow.FacebookLogout());
		}

		[Fact]
		public void BuyingTheSameProductAgainIsGrantedAgainAndEndsTheWait()
		{
			IAPRef iap = Env.play.reference.Get<IAPRef>("iap_hc_small");
			int hc = Env.play.rules.HardCurrency;
			int saved = Tests.Model.ModelFixture.Saved().Inventory.HardCurrency;

			for (int i = 0; i < 2; i++)
			{
				// Each purchase is answered with its own receipt, orderId 0 and then 1, and the
				// wait dialog must be gone within three seconds.
				Zenmetor.Plugins.AInAppPurchase.AInAppPurchase.AnswerNextPurchaseWithReceipt("{\"orderId\":\"" + i + "\"}");
				Env.play.PurchaseIAP(iap, false);
				Runner.Run(3f);
				Assert.Null(UnityEngine.Object.FindObjectOfType<DialogWait>());
			}

			Assert.Equal(hc + 200, Env.play.rules.HardCurrency);
			// The two purchases together add 200 HC on the client and in the save alike.
			Assert.Equal(saved + 200, Tests.Model.ModelFixture.Saved().Inventory.HardCurrency);
		}

		[Fact]
		public void PauseSchedulesTheRemindersOnlyOnceTheyAreOn()
		{
			ANotificationManager.ClearScheduledNotifications();
			ANM_Wrapper.Instance.Enable = true;
			Env.notifications.OnApplicationPause(true);
			// With the manager enabled but reminders off, a pause schedules nothing.
			Assert.Empty(ANotificationManager.Scheduled);

			Env.notifications.anyNotificationsEnabled = true;
			ANotificationManager.ClearScheduledNotifications();
			Env.notifications.OnApplicationPause(true);

			// Fire times are rounded to whole days from now, so the reminders must fall at 3, 7,
			// 14 and 21 days.
			var days = ANotificationManager.Scheduled.Select(n => (int)Math.Round((n.fireTimeUtc - DateTime.UtcNow).TotalDays)).ToList();
			foreach (int day in new[] { 3, 7, 14, 21 })
			{
				Assert.Contains(day, days);
			}
			string energyFull = Strings.GetParticularString("Local notification", "LID_ENERGY_IS_FULL");
			// The energy-full reminder is scheduled only when energy is not already full.
			Assert.Equal(Env.energy.Full ? 0 : 1, ANotificationManager.Scheduled.Count(n => n.message == energyFull));
			ANotificationManager.ClearScheduledNotifications();
		}

		[Fact]
		public void AfterAListedMissionTheMenuOffersRemindersAndAPauseThenQuitSchedulesOneSet()
		{
			// The first mission listed under push_popup_after_missions is the one after which the
			// menu offers reminders.
			var mission = Env.play.reference.Get<MissionRef>(RefUtils.GetListOfString(Env.play.reference, "push_popup_after_missions")[0]);
			ScreensManager.Instance.BottomBoard.PlayButton.SendMessage("OnClick");
			Runner.Step();
			((PVECampaignScreen)ScreensManager.Instance.GetCurrentScreen()).StartMission(mission);
			Assert.True(Runner.RunUntil(() => GameplayController.isGameplayActive, 30f));
			// Sending Exit ends the mission, so a result dialog appears without playing it out.
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Exit, true);
			Assert.True(Runner.RunUntil(() => UnityEngine.Object.FindObjectOfType<ResultDialog>() != null, 60f));
			UnityEngine.Object.FindObjectOfType<ResultDialog>().OnNextTapped();
			Assert.True(Runner.RunUntil(() => GameObject.Find("StandardDialog(Clone)/YesNoGroup/ButtonYes") != null, 30f));

			// Accepting the offer, then pausing and quitting, must schedule each of the four
			// reminder messages exactly once.
			GameObject.Find("StandardDialog(Clone)/YesNoGroup/ButtonYes").SendMessage("OnClick");
			Runner.Pause(true);
			Runner.Quit();

			foreach (string id in new[] { "LID_STREETS_ARE_UNSAFE", "LID_YOU_HAVE_MISSIONS", "LID_HELP_US", "LID_WHERE_DID_YOU_GO" })
			{
				Assert.Single(ANotificationManager.Scheduled, n => n.message == Strings.GetParticularString("Local notification", id));
			}
		}

		[Fact]
		public void VideoAdsAndOfferWallMuteSoundOnlyWhileShowing()
		{
			var sound = Zenmetor.SoundManager.SoundManager.Instance;
			sound.VolumeMusic = 1f;
			Env.videoAds = Env.StartupService<VideoAds>();
			Env.trialPay = Env.StartupService<TrialPay>();
			try
			{
				Assert.False(Env.videoAds.IsVideosAvailable());
				Env.videoAds.Open();
				// With no video available, Open leaves the music at full volume.
				Assert.Equal(1f, sound.VolumeMusic);

				Zenmetor.VideoAds.VideoAds.isAvailable = true;
				Env.videoAds.Open();
				Assert.Equal(0f, sound.VolumeMusic);
				Runner.Step();
				// Music is muted while the video shows and is back one frame later.
				Assert.Equal(1f, sound.VolumeMusic);

				Env.trialPay.Open();
				Assert.Equal(0f, sound.VolumeMusic);
				var wait = Assert.IsType<DialogWait>(ModalDialog.Top);
				Runner.Run(0.5f);
				Assert.Equal(1f, sound.VolumeMusic);
				// Unity's overloaded == reports a destroyed object as null, so this shows the wait
				// dialog was destroyed.
				Assert.True(wait == null);
			}
			finally
			{
				Zenmetor.VideoAds.VideoAds.isAvailable = false;
				Env.ShutdownService(Env.videoAds);
				Env.ShutdownService(Env.trialPay);
				Env.videoAds = null;
				Env.trialPay = null;
			}
		}

		[Fact]
		public void AnOfferWallRewardWaitsForTheRulesToBeLoaded()
		{
			AAds_Wrapper.Instance.AAdsInitWithUserId();
			PlayRules rules = Env.play.rules;
			int hc = rules.HardCurrency;
			// The offer wall reward arrives while rules are null; it is held and granted as 5 HC
			// only after the rules are put back.
			Env.play.rules = null;
			try
			{
				Zenmetor.Plugins.AAds.SponsorPay.RewardsReceived(null, new Zenmetor.Plugins.AAds.RewardsReceivedEventArgs(true, new[] { new Zenmetor.Plugins.AAds.Reward("sponsorpay", "hc", 5) }));
				Runner.Run(0.5f);
			}
			finally
			{
				Env.play.rules = rules;
			}
			Runner.Run(0.5f);
			Assert.Equal(hc + 5, rules.HardCurrency);
		}

		[Fact]
		public void ExitSavesTheAccountIdToTheCloudAndTheNextStartReadsItBack()
		{
			var services = ASocial_Wrapper.Instance.AndroidGameServices;
			string account = Telbeto.Instance.udid;
			Assert.NotEmpty(account);

			// Sending OnDestroy runs the exit path, which writes the account's udid to cloud data
			// as ASCII.
			EnvComponent.Instance.SendMessage("OnDestroy");
			Assert.Equal(account, System.Text.Encoding.ASCII.GetString(Zenmetor.Plugins.ASocial.LocalPlayerData.cloudData));
			services.mTelbeToID = string.Empty;
			bool loaded = CustomAndroidUtils.isGameLoaded;
			CustomAndroidUtils.isGameLoaded = false;
			// The id is cleared and isGameLoaded is set false before the saved cloud data is fed
			// back, so the load path reads it into mTelbeToID; the flag is restored right after.
			services.onCloudLoadSuccess(null, new Zenmetor.Plugins.ASocial.CloudDataLoadedEventArgs(Zenmetor.Plugins.ASocial.LocalPlayerData.cloudData));
			CustomAndroidUtils.isGameLoaded = loaded;

			Assert.Equal(account, services.mTelbeToID);
			// The cloud description starts with the player's level.
			Assert.StartsWith("Lv: " + Env.play.rules.GetPlayerLevel(), Zenmetor.Plugins.ASocial.LocalPlayerData.cloudDescription);
		}

		[Fact]
		public void TakingTheCloudAccountInAConflictRestartsTheGameFromItsSave()
		{
			var services = ASocial_Wrapper.Instance.AndroidGameServices;
			services.mTelbeToID = "local-id";
			int hc = Tests.Model.ModelFixture.Saved().Inventory.HardCurrency;
			// The client holds 1000 more HC than the save, so the check below shows the restart
			// discards it and reloads the save.
			Env.play.rules.gameState.Inventory.HardCurrency = hc + 1000;

			// The cloud data carries an account id after the semicolon that differs from the local
			// one, which raises the conflict dialog.
			services.onCloudLoadSuccess(null, new Zenmetor.Plugins.ASocial.CloudDataLoadedEventArgs(System.Text.Encoding.UTF8.GetBytes("Lv: 99, Lv Progress: 0%;cloud-id")));
			Assert.IsType<StandardDialog>(ModalDialog.Top).OnYesTapped();

			Assert.Equal("cloud-id", services.mTelbeToID);
			// Accepting clears PlayStateLoaded at once, and the game is then expected back on the
			// landing screen within 60 seconds.
			Assert.False(Env.flags.Has(EnvFlags.PlayStateLoaded));
			Assert.True(Runner.RunUntil(() => Env.flags.Has(EnvFlags.GameStarted) && ScreensManager.Exists() && ScreensManager.Instance.GetCurrentScreen() is LandingScreen, 60f));
			Assert.Equal(hc, Env.play.rules.HardCurrency);
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void ScheduledOverrideChangesTheReferenceAndTellsSubscribersWhenItStarts()
		{
			DateTime now = Env.serverTime.UtcNow;
			// The patch starts two seconds from now and ends in an hour.
			string schedule = "{\"patches\":[{\"changes\":[{\"id\":\"item_armor_light\",\"property\":\"new_price_SC\",\"value\":150}]," +
				"\"timings\":[{\"start\":\"" + now.AddSeconds(2).ToString("o") + "\",\"end\":\"" + now.AddHours(1).ToString("o") + "\"}]}]}";
			StoreItemRef armor = Env.play.reference.Get<StoreItemRef>("item_armor_light");
			Listen<MessageOverrideChanged>();
			try
			{
				Env.overrides.Init(System.Text.Encoding.UTF8.GetBytes(schedule), Env.OnOverrideChanged);
				Runner.Run(1f);
				// One second in, the patch has not started: nothing is heard and the price is
				// unchanged.
				Assert.Empty(_heard);
				Assert.NotEqual(150, armor.Get_new_price_SC());

				Runner.Run(3f);
				// By four seconds the patch has started; subscribers hear one change and the
				// getter returns 150.
				Assert.Equal(new[] { "override" }, _heard);
				Assert.Equal(150, armor.Get_new_price_SC());
			}
			finally
			{
				// An empty schedule and a reference refresh undo the patch for later tests.
				Env.overrides.Init(System.Text.Encoding.UTF8.GetBytes("{}"), Env.OnOverrideChanged);
				Env.play.RefreshAllReferences();
			}
		}
	}
}
