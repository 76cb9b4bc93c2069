// Stands in for the Facebook SDK as the Telbeto SDK wraps it: login succeeds at once with a fixed
// local id.
using System;

namespace zenmetor.Telbeto
{
	public enum FacebookStatus
	{
		NONE,
		COMPLETE,
		ERROR
	}

	public class FacebookWrapper
	{
		public string name;
		public string id;
		public string auth;
		public FacebookStatus status;

		public void Login(Action<bool> onLoggedIn)
		{
			name = "Local Player";
			id = "100000000000001";
			auth = "local-facebook-token";
			status = FacebookStatus.COMPLETE;
			onLoggedIn(true);
		}

		public void Logout()
		{
			name = id = auth = null;
			status = FacebookStatus.NONE;
		}
	}
}
