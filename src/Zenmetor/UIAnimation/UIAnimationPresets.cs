using System;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Ready-made animations: counting a label up or down to a number, moving a slider, blinking
	/// a sprite for the tutorial.
	/// </summary>
	public static class UIAnimationPresets
	{
		private const float COUNT_DURATION = 1f;
		private const float BLINK_PERIOD = 0.5f;
		private const float BLINK_ALPHA = 0.3f;

		public static void SetCountAndAnimate(LabelLocalization label, int count, Func<float, string> format)
		{
			SetCountAndAnimate(label, count, 0f, COUNT_DURATION, format);
		}

		public static void SetCountAndAnimate(LabelLocalization label, int count, float delay)
		{
			SetCountAndAnimate(label, count, delay, COUNT_DURATION, null);
		}

		public static void SetCountAndAnimate(LabelLocalization label, int count, float delay, Func<float, string> format)
		{
			SetCountAndAnimate(label, count, delay, COUNT_DURATION, format);
		}

		/// <summary>
		/// Counts the label from the number it last showed to count; format turns each step into
		/// text (whole numbers if null).
		/// </summary>
		public static void SetCountAndAnimate(LabelLocalization label, int count, float delay, float duration, Func<float, string> format)
		{
			var animation = NGUITools.AddMissingComponent<UIAnimationValue>(label.gameObject);
			Func<float, string> text = format ?? (f => ((int)f).ToString());
			animation.Setup(animation.To, count, f => label.nonLocalizedText = text(Mathf.Round(f)), delay, duration, Interpolators.EasingType.Linear).ForcePlay();
		}

		public static void SetValueAndAnimate(UISlider slider, float value, float delay, float duration)
		{
			var animation = NGUITools.AddMissingComponent<UIAnimationValue>(slider.gameObject);
			animation.Setup(slider.value, value, f => slider.value = f, delay, duration, Interpolators.EasingType.Linear).ForcePlay();
		}

		public static void StartTutorialBlinking(UISprite sprite)
		{
			var animation = NGUITools.AddMissingComponent<UIAnimationValue>(sprite.gameObject);
			animation.loop = true;
			animation.Setup(1f, BLINK_ALPHA, a => sprite.alpha = a, 0f, BLINK_PERIOD, Interpolators.EasingType.Linear).ForcePlay();
		}

		public static void StopTutorialBlinking(UISprite sprite)
		{
			var animation = sprite.GetComponent<UIAnimationValue>();
			if (animation != null)
			{
				UnityEngine.Object.Destroy(animation);
			}
			sprite.alpha = 1f;
		}

		/// <summary>
		/// Runs action on each animation on the label's object.
		/// </summary>
		public static void ForEachUIAnimation(this UILabel label, Action<UIAnimation> action)
		{
			foreach (var animation in label.GetComponents<UIAnimation>())
			{
				action(animation);
			}
		}
	}
}
