/*
 * Landing screen step for the PVP part of the tutorial. It disables the tutorial colliders in
 * OnPrepare and restores them in OnFinish. IgnoreIfOnAnotherScreen returns true.
 */
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// This step corresponds to the PVP step on the landing screen.
	/// </summary>
	public class TutorialStep_PVP_Map : TutorialStep_LandingScreen
    {
		public TutorialStep_PVP_Map()
			: base(TutorialData.Step.PVP)
		{
		}

        private object _storedCollidersState;

        protected override void OnPrepare()
        {
            base.OnPrepare();
            // Disable returns the previous collider state, kept here so OnFinish can pass it to
            // Restore.
            _storedCollidersState = TutorialColliders.Disable();
        }

        protected override void OnFinish()
        {
            TutorialColliders.Restore(_storedCollidersState);
            base.OnFinish();
        }

        protected override bool IgnoreIfOnAnotherScreen
        {
            get { return true; }
        }
    }
}
