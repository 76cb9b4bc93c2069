/*
 * Adds a live currency counter to a category tile. Start runs the base setup, shows the current
 * amount of the currency in CountableType and subscribes to amount changes. Change messages for
 * other ids are ignored, and OnActivate re-reads the amount from the rules.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class CountableCategoryPlate :
		EquipmentCategoryPlate, ///< do the same as equipment
		Message.ISubscriber,
		MessageCountableAmountChanged.ISubscriber
	{
		public CountableItem.Type CountableType;

		public GameObject AmountPositive;
		public GameObject AmountZero;

		public LabelLocalization AmountPositiveLabel;
		public LabelLocalization AmountZeroLabel;

		/// <summary>
		/// The id is derived each time from CountableType, so a change to the Inspector value takes
		/// effect on the next lookup.
		/// </summary>
		private string _countableId
		{
			get
			{
				return CountableItem.id(CountableType);
			}
		}

		override public void Start()
		{
			base.Start();

			RefreshAmount(Env.play.rules.GetAmount(_countableId));

			GameMessenger.Get<MessageCountableAmountChanged>().Subscribe(this);
		}

		private void OnActivate()
		{
			RefreshAmount(Env.play.rules.GetAmount(_countableId));
		}

		public void OnCountableAmountChanged(string id, int amount)
		{
			if (id == _countableId)
			{
				RefreshAmount(amount);
			}
		}

		private void RefreshAmount(int amount)
		{
			// Both labels get the same animated value so that whichever group is visible is up to
			// date. "n0" adds group separators and no decimals, for example 12345 becomes "12,345"
			// in an English culture.
			UIAnimationPresets.SetCountAndAnimate(AmountPositiveLabel, amount, f => f.ToString("n0"));
			UIAnimationPresets.SetCountAndAnimate(AmountZeroLabel,     amount, f => f.ToString("n0"));

			// An amount of zero or below shows the zero group.
			bool bigger = amount > 0;
			AmountPositive.SetActive( bigger);
			AmountZero    .SetActive(!bigger);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}
	}
}
