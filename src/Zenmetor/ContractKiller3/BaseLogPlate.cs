/*
 * Shared base for battle-log rows. Subclasses call InitCommon once to fill in the name, a relative
 * time label, the win or lose group and the signed point and currency labels, and to attach the
 * row to the scroll view for dragging. GetHeight gives the unscaled height that row stacking
 * multiplies by scale.
 */
using UnityEngine;
using Zenmetor.Localization;
using System;

namespace Zenmetor.ContractKiller3
{
	public abstract class BaseLogPlate : MonoBehaviour
	{
		public LabelLocalization Name;
		public LabelLocalization TimeSince;
		public GameObject WinGroup;
		public GameObject LoseGroup;
		public LabelLocalization VP;
		public LabelLocalization TC;
		
		public virtual float GetHeight()
		{
			return 80;
		}
	
		/// <summary>
		/// Rounds down before converting, so 2.9 days shows as 2.
		/// </summary>
		private int FloorToInt(double value)
		{
			return Convert.ToInt32(Math.Floor(value));
		}
	
		protected void InitCommon(string name, System.DateTime createDate, bool hasWon, int vp, int tc, UIScrollView scrollView)
		{						
			Name.nonLocalizedText = name;
			
			var time = Env.serverTime.UtcNow - createDate;
			// Uses the largest unit whose total exceeds one. 90 minutes is 1.5 hours and shows "1"
			// in hours. Exactly one day is not more than one, so it falls through to hours and
			// shows 24.
			if (time.TotalDays > 1)
			{            
				TimeSince.nonLocalizedText = Strings.GetStringFormat("LID_DAYS_AGO", FloorToInt(time.TotalDays));
			}
			else if (time.TotalHours > 1)
			{
				TimeSince.nonLocalizedText = Strings.GetStringFormat("LID_HOURS_AGO", FloorToInt(time.TotalHours));
			}
			else if (time.TotalMinutes > 1)
			{
				TimeSince.nonLocalizedText = Strings.GetStringFormat("LID_MIN_AGO", FloorToInt(time.TotalMinutes));
			}
			else
			{
				TimeSince.nonLocalizedText = Strings.GetStringFormat("LID_SEC_AGO", FloorToInt(time.TotalSeconds));
			}
			
			WinGroup.SetActive(hasWon);
			LoseGroup.SetActive(!hasWon);
			
			// A positive value gets a plus sign, a negative one a minus and a space, and zero
			// shows "0": 12 becomes "+12" and -5 becomes "- 5".
			VP.nonLocalizedText = vp.ToString("+#;- #;0");
			// Thousands are grouped by the current culture's separator, so 12345 shows as
			// "+12,345" where the separator is a comma.
			TC.nonLocalizedText = tc.ToString("+##,###;- ##,###;0");
	
			GetComponent<UIDragScrollView>().scrollView = scrollView;
		}		
	}
}
