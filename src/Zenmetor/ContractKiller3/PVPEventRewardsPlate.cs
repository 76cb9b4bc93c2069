/*
 * Reward tier row: sets the rank label through the base Init, then lays out the tier's items from
 * a fixed reward plate prefab.
 */
using UnityEngine;
using Zenmetor.Localization;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventRewardsPlate: PVPEventPlaceRewardPlate
	{
		const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlate";		
		public PVPEventRewards PVPEventRewards;
		
		public void Init(List<string> itemIds, long placeFrom, long placeTo, UIScrollView scrollView)
		{
			Init(placeFrom, placeTo, scrollView);
						
			PVPEventRewards.Init(itemIds, PLATE_RESOURCE_PATH);
		}
	}
}
