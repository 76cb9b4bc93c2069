/*
 * Boots the online build, whose Env.cgs is a CGS rather than a CGSOffline, and reads the JSON save
 * in the data folder to see what the server wrote. One test follows a new player from the first
 * tutorial mission to a restart into the menu. The other sends back-end mail and opens the battle
 * log.
 */
using System.IO;
using Services;
using Tests.Start;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using zenmetor.Telbeto;

namespace Tests.Online
{
	/// <summary>
	/// The online build's commands go through the back end to the game server stand-in, which runs
	/// them with the game's server rules on the save in the data folder.
	/// </summary>
	[Collection("Engine")]
	public class GameServerTests : Start.Online
	{
		[Fact]
		public void NewPlayerIsAnsweredByTheGameServerAndRestartsIntoTheMenu()
		{
			string data = NewFolder();
			Boot(data);
			Assert.True(Until(() => Env.tutorial != null && GameplayController.isGameplayActive));
			Assert.IsType<CGS>(Env.cgs);
			string save = Path.Combine(data, CGSOffline.SaveFileName);
			// The save already names the first tutorial mission as active while it is being
			// played.
			Assert.Equal("mission_tutorial_001", JSONCodec.Decode<GameState>(File.ReadAllText(save)).ActiveMissionID);

			Env.play.SetTutorialStep(TutorialData.Step.Completed);
			// The save text is polled until the completed step is written, so the restart below
			// cannot run ahead of the write. The pattern expects indented JSON with a space after
			// the colon.
			Assert.True(Until(() => File.ReadAllText(save).Contains("\"step\": " + (int)TutorialData.Step.Completed)));
			Boot(data);

			Assert.True(Until(OnLandingScreen));
			Assert.Empty(Runner.Errors);
		}

		[Fact]
		public void BattleLogListsTheBackEndsMailAnsweredOnALaterFrame()
		{
			Boot(NewFolder(s => s.TutorialData.step = TutorialData.Step.Completed));
			Assert.True(Until(() => OnLandingScreen() && Env.telbeto.IsConnectionEstablished()));
			// The player mails itself a won defense, which must raise the new-battle-log dialog
			// within five seconds.
			Telbeto.SendMail(Telbeto.Instance.playerInfo.playerId, new PlayerInfo("uid_x", "X"), "Defense", JSONCodec.Encode(new DefenseBody { hadWin = true, vp = 2 }));
			Assert.True(Until(() => ModalDialog.Top is NewBattleLogDialog, 5f));

			((NewBattleLogDialog)ModalDialog.Top).OnShowTapped();

			Assert.True(Until(() => Object.FindObjectOfType<DefenseLogPlate>() != null, 5f));
			Assert.Empty(Runner.Errors);
		}
	}
}
