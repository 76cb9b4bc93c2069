/*
 * Turns the object about its z axis in the negative direction at Speed degrees per second. The
 * step is timed by real time since startup, so it keeps turning when the time scale is zero.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
	public class RotatingIcon : MonoBehaviour {        	
		public float Speed = (float)360.0;

		private float _lastTime = (float)360.0;

		private void Awake() 
		{
			// Taking the time at Awake makes the first step small rather than the whole time since
			// startup.
			_lastTime = Time.realtimeSinceStartup;
		}

		private void Update() 
		{
			transform.Rotate(Vector3.forward, -Speed * (Time.realtimeSinceStartup - _lastTime));

			_lastTime = Time.realtimeSinceStartup;
		}
	}
}
