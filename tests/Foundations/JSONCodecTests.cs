/*
 * Round-trips a GameState through JSONCodec.Encode and Decode. It checks that list items keep
 * their runtime subclass and that dictionary entries, DateTime values and enum fields come back
 * unchanged.
 */
using System;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

namespace Tests.Foundations
{
	public class JSONCodecTests
	{
		[Fact]
		public void GameStateRoundTripKeepsListsDictionariesDatesEnumsAndSubclasses()
		{
			DateTime completed = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
			GameState state = new GameState();
			// The first entry is the base type and the second a subclass, so the decoder has to
			// tell them apart per element rather than by the list's declared element type.
			state.PlayerData.CompletedMissions_02.Add(new CompletedMissionData("m1"));
			state.PlayerData.CompletedMissions_02.Add(new CompletedRepeatableMissionData("m2", completed));
			state.PlayerData.Achievements["kills"] = 7;
			state.WatchdogItems.Add(new WatchdogItem { Id = "shield", ExpirationTime = completed });
			state.TutorialData.step = TutorialData.Step.PVP;

			GameState copy = JSONCodec.Decode<GameState>(JSONCodec.Encode(state, true));

			Assert.Equal(2, copy.PlayerData.CompletedMissions_02.Count);
			// The base entry must not come back as the subclass, so the subclass type may not
			// simply be applied to every element.
			Assert.IsNotType<CompletedRepeatableMissionData>(copy.PlayerData.CompletedMissions_02[0]);
			CompletedRepeatableMissionData repeatable = Assert.IsType<CompletedRepeatableMissionData>(copy.PlayerData.CompletedMissions_02[1]);
			Assert.Equal("m2", repeatable.Id);
			// DateTime equality compares ticks only, so this checks the time value and not its
			// Kind.
			Assert.Equal(completed, repeatable.CompletionTime);
			Assert.Equal(7, copy.PlayerData.Achievements["kills"]);
			Assert.Equal(completed, copy.WatchdogItems[0].ExpirationTime);
			Assert.Equal(TutorialData.Step.PVP, copy.TutorialData.step);
		}
	}
}
