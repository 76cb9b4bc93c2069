/*
 * Checks GameMessenger delivery for a test message: subscribers get each Send until they are
 * removed, either from one message with Unsubscribe or from all messages with UnsubscribeFromAll.
 * MessagePing shows how a message is defined, with a nested subscriber interface and a Send that
 * passes SendAll a callback for each subscriber.
 */
using System.Collections.Generic;
using Xunit;
using Zenmetor;

namespace Tests.Foundations
{
	[Collection("Engine")]
	public class MessengerTests
	{
		public class MessagePing : Message
		{
			/// <summary>
			/// `new` hides the base ISubscriber name, so listeners implement the message's own
			/// OnPing and are still a Message.ISubscriber.
			/// </summary>
			public new interface ISubscriber : Message.ISubscriber
			{
				void OnPing(int value);
			}

			public void Send(int value)
			{
				// SendAll hands over each subscriber as the base interface, so the cast reaches
				// OnPing, and the lambda captures value.
				SendAll(s => (s as MessagePing.ISubscriber).OnPing(value));
			}
		}

		class Listener : MessagePing.ISubscriber
		{
			public readonly List<int> Received = new List<int>();

			public void OnPing(int value)
			{
				Received.Add(value);
			}
		}

		[Fact]
		public void MessageReachesSubscribersUntilTheyUnsubscribe()
		{
			Listener a = new Listener();
			Listener b = new Listener();
			GameMessenger.Get<MessagePing>().Subscribe(a);
			GameMessenger.Get<MessagePing>().Subscribe(b);

			// Trace: send 1 reaches a and b, send 2 reaches only b, and send 3 reaches neither,
			// giving a = [1] and b = [1, 2].
			GameMessenger.Get<MessagePing>().Send(1);
			GameMessenger.Get<MessagePing>().Unsubscribe(a);
			GameMessenger.Get<MessagePing>().Send(2);
			GameMessenger.UnsubscribeFromAll(b);
			GameMessenger.Get<MessagePing>().Send(3);

			Assert.Equal(new[] { 1 }, a.Received);
			Assert.Equal(new[] { 1, 2 }, b.Received);
		}
	}
}
