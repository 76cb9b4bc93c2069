/*
 * Combines the shared reward-row setup from the base Init with a multi-item reward block built
 * from the plate prefab.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventRewardsPlate : VIPEventRewardPlate
	{
		public VIPEventRewards VIPEventRewards;

		public UnityEngine.GameObject PlatePrefab;

		public void Init(IList<string> itemIds, bool obtained, string badgeLid, int hc, UIScrollView scrollView)
		{
			Init(obtained, badgeLid, hc, scrollView);

			VIPEventRewards.Init(itemIds, PlatePrefab);
		}
	}
}
