/*
 * A purchase button that shows a price in one of the sc, hc or tc currencies and reports presses
 * to a receiver. Init stores the currency, amount and receiver and must run before OnPressed.
 * SetLocked replaces the price with a localized locked text and restores it from the stored
 * amount.
 */
using System;
using System.Linq;
using Zenmetor.UIAnimation;
using Action = System.Action;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	#region ButtonBuy
	public class ButtonBuy : MonoBehaviour
	{
		#region Interfaces
		public interface IReceiver
		{
			/// <summary>
			/// The receiver gets back the same currency and number that were passed to Init.
			/// </summary>
			void OnBuyButtonPressed(Model.CountableItem.Type currency, int number);
		}
		#endregion

		#region Fields
		public LabelLocalization Number;
		public GameObject SCIcon;
		public GameObject HCIcon;
		public GameObject TCIcon;
		public GameObject SCBackground;
		public GameObject HCBackground;
		public GameObject TCBackground;

		private Model.CountableItem.Type _currency;
		private int _number;

		public IReceiver _receiver;
		#endregion

		#region API
		public void Init(Model.CountableItem.Type currency, int number, IReceiver receiver)
		{
			_currency = currency;
			_number = number;
			_receiver = receiver;

			SetCurrency(_currency);
			SetNumber(_number);
		}

		/// <summary>
		///  Called from inspector
		/// </summary>
		public void OnPressed()
		{
			_receiver.OnBuyButtonPressed(_currency, _number);
		}

		public void SetLocked(bool locked)
		{
			if (locked)
				Number.nonLocalizedText = Zenmetor.Localization.Strings.GetString("LID_LOCKED");
			else
				SetNumber(_number);
		}
		#endregion

		#region Internal
		private void SetCurrency(Model.CountableItem.Type currency)
		{
			// Exactly one icon and background pair is active for sc, hc or tc; any other type
			// hides all of them.
			SCIcon.SetActive(currency == Model.CountableItem.Type.sc);
			HCIcon.SetActive(currency == Model.CountableItem.Type.hc);
			TCIcon.SetActive(currency == Model.CountableItem.Type.tc);

			SCBackground.SetActive(currency == Model.CountableItem.Type.sc);
			HCBackground.SetActive(currency == Model.CountableItem.Type.hc);
			TCBackground.SetActive(currency == Model.CountableItem.Type.tc);
		}

		private void SetNumber(int number)
		{
			// "n0" formats without decimals and with group separators; for example, 1500 becomes
			// "1,500" under an English culture.
			Number.nonLocalizedText = number.ToString("n0");
		}
		#endregion
	}
	#endregion
}
