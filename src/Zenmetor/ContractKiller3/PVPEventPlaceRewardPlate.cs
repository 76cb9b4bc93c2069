/*
 * Base for reward rows that label a rank range. A single place uses one string and a range uses
 * another. The row is hooked to the scroll view and renamed to a fixed object name.
 */
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public abstract class PVPEventPlaceRewardPlate: MonoBehaviour
	{		
		public LabelLocalization Places;
				
		public void Init(long placeFrom, long placeTo, UIScrollView scrollView)
		{			
			if (placeFrom == placeTo)
			{
				Places.nonLocalizedText = Strings.GetStringFormat("LID_RANK_DIGIT", placeFrom);
			}
			else
			{
				Places.nonLocalizedText = Strings.GetStringFormat("LID_RANK_DIGITS", placeFrom, placeTo);
			}
			
			// Requires a UIDragScrollView on the same object.
			GetComponent<UIDragScrollView>().scrollView = scrollView;
			
			name = "PVPEventPlaceRewardPlate";
		}	
	}
}
