/*
 * Serves as the base for mission objectives: it listens for input, timer, player, birth and death
 * messages and decides how the mission ends. Forfeit, protagonist removal and timer expiry each
 * pick a fail sequence and a result. Unit deaths are routed through IsObjectiveKill to handlers
 * that may start an intel cutscene, a bullet camera or an end sequence. SetObjectiveResult takes
 * only the first result and broadcasts it, which GameplayController uses to set the win flag and
 * MissionTimer uses to stop. Derived objectives override the virtual hooks, and the protected
 * helpers trim objective nodes and links from the current room's node graph.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class Objective : MonoBehaviour,
        Message.ISubscriber,
        MessageInput.ISubscriber,
        MessageMissionTimeRemaining.ISubscriber,
        MessagePlayer.ISubscriber,
        MessageUnitBorn.ISubscriber,
        MessageUnitReadyToDie.ISubscriber
    {
        public ObjectiveResult Result { get; private set; }

        public virtual bool LoopedClosetMode { get { return false; } }
        public virtual bool CanChangeFrontline { get { return true; } }

        protected virtual void Awake()
        {
            SubscribeToEvents();
            Result = ObjectiveResult.None;
        }

        protected virtual void OnDestroy()
        {
            UnsubscribeFromEvents();
        }

        /// <summary>
        /// OnUpdate runs only until a result has been set.
        /// </summary>
        void Update()
        {
            if (Result == ObjectiveResult.None)
            {
                OnUpdate();
            }
        }

        #region Event_Handling

        void SubscribeToEvents()
        {
            GameMessenger.Get<MessageInput>().Subscribe(this);
            GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(this);
            GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
            GameMessenger.Get<MessagePlayer>().Subscribe(this);
            GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
        }

        void UnsubscribeFromEvents()
        {
            GameMessenger.UnsubscribeFromAll(this);
        }

        public void OnInput(MessageInput.Type inputType, bool pressed)
        {
            // The Exit input forfeits the mission with a fail sequence created with false, as a
            // timer expiry does; protagonist removal uses true.
            if (inputType == MessageInput.Type.Exit && pressed)
            {
                SetFinalSequence(PlayerFailSequence.Create(false));
                SetObjectiveResult(ObjectiveResult.Forfeit);
            }
        }

        public void OnMissionTimeRemaining(int time)
        {
            CheckMissionTime(time);
        }

        public void OnPlayer(MessagePlayer.Type messageType)
        {
            switch (messageType)
            {
                case MessagePlayer.Type.ProtaginistRemoved:
                    SetFinalSequence(PlayerFailSequence.Create(true));
                    SetObjectiveResult(ObjectiveResult.PlayerDied);
                    break;
            }
        }

        /// <summary>
        /// The unit's destruction is wrapped in onDeath, so a final sequence such as the bullet
        /// camera can decide when it runs.
        /// </summary>
        public void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
        {
            Action onDeath = () => unit.Destruct(weapon, damage, hitable);

            if (unit is PlayerUnit)
            {
                //handle player death without delay, otherwise it leads to animation bugs in pvp
                onDeath();
            }
            else
            {
                // Other units wait one frame and are then sorted into objective and non-objective
                // kills.
                StartCoroutine(UnitReadyToDieCoroutine(unit, weapon, hitable, onDeath));
            }
        }
        #endregion Event_Handling

        IEnumerator UnitReadyToDieCoroutine(Unit unit, IWeapon weapon, Zenmetor.Destructible.Hitable hitable, Action onDeath)
        {
            yield return new WaitForEndOfFrame(); // the final illusion shot needs time to do everything

            if (IsObjectiveKill(unit, weapon, hitable))
            {
                OnObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            }
            else
            {
                OnNonObjectiveUnitReadyToDie(unit, weapon, hitable, onDeath);
            }
        }

        public virtual void OnUnitBorn(Unit unit, bool isWarState)
        {
        }

        /// <summary>
        /// MissionTimer sends -1 one second after the countdown passes zero, which fails the
        /// mission here.
        /// </summary>
        protected virtual void CheckMissionTime(int time)
        {
            if (time < 0)
            {
                SetFinalSequence(PlayerFailSequence.Create(false));
                SetObjectiveResult(ObjectiveResult.TimerExpired);
            }
        }

        public virtual void Init(MissionRef missionRef)
        {
        }

        protected virtual void OnUpdate()
        {
        }

        /// <summary>
        /// No objective node equals null, so the base version removes every objective node in the
        /// current room.
        /// </summary>
        public virtual void ChooseObjectiveNodes()
        {
            RemoveAllOtherObjectiveNodes(null);
        }

        /// <summary>
        /// Picks the ending for an objective kill. An open mission with an intel objective node in
        /// the current room plays the intel cutscene after the death. A sniper kill of a human
        /// outside PVP hands onDeath to the bullet camera. Otherwise the unit dies at once, and the
        /// end is a PVP win at a safe, or the plain end sequence.
        /// </summary>
        protected virtual void    OnObjectiveUnitReadyToDie    (Unit unit, IWeapon weapon, Zenmetor.Destructible.Hitable hitable, Action onDeath)
        {
            if (CanStartIntelCutscene())
            {
                onDeath();
                SetFinalSequence(IntelCutsceneSequence.Create());
            }
            else if (CanStartBulletCamera(unit, weapon))
            {
                SetFinalSequence(BulletCamera.Create(hitable, onDeath));
            }
            else
            {
                onDeath();
                
                if (PrototypeGame.Mission.IsPVP)
                {
                    var safeController = FindObjectOfType(typeof(PVPSafeController)) as PVPSafeController;
                    if(safeController != null)
                    {
                        SetFinalSequence(PVPWinSequence.Create(safeController));
                    }
                    else
                    {
                        SetFinalSequence(EndSequence.Create()); 
                    }
                }
                else
                {
                    SetFinalSequence(EndSequence.Create()); 
                }
            }
        }

        protected virtual void OnNonObjectiveUnitReadyToDie(Unit unit, IWeapon weapon, Zenmetor.Destructible.Hitable hitable, Action onDeath)
        {
            onDeath();
        }

        protected bool CanStartIntelCutscene()
        {
            var missionType = PrototypeGame.Mission.Ref.mission_type;
            if (missionType != MissionType.open)
            {
                return false;
            }

            // Inactive child nodes are included, so an intel node that is switched off still
            // enables the cutscene.
            var nodes = new List<PlayerNode>(GameplayController.CurrentRoom.GetComponentsInChildren<PlayerNode>(true));
            return nodes.Find(n => n.Type == PlayerNode.NodeType.Objective && n.NodeObjectiveType == PlayerNode.ObjectiveType.Intel) != null;
        }

        protected virtual bool CanStartBulletCamera(Unit unit, IWeapon weapon)
        {
            PlayerWeapon pw = weapon as PlayerWeapon;
            if(pw == null || pw.type != WeaponType.Sniper || PrototypeGame.Mission.IsPVP)
                return false;

            return unit.IsHuman;
        }
        
        /// <summary>
        /// The base version treats no kill as an objective kill; derived objectives decide which
        /// kills count.
        /// </summary>
        protected virtual bool IsObjectiveKill(Unit unit, IWeapon weapon, Zenmetor.Destructible.Hitable hitable)
        {
            return false;
        }

        /// <summary>
        /// Only the first result is kept: later calls return without logging or sending, so one
        /// objective reports at most once.
        /// </summary>
        protected void SetObjectiveResult(ObjectiveResult result)
        {
            if (Result != ObjectiveResult.None)
            {
                return;
            }

            Debug.Log("ObjectiveResult = " + result);

            Result = result;

            GameMessenger.Get<MessageObjectiveResult>().Send(result);
        }

        protected void SetFinalSequence(FinalSequence sequence)
        {
            GameplayController.ObjectiveController.SetFinalSequence(sequence);
        }

        /// <summary>
        /// Removes from each player node of the current room the link that points at unlinkNode. If
        /// several of its links match, the last one found is removed.
        /// </summary>
        protected void RemoveAllLinksOnPlayerNode(UnitNode unlinkNode)
        {
            var playerNodes = GetRoomNodes().GetAll(new NodeTypeSpecification<PlayerNode>());
            foreach (PlayerNode node in playerNodes)
            {
                UnitNodeLink removedLink = null;
                foreach (UnitNodeLink link in node.Links)
                {
                    if (link.LinkedNode == unlinkNode)
                    {
                        removedLink = link;
                    }
                }
                if (removedLink != null)
                {
                    node.Links.Remove(removedLink);
                }
            }
        }

        protected void RemoveFinishNode()
        {
            UnitNode node = GetRoomNodes().Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
            RemoveNode(node);
        }

        protected void RemoveAllOtherObjectiveNodes(PlayerNode playerNode)
        {
            var objNodes = GetAllObjectiveNodes();
            foreach (PlayerNode objNode in objNodes)
            {
                if (objNode != playerNode)
                {
                    RemoveNode(objNode);
                }
            }
        }

        protected void RemoveAllOtherObjectiveNodes(PlayerNode.ObjectiveType type1, PlayerNode.ObjectiveType type2)
        {
            var objNodes = GetAllObjectiveNodes();
            foreach (PlayerNode objNode in objNodes)
            {// Remove only for one room
                if (objNode.NodeObjectiveType != type1 && objNode.NodeObjectiveType != type2)
                {
                    RemoveNode(objNode);
                }
            }
        }

        /// <summary>
        /// Cuts the node's incoming player-node links, takes it out of its own room's node list,
        /// and destroys it.
        /// </summary>
        void RemoveNode(UnitNode node)
        {
            RemoveAllLinksOnPlayerNode(node);
            node.ParentRoom.GetComponent<Room>().Nodes.GetAllNodes().Remove(node);
            Destroy(node);
        }

        protected PlayerNode GetObjectiveNode(PlayerNode.ObjectiveType type)
        {
            return GetRoomNodes().Get(new NodePlayerTypeObjectiveSpecification(type)) as PlayerNode;
        }

        protected List<PlayerNode> GetAllObjectiveNodes(PlayerNode.ObjectiveType type)
        {
            return GetRoomNodes().GetAll(new NodePlayerTypeObjectiveSpecification(type)).ConvertAll<PlayerNode>(node => node as PlayerNode);
        }

        List<PlayerNode> GetAllObjectiveNodes()
        {
            return GetRoomNodes().GetAll(new NodePlayerTypeSpecification(PlayerNode.NodeType.Objective)).ConvertAll<PlayerNode>(node => node as PlayerNode);
        }

        /// <summary>
        /// All node queries go through the room the protagonist is in now, so the helpers only
        /// touch that room.
        /// </summary>
        RoomNodes GetRoomNodes()
        {
            return GameplayController.PlayerController.Protagonist.roomBehaviour.CurrentRoom.Nodes;
        }

        protected PlayerUnit Protagonist
        {
            get {
                return GameplayController.PlayerController.Protagonist;
            }
        }
    }
}
