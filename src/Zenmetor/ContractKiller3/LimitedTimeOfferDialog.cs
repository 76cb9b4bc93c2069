/*
 * Timed offer dialog that shows two item packs side by side until the offer's end time. Init fills
 * both pack cards, each of which destroys the dialog once its pack is bought, and reads the end
 * time. Update refreshes the countdown about once a second and closes the dialog once the offer
 * has expired.
 */
using System;

using UnityEngine;

using Zenmetor;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Диалог с ограниченным во времени предложением для пользователя
	/// </summary>
	public class LimitedTimeOfferDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/LimitedTimeOfferDialog";

		public LabelLocalization	Title;
		public LabelLocalization	TimeLeft;
		
		public Transform			Pack1Container;
		public Transform			Pack2Container;

		private DateTime			_offerEndTime;
		private bool				_firstTime;

		private DoRarely			_timerDoRarely = new DoRarely();



		public static LimitedTimeOfferDialog Create( LimitedTimeOfferRef offer, bool firstTime )
		{
			LimitedTimeOfferDialog dialog = ModalDialog.CreateFrom( RESOURCE_PATH ) as LimitedTimeOfferDialog;

			dialog.Init( offer );

			// Set after Init, which still works because the buy callbacks read _firstTime only
			// when a purchase completes.
			dialog._firstTime = firstTime;

			return dialog;
		}

		private void Init( LimitedTimeOfferRef offer )
		{
			Title.nonLocalizedText = Strings.GetString( "LID_LIMITED_TIME_OFFER_TITLE" );
			
			ItemPackRef pack1 = Env.play.reference.Get< ItemPackRef >( offer.item_pack_1 );
			ItemPackContentPlate plate1 = ItemPackContentPlate.Create();
			Utils.PlaceUnder( plate1.gameObject, Pack1Container );
			plate1.Init( pack1 , 900,
                delegate
			{
					// On a first-time showing, the purchase of this pack is reported to
					// Env.kontagent before the dialog closes.
					if ( _firstTime ) 
					{
                        Env.kontagent.ECO__ITEM_RECOMMENDED_CLICKED( pack1 );
					}
				Destroy();
                return;
            } );



			
			ItemPackRef pack2 = Env.play.reference.Get< ItemPackRef >( offer.item_pack_2 );
			ItemPackContentPlate plate2 = ItemPackContentPlate.Create();
			Utils.PlaceUnder( plate2.gameObject, Pack2Container );
			plate2.Init( pack2, 600,
                delegate
			{
					if ( _firstTime ) 
					{
						Env.kontagent.ECO__ITEM_RECOMMENDED_CLICKED( pack2 );
					}
					Destroy();
                return;
            } );

            // Only the second, narrower card loses its highlight.
            plate2.TurnOffHighlight();

            
			_offerEndTime = Env.offers.GetLimitedTimeOfferEndTime( offer );

			base.Init();
		}
		
		private void RefreshTime()
		{
			// The end time is compared against server UTC time; once it is reached, the dialog
			// destroys itself instead of updating the countdown.
			DateTime now = Env.serverTime.UtcNow;

			if ( now < _offerEndTime )
			{
				TimeLeft.nonLocalizedText = Strings.GetStringFormat( "LID_TIME_LEFT", UIUtil.ToStringStyle1(_offerEndTime - now ) );
			}
			else
			{
				Destroy();
			}
		}

		void Start()
		{
		}

		void Update()
		{
			// DoEvery(1f) throttles the label refresh to about once per second.
			if (_timerDoRarely.DoEvery(1f))
			{
				RefreshTime();
			}
		}
	}
}
