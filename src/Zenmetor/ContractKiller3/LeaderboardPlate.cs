/*
 * Fills one leaderboard row with rank, name and score. When the row is the local player's, it
 * tints the border, any divider lines that exist and all three labels in the player colour. If the
 * row has a drag component, it is attached to the scroll view.
 */
using zenmetor.Telbeto;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class LeaderboardPlate : MonoBehaviour
	{
		public UISprite Border;
		public UISprite Line1;
		public UISprite Line2;
		public LabelLocalization Position;
		public LabelLocalization Name;
		public LabelLocalization Score;
		public Color PlayerColor;

		public void Init(RankedLeaderboardEntry entry, UIScrollView scrollView, bool isPlayer)
		{
			Position.nonLocalizedText = entry.entryValueRank.ToString();
			Name.nonLocalizedText = entry.extraInfo;
			Score.nonLocalizedText = entry.value.ToString();

			if (isPlayer)
			{
				Border.color = PlayerColor;
				if (Line1 != null)
				{
					Line1.color = PlayerColor;
				}
				if (Line2 != null)
				{
					Line2.color = PlayerColor;
				}
				Position.GetComponent<UILabel>().color = PlayerColor;
				Name.GetComponent<UILabel>().color = PlayerColor;
				Score.GetComponent<UILabel>().color = PlayerColor;
			}

			var drag = GetComponent<UIDragScrollView>();

			if (drag != null)
			{
				drag.scrollView = scrollView;
			}
		}
	}
}
