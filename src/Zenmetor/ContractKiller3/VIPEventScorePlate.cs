/*
 * Sets a score label and hides the regular decoration when the row is the final one.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class VIPEventScorePlate : MonoBehaviour
	{
		public LabelLocalization Amount;

		public GameObject Regular;

		public void Init(int amount, bool isFinal)
		{
			Amount.nonLocalizedText = amount.ToString();

			Regular.SetActive(!isFinal);
		}
	}
}
