/*
 * Holds the last two tutorial steps. On start, TutorialStep_Complete reports the finished tutorial
 * to analytics and achievements, flushing achievements at once. It also notifies three more Env
 * services, enables netflow exception handling and returns the player to the landing screen, and
 * it reports complete immediately. TutorialStep_Completed only enables the netflow auto resolver
 * and is also complete at once.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message You finished the tutorial.
    /// </summary>
    public class TutorialStep_Complete : TutorialStep
    {
        public TutorialStep_Complete()
            : base(TutorialData.Step.Complete)
        {
        }

        protected override void OnStart()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.TUTORIAL_COMPLETED);

            Env.achievements.Process(AchievementRef.Type.CompleteTutorial);
            Env.achievements.Flush();

            Env.nanigans.TutorialComplete();
            Env.playhaven.TutorialEnd();
            Env.adx.TutorialComplete();

            Env.netflow.EnableExceptionsHandling();

            // Outside the Menu level the landing screen is set as the start screen before the menu
            // level loads; inside it the manager switches screens directly.
            if (UnityEngine.Application.loadedLevelName != "Menu")
            {
                ScreensManager.StartFrom<LandingScreen>();
                LevelLoader.LoadMenu();
            }
            else
            {
                ScreensManager.Instance.SwitchTo<LandingScreen>();
            }
        }

        protected override void OnFinish()
        {
        }

        protected override bool IsComplete()
        {
            return true;
        }
    }

    public class TutorialStep_Completed : TutorialStep
    {
        public TutorialStep_Completed()
            : base(TutorialData.Step.Completed)
        {
        }

        protected override void OnStart()
        {
            Env.netflow.EnableAutoResolver();
        }

        protected override void OnFinish()
        {
        }

        protected override bool IsComplete()
        {
            return true;
        }
    }
}
