using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public enum MonetizationType
	{
		Any,
		Yes,
		No
	}

	public enum MissionResultType
	{
		Any,
		Win,
		LoseAny,
		LoseForfeit,
		LoseDeath,
		LoseTime
	}

	/// <summary>
	/// Two item packs offered for duration_hours after reaching level or winning mission_id.
	/// </summary>
	public class LimitedTimeOfferRef : EntityRef
	{
		public string item_pack_1;
		public string item_pack_2;
		public string mission_id;
		public int level;
		public int duration_hours;
	}

	/// <summary>
	/// A video offer shown after a mission or on energy loss; watching it grants rewardItemId.
	/// </summary>
	public class CVAOfferRef : EntityRef
	{
		public enum EnergyEventType
		{
			None,
			EveryTime,
			FullLost
		}

		public enum MissionResultType
		{
			None,
			Win,
			Lose
		}

		/// <summary>
		/// Bits: PVE and PVP match every mission of that side.
		/// </summary>
		[System.Flags]
		public enum MissionType
		{
			PVE = 1,
			PVP = 2,
			PvE = 4,
			PvEAssault = 8,
			PvP = 16,
			PvPAssault = 32,
			Energy = 64
		}

		public List<string> adColonyZoneIds = new List<string>();
		public int periodInHours;
		public EnergyEventType energyEventType;
		public MissionType missionType;
		public MissionResultType missionResult;
		public string rewardItemId;
		public string lid_titleOffer;
		public string lid_text1Offer;
		public string lid_text2Offer;
	}

	/// <summary>
	/// An offer shown once after a mission to the players its filters select.
	/// </summary>
	public class OneTimeOfferRef : EntityRef
	{
		public MonetizationType HasMonetized;
		public List<Model.MissionResultType> MissionResultTypes = new List<Model.MissionResultType>();
		public string store_item_id;
		public List<string> owns_guns_some = new List<string>();
		public List<string> owns_guns_all = new List<string>();
		public List<string> not_owns_guns_some = new List<string>();
		public List<string> not_owns_guns_all = new List<string>();

		public string Get_store_item_id() { return Patched("store_item_id", store_item_id); }
		public List<string> Get_owns_guns_some() { return Patched("owns_guns_some", owns_guns_some); }
		public List<string> Get_owns_guns_all() { return Patched("owns_guns_all", owns_guns_all); }
		public List<string> Get_not_owns_guns_some() { return Patched("not_owns_guns_some", not_owns_guns_some); }
		public List<string> Get_not_owns_guns_all() { return Patched("not_owns_guns_all", not_owns_guns_all); }
	}

	/// <summary>
	/// Piecewise-linear conversion from one currency (or time in seconds) to another.
	/// </summary>
	public class ConversionRef : EntityRef
	{
		/// <summary>Same numbers as CountableItem.Type.</summary>
		public enum Type
		{
			sc = 0,
			hc = 1,
			tc = 2,
			time = 3
		}

		public class Point
		{
			public int value;
			public int result;
		}

		public Type from_type;
		public Type to_type;
		public List<Point> points = new List<Point>();
	}
}
