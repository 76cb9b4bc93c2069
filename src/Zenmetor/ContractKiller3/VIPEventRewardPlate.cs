/*
 * Holds the shared base for VIP event reward rows. Init shows the obtained marker and dims
 * obtained rows, picks the grand or regular layout, shows the hc amount, renames the GameObject
 * and links drag input to the given scroll view.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof(UIWidget))]
	[RequireComponent(typeof(UIDragScrollView))]
	public abstract class VIPEventRewardPlate : MonoBehaviour
	{
		public GameObject Obtained;

		public GameObject Regular;
		public GameObject Grand;

		public LabelLocalization BadgeText;

		public LabelLocalization Hc;

		public void Init(bool obtained, string badgeLid, int hc, UIScrollView scrollView)
		{
			Obtained.SetActive(obtained);

			if (obtained)
			{
				// Obtained rows are drawn at half opacity.
				GetComponent<UIWidget>().alpha = 0.5f;
			}

			bool hasBadge = !string.IsNullOrEmpty(badgeLid);
			// A row uses the grand layout only when it has a badge and hasn't been obtained yet.
			// Once obtained, it falls back to the regular layout.
			bool isGrand  = hasBadge && !obtained;

			Regular.SetActive(!isGrand);
			Grand   .SetActive( isGrand);

			if (isGrand)
			{
				BadgeText.nonLocalizedText = Strings.GetString(badgeLid);
			}

			Hc.nonLocalizedText = hc.ToString("n0");

			name = "VIPEventRewardPlate";

			GetComponent<UIDragScrollView>().scrollView = scrollView;
		}
	}
}
