/*
 * Shows the mission countdown. The panel hides itself in Start, appears on the first non-negative
 * remaining time, and plays ChangeAnimation whenever the mission time is updated.
 */
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MissionTimerInfo : MonoBehaviour, MessageMissionTimeRemaining.ISubscriber, MessageMissionTimeUpdated.ISubscriber
	{
		public UITimerLabel Timer;
		public UIAnimationAutoPlay ChangeAnimation;

		//=================================================================================
		void Start()
		{
			gameObject.SetActive(false);
			GameMessenger.Get<MessageMissionTimeRemaining>().Subscribe(this);
			GameMessenger.Get<MessageMissionTimeUpdated>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnMissionTimeRemaining(int time)
		{
			// Negative times are ignored and leave the panel in its current state.
			if (time < 0)
				return;

			// включаем панельку
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}

			Timer.UpdateTimer(time);
		}

		public void OnMissionTimeUpdated()
		{
			ChangeAnimation.Play();
		}
	}
}
