using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Starts the chosen mission: the server is told (a PvP duel was started by the matchup),
	/// then the mission's scene, holding the gameplay controller and the level, loads.
	/// </summary>
	public static class PrototypeGame
	{
		public const string GAMEPLAY_SCENE = "Gameplay";

		public static MissionDescriptor Mission { get; set; }

		public static void Start()
		{
			if (!Mission.IsPVP || Mission.IsWalledGarden)
			{
				Env.play.StartMission(Mission.Ref.id);
			}
			LoadingScreen.ShowDefaultLoading();
			Application.LoadLevel(Mission.Ref.scene ?? GAMEPLAY_SCENE);
		}
	}
}
