using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Formatting and screen helpers for the UI.
	/// </summary>
	public static class UIUtil
	{
		/// <summary>
		/// "hh:mm:ss", with the days in front when there are any ("2d 01:00:00").
		/// </summary>
		public static string ToStringStyle1(TimeSpan time)
		{
			string clock = string.Format("{0:00}:{1:00}:{2:00}", time.Hours, time.Minutes, time.Seconds);
			return time.Days > 0 ? time.Days + "d " + clock : clock;
		}

		public static float ScreenWidth()
		{
			return Screen.width;
		}
	}
}
