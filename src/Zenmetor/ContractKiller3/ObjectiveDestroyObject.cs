/*
 * Tracks a destroy-objects objective in one of two modes chosen from the mission parameter: a
 * count of objective explosives to blow up, or a '$'-prefixed total price of damage to reach.
 * Health-change messages add a price share in proportion to each hit. Explosion messages add to
 * the destroyed count and add the explosive's full price. Both paths call CheckObjectiveCondition,
 * which picks the final sequence and result once the target is met. A comma-separated list in the
 * second parameter limits which explosive types count. The lowest frontline among the remaining
 * objective explosives stops the player from advancing past it, and the last-unit message shows a
 * hint while that block holds.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;
using Message = Zenmetor.Message;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveDestroyObject : Objective, Message.ISubscriber,
        MessageLastUnitDied.ISubscriber, MessageTargetExplosionOccured.ISubscriber, MessageUnitHealthChanged.ISubscriber
    {
        /// <summary>
        /// Means no objective explosive remains in the current room, which lifts the frontline
        /// block.
        /// </summary>
        private const int UNEXISTING_FRONTLINE = -1;

        /// <summary>
        /// Sum of the full prices of objective explosives that have exploded; used as a floor for
        /// the damage-based price.
        /// </summary>
        private int _accurateDestroyedPrice = 0;        
        private int _nextExplosiveFrontline = UNEXISTING_FRONTLINE;
        /// <summary>
        /// Explosive type names read from objective_parameter2; when empty, every explosive counts.
        /// </summary>
        private List<string> _availableExplosions = new System.Collections.Generic.List<string>();

        public bool NeedCalculatePrice { get; private set; }
        /// <summary>
        /// In price mode this holds the price target rather than an object count.
        /// </summary>
        public int ObjectsTotalCount { get; private set; }
        public int ObjectsDestroyed { get; private set; }
        /// <summary>
        /// Float because each hit adds a fractional share of an explosive's price.
        /// </summary>
        public float ObjectsDestroyedPrice { get; private set; }

        public static bool IsPrice(string param)
        {
            return !string.IsNullOrEmpty(param) && param[0] == '$';
        }

        /// <summary>
        /// Drops the first character without checking it, so it expects a string IsPrice accepted;
        /// "$12000" gives 12000. A failed parse trips the assertion and, if execution continues,
        /// returns 0.
        /// </summary>
        public static int ParcePrice(string param)
        {
            param = param.Substring(1);
            int result = 0;            
            bool parsed = int.TryParse(param, out result);
            Assertion.Check(parsed, "Can't parce price \"{0}\" to int!", param);
            return result;
        }

        /// <summary>
        /// Formats with the current culture's group separators, for example "$12000" as "12,000" in
        /// an English culture; non-price parameters give an empty string.
        /// </summary>
        public static string GetSeparatedPrice(string param)
        {            
            return IsPrice(param) ? ParcePrice(param).ToString("n0") : string.Empty;
        }

        protected override void Awake()
        {
            base.Awake();
            GameMessenger.Get<MessageUnitHealthChanged>().Subscribe(this);
            GameMessenger.Get<MessageTargetExplosionOccured>().Subscribe(this);
            GameMessenger.Get<MessageLastUnitDied>().Subscribe(this);
        }

        protected override void OnDestroy()
        {
            GameMessenger.UnsubscribeFromAll(this);
            base.OnDestroy();
        }

        public override bool CanChangeFrontline
        {
            get
            {
                // Movement is allowed when no objective explosive is pending, or while the
                // player's node frontline is still below the marked one; standing on an equal
                // frontline already blocks.
                return (_nextExplosiveFrontline == UNEXISTING_FRONTLINE) || (Protagonist.travelingBehaviour.CurrentNode.Frontline < _nextExplosiveFrontline);
            }            
        }

        public override void ChooseObjectiveNodes()
        {
            FindAndMarkNextExplosive();
        }

        public override void Init(MissionRef missionRef)
        {
            string param = missionRef.objective_parameter;
            NeedCalculatePrice = IsPrice(param);
            // In count mode the parameter is the number of objective explosives to destroy, e.g.
            // "3"; with none given it is 0, so any objective explosion meets it.
            ObjectsTotalCount = NeedCalculatePrice ? ParcePrice(param) : (string.IsNullOrEmpty(param) ? 0 : int.Parse(param));

            // The list is rebuilt on each Init, so a repeated call does not keep earlier types.
            _availableExplosions = new List<string>();
            if (!string.IsNullOrEmpty(missionRef.objective_parameter2))
            {
                string[] values = missionRef.objective_parameter2.Split(',');
                _availableExplosions.AddRange(values);            
            }
        }

        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            // Kills never complete this objective; only damage and explosions do.
            return false;
        }

        public void OnUnitHealthChanged(Zenmetor.Actor.DestructibleActor actor)
        {
            if (!NeedCalculatePrice)
            {
                return;
            }
            ExplosiveActor explosive = actor as ExplosiveActor;
            if (!IsObjectiveExplosive(explosive))
            {
                return;
            }
            //Я здесь не могу останавливать enemyAI, поэтому считаю здесь деньги для миссий типа Price            
            float currentDeltaHP = explosive.destructible.lastDeltaHP;
            float maxHP = explosive.destructible.maxHP;
            ObjectsDestroyedPrice += explosive.Price * currentDeltaHP / maxHP;
            //Проверяем выполнение условий
            CheckObjectiveCondition(actor.destructible, explosive.MakeExplosion, explosive.killedWithPlayerBullet);
        }

        public void OnLastUnitDied()
        {
            if (!CanChangeFrontline)
            {
                //Если не этот, то другой boombox начал взрываться при отключении неживого противника, поэтому показываем просто сообщение
                GUIMessage.Message message = new GUIMessage.Message();
                message.message = Localization.Strings.GetString("LID_DESTROY_OBJECTS_TO_MOVE_FORWARD");
                message.lifeTime = RefUtils.GetFloat(Env.play.reference, "objective_destroy_message_lifetime");
                message.priority = 3;

                // The hint reports itself relevant only until the block lifts.
                message.isActual = () => !CanChangeFrontline;

                GameMessenger.Get<MessageShowHUDMessage>().Send(message);
            }
        }

        public void OnTargetExplosionOccured(ExplosiveActor actor)
        {            
            if (IsObjectiveExplosive(actor))
            {
                // Each objective explosion adds one to the count and the explosive's full price.
                ObjectsDestroyed++;

                _accurateDestroyedPrice += actor.Price;
                // Raises the damage-based total to at least the sum of full prices, so 950
                // gathered from hits becomes 1000 when an explosive priced 1000 blows up; a higher
                // gathered value is kept.
                if (ObjectsDestroyedPrice < _accurateDestroyedPrice)
                {
                    ObjectsDestroyedPrice = _accurateDestroyedPrice;
                }
                
                // A false result means the target is unmet or the chosen sequence does not take
                // over the blast, so the block is recomputed and the explosive detonates here;
                // true means the sequence already owns the explosion.
                if (!CheckObjectiveCondition(actor.destructible, actor.MakeExplosion, actor.killedWithPlayerBullet))
                {
                    FindAndMarkNextExplosive();
                    actor.MakeExplosion();
                }                
            }
            else
            {
                // Explosives that are not objectives detonate at once and do not affect progress.
                actor.MakeExplosion();
            }
        }

        public bool IsObjectiveExplosive(ExplosiveActor actor)
        {
            if (actor == null)
            { //Испортилась сцена и было ссылка на взрывоконтейнер
                return false;
            }

            // With no type filter, every non-null explosive counts.
            if (_availableExplosions.Count == 0)
            {
                return true;
            }
            return _availableExplosions.Contains(actor.Type);
        }

        /// <summary>
        /// Scans the current room's explosives for the lowest frontline among unexploded objective
        /// ones, skipping null entries; frontlines 4, 2 and 5 give 2, and if none qualify the mark
        /// stays UNEXISTING_FRONTLINE.
        /// </summary>
        private void FindAndMarkNextExplosive()
        {
            {
                _nextExplosiveFrontline = UNEXISTING_FRONTLINE;
                var explosives = Protagonist.roomBehaviour.CurrentRoom.UnitController.Explosives;
                foreach (ExplosiveActor explosive in explosives)
                {
                    if (explosive == null || explosive.Exploded || !IsObjectiveExplosive(explosive)) 
                    {
                        continue;
                    }
                    // The first qualifying explosive seeds the minimum, since -1 would otherwise
                    // beat every real frontline.
                    if (_nextExplosiveFrontline == UNEXISTING_FRONTLINE)
                    {
                        _nextExplosiveFrontline = explosive.Frontline;
                    }
                    if (_nextExplosiveFrontline > explosive.Frontline)
                    {
                        _nextExplosiveFrontline = explosive.Frontline;
                    }
                }
            }
        }

        /// <summary>
        /// Once the target is met it prefers an intel cutscene, then a bullet camera for a player's
        /// shot, and otherwise a plain end sequence. It returns true only when the explosion has
        /// already been triggered or passed to the chosen sequence.
        /// </summary>
        private bool/*isWin*/ CheckObjectiveCondition(Hitable hitable, System.Action destroyAction, bool lastBulletFromPlayer)
        {
            if (NeedCalculatePrice)
            {
                if (ObjectsDestroyedPrice >= ObjectsTotalCount)
                {
                    //Задержка финального сообщения до взрыва
                    if (CanStartIntelCutscene())
                    { //Проигрываем обычный сюжет
                        SetFinalSequence(IntelCutsceneSequence.Create());
                        SetObjectiveResult(ObjectiveResult.ObjectsDestroyedWithTotalPrice);
                        // The intel cutscene is not given destroyAction, so in price mode the
                        // explosion is triggered here.
                        if (destroyAction != null)
                        {
                            destroyAction();
                        }
                        return true;
                    }
                    if (lastBulletFromPlayer)
                    { //Нужна камера пули, содержащая в себе конец сцены 
                        // The bullet camera receives the hit object and destroyAction, so the
                        // explosion is left to it.
                        SetFinalSequence(BulletCamera.Create(hitable, destroyAction));
                        SetObjectiveResult(ObjectiveResult.ObjectsDestroyedWithTotalPrice);
                        return true;
                    }
                    //Никакого дополнительного сюжета нет, просто переходим к концу сцены
                    SetFinalSequence(EndSequence.Create());
                    SetObjectiveResult(ObjectiveResult.ObjectsDestroyedWithTotalPrice);
                    return false;
                }
            }
            else
            {
                if (ObjectsDestroyed >= ObjectsTotalCount)
                {
                    //Задержка финального сообщения до взрыва
                    if (CanStartIntelCutscene())
                    { //Проигрываем обычный сюжет
                        SetFinalSequence(IntelCutsceneSequence.Create());
                        SetObjectiveResult(ObjectiveResult.AllObjectsDestroyed);
                        // Unlike price mode, destroyAction is not called here, so the caller
                        // detonates the explosive.
                        return false;
                    }
                    if (lastBulletFromPlayer)
                    { //Нужна камера пули, содержащая в себе конец сцены 
                        SetFinalSequence(BulletCamera.Create(hitable, destroyAction));
                        SetObjectiveResult(ObjectiveResult.AllObjectsDestroyed);
                        return true;
                    }
                    //Никакого дополнительного сюжета нет, просто переходим к концу сцены
                    SetFinalSequence(EndSequence.Create());
                    SetObjectiveResult(ObjectiveResult.AllObjectsDestroyed);
                    return false;
                }
            }
            return false;
        }
    }    
}
