/*
 * Guides the player to the Find match control. On start it disables the tutorial colliders and
 * shows, focuses and points at that control with a story dialog. It then waits for a
 * PVPMatchupScreen to open. OnFinish reports TUI_PVP_FIND_OPPONENT, unsubscribes and restores the
 * colliders.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial messages PVP battle description and tap Find match.
    /// </summary>
    public class TutorialStep_PVP_WaitForMatch : TutorialStep
    {
		private bool _pvpMatchupOpened;
        private object _storedCollidersState;

        public TutorialStep_PVP_WaitForMatch()
        {
        }

        protected override void OnStart()
        {
            // Colliders are disabled in OnStart here, so the state kept for Restore is the one
            // seen when the step starts.
            _storedCollidersState = TutorialColliders.Disable();
            _pvpMatchupOpened = false;
            // Only screens opened after this subscription are checked; a matchup screen already
            // open does not count.
            BaseScreen.OnScreenOpened += OnScreenOpened;

            ShowAndUnlock(TutorialElements.ItemType.FindMatch);
            hud.Focus.FocusOn(TutorialElements.ItemType.FindMatch);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.FindMatch), UIWidget.Pivot.TopLeft);
            StoryDialog.Create("LID_STORY_FIND_MATCH_TITLE", "LID_STORY_FIND_MATCH_TEXT");
        }

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.TUI_PVP_FIND_OPPONENT);
            BaseScreen.OnScreenOpened -= OnScreenOpened;
            TutorialColliders.Restore(_storedCollidersState);
        }

        protected override bool IsComplete()
        {
            return _pvpMatchupOpened;
        }

        private void OnScreenOpened(BaseScreen screen)
        {
			UpdateScreen(screen);
        }

        private void UpdateScreen(BaseScreen screen)
        {
            // The is check also accepts subclasses of PVPMatchupScreen.
            if (screen is PVPMatchupScreen)
            {
                _pvpMatchupOpened = true;
                return;
            }
        }
}
}
