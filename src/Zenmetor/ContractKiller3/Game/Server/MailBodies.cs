using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>HC granted by a partner offer wall or video.</summary>
	public class CurrencyNotifyBody
	{
		public int gainHc;
	}

	/// <summary>Video offers the player has watched.</summary>
	public class CVAOfferNotifyBody
	{
		public List<string> offersIds = new List<string>();
	}

	/// <summary>The final rank of a PvP event.</summary>
	public class PVPEventFinishedBody
	{
		public string leaderboard;
		public long leaderboardRank;
	}

	/// <summary>The player lost a defense during the PvP event.</summary>
	public class PVPEventLostDuelBody
	{
		public string eventName;
	}

	/// <summary>Result of an attack the player made; botId is set for a walled-garden bot.</summary>
	public class AttackBody
	{
		public RewardData data;
		public string botId;
	}

	/// <summary>Result of an attack on the player's base.</summary>
	public class DefenseBody
	{
		public bool hadWin;
		public bool hadAttackedByRevenge;
		public int vp;
		public int tcVaultStolen;
		public int tcSupplyStolen;
	}

	/// <summary>A brag the attacker sent about the defense mail defenseMailId.</summary>
	public class DefenseBragBody
	{
		public string defenseMailId;
		public string text;
	}
}
