using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Brings a saved state of an older format up to the newest one.
	/// </summary>
	public static class GameStateVersioning
	{
		/// <summary>Version 1 keeps completed missions as CompletedMissions_02 records.</summary>
		public const int NewestVersion = 1;

		public static GameState ConvertToNewest(GameState state, Model.Reference reference)
		{
			if (state.version < 1)
			{
				ConvertCompletedMissions(state, reference);
			}
			state.version = NewestVersion;
			return state;
		}

		/// <summary>
		/// Version 0 kept only the ids; a repeatable mission counts as completed long ago.
		/// </summary>
		private static void ConvertCompletedMissions(GameState state, Model.Reference reference)
		{
			List<string> ids = state.PlayerData.CompletedMissions;
			if (ids == null)
			{
				return;
			}
			foreach (string id in ids)
			{
				MissionRef mission = reference.Find<MissionRef>(id);
				if (mission != null && !state.PlayerData.CompletedMissions_02.Exists(m => m.Id == id))
				{
					state.PlayerData.CompletedMissions_02.Add(mission.reset_timer > 0
						? new CompletedRepeatableMissionData(id, System.DateTime.MinValue)
						: new CompletedMissionData(id));
				}
			}
			state.PlayerData.CompletedMissions = null;
		}
	}
}
