using System;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Runs a number from one value to another and hands each step to an action.
	/// </summary>
	public class UIAnimationValue : UIAnimation
	{
		private Action<float> _apply;

		public float From { get; private set; }
		public float To { get; private set; }

		public UIAnimation Setup(float from, float to, Action<float> apply, float delay, float length, Interpolators.EasingType easingType)
		{
			From = from;
			To = to;
			_apply = apply;
			return Setup(delay, length, easingType);
		}

		protected override void Apply(float t)
		{
			_apply(From + (To - From) * t);
		}
	}
}
