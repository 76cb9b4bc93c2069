using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class ArmorData
	{
		public string Id;
		public float SufferedDamage;
	}

	/// <summary>
	/// A timer: an upgrade in progress, a shield, an offer or an event, ending at ExpirationTime (UTC).
	/// </summary>
	public class WatchdogItem
	{
		public string Id;
		public DateTime ExpirationTime;
	}

	public class RevengedMailData
	{
		public string Id;
	}

	/// <summary>
	/// A won mission; repeatable ones also keep their completion time.
	/// </summary>
	[JsonConverter(typeof(CompletedMissionDataConverter))]
	public class CompletedMissionData
	{
		public string Id;

		public CompletedMissionData(string id)
		{
			Id = id;
		}
	}

	public class CompletedRepeatableMissionData : CompletedMissionData
	{
		public DateTime CompletionTime;

		public CompletedRepeatableMissionData(string id, DateTime completionTime)
			: base(id)
		{
			CompletionTime = completionTime;
		}
	}

	/// <summary>
	/// Keeps the repeatable kind through JSON: only it has a CompletionTime.
	/// </summary>
	public class CompletedMissionDataConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return typeof(CompletedMissionData).IsAssignableFrom(objectType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null)
			{
				return null;
			}
			JObject data = JObject.Load(reader);
			JToken time = data["CompletionTime"];
			string id = (string)data["Id"];
			return time != null ? new CompletedRepeatableMissionData(id, time.ToObject<DateTime>(serializer)) : new CompletedMissionData(id);
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			CompletedMissionData data = (CompletedMissionData)value;
			writer.WriteStartObject();
			writer.WritePropertyName("Id");
			writer.WriteValue(data.Id);
			if (data is CompletedRepeatableMissionData)
			{
				writer.WritePropertyName("CompletionTime");
				serializer.Serialize(writer, ((CompletedRepeatableMissionData)data).CompletionTime);
			}
			writer.WriteEndObject();
		}
	}

	public class DuelResultData
	{
		public int victoryPointsOnWin;
		public int victoryPointsOnLose;
		public int tcVaultRewardWin;
		public int tcSupplyRewardWin;
	}

	/// <summary>
	/// The duel the player has found and not finished.
	/// </summary>
	public class DuelData
	{
		public string opponentId;
		public string revengeMailId;
		public string opponentRoomSetId;
		public DuelResultData resultSelf;
		public DuelResultData resultOpponent;
	}

	public class OpponentBase
	{
		public string UnitSetId;
		public List<string> Upgrades = new List<string>();
	}

	public class OpponentStats
	{
		public string name;
		public int level;
		public int victoryPoints;
		public OpponentBase baseData;
		public List<string> weapons = new List<string>();
		public List<string> weaponUpgrades = new List<string>();
	}

	/// <summary>
	/// What a duel gave the attacker.
	/// </summary>
	public class RewardData
	{
		public bool Win;
		public int VictoryPoints;
		/// <summary>Third currency won besides what was stolen from the vault and the supply.</summary>
		public int ThirdCurrency;
		public int ThirdCurrencyVault;
		public int ThirdCurrencySupply;
		public int AP;
		public int Experience;

		public override string ToString()
		{
			return string.Format("Win={0} VP={1} TC vault={2} TC supply={3} AP={4} XP={5}", Win, VictoryPoints, ThirdCurrencyVault, ThirdCurrencySupply, AP, Experience);
		}
	}

	/// <summary>
	/// What the client reports when a mission or duel ends.
	/// </summary>
	public class MissionResult
	{
		public bool win;
		public float armorSufferedDamage;
		public List<string> consumedItems = new List<string>();

		public void ItemConsumed(string id)
		{
			consumedItems.Add(id);
		}
	}

	/// <summary>
	/// Changes to the player's state that PlayRules.Cheat applies, e.g. an ad reward.
	/// </summary>
	public class Cheat
	{
		public int addSC;
		public int addHC;
		public int addTC;
		public int addExp;
		public int setAP;
		public int addTCSupply;
		public int setPvpWinPoints;
		public int setLoseStreak;
		public string purchaseIAP;
		public bool deleteSave;
		public bool clearEnergy;
		public bool clearCurrency;
		public bool resetLoseStreak;
	}

	public class LeaderboardInfo
	{
		public string leaderboard;
		public string leaderboardTelbeToName;
		public DateTime end;
	}
}
