using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	/// <summary>
	/// Runs the tutorial as a chain of steps, from the chapter the player reached (the saved
	/// TutorialData.Step): each step is prepared and started, checked every frame until complete,
	/// then finished, and the next one starts. Starting a step that opens a later chapter saves that
	/// chapter (progress never goes back), so the tutorial resumes there after a restart. After the last step the service
	/// shuts itself down.
	/// </summary>
	public class Tutorial : Service
	{
		#region Logger
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.Tutorial");
			}
		}
		#endregion

		private List<TutorialStep> _steps = new List<TutorialStep>();
		private int _current = -1;

		/// <summary>
		/// The steps in play order, grouped by the chapter they belong to.
		/// </summary>
		private static List<TutorialStep> CreateSteps()
		{
			return new List<TutorialStep>
			{
				new TutorialStep_Mission_001(),
				new TutorialStep_Mission_001_Finish(),
				new TutorialStep_Mission_002(),
				new TutorialStep_Mission02KillWave1(),
				new TutorialStep_Mission02RoomChanged(),
				new TutorialStep_Mission02KillWave2(),
				new TutorialStep_Mission_002_Finish(),
				new TutorialStep_Mission_003(),
				new TutorialStep_Mission_003_Finish(),
				new TutorialStep_Mission_004(),
				new TutorialStep_Mission_004_ChangeCoverForward(),
				new TutorialStep_Mission_004_TapKnifeButton1(),
				new TutorialStep_Mission_004_KillWithKnife1(),
				new TutorialStep_Mission_004_TapKnifeButton2(),
				new TutorialStep_Mission_004_KillWithKnife2(),
				new TutorialStep_Mission_004_PlantBomb(),
				new TutorialStep_Mission_004_Finish(),
				new TutorialStep_Mission_005(),
				new TutorialStep_Mission_005_WaitForSecondWave(),
				new TutorialStep_Mission_005_ChooseRocket(),
				new TutorialStep_Mission_005_FireRocket(),
				new TutorialStep_Mission_005_Finish(),
				new TutorialStep_Mission_1001(),
				new TutorialStep_Mission_1001_Finish(),
				new TutorialStep_PVP_Map(),
				new TutorialStep_PVP_WaitForLanding(),
				new TutorialStep_PVP_WaitForMatch(),
				new TutorialStep_PVP_WaitForMissionFinish(),
				new TutorialStep_PVP_Finish(),
				new TutorialStep_WaitForDialog(),
				new TutorialStep_Collect_Map(),
				new TutorialStep_Collect_WaitForButton(),
				new TutorialStep_Complete(),
				new TutorialStep_Completed()
			};
		}

		/// <summary>
		/// Starts the chain at the first step of the saved chapter.
		/// </summary>
		public void Continue()
		{
			StopCurrent();
			_steps = CreateSteps();
			TutorialData.Step saved = Env.play.rules.gameState.TutorialData.step;
			int first = _steps.FindIndex(s => s.HasChapter && s.Chapter == saved);
			Logger.Info("Continue from {0} (step {1})", saved, first);
			// A chapter played on the menu starts by loading it; the Complete step loads it itself.
			if (saved > TutorialData.Step.Mission_1001 && saved < TutorialData.Step.Complete)
			{
				LevelLoader.LoadMenu();
			}
			StartStep(Math.Max(first, 0));
		}

		/// <summary>
		/// Stops the running step; the next Continue starts over from the saved chapter.
		/// </summary>
		public void Restart()
		{
			StopCurrent();
			_steps.Clear();
		}

		public override void Update()
		{
			base.Update();
			while (_current >= 0 && _steps[_current].IsCompleted())
			{
				TutorialStep done = _steps[_current];
				done.Finish();
				_current = -1;
				int next = _steps.IndexOf(done) + 1;
				if (next < _steps.Count)
				{
					StartStep(next);
				}
				else
				{
					Logger.Info("Tutorial finished");
					Env.UpdateTutorialService();
				}
			}
		}

		public override void ShutDown()
		{
			StopCurrent();
			SetProps(false, false, false);
			base.ShutDown();
		}

		private void StartStep(int index)
		{
			TutorialStep step = _steps[index];
			_current = index;
			Logger.Info("Step {0}: {1}", index, step.GetType().Name);
			if (step.HasChapter && step.Chapter > Env.play.rules.gameState.TutorialData.step)
			{
				Env.play.SetTutorialStep(step.Chapter);
			}
			// The chapter this step plays in; the saved one may be ahead (a PvP win saves Complete).
			TutorialData.Step chapter = _steps[_steps.FindLastIndex(index, s => s.HasChapter)].Chapter;
			SetProps(true, Env.play.rules.gameState.TutorialData.step <= TutorialData.Step.Mission_1001,
				_steps.FindIndex(index + 1, s => s is TutorialStep_Mission) >= 0,
				chapter > TutorialData.Step.Mission_1001 && chapter < TutorialData.Step.Complete, chapter == TutorialData.Step.PVP);
			step.Prepare();
			step.Start();
		}

		/// <summary>
		/// Sets the switches the game reads while the tutorial runs. Its missions take no items,
		/// never time out and cannot be forfeited; one followed by another mission is left by the
		/// tutorial, not by a return to the menu. In its menu chapters only the tab it points at is
		/// open: PvP in the PvP chapter, then Home.
		/// </summary>
		private static void SetProps(bool inProgress, bool mission, bool missionFollows, bool menu = false, bool pvp = false)
		{
			TutorialProps.InProgress = inProgress;
			TutorialProps.PVPIsFree = inProgress;
			TutorialProps.IgnoreItemConsuming = mission;
			TutorialProps.IgnoreMissionTimer = mission;
			TutorialProps.SkipMissionObjectiveAtStart = mission;
			TutorialProps.HideForfeitInPause = mission;
			TutorialProps.MissionFinishedByTutorial = missionFollows;
			TutorialProps.PvPLocked = menu && !pvp;
			TutorialProps.HomeLocked = menu && pvp;
			TutorialProps.StoreLocked = TutorialProps.BaseUpgradeLocked = TutorialProps.SocialLocked = TutorialProps.CampaignLocked = menu;
		}

		private void StopCurrent()
		{
			if (_current >= 0)
			{
				_steps[_current].Finish();
				_current = -1;
			}
		}
	}
}
