/*
 * Checks that an ActionSequence runs its steps one after another over engine frames that Runner
 * advances, and that Terminate stops a running sequence before its later steps. Each test starts a
 * sequence, advances frames or seconds, and then asserts the side effects of the call steps.
 */
using System.Collections.Generic;
using Tests.Start;
using UnityEngine;
using Xunit;

namespace Tests.Foundations
{
	[Collection("Engine")]
	public class ActionSequenceTests : Game
	{
		[Fact]
		public void StepsRunOverFramesInOrder()
		{
			List<string> log = new List<string>();
			bool ready = false;
			new ActionSequence(
				new ActionCall(() => log.Add("a")),
				new ActionWait1Frame(),
				new ActionCall(() => log.Add("b")),
				new ActionTrigger(() => ready),
				new ActionCall(() => log.Add("c"))).Start();

			// Start runs the first call step at once, so "a" is logged before any frame has run.
			Assert.Equal(new[] { "a" }, log);
			// After two frames the one-frame wait has passed and "b" is logged, but the trigger
			// holds back "c" while ready is false.
			Runner.Step();
			Runner.Step();
			Assert.Equal(new[] { "a", "b" }, log);
			// Once the trigger's condition turns true, a single frame is enough to pass it and run
			// the last call.
			ready = true;
			Runner.Step();
			Assert.Equal(new[] { "a", "b", "c" }, log);
		}

		[Fact]
		public void TerminatedSequenceRunsNoMoreSteps()
		{
			bool called = false;
			ActionSequence sequence = new ActionSequence(new ActionDelayRealtimeSec(1f), new ActionCall(() => called = true));
			sequence.Start();
			// The sequence is terminated halfway through its one-second delay, so running past the
			// delay's end must not reach the call.
			Runner.Run(0.5f);
			sequence.Terminate();
			Runner.Run(1f);
			Assert.False(called);

			// A second sequence left running for 1.1 seconds does reach the call, which shows that
			// the first result came from Terminate and not from the delay.
			sequence = new ActionSequence(new ActionDelayRealtimeSec(1f), new ActionCall(() => called = true));
			sequence.Start();
			Runner.Run(1.1f);
			Assert.True(called);
		}
	}
}
