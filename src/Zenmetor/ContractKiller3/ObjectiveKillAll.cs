/*
 * Completes a kill-all objective when the player kills the last significant unit in the level's
 * last room, but only after a script Exfiltrate message has enabled it. Entering another room
 * disables it again, so the message must arrive for the room the player is in. Sentry guns count
 * as significant only once alerted. It also counts every unit death it is told about in
 * EnemiesKilled.
 */
using Zenmetor.Destructible;
using Message = Zenmetor.Message;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveKillAll : Objective, 
        Message.ISubscriber, 
        MessagePlayerChangedRoom.ISubscriber,
        MessageUnitDied.ISubscriber,
        MessageScript.ISubscriber
    {
        /// <summary>
        /// Turned on by the Exfiltrate script message and cleared on every room change.
        /// </summary>
        private bool _allowObjective;

        public int EnemiesKilled { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            _allowObjective = false;
            GameMessenger.Get<MessageScript>().Subscribe(this);
            GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
            GameMessenger.Get<MessageUnitDied>().Subscribe(this);
            EnemiesKilled = 0;
        }

        protected override void OnDestroy()

        {
            GameMessenger.UnsubscribeFromAll(this);
            base.OnDestroy();
        }
        
        protected override void OnObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
        {
            base.OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            // The result is set after the base class has handled the killing blow.
            SetObjectiveResult(ObjectiveResult.AllEnemiesKilled);
        }

        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            if (_allowObjective)
            {
                Room room = unit.roomBehaviour.CurrentRoom;
                // Both conditions must hold: the unit's room is the level's last room and exactly
                // one significant unit is counted in it.
                if (IsLastSigificantUnit(room) && Level.Instance.IsLastRoom(room)) //For sentry guns
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts non-sentry units and alerted sentry guns and stops early at two; one soldier plus
        /// an unalerted sentry counts 1 and returns true, and an empty room counts 0 and returns
        /// false.
        /// </summary>
        private bool IsLastSigificantUnit(Room room)
        {
            int units = 0;
            foreach (Unit unit in room.UnitController.Units)
            {
                if (unit is SentryGun.SentryGun)
                {
                    if ((unit as SentryGun.SentryGun).WasAlerted)
                    {
                        units++;
                    }
                }
                else
                {
                    units++;
                }
                if (units > 1)
                {
                    break; //Not last
                }
            }
            return (units == 1);
        }

        public void OnScriptMessage(MessageScript.Type messageType)
        {
            switch (messageType)
            {
                case MessageScript.Type.Exfiltrate:
                    _allowObjective = true;
                    UnityEngine.Debug.Log("Trololo");
                    break;
            }
        }

        public void OnPlayerChangedRoom(Room newRoom)
        {
            _allowObjective = false;
        }

        public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
        {
            // Counts every unit-died message, whether or not it was an objective kill, with no
            // filter by room.
            ++EnemiesKilled;
        }
    }
}
