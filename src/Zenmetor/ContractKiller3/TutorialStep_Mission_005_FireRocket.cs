/*
 * Asks the player to fire the rocket. Only the fire button is shown, focused and pointed at with
 * the message. Input messages are watched until a fire press sets the flag and reports T5_ROCKET.
 * OnFinish clears focus, sends a fire release and unsubscribes.
 */
namespace Zenmetor.ContractKiller3
{
    public class TutorialStep_Mission_005_FireRocket : TutorialStep, Message.ISubscriber, MessageInput.ISubscriber
    {
        private bool _firePressed;

        public TutorialStep_Mission_005_FireRocket()
        {
        }

        protected override string Text()
        {
            return "LID_TM_BLOW_THEM_UP";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.Fire);
            FocusOnFireButton();
            // Reset before subscribing, so only a press made during this step completes it.
            _firePressed = false;
            GameMessenger.Get<MessageInput>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            hud.Focus.ClearFocus();
            // Stop firing
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            GameMessenger.Get<MessageInput>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _firePressed;
        }

        #region ISubscriber methods

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            // Only a press of Fire counts; releases and other inputs are ignored. Every qualifying
            // press reports T5_ROCKET, so two presses before unsubscribing report it twice.
            if (pressed && inputType == MessageInput.Type.Fire)
            {
                _firePressed = true;
                Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T5_ROCKET);
            }
        }

        #endregion

        private void FocusOnFireButton()
        {
            hud.Message.Show(LocalizedText);
            hud.Focus.FocusOn(TutorialElements.ItemType.Fire);
            // Arrow is anchored at the fire button's top-left corner.
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.Fire), UIWidget.Pivot.TopLeft);
        }
    }
}
