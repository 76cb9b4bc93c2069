using UnityEngine;

namespace Services
{
	/// <summary>
	/// Unscaled clock: seconds since start-up and the real time between the last two frames, which
	/// keep running while the game's time scale is 0.
	/// </summary>
	public class RealTime : Service
	{
		private float _lastFrameTime;

		public float Delta { get; private set; }

		public float SinceStartup
		{
			get
			{
				return Time.realtimeSinceStartup;
			}
		}

		public override void StartUp()
		{
			base.StartUp();
			_lastFrameTime = Time.realtimeSinceStartup;
		}

		public override void Update()
		{
			base.Update();
			float now = Time.realtimeSinceStartup;
			Delta = now - _lastFrameTime;
			_lastFrameTime = now;
		}
	}
}
