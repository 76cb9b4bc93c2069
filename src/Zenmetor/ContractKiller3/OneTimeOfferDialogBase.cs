using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base of the one-time offer dialogs: once closed, its offer is not offered again.
	/// </summary>
	public class OneTimeOfferDialogBase : ModalDialogContent
	{
		private OneTimeOfferRef _offer;

		protected virtual void SetOffer(OneTimeOfferRef offer)
		{
			_offer = offer;
		}

		public override void Destroy()
		{
			Env.offers.OnOneTimeOfferPopupClosed(_offer.id);
			base.Destroy();
		}

		/// <summary>
		/// Called from the close button.
		/// </summary>
		public void OnCloseTapped()
		{
			Destroy();
		}
	}
}
