/*
 * Price button for equipment. Init shows only the icon of the given currency (none for other
 * types) and writes the price with "n0" grouping, so 12500 reads 12,500 under an English culture.
 * It also stores the action that a click invokes.
 */
using System;

using UnityEngine;

using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class EquipmentBuyButton : MonoBehaviour
	{
		public LabelLocalization	CurrencyAmountLabel;

		public GameObject	SCIcon;
		public GameObject	HCIcon;
		public GameObject	TCIcon;

		private Action	_onClick;

		//////////////////////////////////////////////////

		public void OnButtonClicked()
		{
			LangUtils.InvokeEvent( _onClick );
		}

		public void Init( CountableItem.Type currency, int price, Action onClick )
		{
			_onClick = onClick;

			SCIcon.SetActive( currency == CountableItem.Type.sc );
			HCIcon.SetActive( currency == CountableItem.Type.hc );
			TCIcon.SetActive( currency == CountableItem.Type.tc );

			CurrencyAmountLabel.nonLocalizedText = price.ToString( "n0" );
		}
	}
}
