/*
 * Declares the server commands. Each class binds a request Parameters type and a Response type
 * through Cmd<TParameters, TResponse>. A caller fills the parameters field and subscribes to
 * OnResponse; RespondJson then decodes the server's JSON into the nested Response and passes it to
 * those handlers. The wire name is read from the class name minus "Cmd_", so renaming a class
 * changes the command the server receives. Empty Parameters or Response classes carry no data but
 * still fill the generic slots, and every buy command shares the BuyParameters fields.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Opens a session and answers the saved state.
	/// </summary>
	public class Cmd_startSession : Cmd<Cmd_startSession.Request.Parameters, Cmd_startSession.Response>
	{
		/// <summary>
		/// Request only groups Parameters. The generic base names
		/// Cmd_startSession.Request.Parameters, so the nesting must stay as it is for the type to
		/// resolve.
		/// </summary>
		public class Request
		{
			/// <summary>
			/// Has no fields: starting a session needs nothing from the client.
			/// </summary>
			public class Parameters
			{
			}
		}

		/// <summary>
		/// RespondJson decodes the server's answer into this class through
		/// JSONCodec.Decode&lt;Response&gt;, and handlers receive the result.
		/// </summary>
		public class Response
		{
			public GameState data;
			public string buildTag;
			public DateTime serverTime;
			public List<LeaderboardInfo> activeLeaderboards;
			/// <summary>
			/// Cmd_load's response repeats this leaderboard pair, and so does
			/// Cmd_leaderboardsSync's, so all three can refresh the same state.
			/// </summary>
			public DateTime lastLeaderboardSync;
		}
	}

	/// <summary>
	/// Answers the saved state again within a session.
	/// </summary>
	public class Cmd_load : Cmd<Cmd_load.Request.Parameters, Cmd_load.Response>
	{
		public class Request
		{
			public class Parameters
			{
			}
		}

		public class Response
		{
			public GameState data;
			public DateTime serverTime;
			public List<LeaderboardInfo> activeLeaderboards;
			public DateTime lastLeaderboardSync;
		}
	}

	/// <summary>
	/// Its name resolves as "Cmd_startMission".Substring(4), which gives "startMission". The same
	/// rule holds for every class here, since each one starts with the prefix.
	/// </summary>
	public class Cmd_startMission : Cmd<Cmd_startMission.Request.Parameters, Cmd_startMission.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string missionID;
			}
		}

		/// <summary>
		/// An empty response tells handlers only that the server answered.
		/// </summary>
		public class Response
		{
		}
	}

	public class Cmd_finishMission : Cmd<Cmd_finishMission.Request.Parameters, Cmd_finishMission.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public MissionResult result;
				public bool isOfferVideoAvailaible;
			}
		}

		/// <summary>
		/// Unlike Cmd_finishDuel, whose response gives a reward and a mail id, the mission answer
		/// carries only the server time and the win flag.
		/// </summary>
		public class Response
		{
			public DateTime serverTime;
			public bool win;
		}
	}

	public class Cmd_findOpponent : Cmd<Cmd_findOpponent.Request.Parameters, Cmd_findOpponent.Response>
	{
		public class Request
		{
			public class Parameters
			{
				/// <summary>Empty to find one at random, paying the find price.</summary>
				public string opponentID;
				public bool withConversion;
			}
		}

		/// <summary>
		/// Check opponentStats for null before using duelData or locked.
		/// </summary>
		public class Response
		{
			/// <summary>Null when no opponent was found.</summary>
			public OpponentStats opponentStats;
			public DuelData duelData;
			public bool locked;
		}
	}

	/// <summary>
	/// Pays the find price for a walled-garden bot.
	/// </summary>
	public class Cmd_findWGOpponent : Cmd<Cmd_findWGOpponent.Request.Parameters, Cmd_findWGOpponent.Response>
	{
		public class Request
		{
			public class Parameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_startDuel : Cmd<Cmd_startDuel.Request.Parameters, Cmd_startDuel.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string opponentID;
				public string revengedMailID;
			}
		}

		public class Response
		{
		}
	}

	/// <summary>
	/// The request shape is the same as Cmd_finishMission's, so one MissionResult can be reported
	/// either way. Only the command name and the response differ.
	/// </summary>
	public class Cmd_finishDuel : Cmd<Cmd_finishDuel.Request.Parameters, Cmd_finishDuel.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public MissionResult result;
				public bool isOfferVideoAvailaible;
			}
		}

		public class Response
		{
			public DateTime serverTime;
			public RewardData reward;
			public string mailId;
		}
	}

	public class Cmd_verifyVIPEventReward : Cmd<Cmd_verifyVIPEventReward.Request.Parameters, Cmd_verifyVIPEventReward.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public List<string> rewardIds;
			}
		}

		public class Response
		{
			/// <summary>
			/// Starts as an empty list, so a handler gets an empty list rather than null unless the
			/// decoder replaces it.
			/// </summary>
			public List<string> verifiedRewardIds = new List<string>();
		}
	}

	public class Cmd_buyArmor : Cmd<Cmd_buyArmor.Request.Parameters, Cmd_buyArmor.Response>
	{
		public class Request
		{
			/// <summary>
			/// The body is empty, so the request carries exactly the inherited itemId,
			/// currencyType, currencyAmount and withConversion. The buy commands differ only by
			/// their names and the server's handling of them.
			/// </summary>
			public class Parameters : BuyParameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_buyWeapon : Cmd<Cmd_buyWeapon.Request.Parameters, Cmd_buyWeapon.Response>
	{
		public class Request
		{
			public class Parameters : BuyParameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_buyBaseUnitSet : Cmd<Cmd_buyBaseUnitSet.Request.Parameters, Cmd_buyBaseUnitSet.Response>
	{
		public class Request
		{
			public class Parameters : BuyParameters
			{
			}
		}

		public class Response
		{
		}
	}

	/// <summary>
	/// Takes the same BuyParameters as the other purchases. Countable items are those named by
	/// CountableItem.Type, such as medkits and grenades.
	/// </summary>
	public class Cmd_buyCountable : Cmd<Cmd_buyCountable.Request.Parameters, Cmd_buyCountable.Response>
	{
		public class Request
		{
			public class Parameters : BuyParameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_buyWeaponUpgrade : Cmd<Cmd_buyWeaponUpgrade.Request.Parameters, Cmd_buyWeaponUpgrade.Response>
	{
		public class Request
		{
			public class Parameters : BuyParameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_buyBaseUpgrade : Cmd<Cmd_buyBaseUpgrade.Request.Parameters, Cmd_buyBaseUpgrade.Response>
	{
		public class Request
		{
			public class Parameters : BuyParameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_buyItemPack : Cmd<Cmd_buyItemPack.Request.Parameters, Cmd_buyItemPack.Response>
	{
		public class Request
		{
			public class Parameters : BuyParameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_buyAndEquipShield : Cmd<Cmd_buyAndEquipShield.Request.Parameters, Cmd_buyAndEquipShield.Response>
	{
		public class Request
		{
			public class Parameters : BuyParameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_buyAndOpenMysteryBox : Cmd<Cmd_buyAndOpenMysteryBox.Request.Parameters, Cmd_buyAndOpenMysteryBox.Response>
	{
		public class Request
		{
			public class Parameters : BuyParameters
			{
			}
		}

		/// <summary>
		/// Of the buy commands, only the mystery box answers with data.
		/// </summary>
		public class Response
		{
			/// <summary>Store item ids the box dropped.</summary>
			public List<string> droppedItems = new List<string>();
		}
	}

	/// <summary>
	/// Sends just the item id, with no currency fields, unlike the buy commands.
	/// </summary>
	public class Cmd_equipItem : Cmd<Cmd_equipItem.Request.Parameters, Cmd_equipItem.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string itemId;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_collectSupply : Cmd<Cmd_collectSupply.Request.Parameters, Cmd_collectSupply.Response>
	{
		public class Request
		{
			public class Parameters
			{
			}
		}

		/// <summary>
		/// Both fields come from the server, and handlers should take them as the new supply state.
		/// </summary>
		public class Response
		{
			public int supplyCount;
			public DateTime lastTimeOfCollectSupply;
		}
	}

	public class Cmd_sendDefenseBragMail : Cmd<Cmd_sendDefenseBragMail.Request.Parameters, Cmd_sendDefenseBragMail.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string text;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_refillEnergyForHC : Cmd<Cmd_refillEnergyForHC.Request.Parameters, Cmd_refillEnergyForHC.Response>
	{
		public class Request
		{
			public class Parameters
			{
				/// <summary>
				/// Chooses a full refill or a partial one.
				/// </summary>
				public bool full;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_unlockRepeatableMissionsSet : Cmd<Cmd_unlockRepeatableMissionsSet.Request.Parameters, Cmd_unlockRepeatableMissionsSet.Response>
	{
		public class Request
		{
			/// <summary>
			/// Carries the same purchase data as BuyParameters, but under its own names (id,
			/// price). A caller moving between the two must map itemId to id and currencyAmount to
			/// price.
			/// </summary>
			public class Parameters
			{
				/// <summary>The store item of the missions set.</summary>
				public string id;
				public int price;
				public CountableItem.Type currencyType;
				public bool withConversion;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_consumeEnergyItem : Cmd<Cmd_consumeEnergyItem.Request.Parameters, Cmd_consumeEnergyItem.Response>
	{
		public class Request
		{
			public class Parameters
			{
				/// <summary>
				/// Names which countable energy item to consume.
				/// </summary>
				public CountableItem.Type type;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_leaderboardsSync : Cmd<Cmd_leaderboardsSync.Request.Parameters, Cmd_leaderboardsSync.Response>
	{
		public class Request
		{
			public class Parameters
			{
			}
		}

		public class Response
		{
			public List<LeaderboardInfo> activeLeaderboards;
			public DateTime lastLeaderboardSync;
		}
	}

	public class Cmd_processAchievement : Cmd<Cmd_processAchievement.Request.Parameters, Cmd_processAchievement.Response>
	{
		public class Request
		{
			public class Parameters
			{
				/// <summary>
				/// The achievement's kind. data is a free-form string whose meaning the code here
				/// does not fix.
				/// </summary>
				public AchievementRef.Type type;
				public string data;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_resetAchievements : Cmd<Cmd_resetAchievements.Request.Parameters, Cmd_resetAchievements.Response>
	{
		public class Request
		{
			public class Parameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_ratedOrDeniedButtonPressed : Cmd<Cmd_ratedOrDeniedButtonPressed.Request.Parameters, Cmd_ratedOrDeniedButtonPressed.Response>
	{
		public class Request
		{
			public class Parameters
			{
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_setGameSettings : Cmd<Cmd_setGameSettings.Request.Parameters, Cmd_setGameSettings.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public bool musicEnabled;
				public bool soundsEnabled;
				public bool notificationsEnabled;
				/// <summary>
				/// Sent together with the three toggles, so a change to any one setting sends all
				/// four values.
				/// </summary>
				public int sensivityLevel;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_changeNickname : Cmd<Cmd_changeNickname.Request.Parameters, Cmd_changeNickname.Response>
	{
		public class Request
		{
			public class Parameters
			{
				/// <summary>Base64 of the UTF-8 nickname.</summary>
				public string nickname;
			}
		}

		public class Response
		{
			/// <summary>
			/// Invalid means the server refused the name. Callers should only treat the change as
			/// applied on Ok.
			/// </summary>
			public enum Result
			{
				Ok,
				Invalid
			}

			public Result result;
		}
	}

	/// <summary>
	/// Asks the server to mail the currency partner offers have granted.
	/// </summary>
	public class Cmd_checkPartnerCurrency : Cmd<Cmd_checkPartnerCurrency.Request.Parameters, Cmd_checkPartnerCurrency.Response>
	{
		public class Request
		{
			public class Parameters
			{
			}
		}

		public class Response
		{
			public DateTime serverTime;
		}
	}

	public class Cmd_validateIAP : Cmd<Cmd_validateIAP.Request.Parameters, Cmd_validateIAP.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string ticket;
				public string productId;
			}
		}

		/// <summary>
		/// When shouldFinalize is false, the purchase was not granted.
		/// </summary>
		public class Response
		{
			/// <summary>True when the purchase is valid and granted.</summary>
			public bool shouldFinalize;
		}
	}

	public class Cmd_markMailMessagesAsRead : Cmd<Cmd_markMailMessagesAsRead.Request.Parameters, Cmd_markMailMessagesAsRead.Response>
	{
		/// <summary>
		/// Wraps the id list in an object, so the parameters send a nested ids field instead of a
		/// bare list.
		/// </summary>
		public class MailIdsContainer
		{
			public List<string> ids;
		}

		public class Request
		{
			public class Parameters
			{
				public MailIdsContainer idContainer;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_cheat : Cmd<Cmd_cheat.Request.Parameters, Cmd_cheat.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public Cheat cheat;
			}
		}

		public class Response
		{
		}
	}

	public class Cmd_setTutorialStep : Cmd<Cmd_setTutorialStep.Request.Parameters, Cmd_setTutorialStep.Response>
	{
		public class Request
		{
			public class Parameters
			{
				/// <summary>
				/// Sends one TutorialData.Step per call. Steps reached in a row need one command
				/// each.
				/// </summary>
				public TutorialData.Step step;
			}
		}

		public class Response
		{
		}
	}
}
