/*
 * Shows the HUD without consumables and waits for a script message of type WaveSpawned. The first
 * such message after start completes the step, and OnFinish unsubscribes.
 */
namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message: The enemies are here. Blow them up!
    /// </summary>
    public class TutorialStep_Mission_005_WaitForSecondWave : TutorialStep,
        Message.ISubscriber, MessageScript.ISubscriber
    {
        private bool _secondWaveSpawned;

        public TutorialStep_Mission_005_WaitForSecondWave()
        {
        }

        protected override void OnStart()
        {
            ShowAll();
            HideConsumables();
            // Reset before subscribing, so only a wave spawned during this step counts. Any
            // WaveSpawned message sets the flag, with no count of earlier waves.
            _secondWaveSpawned = false;
            GameMessenger.Get<MessageScript>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessageScript>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _secondWaveSpawned;
        }

        #region ISubscriber methods

        public void OnScriptMessage(MessageScript.Type messageType)
        {
            if (messageType == MessageScript.Type.WaveSpawned)
            {
                _secondWaveSpawned = true;
            }
        }

        #endregion
    }
}
