/*
 * Checks the offline back end against the running game. Time that passes while the game is paused
 * becomes a supply that can be collected and saved, and a reboot leaves server time no earlier
 * than the saved request time. A purchase must be reported as exactly two economy analytics lines
 * written to the console.
 */
using System;
using System.IO;
using System.Linq;
using Tests.Start;
using Tests.UI;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Tests.Model
{
	/// <summary>
	/// The offline back end keeps step with the game it serves.
	/// </summary>
	[Collection("Engine")]
	public class BackEndTests : InMenu
	{
		[Fact]
		public void WaitedTimeIsCollectedAndSavedAndARestartNeverTurnsItBack()
		{
			// The runner is paused for 1500 seconds, so server time moves on while the game is
			// held.
			Runner.Pause(true);
			Runner.Run(1500f);
			Runner.Pause(false);
			Runner.Run(1f);
			int tc = Env.play.rules.ThirdCurrency;
			int supply = Env.play.rules.GetCollectableSupplyCount(Env.serverTime.UtcNow);

			// Collecting on the landing screen adds the supply to third currency and saves it.
			GameObject.Find("LandingScreen(Clone)/CollectButton").SendMessage("OnClick");
			Runner.Run(2f);

			GameState saved = ModelFixture.Saved();
			Assert.True(supply > 1);
			// The saved gain equals the counted supply, or one more if another became due while
			// collecting.
			Assert.InRange(saved.Inventory.ThirdCurrency - tc, supply, supply + 1);
			// A reboot reads the save again, and the server time must not be earlier than the
			// saved last request time.
			Game.Boot(Runner.DataPath);
			Assert.True(Runner.RunUntil(Game.OnLandingScreen, 60f));
			Assert.True(Env.serverTime.UtcNow >= saved.lastRequestTime);
		}

		[Fact]
		public void APurchaseIsReportedOnceByTheGame()
		{
			var log = new StringWriter();
			var stdout = Console.Out;
			// Console.Out is process-wide, so the capture is always restored in finally.
			Console.SetOut(log);
			try
			{
				Env.play.BuyArmor(Env.play.reference.Get<StoreItemRef>("item_armor_light"), CountableItem.Type.sc, 300, false);
				Runner.Run(1f);
			}
			finally
			{
				Console.SetOut(stdout);
			}

			// Only lines with the economy prefix count: one currency sink for the soft currency
			// spent and one item source for the armor.
			string[] events = log.ToString().Split(Environment.NewLine).Where(l => l.StartsWith("[Kontagent] ECO")).ToArray();
			Assert.Equal(2, events.Length);
			Assert.Contains(events, e => e.StartsWith("[Kontagent] ECO CURRENCY_SINK sc item_armor_light"));
			Assert.Contains(events, e => e.StartsWith("[Kontagent] ECO ITEM_SOURCE item_armor_light"));
		}
	}
}
