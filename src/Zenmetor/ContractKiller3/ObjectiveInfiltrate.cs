/*
 * Runs an infiltration objective in which the player wins by physically reaching a chosen exit
 * node. When nodes are chosen it keeps only the exit as an objective node, removes the finish node
 * and places a running-man marker at the exit. A node change toward the exit arms a flag. Each
 * update then checks the protagonist's distance to the exit, ending with EndSequence and
 * LastNodeReached once inside the radius. The marker pulses after a node change that ends one
 * frontline or less before the exit.
 */
using Zenmetor.Destructible;
using Message = Zenmetor.Message;

namespace Zenmetor.ContractKiller3
{
    public class ObjectiveInfiltrate : Objective,
        Message.ISubscriber, MessagePlayerNodeChangeFinished.ISubscriber, MessagePlayerNodeChangeStarted.ISubscriber
    {
        private const float DISTANCE_TO_EXIT = 2f;
        /// <summary>
        /// Compared against the squared distance to avoid a square root: 4 is 2 squared, a radius
        /// of 2 units.
        /// </summary>
        private const float DISTANCE_TO_EXIT_SQR = 4f;
        
        /// <summary>
        /// Set when a move toward the exit node begins; nothing here clears it.
        /// </summary>
        private bool _waitingForSetResult;

        private PlayerNode _exitNode;
        private MissionTag _tagExit;

        public override bool LoopedClosetMode
        {
            get { return true; }
        }

        protected override void Awake()
        {
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Subscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Subscribe(this);
            base.Awake();
        }

        protected override void OnDestroy()
        {
            GameMessenger.Get<MessagePlayerNodeChangeStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePlayerNodeChangeFinished>().Unsubscribe(this);
            _tagExit = null;
            base.OnDestroy();
        }

        protected override bool IsObjectiveKill(Unit unit, IWeapon weapon, Hitable hitable)
        {
            return false;
        }

        /// <summary>
        /// Must run before updates or node-change messages use _exitNode and _tagExit, which stay
        /// null until then.
        /// </summary>
        public override void ChooseObjectiveNodes()
        {
            _exitNode = GetObjectiveNode(PlayerNode.ObjectiveType.InfiltrateExit);
            RemoveAllOtherObjectiveNodes(_exitNode);
            RemoveFinishNode();

            _tagExit = MissionTag.Create(_exitNode.transform.position, MissionTag.IconType.RunningMan);
        }

        protected override void OnUpdate()
        {
            if (IsTimeToStartFinalSequence())
            {
                // The exit marker is removed before the end sequence and result are set.
                MissionTag.Destroy(_tagExit);
                SetFinalSequence(EndSequence.Create());
                this.SetObjectiveResult(ObjectiveResult.LastNodeReached);
            }
        }

        public void OnPlayerNodeChangeStarted(PlayerNode node)
        {
            if (!IsExtractionPoint(node)) 
            {
                return;
            }
            _waitingForSetResult = true;
        }

        public void OnPlayerNodeChangeFinished(PlayerNode node)
        {
            // With the exit on frontline 5, finishing a move on frontline 4 or beyond starts the
            // pulse.
            if (node.Frontline >= _exitNode.Frontline - 1)
            {
                _tagExit.SetPulse(true);
            }
        }

        private bool IsExtractionPoint(PlayerNode node) 
        {
            return node == _exitNode;
        }

        /// <summary>
        /// Returns true if it is time to start final FinalSequence
        /// </summary>
        private bool IsTimeToStartFinalSequence()
        {
            if (!_waitingForSetResult) 
            {
                return false;
            }
            // Uses the protagonist's world position rather than its node, so the objective
            // completes only on physical arrival within the radius.
            UnityEngine.Vector3  playerPosition = GameplayController.PlayerController.Protagonist.transform.position;
            float sqrDistanceToExitNode = (_exitNode.transform.position - playerPosition).sqrMagnitude;
            return sqrDistanceToExitNode < DISTANCE_TO_EXIT_SQR;
        }
    }
}
