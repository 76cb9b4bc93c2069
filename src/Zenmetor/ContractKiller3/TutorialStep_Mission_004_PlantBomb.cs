/*
 * Shows the plant-bomb message and waits for a bomb-planted message; the first one sets the flag
 * that completes the step and reports T4_BOMB_PLANTED. OnFinish hides the message and
 * unsubscribes.
 */
namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// This step corresponds to tutorial message: Tap the button on the left and plant bomb
	/// </summary>
	public class TutorialStep_Mission_004_PlantBomb : TutorialStep, Message.ISubscriber, MessageBombPlanted.ISubscriber
	{
	    private bool _bombPlanted;

        public TutorialStep_Mission_004_PlantBomb()
        {
        }

        protected override string Text()
        {
            return "LID_TAP_TO_PLANT_BOMB";
        }

        protected override void OnStart()
    	{
			hud.Message.Show(LocalizedText);
            _bombPlanted = false;
            GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
        }

        protected override void OnFinish()
        {
			hud.Message.Hide();
			GameMessenger.Get<MessageBombPlanted>().Unsubscribe(this);
	    }

		protected override bool IsComplete()
		{
            return _bombPlanted;
		}

		#region ISubscriber methods

		public void OnBombPlanted()
		{
			// Every planted message reports analytics, so a second message before unsubscribing
			// would report the step again.
			_bombPlanted = true;
            Env.kontagent.tutorial.Process(TutorialAnalytics.Step.T4_BOMB_PLANTED);
		}

		#endregion
	}

}
