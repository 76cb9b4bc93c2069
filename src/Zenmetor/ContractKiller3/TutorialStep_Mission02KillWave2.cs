namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message:
    /// Change cover: move to cover when you're under fire.
    /// </summary>
    public class TutorialStep_Mission02KillWave2 : TutorialStep_WaitForWaveKilled
    {
        public TutorialStep_Mission02KillWave2()
            : base("LID_TM_M05_KILL_ALL")
        {
        }

        /// <summary>
        /// Same visible HUD as the first wave, plus both change cover buttons for the cover lesson.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();
            ShowAll();
            HideCovers();
            HideWeaponSwitch();
            HideConsumables();
            ShowAndUnlock(TutorialElements.ItemType.ChangeCoverLeft);
            ShowAndUnlock(TutorialElements.ItemType.ChangeCoverRight);
        }

        protected override void OnFinish()
        {
            base.OnFinish();
        }
    }
}
