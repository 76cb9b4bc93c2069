/*
 * Eases progress t. CircularOut traces sqrt(1-(t-1)^2), so t of 0 gives 0, 0.5 gives about 0.87,
 * and 1 gives 1.
 */
using System;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Easing curves over t in 0..1.
	/// </summary>
	public static class Interpolators
	{
		public enum EasingType
		{
			Linear,
			CircularOut
		}

		public static float Ease(EasingType type, float t)
		{
			switch (type)
			{
				case EasingType.CircularOut:
					return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f));
				default:
					return t;
			}
		}
	}
}
