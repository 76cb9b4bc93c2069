/*
 * Fades a sprite's alpha from its current value to 1 or 0 over real time: FadeIn or FadeOut starts
 * a fade, Update steps it each frame, and Apply records Alpha and tints the sprite.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// A full-screen sprite of BaseColor whose alpha goes to 1 (FadeIn) or 0 (FadeOut) over real
	/// time.
	/// </summary>
	public class FadeToBlack : MonoBehaviour
	{
		public UISprite Sprite;
		public Color BaseColor = Color.black;

		float _from;
		float _to;
		float _time;
		float _elapsed;

		public float Alpha { get; private set; }

		public void FadeIn(float time)
		{
			FadeTo(1f, time);
		}

		public void FadeOut(float time)
		{
			FadeTo(0f, time);
		}

		void FadeTo(float alpha, float time)
		{
			_from = Alpha;
			_to = alpha;
			_time = time;
			_elapsed = 0f;
			// A zero or negative time jumps straight to the target, and Update then idles because
			// _elapsed 0 is not below _time.
			Apply(_time > 0 ? _from : _to);
		}

		void Update()
		{
			if (_elapsed < _time)
			{
				_elapsed += Env.realTime.Delta;
				// Lerp clamps t, so the last frame's overshoot lands exactly on _to; 0 to 1 over
				// 0.5s gives 0.5 after 0.25s.
				Apply(Mathf.Lerp(_from, _to, _elapsed / _time));
			}
		}

		void Apply(float alpha)
		{
			Alpha = alpha;
			if (Sprite != null)
			{
				var color = BaseColor;
				color.a = alpha;
				Sprite.color = color;
			}
		}
	}
}
