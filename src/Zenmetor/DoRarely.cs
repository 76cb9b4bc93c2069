using UnityEngine;

namespace Zenmetor
{
	/// <summary>
	/// Lets work done in Update run at most once per period of real time.
	/// </summary>
	public class DoRarely
	{
		private float _lastTime = float.NegativeInfinity;

		/// <summary>True on the first call and then once the seconds have passed since the last true.</summary>
		public bool DoEvery(float seconds)
		{
			float now = Time.realtimeSinceStartup;
			if (now - _lastTime < seconds)
			{
				return false;
			}
			_lastTime = now;
			return true;
		}
	}
}
