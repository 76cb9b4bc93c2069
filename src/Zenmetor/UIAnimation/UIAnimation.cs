using System;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// A tween on its object: after skipFramesAfterStart frames and delayAfterStart seconds it runs
	/// for duration seconds, then calls onFinish once. It runs on real time, so it also plays while
	/// the game is paused.
	/// </summary>
	public abstract class UIAnimation : MonoBehaviour
	{
		public string id;
		public float delayAfterStart;
		public float duration = 0.5f;
		public int skipFramesAfterStart;
		public bool loop;
		public Interpolators.EasingType easing;

		[NonSerialized]
		public Action onFinish;

		private bool _playing;
		private float _time;
		private int _framesToSkip;

		/// <summary>
		/// Starts from the beginning; a given callback replaces onFinish.
		/// </summary>
		public void ForcePlay(Action onFinishCallback = null)
		{
			if (onFinishCallback != null)
			{
				onFinish = onFinishCallback;
			}
			_playing = true;
			_time = 0f;
			_framesToSkip = skipFramesAfterStart;
			Apply(Interpolators.Ease(easing, 0f));
		}

		public void SetSkipFrame(int frames)
		{
			skipFramesAfterStart = frames;
		}

		public bool IsPlaying()
		{
			return _playing;
		}

		public float GetTotalDuration()
		{
			return delayAfterStart + duration;
		}

		protected UIAnimation Setup(float delay, float length, Interpolators.EasingType easingType)
		{
			delayAfterStart = delay;
			duration = length;
			easing = easingType;
			return this;
		}

		/// <summary>
		/// Puts the object in its state at eased progress t.
		/// </summary>
		protected abstract void Apply(float t);

		protected virtual void Update()
		{
			if (!_playing)
			{
				return;
			}
			if (_framesToSkip > 0)
			{
				--_framesToSkip;
				return;
			}
			_time += Env.realTime.Delta;
			if (_time < delayAfterStart)
			{
				return;
			}
			float t = duration > 0f ? Mathf.Clamp01((_time - delayAfterStart) / duration) : 1f;
			Apply(Interpolators.Ease(easing, t));
			if (t < 1f)
			{
				return;
			}
			if (loop)
			{
				_time = delayAfterStart;
				return;
			}
			_playing = false;
			var callback = onFinish;
			onFinish = null;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
