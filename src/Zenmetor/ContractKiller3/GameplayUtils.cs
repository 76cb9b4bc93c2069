namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Helpers shared by gameplay code.
	/// </summary>
	public static class GameplayUtils
	{
		/// <summary>
		/// The random source of a mission, seeded anew when the mission starts.
		/// </summary>
		public static class Rand
		{
			static System.Random _random = new System.Random();

			public static void Init()
			{
				_random = new System.Random();
			}

			public static float Range(float min, float max)
			{
				return min + (float)_random.NextDouble() * (max - min);
			}
		}
	}
}
