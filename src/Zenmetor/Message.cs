using System;
using System.Collections.Generic;

namespace Zenmetor
{
	/// <summary>
	/// Base of every message sent through GameMessenger. A concrete message declares its own
	/// nested ISubscriber (derived from this one) and a Send that calls SendAll.
	/// </summary>
	public abstract class Message
	{
		public interface ISubscriber
		{
		}

		private readonly List<ISubscriber> _subscribers = new List<ISubscriber>();

		public void Subscribe(ISubscriber subscriber)
		{
			if (!_subscribers.Contains(subscriber))
			{
				_subscribers.Add(subscriber);
			}
		}

		public void Unsubscribe(ISubscriber subscriber)
		{
			_subscribers.Remove(subscriber);
		}

		/// <summary>
		/// Delivers to a copy of the subscriber list, so handlers may subscribe or unsubscribe;
		/// one unsubscribed by an earlier handler is skipped.
		/// </summary>
		protected void SendAll(Action<ISubscriber> send)
		{
			foreach (ISubscriber subscriber in _subscribers.ToArray())
			{
				if (_subscribers.Contains(subscriber))
				{
					send(subscriber);
				}
			}
		}
	}
}
