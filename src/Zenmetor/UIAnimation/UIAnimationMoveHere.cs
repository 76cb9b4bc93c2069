using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Moves the object in from an offset to the local position it had at its first Setup.
	/// </summary>
	public class UIAnimationMoveHere : UIAnimation
	{
		private Vector3 _home;
		private Vector3 _offset;
		private bool _homeKnown;

		public UIAnimation Setup(float offsetX, float offsetY, float delay, float length, Interpolators.EasingType easingType)
		{
			if (!_homeKnown)
			{
				_home = transform.localPosition;
				_homeKnown = true;
			}
			_offset = new Vector3(offsetX, offsetY, 0f);
			return Setup(delay, length, easingType);
		}

		protected override void Apply(float t)
		{
			transform.localPosition = _home + _offset * (1f - t);
		}
	}
}
