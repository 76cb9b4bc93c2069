using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step is used to notify player that PVP is finished and she should wait for opponent to finish level.
    /// </summary>
    public class TutorialStep_PVP_Finish : TutorialStep_LandingScreen
    {
        /// <summary>
        /// Set only by the story dialog close callback, so the step waits until the player closes
        /// that dialog.
        /// </summary>
        private bool _storyWindowClosed = false;

        public TutorialStep_PVP_Finish()
            : base(TutorialData.Step.Interim)
        {
            _storyWindowClosed = false;
        }

        protected override bool IsComplete()
        {
            return _storyWindowClosed;
        }

        protected override void OnScreenStarted()
        {
            base.OnScreenStarted();

            // Created in OnScreenStarted, so the dialog appears only after the landing screen is
            // running.
            StoryDialog
                .Create("LID_STORY_PVP_FINISH_TITLE", "LID_STORY_PVP_FINISH_TEXT")
                .SetOnCloseAction(() => { _storyWindowClosed = true; });
        }
    }
}
