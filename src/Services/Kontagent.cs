/*
 * Turns game actions into analytics events: each public method picks a category and up to three
 * subtypes and passes them to Log, which adds the player level and forwards them to the Kontagent
 * SDK. The mission ID and level are added only once AssignPlaystate has supplied a GameState;
 * before that the ID is empty and the level null. Several methods share state kept in Calculator,
 * so call order matters: a PvP start stores the opponent's VP, navigation stores the new screen
 * before reading the origin, and currency and item sources ask Calculator for a pending sink GUID.
 * The four purchase events go through one shared helper.
 */
using System;
using Analytics;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Game analytics: each call sends one Kontagent event (name, three subtypes, the player's level
	/// and a value) through the SDK.
	/// </summary>
	public class Kontagent : Service
	{
		public enum AD_Partners
		{
			ADCOLONY,
			FLURRYADS
		}

		public enum SINK_REASON
		{
			DEFENSE_FAILURE,
			PVP_OPPONENT,
			CONV_SC,
			CONV_3C
		}

		public TutorialAnalytics tutorial;

		private GameState _gameState;

		public Kontagent()
		{
			tutorial = new TutorialAnalytics(this);
		}

		public void AssignPlaystate(GameState gameState)
		{
			_gameState = gameState;
		}

		/// <summary>
		/// Sends nothing unless the service runs.
		/// </summary>
		internal void Log(string name, string st1, string st2, string st3, int? value)
		{
			if (srvState != SrvState.Running)
			{
				return;
			}
			// The non-null GameState only gates the lookup; the level itself is read from
			// Env.play.rules, so any event sent before AssignPlaystate carries a null level.
			int? level = _gameState != null ? Env.play.rules.GetPlayerLevel() : (int?)null;
			Zenmetor.Kontagent.Kontagent.LogEvent(name, st1, st2, st3, level, value);
		}

		#region Progress
		public void PROG__MISSION_STARTED()
		{
			Log("PROG", "MISSION_STARTED", LastMission(), string.Empty, null);
		}

		public void PROG__MISSION_STARTED__PVP(int opponentVP)
		{
			// The opponent's VP is stored in Calculator before logging, and the same number is
			// sent as the event value.
			Calculator.SetOpponentVP(opponentVP);
			Log("PROG", "MISSION_STARTED", "PVP", LastMission(), opponentVP);
		}

		/// <summary>
		/// A PvP end reports the opponent's rating and the victory points won (from the duel reward
		/// when there is one); any other mission the rooms cleared and the health left.
		/// </summary>
		public void PROG__MISSION_ENDED(bool win, bool pvp)
		{
			int rooms, health;
			// The rooms and health values are taken for every mission but are only sent in the
			// non-PvP branch.
			Calculator.TakeMissionProgress(out rooms, out health);
			// For example, a PvP win gives "WIN_PVP" and an ordinary loss gives "LOSE".
			string outcome = (win ? "WIN" : "LOSE") + (pvp ? "_PVP" : string.Empty);
			if (pvp)
			{
				RewardData reward = Calculator.GetPlayerPVPReward();
				// When Calculator has no PvP reward, the VP value falls back to
				// GetPlayerPVP_VPReward.
				int vp = reward != null ? reward.VictoryPoints : Calculator.GetPlayerPVP_VPReward();
				Log("PROG", "MISSION_ENDED", outcome, LastMission() + ":" + Calculator.GetOpponentRating(), vp);
			}
			else
			{
				Log("PROG", "MISSION_ENDED", outcome, LastMission() + ":" + rooms, health);
			}
		}

		public void PROG__LEVEL_UP(int level)
		{
			Log("PROG", "LEVEL_UP", level.ToString(), string.Empty, level);
		}

		public void PROG__MATCH_MAKING(bool revenge)
		{
			Log("PROG", "MATCH_MAKING", revenge ? "REVENGE" : "FIND", string.Empty, null);
		}

		public void PROG__MATCH_MAKING_FAIL(Calculator.FindOpponentFailReason reason)
		{
			Log("PROG", "MATCH_MAKING_FAIL", reason.ToString(), string.Empty, null);
		}

		public void OnObjectiveResult(ObjectiveResult result)
		{
			Log("PROG", "OBJECTIVE_RESULT", result.ToString(), LastMission(), null);
		}

		public void OnCountableConsumed(CountableItem.Type item)
		{
			Log("PROG", "COUNTABLE_CONSUMED", item.ToString(), LastMission(), 1);
		}
		#endregion

		#region Economy
		public void ECO__CURRENCY_SINK(int amount, CountableItem.Type currency, SINK_REASON reason)
		{
			Log("ECO", "CURRENCY_SINK", currency.ToString(), reason.ToString(), amount);
		}

		public void ECO__CURRENCY_SINK(int amount, CountableItem.Type currency, EntityRef item)
		{
			Log("ECO", "CURRENCY_SINK", currency.ToString(), item.id, amount);
		}

		public void ECO__CURRENCY_ACQUIRED(int amount, CountableItem.Type currency, CurrencySource source)
		{
			string guid = Calculator.TakeSINK_GUID(currency.ToString());
			// A sink GUID from Calculator, when not null, takes the place of the source name in
			// the fourth field.
			Log("ECO", "CURRENCY_ACQUIRED", currency.ToString(), guid ?? source.ToString(), amount);
		}

		public void ECO__ITEM_SOURCE(EntityRef item)
		{
			// If no sink GUID exists for the item, the field is left empty; the value is always 1.
			Log("ECO", "ITEM_SOURCE", item.id, Calculator.TakeSINK_GUID(item.id) ?? string.Empty, 1);
		}

		public void ECO__ITEM_SOURCE(EconomyContext context)
		{
			Log("ECO", "ITEM_SOURCE", context.itemId, context.itemCategoryId, context.itemAmount);
		}

		public void ECO__ITEM_RECOMMENDED(EntityRef item)
		{
			Log("ECO", "ITEM_RECOMMENDED", item.id, string.Empty, null);
		}

		public void ECO__ITEM_RECOMMENDED_CLICKED(EntityRef item)
		{
			Log("ECO", "ITEM_RECOMMENDED_CLICKED", item.id, string.Empty, null);
		}
		#endregion

		#region Navigation and custom
		public void NAV__NAVIGATION(string screen)
		{
			// The screen must be stored before the origin is read, because both calls work on the
			// same Calculator state.
			Calculator.SetNavigation(screen);
			Log("NAV", "NAVIGATION", screen, Calculator.GetOriginNavigation(), null);
		}

		public void CUSTOM__MBOX_CONTENT(string boxId)
		{
			Log("CUSTOM", "MBOX_CONTENT", boxId, string.Empty, null);
		}

		public void CUSTOM__DROP_CONTENT(string boxId, string itemId)
		{
			Log("CUSTOM", "DROP_CONTENT", boxId, itemId, null);
		}

		public void BUNDLES_START(string url)
		{
			Log("BUNDLES", "START", url, string.Empty, null);
		}

		public void BUNDLES_END(DateTime start, IndexInfo index)
		{
			// The value is the elapsed time in whole seconds, truncated by the cast (90.7 s gives
			// 90). Because it is measured against UtcNow, start must be a UTC time.
			Log("BUNDLES", "END", index.state.ToString(), string.Empty, (int)(DateTime.UtcNow - start).TotalSeconds);
		}
		#endregion

		#region Ads
		public void AD__AD_CLICKED(AD_Partners partner)
		{
			Log("AD", "AD_CLICKED", partner.ToString(), string.Empty, null);
		}

		public void AD__AD_DISPLAY(AD_Partners partner)
		{
			Log("AD", "AD_DISPLAY", partner.ToString(), string.Empty, null);
		}

		public void RegisterEndWatchingVideo(AD_Partners partner)
		{
			Log("AD", "AD_WATCHED", partner.ToString(), string.Empty, null);
		}

		public void AD__AD_CONVERSION(int hcGained)
		{
			Log("AD", "AD_CONVERSION", "HC", string.Empty, hcGained);
		}

		public void AD__AD_CONVERSION(EntityRef offer)
		{
			Log("AD", "AD_CONVERSION", offer.id, string.Empty, null);
		}
		#endregion

		#region IAPs
		public void IAPS__PURCHASE_CLICKED(IAPContext context)
		{
			LogPurchase("PURCHASE_CLICKED", context);
		}

		public void IAPS__PURCHASE_SUCCESSED(IAPContext context)
		{
			LogPurchase("PURCHASE_SUCCESSED", context);
		}

		public void IAPS__PURCHASE_CANCELED(IAPContext context)
		{
			LogPurchase("PURCHASE_CANCELED", context);
		}

		public void IAPS__PURCHASE_FAILED(IAPContext context)
		{
			LogPurchase("PURCHASE_FAILED", context);
		}

		private void LogPurchase(string st1, IAPContext context)
		{
			// A context with no IAP is logged with an empty product ID, and its failCode is sent
			// as the event value.
			string product = context.iap != null ? context.iap.Get_product_id() : string.Empty;
			Log("IAPS", st1, product, context.origin.ToString(), context.failCode);
		}
		#endregion

		private string LastMission()
		{
			// Returns an empty string until AssignPlaystate has supplied a game state.
			return _gameState != null ? _gameState.LastPlayedMissionID : string.Empty;
		}
	}
}
