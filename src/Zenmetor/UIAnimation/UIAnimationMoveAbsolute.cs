/*
 * Moves the object between two local x,y positions by eased progress, with the ends set through
 * Setup or in the inspector.
 */
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Moves the object between two local positions.
	/// </summary>
	public class UIAnimationMoveAbsolute : UIAnimation
	{
		public Vector2 from;
		public Vector2 to;

		public UIAnimation Setup(Vector2 fromPosition, Vector2 toPosition, float delay, float length, Interpolators.EasingType easingType)
		{
			from = fromPosition;
			to = toPosition;
			return Setup(delay, length, easingType);
		}

		protected override void Apply(float t)
		{
			// z is kept from the current position, so only x and y animate.
			transform.localPosition = new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, transform.localPosition.z);
		}
	}
}
