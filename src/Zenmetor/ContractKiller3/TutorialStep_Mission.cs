/*
 * Base step that launches a tutorial PVE mission. The constructor resolves the mission id through
 * RefUtils.GetString and asserts it was found. OnStart looks up the MissionRef, subscribes to
 * level-loaded and tutorial HUD messages and starts PrototypeGame with a PVE descriptor. The step
 * reports complete once OnLevelLoaded sets the flag. When the tutorial HUD starts, every element
 * is locked and hidden, so later steps reveal only what they need.
 */
using System;

using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Base for all tutorial missions.
    /// </summary>
    public class TutorialStep_Mission : TutorialStep,
        LevelLoadedMessage.ISubscriber,
        Message.ISubscriber, TutorialHUDStartedMessage.ISubscriber
    {
        private readonly string _missionId;
        private bool _levelLoaded;

        public TutorialStep_Mission(TutorialData.Step chapter, String missionId)
            : base(chapter)
        {
            _missionId = RefUtils.GetString(Env.play.reference, missionId);
            Assertion.Check(_missionId != null, "Cannot find \"{0}\" in CommonRef", missionId);
        }

        protected override void OnPrepare()
        {
            // Clearing the flag here makes completion wait for a fresh level load.
            _levelLoaded = false;
        }

        protected override void OnStart()
        {
            var mission = Env.play.reference.Get<MissionRef>(_missionId);

            // Subscribing before PrototypeGame.Start means the step is already listening when the
            // game begins.
            GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
            GameMessenger.Get<TutorialHUDStartedMessage>().Subscribe(this);

            PrototypeGame.Mission = MissionDescriptor.CreatePVE(mission);
            PrototypeGame.Start();
        }

        protected override void OnFinish()
        {
            GameMessenger.Get<LevelLoadedMessage>().Unsubscribe(this);
            GameMessenger.Get<TutorialHUDStartedMessage>().Unsubscribe(this);
        }

        protected override bool IsComplete()
        {
            return _levelLoaded;
        }

        #region ISubscriber methods

        // Shared actions for all tutorial missions.
        public void OnTutorialHUDStarted(TutorialHUD thud)
        {
            // Locking as well as hiding keeps hidden controls from taking input until a later step
            // unlocks them.
            thud.Elements.SetAllLocked(true);
            thud.Elements.SetAllVisible(false);
        }

        // The level is loaded.
        public void OnLevelLoaded()
        {
            _levelLoaded = true;
        }

        #endregion
    }
}
