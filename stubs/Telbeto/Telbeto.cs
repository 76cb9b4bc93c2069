// Stands in for the zenmetor.Telbeto back-end SDK client: login, mail, leaderboards, player
// attributes and custom game-server messages, answered by the in-memory Server (no network) on a
// later frame, as a server's answers come.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace zenmetor.Telbeto
{
	public interface TelbetoFactory
	{
		Telbeto Telbeto { get; }
	}

	public class Telbeto
	{
		public static Telbeto Instance
		{
			get { return TelbetoImpl.Instance; }
		}

		/// <summary>
		/// The game server: takes a custom message's body and returns the answer body. Set by the
		/// program or a test; with none set, custom messages fail.
		/// </summary>
		public static Func<string, string> CustomGameServerHandler;

		public LoginType loginType;
		/// <summary>
		/// The login id, kept in the player's prefs under "udid" as the SDK keeps it across launches.
		/// </summary>
		public string udid
		{
			get { return UnityEngine.PlayerPrefs.GetString("udid", string.Empty); }
			set { UnityEngine.PlayerPrefs.SetString("udid", value); }
		}
		public string session;
		public string gameId;
		public PlayerInfo playerInfo = new PlayerInfo();
		public ErrorType loginError;
		public string loginErrorDescription;
		public FacebookWrapper facebookWrapper = new FacebookWrapper();

		readonly List<Action<MailMessageNotification>> mailCallbacks = new List<Action<MailMessageNotification>>();

		/// <summary>
		/// Server hook, for the game server: the player's inbox as the back end holds it.
		/// </summary>
		public static List<MailMessage> Inbox(string playerId)
		{
			var account = Server.ByPlayer(playerId);
			return account != null ? account.mail.Select(m => m.Copy()).ToList() : new List<MailMessage>();
		}

		/// <summary>
		/// Server hook, for the game server: the nickname the player's leaderboard rows and mail carry.
		/// </summary>
		public static void SetNickName(string playerId, string nickName)
		{
			var account = Server.ByPlayer(playerId);
			if (account != null)
			{
				account.nickName = nickName;
			}
		}

		/// <summary>
		/// Test hook: the server puts a mail in the player's inbox and pushes it to the callbacks
		/// when that player is the one logged in.
		/// </summary>
		public static MailMessage SendMail(string toPlayerId, PlayerInfo from, string subject, string body)
		{
			var to = Server.ByPlayer(toPlayerId);
			if (to == null)
			{
				throw new ArgumentException("No player " + toPlayerId);
			}
			var message = Server.Deliver(to, from, subject, body);
			if (Instance.Current() == to)
			{
				foreach (var callback in Instance.mailCallbacks.ToArray())
				{
					callback(new MailMessageNotification { message = message.Copy() });
				}
			}
			return message;
		}

		public void InitTelbeto(string gameCode, object options, Action<string, LogLevel, int> onLog, Action<DisconnectReason, string> onDisconnect, Action<Exception, List<StackFrame>> onException, object endPoint)
		{
			gameId = gameCode;
			TelbetoClient.Instance.SetHandlers(onLog, onDisconnect, onException);
			TelbetoClient.Instance.LogMessage("initialized for game " + gameCode + " at " + endPoint, LogLevel.LOG_LEVEL_INFO);
		}

		/// <summary>
		/// Logs the device (udid) in, creating its account on the first login.
		/// </summary>
		public LoginState Login(Action<bool> onResult)
		{
			if (TelbetoClient.Instance.IsConnected() && Current() != null)
			{
				return LoginState.ALREADY_LOGGED_IN;
			}
			TelbetoClient.Instance.Connect();
			var response = new LoginResponse();
			Server.LogIn(Server.DeviceAccount(udid), response);
			session = response.session;
			playerInfo = response.playerInfo;
			loginError = ErrorType.NO_ERROR;
			onResult(true);
			return LoginState.LOGIN_IN_PROGRESS;
		}

		public void Think()
		{
			TelbetoClient.Instance.Beat();
		}

		public void Disconnect()
		{
			TelbetoClient.Instance.Disconnect();
		}

		internal Account Current()
		{
			var account = Server.BySession(session);
			return account != null && account.playerId == playerInfo.playerId ? account : null;
		}

		/// <summary>
		/// Marks the message done and calls back on the next frame.
		/// </summary>
		static T Answer<T>(T message, bool succeeded, Action<T> callback) where T : TelbetoMessage
		{
			Zenmetor.Plugins.NextFrame.Call(() =>
			{
				message.isDone = true;
				message.succeeded = succeeded;
				if (callback != null)
				{
					callback(message);
				}
			});
			return message;
		}

		public CustomGameServerMessageMessage CustomGameServerMessage(string body, string serverCode, Action<CustomGameServerMessageMessage> callback, float timeout)
		{
			var message = new CustomGameServerMessageMessage();
			if (CustomGameServerHandler == null)
			{
				TelbetoClient.Instance.LogMessage("no game server " + serverCode + " to answer", LogLevel.LOG_LEVEL_ERROR);
				return Answer(message, false, callback);
			}
			try
			{
				message.response = CustomGameServerHandler(body);
			}
			catch (Exception ex)
			{
				TelbetoClient.Instance.LogMessage("game server " + serverCode + " failed: " + ex.Message, LogLevel.LOG_LEVEL_ERROR);
				return Answer(message, false, callback);
			}
			return Answer(message, true, callback);
		}

		#region Mail

		public void AddMailMessageCallback(Action<MailMessageNotification> callback)
		{
			mailCallbacks.Add(callback);
		}

		public void RemoveMailMessageCallback(Action<MailMessageNotification> callback)
		{
			mailCallbacks.Remove(callback);
		}

		public void GetInboxStatus(Action<GetInboxStatusMessage> callback, float timeout)
		{
			var account = Current();
			var message = new GetInboxStatusMessage { response = new GetInboxStatusResponse { status = TelbetoResponseStatus.ERROR } };
			if (account != null)
			{
				message.response = new GetInboxStatusResponse { status = TelbetoResponseStatus.SUCCESS, totalMailCount = account.mail.Count, unreadMailCount = account.mail.Count(m => !m.isRead) };
			}
			Answer(message, account != null, callback);
		}

		/// <summary>
		/// One page of the inbox, newest first.
		/// </summary>
		public void GetMail(int page, int size, bool unreadOnly, Action<GetMailMessage> callback, float timeout)
		{
			var account = Current();
			var message = new GetMailMessage { response = new GetMailResponse { status = TelbetoResponseStatus.ERROR } };
			if (account != null)
			{
				var all = account.mail.Where(m => !unreadOnly || !m.isRead).OrderByDescending(m => m.createDate).ToList();
				message.response = new GetMailResponse
				{
					status = TelbetoResponseStatus.SUCCESS,
					page = page,
					size = size,
					totalSize = all.Count,
					totalPages = size > 0 ? (all.Count + size - 1) / size : 0,
					messages = all.Skip(page * size).Take(size).Select(m => m.Copy()).ToList()
				};
			}
			Answer(message, account != null, callback);
		}

		public void DeleteMail(string id, Action<DeleteMailMessage> callback, float timeout = 0)
		{
			var account = Current();
			bool deleted = account != null && account.mail.RemoveAll(m => m.id == id) > 0;
			var status = deleted ? TelbetoResponseStatus.SUCCESS : TelbetoResponseStatus.ERROR;
			Answer(new DeleteMailMessage { response = new DeleteMailResponse { status = status } }, deleted, callback);
		}

		public void MarkMailAsRead(string id, Action<MarkMailAsReadMessage> callback, float timeout = 0)
		{
			var account = Current();
			var mail = account != null ? account.mail.FirstOrDefault(m => m.id == id) : null;
			if (mail != null)
			{
				mail.isRead = true;
			}
			var status = mail != null ? TelbetoResponseStatus.SUCCESS : TelbetoResponseStatus.ERROR;
			Answer(new MarkMailAsReadMessage { response = new MarkMailAsReadResponse { status = status } }, mail != null, callback);
		}

		#endregion

		#region Leaderboards and attributes

		public void GetLeaderboardEntriesByRankRange(string leaderboardId, long fromRank, long toRank, EntityType type, Action<GetLeaderboardEntriesByRankRangeMessage> callback, float timeout)
		{
			var response = new LeaderboardEntriesResponse { entries = Server.Ranked(leaderboardId).Where(e => e.entryValueRank >= fromRank && e.entryValueRank <= toRank).ToList() };
			Answer(new GetLeaderboardEntriesByRankRangeMessage { response = response }, true, callback);
		}

		public void GetLeaderboardEntries(string leaderboardId, List<string> ownerIds, EntityType type, Action<GetLeaderboardEntriesMessage> callback, float timeout)
		{
			var response = new LeaderboardEntriesResponse { entries = Server.Ranked(leaderboardId).Where(e => ownerIds.Contains(e.ownerId)).ToList() };
			Answer(new GetLeaderboardEntriesMessage { response = response }, true, callback);
		}

		public void SetLeaderboardEntry(LeaderboardEntry entry, Action<SetLeaderboardEntryMessage> callback)
		{
			bool known = Server.ByPlayer(entry.ownerId) != null;
			if (known)
			{
				Server.SetScore(entry);
			}
			Answer(new SetLeaderboardEntryMessage(), known, callback);
		}

		/// <summary>
		/// The game stores no attributes, so a known player has none left to delete.
		/// </summary>
		public void DeleteAllAttributes(string playerId, Action<DeleteAllAttributesMessage> callback)
		{
			Answer(new DeleteAllAttributesMessage(), Server.ByPlayer(playerId) != null, callback);
		}

		#endregion
	}

	public class TelbetoImpl : Telbeto
	{
		public static new TelbetoImpl Instance { get; } = new TelbetoImpl();

		/// <summary>
		/// The password of the last email login or registration.
		/// </summary>
		public string rawPassword;

		public void Connect(Action<bool> onConnected)
		{
			TelbetoClient.Instance.Connect();
			onConnected(true);
		}
	}

	public class TelbetoClient
	{
		public static TelbetoClient Instance { get; } = new TelbetoClient();

		public event Action<DateTime> OnUtcHeartbeat;

		bool connected;
		Action<string, LogLevel, int> onLog;
		Action<DisconnectReason, string> onDisconnect;
		Action<Exception, List<StackFrame>> onException;

		internal void SetHandlers(Action<string, LogLevel, int> log, Action<DisconnectReason, string> disconnect, Action<Exception, List<StackFrame>> exception)
		{
			onLog = log;
			onDisconnect = disconnect;
			onException = exception;
		}

		public bool IsConnected()
		{
			return connected;
		}

		/// <summary>
		/// Connects as the device's login id; a device with none yet takes its unique identifier.
		/// </summary>
		public void Connect()
		{
			if (string.IsNullOrEmpty(Telbeto.Instance.udid))
			{
				Telbeto.Instance.udid = UnityEngine.SystemInfo.deviceUniqueIdentifier;
			}
			connected = true;
			LogMessage("connected", LogLevel.LOG_LEVEL_INFO);
		}

		public void Disconnect()
		{
			connected = false;
			LogMessage("disconnected", LogLevel.LOG_LEVEL_INFO);
		}

		/// <summary>
		/// Test hook: the server closes the connection, as it does when the player logs in
		/// elsewhere.
		/// </summary>
		public void DropConnection(string description)
		{
			connected = false;
			if (onDisconnect != null)
			{
				onDisconnect(DisconnectReason.CONNECTION_LOST, description);
			}
		}

		/// <summary>
		/// While connected the server's heartbeat brings its UTC time.
		/// </summary>
		internal void Beat()
		{
			if (connected && OnUtcHeartbeat != null)
			{
				OnUtcHeartbeat(DateTime.UtcNow);
			}
		}

		public void LogMessage(string text, LogLevel level, LogComponent component = LogComponent.LOG_COMPONENT_TELBETO)
		{
			if (onLog != null)
			{
				onLog(text, level, (int)component);
			}
			else
			{
				UnityEngine.Debug.Log("[Telbeto] " + text);
			}
		}

		public void OnException(Exception ex, List<StackFrame> frames)
		{
			if (onException != null)
			{
				onException(ex, frames);
			}
			else
			{
				UnityEngine.Debug.LogError("[Telbeto] " + ex);
			}
		}
	}
}
