using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Scene;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial messages:
    /// Set your sight on enemy behind the force field. Throw a knife.
    /// Kill another enemy with a knife.
    /// </summary>
    public class TutorialStep_KillWithKnife : TutorialStep, Message.ISubscriber, MessageUnitDied.ISubscriber
    {
        private readonly string _message;
        private bool _unitDied;

        /// <summary>
        /// message is a localization id, returned by Text and shown through LocalizedText.
        /// </summary>
        public TutorialStep_KillWithKnife(string message)
        {
            _message = message;
        }

        protected override string Text()
        {
            return _message;
        }

        protected override void OnStart()
        {
            HideAll();

            hud.Message.Show(LocalizedText);

            _unitDied = false;
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<MessageUnitDied>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _unitDied;
        }

        #region ISubscriber methods

        public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
        {
            // Any death counts here, including deaths that have nothing to do with a knife.
            _unitDied = true;
        }

        #endregion
    }

}
