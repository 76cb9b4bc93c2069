using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message: Complete the mission
    /// </summary>
    public class TutorialStep_Mission_005_Finish : TutorialStep_WaitForLevelFinished
    {
        public TutorialStep_Mission_005_Finish()
        {
        }

        /// <summary>
        /// Takes back one rocket, so the one granted in ChooseRocket is removed before the mission
        /// ends.
        /// </summary>
        protected override void OnStart()
        {
            base.OnStart();

            ShowAll();
            HideConsumables();
            // consume rocket so we don't pu it in achievements
            var rocketTypeId = CountableItem.id(CountableItem.Type.law_rocket);
            Env.play.rules.gameState.Inventory.ConsumeItem(rocketTypeId, 1);
            // The HUD gets the count read back after consuming, so it shows 0 if only the granted
            // rocket was there.
            GameMessenger.Get<MessageCountableAmountChanged>().Send(rocketTypeId, Env.play.rules.gameState.Inventory.GetCountableItemCount(rocketTypeId));
        }

        protected override void OnResultDialogClosed()
        {
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T5_FINISH);
        }
    }
}
