// Stands in for the Telbeto back-end server: accounts, sessions, mailboxes and leaderboards,
// kept in memory for the run.
using System;
using System.Collections.Generic;
using System.Linq;

namespace zenmetor.Telbeto
{
	internal class Account
	{
		public string loginId;
		public string playerId;
		public string nickName;
		public string email;
		public string password;
		public string facebookId;
		public readonly List<MailMessage> mail = new List<MailMessage>();
	}

	internal static class Server
	{
		static readonly List<Account> accounts = new List<Account>();
		static readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
		static readonly Dictionary<string, Dictionary<string, long>> leaderboards = new Dictionary<string, Dictionary<string, long>>();
		static int players;
		static int mails;

		public static Account ByPlayer(string playerId)
		{
			return accounts.FirstOrDefault(a => a.playerId == playerId);
		}

		public static Account BySession(string session)
		{
			Account account;
			return session != null && sessions.TryGetValue(session, out account) ? account : null;
		}

		/// <summary>
		/// The account a device logs in with, created on its first login.
		/// </summary>
		public static Account DeviceAccount(string loginId)
		{
			return accounts.FirstOrDefault(a => a.loginId == loginId) ?? Create(loginId);
		}

		public static Account Create(string loginId)
		{
			players++;
			var account = new Account { loginId = loginId ?? Guid.NewGuid().ToString("N"), playerId = "player" + players, nickName = "Player" + players };
			accounts.Add(account);
			return account;
		}

		public static Account ByEmail(string email)
		{
			return accounts.FirstOrDefault(a => a.email != null && string.Equals(a.email, email, StringComparison.OrdinalIgnoreCase));
		}

		public static Account ByFacebookId(string facebookId)
		{
			return accounts.FirstOrDefault(a => a.facebookId != null && a.facebookId == facebookId);
		}

		/// <summary>
		/// Opens a session for the account and fills the answer a login gives.
		/// </summary>
		public static void LogIn(Account account, LoginResponse response)
		{
			response.session = Guid.NewGuid().ToString("N");
			sessions[response.session] = account;
			response.loginId = account.loginId;
			response.playerInfo = new PlayerInfo(account.playerId, account.nickName);
			response.errorType = ErrorType.NO_ERROR;
		}

		public static MailMessage Deliver(Account to, PlayerInfo from, string subject, string body)
		{
			mails++;
			var message = new MailMessage
			{
				id = "mail" + mails,
				subject = subject,
				body = body,
				createDate = DateTime.UtcNow,
				fromPlayerInfo = from,
				toPlayerInfo = new PlayerInfo(to.playerId, to.nickName)
			};
			to.mail.Add(message);
			return message;
		}

		public static void SetScore(LeaderboardEntry entry)
		{
			Dictionary<string, long> board;
			if (!leaderboards.TryGetValue(entry.leaderboardId, out board))
			{
				board = leaderboards[entry.leaderboardId] = new Dictionary<string, long>();
			}
			board[entry.ownerId] = entry.value;
		}

		/// <summary>
		/// The leaderboard's entries ranked from 1 by score, highest first; ties keep the order
		/// they were set in.
		/// </summary>
		public static List<RankedLeaderboardEntry> Ranked(string leaderboardId)
		{
			Dictionary<string, long> board;
			if (!leaderboards.TryGetValue(leaderboardId, out board))
			{
				return new List<RankedLeaderboardEntry>();
			}
			return board.OrderByDescending(e => e.Value).Select((e, i) =>
			{
				var owner = ByPlayer(e.Key);
				return new RankedLeaderboardEntry { ownerId = e.Key, value = e.Value, entryValueRank = i + 1, extraInfo = owner != null ? owner.nickName : e.Key };
			}).ToList();
		}
	}
}
