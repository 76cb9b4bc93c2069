using UnityEngine;

namespace Zenmetor.CalcUtil
{
	/// <summary>
	/// Interpolation and easing for camera moves.
	/// </summary>
	public static class MathUtil
	{
		public enum EInterpType
		{
			INTERP_TYPE_LINEAR,
			INTERP_TYPE_EASE_BETWEEN
		}

		/// <summary>
		/// A value that moves to a target over a time, advanced by Update(delta).
		/// </summary>
		public class InterpFloat
		{
			private float _value;
			private float _from;
			private float _to;
			private float _duration;
			private float _elapsed;
			private EInterpType _type;

			public InterpFloat()
				: this(0f)
			{
			}

			public InterpFloat(float value)
			{
				Set(value);
			}

			public void Set(float value)
			{
				_value = _from = _to = value;
				_duration = _elapsed = 0f;
			}

			public float Get()
			{
				return _value;
			}

			public void InterpTo(float target, float time, EInterpType type = EInterpType.INTERP_TYPE_LINEAR)
			{
				_from = _value;
				_to = target;
				_duration = time;
				_elapsed = 0f;
				_type = type;
				if (time <= 0f)
				{
					_value = target;
				}
			}

			public void Update(float delta)
			{
				if (IsDone())
				{
					return;
				}
				_elapsed += delta;
				float t = Mathf.Clamp01(_elapsed / _duration);
				if (_type == EInterpType.INTERP_TYPE_EASE_BETWEEN)
				{
					t = t * t * (3f - 2f * t);
				}
				_value = _from + (_to - _from) * t;
			}

			public bool IsDone()
			{
				return _elapsed >= _duration;
			}

			public static implicit operator float(InterpFloat interp)
			{
				return interp._value;
			}
		}

		/// <summary>Moves current toward target by the share speed * delta of the way (all of it at most).</summary>
		public static Vector3 SmoothTo(Vector3 current, Vector3 target, float speed, float delta)
		{
			return Vector3.Lerp(current, target, Mathf.Clamp01(speed * delta));
		}

		/// <summary>Maps value from [inMin, inMax] to [outMin, outMax], clamped to the ends.</summary>
		public static float ClampScale(float value, float inMin, float inMax, float outMin, float outMax)
		{
			return Mathf.Lerp(outMin, outMax, Mathf.Clamp01((value - inMin) / (inMax - inMin)));
		}

		/// <summary>Eases out of the start: fast at 0, slowing to 1 (the value is clamped to [0, 1]).</summary>
		public static float EaseFrom(float t)
		{
			t = Mathf.Clamp01(t);
			return 1f - (1f - t) * (1f - t);
		}
	}
}
