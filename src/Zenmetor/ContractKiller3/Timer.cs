/*
 * Accumulates elapsed time from Tick and lets Check report once per period, zeroing the total when
 * it fires.
 */
namespace Zenmetor.ContractKiller3
{
	public class Timer
	{
		private float periodMs;
		private float timer;

		public Timer(float periodMs)
		{
			this.periodMs = periodMs;
		}

		public void Tick(float deltaTimeMs)
		{
			timer += deltaTimeMs;
		}

		public bool Check()
		{
			if(timer >= periodMs)
			{
				timer = 0;
				return true;
			}

			return false;
		}
	}
}
