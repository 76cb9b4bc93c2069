namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// This step corresponds to tutorial message:
    /// There are more enemies in the next room. Stay quiet.
    /// </summary>
    public class TutorialStep_Mission02RoomChanged : TutorialStep_WaitForRoomChangeFinished
    {
        /// <summary>
        /// Relies entirely on the base class to wait for the room change to end.
        /// </summary>
        public TutorialStep_Mission02RoomChanged()
        {
        }

        protected override void OnFinish()
        {
            base.OnFinish();
        }
    }
}
