/*
 * Scales the object uniformly on all three axes, interpolating from and to by eased progress. Both
 * ends default to 1, which leaves the scale unchanged.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Scales the object uniformly between two scales.
	/// </summary>
	public class UIAnimationScaleAbsolute : UIAnimation
	{
		public float from = 1f;
		public float to = 1f;

		public UIAnimation Setup(float fromScale, float toScale, float delay, float length, Interpolators.EasingType easingType)
		{
			from = fromScale;
			to = toScale;
			return Setup(delay, length, easingType);
		}

		protected override void Apply(float t)
		{
			transform.localScale = Vector3.one * (from + (to - from) * t);
		}
	}
}
