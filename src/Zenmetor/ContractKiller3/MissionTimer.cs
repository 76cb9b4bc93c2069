/*
 * Counts a mission down in whole seconds and broadcasts the remaining time through
 * MessageMissionTimeRemaining whenever it changes. StartCountdown fixes a target moment on either
 * the server UTC clock or a local clock built from Time.time. Update then derives the seconds left
 * from that target. The countdown stops on any objective result. A local countdown is frozen on
 * pause and its target is pushed back by the paused span when play resumes.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MissionTimer : MonoBehaviour,
        Message.ISubscriber,
        MessageObjectiveResult.ISubscriber,
        MessagePauseFinished.ISubscriber,
        MessagePauseStarted.ISubscriber
	{
        /// <summary>
        /// Example on the local clock: duration 90 at Time.time 10.7 gives a current time of 10 s
        /// and a target of 100 s. _seconds starts at 90.
        /// </summary>
        public void StartCountdown(int duration, bool useServerTime)
        {
            _useServerTime = useServerTime;
            _targetTime = GetCurrentTime().Add(new System.TimeSpan(0, 0, duration));
            _active = true;
            _seconds = Mathf.FloorToInt(duration);
        }

		public void PlayTimerUpdated()
		{
			_timerUpdated = true;
		}

		public int TimeLeft()
		{
			return _seconds;
		}

        public void Awake()
        {
            _messageTimeRemaining = GameMessenger.Get<MessageMissionTimeRemaining>();
            GameMessenger.Get<MessageObjectiveResult>().Subscribe(this);
            GameMessenger.Get<MessagePauseStarted>().Subscribe(this);
            GameMessenger.Get<MessagePauseFinished>().Subscribe(this);
        }

        public void OnDestroy()
        {
            GameMessenger.Get<MessageObjectiveResult>().Unsubscribe(this);
            GameMessenger.Get<MessagePauseStarted>().Unsubscribe(this);
            GameMessenger.Get<MessagePauseFinished>().Unsubscribe(this);
        }

        private void Update()
        {
            if (_active == true)
            {
                var curTime = GetCurrentTime();
                // Continuing the example, at Time.time 55.2 this is floor(100 - 55) = 45. Past the
                // target the value goes negative, and Objective.CheckMissionTime treats a negative
                // value as the timer expiring.
                var newSeconds = Mathf.FloorToInt((float)(_targetTime - curTime).TotalSeconds);

                // With either tutorial timer flag set, the value is held at 0, so it never turns
                // negative and never expires the mission.
                if (TutorialProps.DisableMissionTimer || TutorialProps.IgnoreMissionTimer)
                {
                    if (newSeconds < 0)
                    {
                        newSeconds = 0;
                    }
                }
                if (newSeconds != _seconds)
                {
                    _seconds = newSeconds;
                    _messageTimeRemaining.Send(_seconds);
                }

                // Set by PlayTimerUpdated after a bomb shortens the countdown, and announced once
                // on the next active frame.
                if (_timerUpdated)
                {
                    GameMessenger.Get<MessageMissionTimeUpdated>().Send();
                    _timerUpdated = false;
                }
            }
        }

        private System.DateTime GetCurrentTime()
        {
            if (_useServerTime)
            {
                return Env.serverTime.UtcNow;
            }
            // Local time is Time.time truncated to whole seconds and placed on a DateTime starting
            // at tick 0.
            return (new System.DateTime(0)).Add(new System.TimeSpan(0, 0, (int)Time.time));
        }

        public void OnObjectiveResult(ObjectiveResult result)
        {
            _active = false;
        }

        /// <summary>
        /// Only local time is shifted on pause; server time keeps running, so PVP countdowns
        /// continue through a pause. Only a running countdown starts again when the pause ends.
        /// </summary>
        public void OnPauseStarted()
        {
            if (_useServerTime == false)
            {
                _activeBeforePause = _active;
                Stop();
                _pausedTime = GetCurrentTime();
            }
        }

        /// <summary>
        /// Example: paused at 50 s and resumed at 70 s, the target moves 20 s later, so the seconds
        /// left match those shown before the pause.
        /// </summary>
        public void OnPauseFinished()
        {
            if (_useServerTime == false && _activeBeforePause)
            {
                Start();
                var curTime = GetCurrentTime();
                _targetTime = _targetTime.Add(curTime - _pausedTime);
            }
        }
        
        /// <summary>
        /// Because it is named Start, Unity also calls it once on the component's first frame,
        /// which marks the countdown active.
        /// </summary>
        public void Start()
        {
            _active = true;
        }

        public void Stop()
        {
            _active = false;
        }
        
        bool _active;
        bool _activeBeforePause;
		bool _timerUpdated;
        int _seconds;
        bool _useServerTime;
        System.DateTime _targetTime;
        System.DateTime _pausedTime;
        MessageMissionTimeRemaining _messageTimeRemaining;
    };
}
