using Tests.Start;
using Tests.UI;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;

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
			Runner.Pause(true);
			Runner.Run(1500f);
			Runner.Pause(false);
			Runner.Run(1f);
			int tc = Env.play.rules.ThirdCurrency;
			int supply = Env.play.rules.GetCollectableSupplyCount(Env.serverTime.UtcNow);

			GameObject.Find("LandingScreen(Clone)/CollectButton").SendMessage("OnClick");
			Runner.Run(2f);

			GameState saved = ModelFixture.Saved();
			Assert.True(supply > 1);
			Assert.InRange(saved.Inventory.ThirdCurrency - tc, supply, supply + 1);
			Game.Boot(Runner.DataPath);
			Assert.True(Runner.RunUntil(Game.OnLandingScreen, 60f));
			Assert.True(Env.serverTime.UtcNow >= saved.lastRequestTime);
		}
	}
}
