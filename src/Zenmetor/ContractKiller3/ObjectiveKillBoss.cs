/*
 * Provides the boss-kill objectives, built on the Objective base. ObjectiveKillBoss reads how many
 * bosses must die, counts down as earlier bosses die, and treats only the boss death at a
 * remaining count of one as the objective kill, which sets BossKilled. ObjectiveKillBossOnly fails
 * the mission when any non-boss dies. ObjectiveKillBossWithHeadshot also requires that final boss
 * kill to be a player-weapon hit to the head, and it fails the mission when a boss dies any other
 * way. Each boss that is born gets a target plate.
 */
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{    
    public class ObjectiveKillBoss : Objective
    {
        private int _targetsCount;
        
        public override void Init(Zenmetor.ContractKiller3.Model.MissionRef missionRef)
        {
            // Defaults to one boss; with "3", the first two boss deaths only lower the count and
            // the third is the objective kill.
            _targetsCount = string.IsNullOrEmpty(missionRef.objective_parameter) ? 1 : int.Parse(missionRef.objective_parameter);
        }

        protected override void OnObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
        {
            base.OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            SetObjectiveResult(ObjectiveResult.BossKilled);
        }

        protected override void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
        {
            base.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            // Each boss that dies without being the objective kill lowers the remaining count.
            if (unit.IsBoss)
            {
                _targetsCount--;
            }
        }

        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            // Earlier bosses, while the count is above one, go through the non-objective path.
            return unit.IsBoss && (_targetsCount == 1);
        }

        public override void OnUnitBorn(Zenmetor.ContractKiller3.Unit unit, bool isWarState)
        {
            if (unit.IsBoss)
            {
                GameMessenger.Get<MessageUnitPlatePart>().Send(UnitPlate.PlateType.Target, false, unit);
            }
        }
    }

    public class ObjectiveKillBossOnly : ObjectiveKillBoss
    {
        protected override void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
        {
            base.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            // Any non-boss death fails the mission with WrongTargetKilled.
            if (!unit.IsBoss)
            {
                SetFinalSequence(PlayerFailSequence.Create(false));
                SetObjectiveResult(ObjectiveResult.WrongTargetKilled);
            }
        }
    }

    public class ObjectiveKillBossWithHeadshot : ObjectiveKillBoss
    {
        protected override void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Hitable hitable, System.Action onDeath)
        {
            base.OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            // Because IsObjectiveKill also requires a headshot, a final boss killed another way
            // arrives here and fails; any earlier boss killed without a headshot fails as well.
            if (unit.IsBoss && !IsHeadshot(hitable, weapon))
            {
                SetFinalSequence(PlayerFailSequence.Create(false));
                SetObjectiveResult(ObjectiveResult.WrongWayKilled);
            }
        }

        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            return base.IsObjectiveKill(unit, weapon, hitable) && IsHeadshot(hitable, weapon);
        }
        
        private bool IsHeadshot(Hitable hitable, IWeapon weapon)
        {
            // A headshot needs a PlayerWeapon and a hit on the part registered as the head hitable
            // of the target's AIDestructible.
            return ((weapon is PlayerWeapon) && ((hitable.destructible as AIDestructible).HeadHitable == hitable));
        }
    }
}
