using System;
using System.Collections.Generic;
using Zenmetor;

/// <summary>
/// Holds one instance of each message type; senders and subscribers meet on it.
/// </summary>
public static class GameMessenger
{
	private static readonly Dictionary<Type, Message> _messages = new Dictionary<Type, Message>();

	public static T Get<T>() where T : Message, new()
	{
		Message message;
		if (!_messages.TryGetValue(typeof(T), out message))
		{
			message = new T();
			_messages.Add(typeof(T), message);
		}
		return (T)message;
	}

	/// <summary>
	/// Removes the object from the subscribers of every message.
	/// </summary>
	public static void UnsubscribeFromAll(object subscriber)
	{
		foreach (Message message in _messages.Values)
		{
			message.Unsubscribe(subscriber as Message.ISubscriber);
		}
	}
}
