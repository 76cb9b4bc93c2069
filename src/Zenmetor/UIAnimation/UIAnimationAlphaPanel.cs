/*
 * Sets the object's UIPanel alpha to from plus (to − from) times eased progress, so 0 to 1 at t
 * 0.25 gives 0.25. Setup fills both ends and the timing.
 */
namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Fades the UIPanel on the object.
	/// </summary>
	public class UIAnimationAlphaPanel : UIAnimation
	{
		public float from;
		public float to = 1f;

		public UIAnimation Setup(float fromAlpha, float toAlpha, float delay, float length, Interpolators.EasingType easingType)
		{
			from = fromAlpha;
			to = toAlpha;
			return Setup(delay, length, easingType);
		}

		protected override void Apply(float t)
		{
			GetComponent<UIPanel>().alpha = from + (to - from) * t;
		}
	}
}
