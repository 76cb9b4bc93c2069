using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Bar showing value/max; the shown fill moves to a new value over time.
	/// </summary>
	public class FractionBar : MonoBehaviour
	{
		public class Fill
		{
			public float Target;
			public float Shown;

			/// <summary>
			/// Shows the target at once.
			/// </summary>
			public void Reset()
			{
				Shown = Target;
			}
		}

		public UISlider Slider;
		public float Speed = 1f;

		public readonly Fill Bar = new Fill();

		public void SetValue(float value, float max)
		{
			Bar.Target = max > 0 ? Mathf.Clamp01(value / max) : 0f;
		}

		protected virtual void Update()
		{
			Bar.Shown = Mathf.MoveTowards(Bar.Shown, Bar.Target, Speed * Time.deltaTime);
			Slider.value = Bar.Shown;
		}
	}
}
