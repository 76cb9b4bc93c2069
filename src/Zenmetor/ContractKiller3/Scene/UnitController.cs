using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Scene
{
	/// <summary>
	/// The live units and the explosives of a room.
	/// </summary>
	public class UnitController
	{
		public readonly List<Unit> Units = new List<Unit>();
		public readonly List<ExplosiveActor> Explosives = new List<ExplosiveActor>();
	}
}
