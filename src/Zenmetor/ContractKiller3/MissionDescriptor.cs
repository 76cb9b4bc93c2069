using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The mission about to be played: a campaign mission, or a PvP attack on an opponent's base
	/// (a walled-garden bot's base when played against a bot). A PvP attack is a kill-all mission.
	/// </summary>
	public class MissionDescriptor
	{
		public const string PVP_MISSION_ID = "pvp";

		public MissionRef Ref { get; private set; }
		public bool IsPVP { get; private set; }
		public bool IsWalledGarden { get; private set; }

		public static MissionDescriptor CreatePVE(MissionRef missionRef)
		{
			return new MissionDescriptor { Ref = missionRef };
		}

		public static MissionDescriptor CreatePVP(BaseDescriptor baseDescriptor, List<string> weapons, List<string> weaponUpgrades, bool isRevenge)
		{
			return new MissionDescriptor
			{
				Ref = new MissionRef { id = PVP_MISSION_ID, objective = ObjectiveType.KillAll },
				IsPVP = true,
			};
		}

		public static MissionDescriptor CreatePVPWalledGarden(BaseDescriptor baseDescriptor, List<string> weapons, List<string> weaponUpgrades, string botId)
		{
			return new MissionDescriptor
			{
				Ref = Env.play.reference.Get<PVPWalledGardenBotRef>(botId),
				IsPVP = true,
				IsWalledGarden = true,
			};
		}
	}
}
