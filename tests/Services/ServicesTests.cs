/*
 * xUnit tests for the game's services, run one after another in the "Engine" collection because
 * they replace shared Env statics. The tests cover the start rule for services, the Netflow
 * operation queue, server time, watchdog expiry, tutorial shutdown and the time-scale stack. The
 * constructor gives every test a freshly started Env.realTime, and Frame drives a local Netflow by
 * hand. The class also subscribes itself to watchdog expiry messages, collecting item ids in
 * _expired.
 */
using System;
using System.Collections.Generic;
using Services;
using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Tests.Services
{
	/// <summary>
	/// xUnit never runs tests of one collection in parallel, so Env assignments made here cannot
	/// race with other tests in "Engine".
	/// </summary>
	[Collection("Engine")]
	public class ServicesTests : Game, MessageWatchdogItemExpired.ISubscriber
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so this list starts empty in every test and
		/// holds ids in the order the messages arrived.
		/// </summary>
		private readonly List<string> _expired = new List<string>();

		/// <summary>
		/// Runs before each test, so a RealTime advanced by an earlier test never carries over;
		/// Frame and ServerTime read it.
		/// </summary>
		public ServicesTests()
		{
			Env.realTime = new RealTime();
			Env.realTime.StartUp();
		}

		/// <summary>
		/// Only called while subscribed, which happens only inside WatchdogSendsAnItemsExpiryOnce.
		/// </summary>
		public void OnWatchdogItemExpired(string itemId)
		{
			_expired.Add(itemId);
		}

		/// <summary>An operation that ends once the test lets it.</summary>
		private class HeldOperation : NetworkOperation
		{
			/// <summary>
			/// Polled on every Update, so setting it true lets the next Frame finish the operation.
			/// </summary>
			public bool release;
			public List<string> log;

			/// <summary>
			/// Neither succeeds nor fails, so the operation stays running and every operation
			/// queued behind it waits.
			/// </summary>
			protected override void Execute()
			{
				log.Add("held started");
			}

			protected override void Update()
			{
				if (release)
				{
					Succeed();
				}
			}
		}

		/// <summary>An operation that fails the first time it runs.</summary>
		private class FlakyOperation : NetworkOperation
		{
			/// <summary>
			/// Counts Execute calls: the first call fails, and every later call succeeds.
			/// </summary>
			public int runs;

			protected override void Execute()
			{
				if (++runs == 1)
				{
					Fail("no answer");
				}
				else
				{
					Succeed();
				}
			}
		}

		/// <summary>
		/// The netflow under test is a local instance, so it is updated explicitly here after the
		/// runner step and Env.realTime.
		/// </summary>
		private void Frame(Netflow netflow)
		{
			Runner.Step();
			Env.realTime.Update();
			netflow.Update();
		}

		/// <summary>A service no other code starts.</summary>
		public class ProbeService : Service
		{
		}

		[Fact]
		public void SecondStartOfAServiceIsRefused()
		{
			// While the first instance is running, a second start throws; the finally shuts it
			// down even if an assert fails.
			ProbeService first = Env.StartupService<ProbeService>();
			try
			{
				Assert.Equal(Service.SrvState.Running, first.srvState);
				Assert.Throws<Exception>(() => Env.StartupService<ProbeService>());
			}
			finally
			{
				Env.ShutdownService(first);
			}
			Assert.Equal(Service.SrvState.Stoped, first.srvState);
			// A start after shutdown succeeds, so the refusal holds only while an instance runs;
			// this one is stopped at once.
			Env.ShutdownService(Env.StartupService<ProbeService>());
		}

		[Fact]
		public void NetflowRunsQueuedOperationsInOrderAndCallsBack()
		{
			Tests.Model.ModelFixture.StartUp();
			// Clearing the reference lets the "reference True" entry prove the DCPUpdate assigned
			// one by the time its callback ran.
			Env.play.AssignReference((Zenmetor.ContractKiller3.Model.Reference)null);
			Env.flags.Set(EnvFlags.SkipDCP);
			List<string> log = new List<string>();
			Netflow netflow = new Netflow();
			netflow.StartUp();
			HeldOperation held = new HeldOperation { log = log, OnSucceed = () => log.Add("held done") };

			netflow.ExecuteOperation(held);
			netflow.ExecuteOperation(new DCPUpdate { OnSucceed = () => log.Add("reference " + (Env.play.reference != null)) });
			// The flush callback waits for both queued operations.
			netflow.FlushOperationsQueue(() => log.Add("flushed"));
			Frame(netflow);
			// After one frame, only the held operation has started; the DCPUpdate is still queued
			// behind it.
			Assert.Equal(new[] { "held started" }, log);

			held.release = true;
			// One frame now completes the held operation, runs the DCPUpdate and then fires the
			// flush, in that order.
			Frame(netflow);
			Assert.Equal(new[] { "held started", "held done", "reference True", "flushed" }, log);

			// On an empty queue the callback fires before FlushOperationsQueue returns, with no
			// Frame needed.
			netflow.FlushOperationsQueue(() => log.Add("empty queue flushed at once"));
			Assert.Equal("empty queue flushed at once", log[log.Count - 1]);
		}

		[Fact]
		public void FailedOperationHoldsTheQueueUntilRetried()
		{
			// Installs a fresh watchdog for the failure; ClearDialogs at the end clears it for
			// later tests.
			Env.networkWatchdog = new NetworkWatchdog();
			Netflow netflow = new Netflow();
			List<string> log = new List<string>();
			FlakyOperation flaky = new FlakyOperation { OnSucceed = () => log.Add("flaky done") };

			netflow.ExecuteOperation(flaky);
			netflow.FlushOperationsQueue(() => log.Add("flushed"));
			// The operation already ran once and failed, so the queue holds and neither callback
			// has fired.
			Assert.Empty(log);

			// Retry runs the same operation again synchronously; it succeeds, and the held flush
			// follows.
			netflow.Retry();
			Assert.Equal(2, flaky.runs);
			Assert.Equal(new[] { "flaky done", "flushed" }, log);
			Env.networkWatchdog.ClearDialogs();
		}

		[Fact]
		public void ServerTimeAdvancesWithRealTime()
		{
			ServerTime serverTime = new ServerTime();
			// Before any server value is set, UtcNow tracks the local clock within five seconds.
			Assert.InRange((serverTime.UtcNow - DateTime.UtcNow).TotalSeconds, -5, 5);

			DateTime server = new DateTime(2020, 1, 1, 12, 0, 0, DateTimeKind.Utc);
			serverTime.UpdateServerTime(server);
			Runner.Run(2f);

			Assert.True(serverTime.HasValidServerTime);
			// Two seconds of runner time move UtcNow by about two seconds; the range allows for
			// frame granularity.
			Assert.InRange((serverTime.UtcNow - server).TotalSeconds, 1.9, 2.2);
		}

		[Fact]
		public void WatchdogSendsAnItemsExpiryOnce()
		{
			Tests.Model.ModelFixture.StartUp();
			CGSOffline cgs = new CGSOffline();
			Env.cgs = cgs;
			Env.play.AssignGameState(Tests.Model.ModelFixture.Answer<Cmd_startSession.Response>(cb => cgs.SendCmd_startSession(new Cmd_startSession.Request.Parameters(), cb)).data);
			Env.serverTime.UpdateServerTime(DateTime.UtcNow);
			Env.flags.Set(EnvFlags.PlayStateLoaded);
			// The item is due one second after the server time that was just set.
			Env.play.rules.AddWatchdogItem("shield_test", Env.serverTime.UtcNow.AddSeconds(1));
			Watchdog watchdog = new Watchdog();
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			try
			{
				watchdog.Update();
				Assert.Empty(_expired);
				// Before the item is due, no message is sent, yet the item can already be looked
				// up by its id.
				Assert.Equal("shield_test", watchdog.GetItem("shield_test").Id);

				Runner.Run(1.5f);
				watchdog.Update();
				watchdog.Update();
				// Past due, two updates give a single message: the watchdog does not send an
				// item's expiry twice.
				Assert.Equal(new[] { "shield_test" }, _expired);
			}
			finally
			{
				// Unsubscribing in finally keeps the messenger from holding this test instance
				// after the test ends.
				GameMessenger.Get<MessageWatchdogItemExpired>().Unsubscribe(this);
			}
		}

		[Fact]
		public void TutorialContinuedAtItsLastChapterCompletesAndShutsDown()
		{
			Tests.Model.ModelFixture.StartUp();
			CGSOffline cgs = new CGSOffline();
			Env.cgs = cgs;
			Env.play.AssignGameState(Tests.Model.ModelFixture.Answer<Cmd_startSession.Response>(cb => cgs.SendCmd_startSession(new Cmd_startSession.Request.Parameters(), cb)).data);
			Env.play.rules.gameState.TutorialData.step = TutorialData.Step.Complete;
			Env.qualitySettings = new QualitySettingsService();
			Env.qualitySettings.StartUp();
			Env.achievements = new Achievements();
			Env.nanigans = new Nanigans();
			Env.playhaven = new Playhaven();
			Env.adx = new AdX();
			Env.netflow = new Netflow();
			// With the step at Complete, this creates Env.tutorial. Continue plus one Update then
			// sets the step to Completed and clears Env.tutorial.
			Env.UpdateTutorialService();

			Assert.NotNull(Env.tutorial);
			Env.tutorial.Continue();
			Env.tutorial.Update();

			Assert.Equal(TutorialData.Step.Completed, Env.play.rules.gameState.TutorialData.step);
			Assert.Null(Env.tutorial);
		}

		[Fact]
		public void PoppedTimeScaleComesBack()
		{
			PlayTime playTime = new PlayTime();
			playTime.ResetTimeScale();
			playTime.PushTimeScale(0f);
			// The top of the stack is applied: pushing 0 and then 0.5 leaves 0.5.
			playTime.PushTimeScale(0.5f);
			Assert.Equal(0.5f, Time.timeScale);
			playTime.PopTimeScale();
			Assert.Equal(0f, Time.timeScale);
			playTime.PopTimeScale();
			// Each pop restores the value below it, and popping the last one returns to 1 after
			// ResetTimeScale.
			Assert.Equal(1f, Time.timeScale);
		}
	}
}
