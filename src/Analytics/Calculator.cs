using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	/// <summary>
	/// Figures that analytics events gather over several calls: the PvP opponent and reward, the
	/// player's health through a mission, the screen the player came from, upgrade timers, the
	/// ids tying a reward's currencies together, and which mails were already counted (kept in
	/// PlayerPrefs across sessions).
	/// </summary>
	public static class Calculator
	{
		public enum FindOpponentFailReason
		{
			NO_ENERGY,
			OPP_IN_MATCH_3,
			OPP_NOT_FOUND,
			NOT_ENOUGH_MONEY,
			NOT_FOUND
		}

		public const string REGISTERED_MAILS_KEY = "kontagent_registered_mails";

		private static int _opponentVP;
		private static int _playerVPReward;
		private static RewardData _playerReward;
		private static int _playerHealth;
		private static int _roomsFinished;
		private static string _navigation = string.Empty;
		private static string _previousNavigation = string.Empty;
		private static float _upgradeStartedAt;
		private static StoreItemRef _speedUpgrade;
		private static readonly Dictionary<string, string> _sinkGuids = new Dictionary<string, string>();

		#region PvP
		public static void SetOpponentVP(int vp)
		{
			_opponentVP = vp;
		}

		public static int GetOpponentRating()
		{
			return _opponentVP;
		}

		public static void SetPlayerPVP_VPReward(int vp)
		{
			_playerVPReward = vp;
		}

		public static int GetPlayerPVP_VPReward()
		{
			return _playerVPReward;
		}

		public static void SetPlayerPVPReward(RewardData reward)
		{
			_playerReward = reward;
		}

		public static RewardData GetPlayerPVPReward()
		{
			return _playerReward;
		}
		#endregion

		#region Mission
		public static void SetCurrentPlayerHealth(int hp)
		{
			_playerHealth = hp;
		}

		public static void PlayerFinishRoom()
		{
			_roomsFinished++;
		}

		/// <summary>
		/// Rooms cleared and health left in the mission that just ended; both start again from zero.
		/// </summary>
		public static void TakeMissionProgress(out int roomsFinished, out int health)
		{
			roomsFinished = _roomsFinished;
			health = _playerHealth;
			_roomsFinished = 0;
			_playerHealth = 0;
		}
		#endregion

		#region Navigation
		public static void SetNavigation(string screen)
		{
			_previousNavigation = _navigation;
			_navigation = screen;
		}

		/// <summary>
		/// The screen shown before the current one, where a popup returns to.
		/// </summary>
		public static string GetOriginNavigation()
		{
			return _previousNavigation;
		}
		#endregion

		#region Currency sinks
		public static string CreateSINK_GUID(string id)
		{
			return id + "_" + Guid.NewGuid().ToString("N");
		}

		public static void SetSINK_GUID(string itemId, string guid)
		{
			_sinkGuids[itemId] = guid;
		}

		/// <summary>
		/// The id set for the item or currency, used once.
		/// </summary>
		public static string TakeSINK_GUID(string itemId)
		{
			string guid;
			if (_sinkGuids.TryGetValue(itemId, out guid))
			{
				_sinkGuids.Remove(itemId);
			}
			return guid;
		}
		#endregion

		#region Upgrades
		public static void BeginUpgradeWithTimer(bool isWeapon)
		{
			_upgradeStartedAt = Time.realtimeSinceStartup;
			_speedUpgrade = null;
		}

		public static void SetSpeedUpgrade(StoreItemRef item)
		{
			_speedUpgrade = item;
		}

		public static void EndUpgradeWithTimer(bool isWeapon, bool speededUp)
		{
			int seconds = (int)(Time.realtimeSinceStartup - _upgradeStartedAt);
			string item = _speedUpgrade != null ? _speedUpgrade.id : string.Empty;
			Env.kontagent.Log("ECO", "UPGRADE_TIMER", isWeapon ? "WEAPON" : "BASE", speededUp ? "SPEEDUP:" + item : "WAIT", seconds);
			_speedUpgrade = null;
		}

		public static void BaseUpgradeWasAdded()
		{
			Env.kontagent.Log("PROG", "BASE_UPGRADE_ADDED", string.Empty, string.Empty, null);
		}
		#endregion

		#region Mails
		public static bool IsKontagentAlreadyRegisterMail(string mailId)
		{
			return RegisteredMails().Contains(mailId);
		}

		public static void RegisterMail(string mailId)
		{
			List<string> mails = RegisteredMails();
			if (!mails.Contains(mailId))
			{
				mails.Add(mailId);
				PlayerPrefs.SetString(REGISTERED_MAILS_KEY, string.Join(",", mails.ToArray()));
				PlayerPrefs.Save();
			}
		}

		private static List<string> RegisteredMails()
		{
			return PlayerPrefs.GetString(REGISTERED_MAILS_KEY, string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
		}
		#endregion
	}
}
