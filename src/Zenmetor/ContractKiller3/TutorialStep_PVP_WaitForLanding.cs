/*
 * Guides the player to the PVP menu. OnPrepare disables the tutorial colliders and keeps their
 * state. On start the bottom board locks are refreshed, the PVP button is focused and an arrow
 * points at it. The step then completes once a PVPLandingScreen opens. OnFinish reports TUI_PVP,
 * restores the colliders, clears the focus and unsubscribes.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial messages show PVP Menu and tap it to continue.
    /// </summary>
    public class TutorialStep_PVP_WaitForLanding : TutorialStep
    {
        private bool _pvpLandingOpened = false;
        private object _storedCollidersState;

        public TutorialStep_PVP_WaitForLanding()
        {
        }

        protected override void OnPrepare()
        {
            _storedCollidersState = TutorialColliders.Disable();
        }

        protected override void OnStart()
        {
            // Locks are refreshed before the PVP button is focused.
            ScreensManager.Instance.BottomBoard.UpdateLocks();
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.PVP, true);
            // The arrow is placed one frame later through DelayedCall rather than in this call.
            DelayedCall.ExecuteOnNextFrame(() =>
            {
                hud.Arrow.PointAtCenter(TutorialBottomBoard.GetButtonWidget(TutorialBottomBoard.Button.PVP));
            });
            _pvpLandingOpened = false;
            // Only screens opened after this point are checked; a PVP landing screen already open
            // does not complete the step.
            BaseScreen.OnScreenOpened += OnScreenOpened;
        }

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.TUI_PVP);
            TutorialColliders.Restore(_storedCollidersState);
            TutorialBottomBoard.SetButtonFocus(TutorialBottomBoard.Button.PVP, false);
            BaseScreen.OnScreenOpened -= OnScreenOpened;
        }

        protected override bool IsComplete()
        {
            return _pvpLandingOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
            UpdateScreen(screen);
        }

        private void UpdateScreen(BaseScreen screen)
        {
            // The is check also accepts subclasses of PVPLandingScreen.
            if (screen is PVPLandingScreen)
            {
                _pvpLandingOpened = true;
            }
        }
    }
}
