/*
 * Hands out the shared TelbetoImpl singleton whenever a TelbetoFactory's Telbeto is requested.
 */
using zenmetor.Telbeto;

namespace zenmetor.Telbeto
{
	public class DefaultTelbetoFactory : TelbetoFactory
	{
		public DefaultTelbetoFactory ()
		{
		}

		public Telbeto Telbeto
		{
			get
			{
				return TelbetoImpl.Instance;
			}
		}
	}
} //ns
