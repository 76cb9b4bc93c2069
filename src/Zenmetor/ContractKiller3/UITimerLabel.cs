using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows a count of seconds left as a time.
	/// </summary>
	public class UITimerLabel : MonoBehaviour
	{
		public LabelLocalization Label;

		public void UpdateTimer(int seconds)
		{
			Label.nonLocalizedText = UIUtil.ToStringStyle1(TimeSpan.FromSeconds(Math.Max(0, seconds)));
		}
	}
}
