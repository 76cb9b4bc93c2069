// Stands in for the zenmetor.Telbeto back-end SDK: its enums, data and the request/answer
// messages its calls hand to their callbacks.
using System;
using System.Collections.Generic;

namespace zenmetor.Telbeto
{
	public enum LogLevel
	{
		LOG_LEVEL_DEBUG,
		LOG_LEVEL_INFO,
		LOG_LEVEL_WARN,
		LOG_LEVEL_ERROR
	}

	public enum LogComponent
	{
		LOG_COMPONENT_TELBETO
	}

	public enum LoginType
	{
		NONE,
		EMAIL,
		FACEBOOK
	}

	public enum LoginState
	{
		LOGIN_IN_PROGRESS,
		ALREADY_LOGGED_IN,
		ERROR
	}

	public enum DisconnectReason
	{
		CONNECTION_LOST
	}

	public enum EntityType
	{
		PLAYER
	}

	public enum ErrorType
	{
		NO_ERROR,
		SEND_ERROR,
		ACCOUNT_NOT_FOUND,
		ACCOUNT_EXISTS,
		INVALID_CREDENTIALS
	}

	public enum TelbetoResponseStatus
	{
		SUCCESS,
		ERROR
	}

	public class PlayerInfo
	{
		public string playerId;
		public string nickName;

		public PlayerInfo()
		{
		}

		public PlayerInfo(string playerId, string nickName)
		{
			this.playerId = playerId;
			this.nickName = nickName;
		}

		public override string ToString()
		{
			return nickName + " (" + playerId + ")";
		}
	}

	public class MailMessage
	{
		public string id;
		public string subject;
		public string body;
		public bool isRead;
		public DateTime createDate;
		public PlayerInfo fromPlayerInfo;
		public PlayerInfo toPlayerInfo;

		internal MailMessage Copy()
		{
			return (MailMessage)MemberwiseClone();
		}
	}

	public class MailMessageNotification
	{
		public MailMessage message;
	}

	public class LeaderboardEntry
	{
		public string leaderboardId;
		public string ownerId;
		public long value;

		public LeaderboardEntry(string leaderboardId, string ownerId, long value)
		{
			this.leaderboardId = leaderboardId;
			this.ownerId = ownerId;
			this.value = value;
		}
	}

	public class RankedLeaderboardEntry
	{
		public string ownerId;
		public long value;
		public long entryValueRank;
		/// <summary>
		/// The owner's nickname.
		/// </summary>
		public string extraInfo;
	}

	/// <summary>
	/// An answer handed to a callback: done, and either succeeded or failed.
	/// </summary>
	public class TelbetoMessage
	{
		public bool isDone;
		public bool succeeded;

		public bool failed
		{
			get { return isDone && !succeeded; }
		}
	}

	public class TelbetoMessage<TResponse> : TelbetoMessage
	{
		public TResponse response;
	}

	public class LoginResponse
	{
		public string loginId;
		public string session;
		public PlayerInfo playerInfo;
		public ErrorType errorType;
		public string description;
	}

	public class EmailPlayerRequest
	{
		public string email;
	}

	public class AuthenticateEmailPlayerMessage : TelbetoMessage<LoginResponse>
	{
		public EmailPlayerRequest request;
	}

	public class RegisterEmailPlayerMessage : TelbetoMessage<LoginResponse>
	{
		public EmailPlayerRequest request;
	}

	public class AuthenticateFacebookPlayerMessage : TelbetoMessage<LoginResponse>
	{
	}

	public class RegisterFacebookPlayerMessage : TelbetoMessage<LoginResponse>
	{
	}

	public class GetInboxStatusResponse
	{
		public TelbetoResponseStatus status;
		public long totalMailCount;
		public long unreadMailCount;
	}

	public class GetMailResponse
	{
		public TelbetoResponseStatus status;
		public int page;
		public int size;
		public int totalSize;
		public int totalPages;
		public List<MailMessage> messages = new List<MailMessage>();
	}

	public class DeleteMailResponse
	{
		public TelbetoResponseStatus status;
	}

	public class MarkMailAsReadResponse
	{
		public TelbetoResponseStatus status;
	}

	public class GetInboxStatusMessage : TelbetoMessage<GetInboxStatusResponse>
	{
	}

	public class GetMailMessage : TelbetoMessage<GetMailResponse>
	{
	}

	public class DeleteMailMessage : TelbetoMessage<DeleteMailResponse>
	{
	}

	public class MarkMailAsReadMessage : TelbetoMessage<MarkMailAsReadResponse>
	{
	}

	public class LeaderboardEntriesResponse
	{
		public List<RankedLeaderboardEntry> entries = new List<RankedLeaderboardEntry>();
		public string description;
	}

	public class GetLeaderboardEntriesByRankRangeMessage : TelbetoMessage<LeaderboardEntriesResponse>
	{
	}

	public class GetLeaderboardEntriesMessage : TelbetoMessage<LeaderboardEntriesResponse>
	{
	}

	public class SetLeaderboardEntryMessage : TelbetoMessage
	{
	}

	public class DeleteAllAttributesMessage : TelbetoMessage
	{
	}

	/// <summary>
	/// The response is the game server's answer body.
	/// </summary>
	public class CustomGameServerMessageMessage : TelbetoMessage<string>
	{
	}
}
