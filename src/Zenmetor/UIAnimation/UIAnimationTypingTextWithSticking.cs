namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Types the label's text in over the duration with a cursor at its end; the cursor blinks
	/// with period blinkPeriod and stays stickTime after the text is complete.
	/// </summary>
	public class UIAnimationTypingTextWithSticking : UIAnimation
	{
		private const string CURSOR = "_";

		private UILabel _label;
		private string _text;
		private float _blinkPeriod;
		private float _typingDuration;

		public UIAnimation Setup(float stickTime, float blinkPeriod, float delay, float length, Interpolators.EasingType easingType)
		{
			_label = GetComponent<UILabel>();
			_text = _label.text;
			_blinkPeriod = blinkPeriod;
			_typingDuration = length;
			return Setup(delay, length + stickTime, easingType);
		}

		protected override void Apply(float t)
		{
			float time = t * duration;
			int shown = _typingDuration > 0f ? (int)(_text.Length * System.Math.Min(1f, time / _typingDuration)) : _text.Length;
			bool cursorOn = t < 1f && (_blinkPeriod <= 0f || (int)(time / _blinkPeriod) % 2 == 0);
			_label.text = _text.Substring(0, shown) + (cursorOn ? CURSOR : string.Empty);
		}
	}
}
