/*
 * Teaches switching to the LAW rocket. On start the HUD is cleared except the rocket button, which
 * gets the message, focus and an arrow. One rocket is added to the inventory, firing is released
 * and a story dialog opens. The step then listens for HUD state changes and completes once the HUD
 * enters LawRocketShooting; OnFinish clears the focus and unsubscribes.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message: Tap Law button at the bottom. Law is a powerful anti tank weapon.
    /// </summary>
    public class TutorialStep_Mission_005_ChooseRocket : TutorialStep,
        Message.ISubscriber, MessageHUDState.ISubscriber
    {
        private bool _inRocketView;

        public TutorialStep_Mission_005_ChooseRocket()
        {
        }

        protected override string Text()
        {
            return "LID_TM_ROCKET";
        }

        protected override void OnStart()
        {
            HideAll();
            ShowAndUnlock(TutorialElements.ItemType.LawRocketButton);
            FocusOnRocketButton();
            // The rocket is added after the button is shown, so the button has an item to display.
            AddRocket();

            // Sends a fire release so a held fire input does not carry into the rocket view.
            GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, false);
            StoryDialog.Create("LID_STORY_ROCKET_TITLE", "LID_STORY_ROCKET_TEXT");

            // Reset before subscribing, so only a state change during this step counts.
            _inRocketView = false;
            GameMessenger.Get<MessageHUDState>().Subscribe(this);
        }


        protected override void OnFinish()
        {
            hud.Focus.ClearFocus();
            GameMessenger.Get<MessageHUDState>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _inRocketView;
        }

        #region ISubscriber methods

        public void OnHUDStateChanged(HUDState state)
        {
            // Every state except LawRocketShooting is ignored, and leaving that state later does
            // not clear the flag.
            switch (state)
            {
                case HUDState.LawRocketShooting:
                    _inRocketView = true;
                    break;
            }
        }

        #endregion

        private void AddRocket()
        {
            // Add a law rocket so it is visible on the panel.
            Env.play.rules.gameState.Inventory.AddCountableItem(CountableItem.Type.law_rocket, 1);
            // The new amount is read back from the rules and broadcast, so listeners show the
            // updated count; with an empty inventory that count becomes 1.
            GameMessenger.Get<MessageCountableAmountChanged>().Send(CountableItem.id(CountableItem.Type.law_rocket), Env.play.rules.GetAmount(CountableItem.Type.law_rocket));
        }

        private void FocusOnRocketButton()
        {
            hud.Message.Show(LocalizedText);
            hud.Focus.FocusOn(TutorialElements.ItemType.LawRocketButton);
            hud.Arrow.PointAt(hud.Elements.GetFirst(TutorialElements.ItemType.LawRocketButton), UIWidget.Pivot.TopRight);
        }
    }
}
