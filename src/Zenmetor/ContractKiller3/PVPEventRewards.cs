/*
 * Lays out one to three reward plates for a reward tier. Each plate goes under a preset anchor for
 * that item count, and only the matching layout group is shown. Every plate is loaded from the
 * given prefab path and filled from its item id.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventRewards : MonoBehaviour
	{	
		public GameObject OneItem;

		public GameObject TwoItems;
		public Transform ItemOffsetLeftOfTwo;
		public Transform ItemOffsetRightOfTwo;
		
		public GameObject ThreeItems;			
		public Transform ItemOffsetLeftOfThree;		
		public Transform ItemOffsetRightOfThree;
		
		public void Init(List<string> itemIds, string plateResourcePath)
		{		
			// With three items, the middle one sits under the group object and the outer ones
			// under the left and right anchors. Two items use only the two anchors.
			switch(itemIds.Count)
			{
			case 1:
				CreateRewardPlate(itemIds[0], OneItem.transform, plateResourcePath);
				break;
			case 2:
				CreateRewardPlate(itemIds[0], ItemOffsetLeftOfTwo, plateResourcePath);				
				CreateRewardPlate(itemIds[1], ItemOffsetRightOfTwo, plateResourcePath);
				break;
			case 3:
				CreateRewardPlate(itemIds[0], ItemOffsetLeftOfThree, plateResourcePath);
				CreateRewardPlate(itemIds[1], ThreeItems.transform, plateResourcePath);
				CreateRewardPlate(itemIds[2], ItemOffsetRightOfThree, plateResourcePath);					
				break;
			default:
				// Any other count, including zero, fails an assertion and returns before the
				// groups are toggled.
				Assertion.Fail("Incorrect reward (items count = )!", itemIds.Count);
				return;
			}
			
			OneItem.SetActive(itemIds.Count == 1);
			TwoItems.SetActive(itemIds.Count == 2);
			ThreeItems.SetActive(itemIds.Count == 3);
		}

		private void CreateRewardPlate(string id, Transform parent, string plateResourcePath)
		{
			var plate = Utils.LoadAndInstantiate(plateResourcePath);
			Utils.PlaceUnderAndApplyLayer(plate, parent);
			// The prefab must carry a PVPEventRewardPlate.
			var rewardPlate = plate.GetComponent<PVPEventRewardPlate>();
			rewardPlate.Init(id);
		}
	}
}
