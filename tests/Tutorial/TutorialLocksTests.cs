using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Tests.Tutorial
{
	/// <summary>
	/// The menu chapters of the tutorial leave open only the bottom board tab they point at.
	/// </summary>
	[Collection("Engine")]
	public class TutorialLocksTests
	{
		[Fact]
		public void ThePvPChapterLocksEveryTabButPvP()
		{
			Game.Boot(Game.NewFolder(s => s.TutorialData.step = TutorialData.Step.PVP));
			Assert.True(Runner.RunUntil(() => Env.tutorial != null && Game.OnLandingScreen(), 60f));
			Runner.Run(1f);

			try
			{
				var board = ScreensManager.Instance.BottomBoard;
				Assert.False(board.PVPButton.GetComponent<LockableButton>().IsLocked());
				Assert.True(board.HomeButton.GetComponent<LockableButton>().IsLocked());
				Assert.True(board.StoreButton.GetComponent<LockableButton>().IsLocked());
				board.StoreButton.SendMessage("OnClick");
				Runner.Step();
				Assert.IsType<LandingScreen>(ScreensManager.Instance.GetCurrentScreen());
			}
			finally
			{
				// The tutorial is ended while its menu is up, so a later start finds no step running.
				Env.play.rules.gameState.TutorialData.step = TutorialData.Step.Completed;
				Env.UpdateTutorialService();
			}
		}
	}
}
