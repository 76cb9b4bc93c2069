/*
 * Picks and attaches the objective component for the current mission, builds the mission's opening
 * objective message, and turns the end of the final sequence into the end of gameplay. On Awake it
 * subscribes to final-sequence messages, then adds an Objective component chosen from the
 * mission's objective type and initialises it with the mission reference. SetFinalSequence keeps
 * only the first sequence it receives. IsVictory is a static helper that sorts objective results
 * into wins and everything else.
 */
using System;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using Message = Zenmetor.Message;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveController : UnityEngine.MonoBehaviour, Message.ISubscriber, MessageFinalSequence.ISubscriber
    {
        /// <summary>
        /// Set only by SetFinalSequence, and only while still null, so the first sequence offered
        /// wins.
        /// </summary>
        public FinalSequence FinalSequence { get; private set; }
        public Objective Objective { get; private set; }

        private void Awake()
        {
            // Subscribing first means the controller is already listening when the objective
            // component is added and initialised.
            SubscribeToEvents();
            // The objective component is added to this GameObject, so it shares the controller's
            // lifetime.
            Objective = CreateObjective(PrototypeGame.Mission.Ref.objective);
            Objective.Init(PrototypeGame.Mission.Ref);
        }

        private void OnDestroy()
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// Several types share one component: KillBossThenMinions uses ObjectiveKillAll and
        /// KillMinionsThenBoss uses ObjectiveKillBoss, so their ordering is not handled by a
        /// separate class here.
        /// </summary>
        private Objective CreateObjective(ObjectiveType type)
        {
            switch (type)
            {
                case ObjectiveType.KillBossThenMinions:
                case ObjectiveType.KillAll:
                    return gameObject.AddComponent<ObjectiveKillAll>();
                case ObjectiveType.KillBoss:
                case ObjectiveType.KillMinionsThenBoss:
                    return gameObject.AddComponent<ObjectiveKillBoss>();
                case ObjectiveType.KillBossOnly:
                    return gameObject.AddComponent<ObjectiveKillBossOnly>();
                case ObjectiveType.KillBossWithHeadshot:
                    return gameObject.AddComponent<ObjectiveKillBossWithHeadshot>();
                case ObjectiveType.PlantBomb:
                    return gameObject.AddComponent<ObjectivePlantBomb>();
                case ObjectiveType.DestroyObject:
                    return gameObject.AddComponent<ObjectiveDestroyObject>();
                case ObjectiveType.InfiltrateExit:
                    return gameObject.AddComponent<ObjectiveInfiltrate>();
            }

            // If Assertion.Fail returns, the code falls back to ObjectiveKillAll so Awake still
            // has a non-null objective to initialise.
            Assertion.Fail("Unknown type of objective type: " + type);
           
            return gameObject.AddComponent<ObjectiveKillAll>();
        }

        private void SubscribeToEvents()
        {
            GameMessenger.Get<MessageFinalSequence>().Subscribe(this);
        }

        private void UnsubscribeFromEvents()
        {
            // Removes every subscription this subscriber holds, which covers the one made in
            // SubscribeToEvents.
            GameMessenger.UnsubscribeFromAll(this);
        }

        /// <summary>
        /// Only the Finished stage becomes a GameplayFinished game message; other stages are
        /// ignored here.
        /// </summary>
        public void OnFinalSequence(MessageFinalSequence.Type type)
        {
            if (type == MessageFinalSequence.Type.Finished)
            {
                GameMessenger.Get<MessageGame>().Send(MessageGame.Type.GameplayFinished);
            }
        }

        /// <summary>
        /// Later calls are ignored while a sequence is set, so a sequence chosen earlier is not
        /// replaced.
        /// </summary>
        public void SetFinalSequence(FinalSequence sequence)
        {
            if (FinalSequence == null)
            {
                FinalSequence = sequence;
            }            
        }

        /// <summary>
        /// Nothing is shown in PVP missions or when the tutorial setting skips the start objective.
        /// </summary>
        public void ShowObjectiveTitleMessage()
        {
            if (PrototypeGame.Mission.IsPVP)
            {
                return;
            }

            if (TutorialProps.SkipMissionObjectiveAtStart)
            {
                return;
            }

            var message = new GUIMessage.Message();
            var missionRef = PrototypeGame.Mission.Ref;
            switch (missionRef.objective)
            {
                case ObjectiveType.DestroyObject:
                    string param = missionRef.objective_parameter;
                    // A leading '$' marks a price target, the same test as
                    // ObjectiveDestroyObject.IsPrice; the sign is dropped, so "$5000" formats as
                    // 5000 and an empty parameter as 0.
                    bool isPrice = !string.IsNullOrEmpty(param) && param[0] == '$';
                    if (isPrice)
                    {
                        param = param.Substring(1);
                    }                    
                    // int.Parse throws FormatException if the remaining text is not an integer.
                    message.message = string.Format(LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective), 
                        string.IsNullOrEmpty(param) ? 0 : int.Parse(param));
                    break;
                case ObjectiveType.KillBoss:
                case ObjectiveType.KillBossOnly:
                case ObjectiveType.KillMinionsThenBoss:
                case ObjectiveType.KillBossThenMinions:
                case ObjectiveType.KillBossWithHeadshot:
                    // Boss objectives fill the localized template with the boss's localized name.
                    message.message = string.Format(LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective), 
                        Localization.Strings.GetString(missionRef.lid_boss_name));
                    break;
                default:
                    // Other types use the template text as it is, with no format arguments.
                    message.message = LocalizationHelper.ToLocalizedStringStartMessage(missionRef.objective);
                    break;
            }            
            message.lifeTime = RefUtils.GetFloat(Env.play.reference, "objective_start_message_lifetime");
            message.priority = 1;
            // isActual is a callback the HUD can query; here it always returns true, unlike the
            // destroy-objects hint, which expires once the frontline can change.
            message.isActual = ()=>true;

            GameMessenger.Get<MessageShowHUDMessage>().Send(message);
        }

        /// <summary>
        /// CheatWin counts as a victory; every other result not listed, such as WrongTargetKilled
        /// or WrongWayKilled, returns false.
        /// </summary>
        public static bool IsVictory(ObjectiveResult result)
        {
            switch (result)
            {
                case ObjectiveResult.BossKilled:
                case ObjectiveResult.AllEnemiesKilled:
                case ObjectiveResult.LastNodeReached:
                case ObjectiveResult.AllBombsPlanted:
                case ObjectiveResult.AllObjectsDestroyed:
                case ObjectiveResult.ObjectsDestroyedWithTotalPrice:
                case ObjectiveResult.CheatWin:
                    return true;
                default:
                    return false;
            }
        }
    }
}
