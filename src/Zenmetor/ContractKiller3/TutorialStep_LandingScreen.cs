/*
 * Binds TutorialStep_BaseScreen to LandingScreen and passes the given tutorial step through to the
 * base.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_LandingScreen : TutorialStep_BaseScreen<LandingScreen>
    {
        public TutorialStep_LandingScreen(TutorialData.Step tutorialStep)
            : base(tutorialStep)
        {
        }
    }
}
