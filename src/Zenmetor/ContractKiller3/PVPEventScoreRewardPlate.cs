/*
 * Shows one score-threshold reward row. Exactly one of the regular and final variants is shown,
 * and in each variant only the icon that matches the reward currency is enabled.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventScoreRewardPlate : UnityEngine.MonoBehaviour
	{
		public LabelLocalization Score;
		public LabelLocalization Amount;

		public UnityEngine.GameObject Regular;
		public UnityEngine.GameObject Final;

		public UnityEngine.GameObject IconSCRegular;
		public UnityEngine.GameObject IconSCFinal;

		public UnityEngine.GameObject IconHCRegular;
		public UnityEngine.GameObject IconHCFinal;

		public UnityEngine.GameObject IconTCRegular;
		public UnityEngine.GameObject IconTCFinal;

		public void Init(CountableItem.Type currecny, int amount, long score, bool isFinal)
		{
			Score.nonLocalizedText = score.ToString();
			Amount.nonLocalizedText = amount.ToString();

			Regular.SetActive(!isFinal);
			Final.SetActive(isFinal);

			// Each currency's icon is toggled in both variants, so the icon stays correct
			// whichever variant's parent is active. A type other than sc, hc or tc hides every
			// icon.
			IconSCRegular.SetActive(currecny == CountableItem.Type.sc);
			IconSCFinal.SetActive(currecny == CountableItem.Type.sc);

			IconHCRegular.SetActive(currecny == CountableItem.Type.hc);
			IconHCFinal.SetActive(currecny == CountableItem.Type.hc);

			IconTCRegular.SetActive(currecny == CountableItem.Type.tc);
			IconTCFinal.SetActive(currecny == CountableItem.Type.tc);
		}
	}
}
