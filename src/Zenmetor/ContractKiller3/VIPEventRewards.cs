using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Lays out one to three reward slots. Init picks the layout matching the item count, creates a
	/// part plate from the prefab for each id under that layout's anchors, and activates only the
	/// matching group.
	/// </summary>
	public class VIPEventRewards : MonoBehaviour
	{
		public GameObject OneItem;

		public GameObject TwoItems;

		public Transform  ItemOffsetLeftOfTwo;
		public Transform  ItemOffsetRightOfTwo;

		public GameObject ThreeItems;

		public Transform  ItemOffsetLeftOfThree;
		public Transform  ItemOffsetRightOfThree;

		public void Init(System.Collections.Generic.IList<string> itemIds, Object prefab)
		{
			switch(itemIds.Count)
			{
				case 1:
					CreateRewardPlate(itemIds[0], OneItem.transform, prefab);
					break;

				case 2:
					CreateRewardPlate(itemIds[0], ItemOffsetLeftOfTwo,  prefab);
					CreateRewardPlate(itemIds[1], ItemOffsetRightOfTwo, prefab);
					break;

				case 3:
					CreateRewardPlate(itemIds[0], ItemOffsetLeftOfThree,  prefab);
					// With three items, the middle plate goes under the ThreeItems root itself,
					// between the left and right offsets.
					CreateRewardPlate(itemIds[1], ThreeItems.transform, prefab);
					CreateRewardPlate(itemIds[2], ItemOffsetRightOfThree, prefab);
					break;

				default:
					// Any other count fails the assertion and returns before the group toggles, so
					// every group keeps its previous active state.
					Assertion.Fail("Incorrect reward (items count = )!", itemIds.Count);
					return;
			}

			OneItem  .SetActive(itemIds.Count == 1);
			TwoItems .SetActive(itemIds.Count == 2);
			ThreeItems.SetActive(itemIds.Count == 3);
		}

		private void CreateRewardPlate(string id, Transform parent, Object prefab)
		{
			// The prefab must carry a VIPEventRewardPartPlate component, which is looked up right
			// after placement.
			GameObject plate = Utils.Instantiate(prefab) as GameObject;

			Utils.PlaceUnderAndApplyLayer(plate, parent);

			VIPEventRewardPartPlate rewardPlate = plate.GetComponent<VIPEventRewardPartPlate>();
			rewardPlate.Init(id);
		}
	}
}
