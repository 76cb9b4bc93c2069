// Stands in for the zenmetor.Telbeto SDK's account calls (email and Facebook register and
// authenticate, answered by the in-memory Server).
using System;

namespace zenmetor.Telbeto.Internal
{
	public static class TelbetoInternal
	{
		static T Answer<T>(T message, Account account, ErrorType error, string description, Action<T> callback) where T : TelbetoMessage<LoginResponse>
		{
			message.response = new LoginResponse { errorType = error, description = description };
			if (account != null)
			{
				Server.LogIn(account, message.response);
			}
			message.isDone = true;
			message.succeeded = account != null;
			callback(message);
			return message;
		}

		public static void AuthenticateEmailPlayer(string udid, string email, string password, string gameId, Action<AuthenticateEmailPlayerMessage> callback, float? timeout)
		{
			TelbetoImpl.Instance.rawPassword = password;
			var message = new AuthenticateEmailPlayerMessage { request = new EmailPlayerRequest { email = email } };
			var account = Server.ByEmail(email);
			if (account == null)
			{
				Answer(message, null, ErrorType.ACCOUNT_NOT_FOUND, "No account for " + email, callback);
			}
			else if (account.password != password)
			{
				Answer(message, null, ErrorType.INVALID_CREDENTIALS, "Wrong password", callback);
			}
			else
			{
				Answer(message, account, ErrorType.NO_ERROR, null, callback);
			}
		}

		/// <summary>
		/// A new account, with its own login id, for an email not registered yet.
		/// </summary>
		public static void RegisterEmailPlayer(string udid, string email, string password, string gameId, Action<RegisterEmailPlayerMessage> callback, float? timeout)
		{
			TelbetoImpl.Instance.rawPassword = password;
			var message = new RegisterEmailPlayerMessage { request = new EmailPlayerRequest { email = email } };
			if (Server.ByEmail(email) != null)
			{
				Answer(message, null, ErrorType.ACCOUNT_EXISTS, email + " is already registered", callback);
				return;
			}
			var account = Server.Create(null);
			account.email = email;
			account.password = password;
			Answer(message, account, ErrorType.NO_ERROR, null, callback);
		}

		public static void AuthenticateFacebookPlayer(string udid, string auth, string facebookId, string extra, string gameId, Action<AuthenticateFacebookPlayerMessage> callback, float? timeout)
		{
			var account = Server.ByFacebookId(facebookId);
			Answer(new AuthenticateFacebookPlayerMessage(), account, account != null ? ErrorType.NO_ERROR : ErrorType.ACCOUNT_NOT_FOUND, account != null ? null : "No account for Facebook id " + facebookId, callback);
		}

		public static void RegisterFacebookPlayer(string udid, string auth, string facebookId, string extra, string gameId, Action<RegisterFacebookPlayerMessage> callback, float? timeout)
		{
			if (Server.ByFacebookId(facebookId) != null)
			{
				Answer(new RegisterFacebookPlayerMessage(), null, ErrorType.ACCOUNT_EXISTS, "Facebook id " + facebookId + " is already registered", callback);
				return;
			}
			var account = Server.Create(null);
			account.facebookId = facebookId;
			Answer(new RegisterFacebookPlayerMessage(), account, ErrorType.NO_ERROR, null, callback);
		}
	}
}
