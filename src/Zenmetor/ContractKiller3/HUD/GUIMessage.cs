/*
 * Collects messages sent through the messenger into a queue and, each frame, picks the one to show
 * on the label, by priority, lifetime and the message's own actuality check.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// The HUD's message line: shows the highest-priority message until its lifetime ends or it
	/// is no longer actual, then the next one.
	/// </summary>
	public class GUIMessage : MonoBehaviour, Zenmetor.Message.ISubscriber, MessageShowHUDMessage.ISubscriber
	{
		public class Message
		{
			public string message;
			public float lifeTime;
			public int priority;
			public Func<bool> isActual;
		}

		public UILabel Label;

		readonly List<Message> _queue = new List<Message>();
		Message _current;
		float _shownFor;

		void Awake()
		{
			GameMessenger.Get<MessageShowHUDMessage>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnShowHUDMessage(Message message)
		{
			_queue.Add(message);
		}

		void Update()
		{
			if (_current != null)
			{
				_shownFor += Env.realTime.Delta;
				// The shown message ends when its real-time lifetime runs out or its check turns
				// false.
				if (_shownFor >= _current.lifeTime || !_current.isActual())
				{
					_current = null;
				}
			}
			// Queued messages that stopped being actual are dropped before the pick.
			_queue.RemoveAll(m => !m.isActual());
			if (_queue.Count > 0)
			{
				_queue.Sort((a, b) => b.priority.CompareTo(a.priority));
				// Only a strictly higher priority replaces the shown message, which is then
				// dropped, not requeued: with priority 2 showing, a new 2 waits and a 3 takes
				// over.
				if (_current == null || _queue[0].priority > _current.priority)
				{
					_current = _queue[0];
					_queue.RemoveAt(0);
					_shownFor = 0f;
				}
			}
			Label.text = _current == null ? string.Empty : _current.message;
		}
	}
}
