/*
 * Change-cover step for mission 004 that targets the forward arrow with a bottom-right pivot and
 * the go-forward message. It clears the HUD and releases fire before the base setup, and reports
 * T4_MOVED_FORWARD on finish.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message: Go forward, tap the arrow
    /// </summary>
    public class TutorialStep_Mission_004_ChangeCoverForward : TutorialStep_ChangeCover
    {
        public TutorialStep_Mission_004_ChangeCoverForward()
            : base(TutorialElements.ItemType.ChangeCoverForward, UIWidget.Pivot.BottomRight, "LID_TM_GO_FORWARD")
        {
        }

        protected override void OnStart()
        {
            // HideAll runs before base.OnStart, so anything the base step then shows stays
            // visible.
            HideAll();

            // Stop firing.
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            base.OnStart();
        }

        protected override void OnFinish()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T4_MOVED_FORWARD);
            base.OnFinish();   
        }
    }
}
