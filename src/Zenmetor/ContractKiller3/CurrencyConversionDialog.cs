/*
 * Shows a modal dialog that offers to cover a missing amount of sc or tc with an hc payment, or,
 * for tc, sends the player to another screen to get it. Create loads the prefab and runs Init,
 * which picks the explanatory text and the side buttons, animates the missing count and builds the
 * hc buy button. The dialog performs no purchase itself. A buy press with enough hc destroys it
 * and calls the caller's callback with true, and Close reports false.
 */
using System;

using UnityEngine;

using Zenmetor;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Модальный диалог, предлагающий конвертацию между игровыми валютами.
	/// </summary>
	public class CurrencyConversionDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/CurrencyConversionDialog";

		public LabelLocalization Title;
		public LabelLocalization Title2;
		public LabelLocalization MissingValue;

		public GameObject CurrencyTC;
		public GameObject CurrencySC;

		public Transform BuyButtonOffset;

		public GameObject GoToPVPButton;
		public GameObject GoToBaseUpgradeButton;

		/// <summary>
		/// Stored by Init and used only by Close; the buy button's handler calls the onClose
		/// parameter it captured instead.
		/// </summary>
		private Action<bool> _onClose = null;

		// //////////////////////////////////////////////////
		// //////////////////////////////////////////////////

		public static CurrencyConversionDialog Create( CountableItem.Type currency, int count, int hcPrice, Action<bool> onClose )
		{
			CurrencyConversionDialog dialog = ModalDialog.CreateFrom( RESOURCE_PATH ) as CurrencyConversionDialog;
			dialog.Init( currency, count, hcPrice, onClose );
			return dialog;
		}

		private void Init( CountableItem.Type currency, int count, int hcPrice, Action<bool> onClose )
		{
			_onClose = onClose;

			Title.nonLocalizedText  = Strings.GetString( "LID_CONVERSTION_TITLE" );

			bool notEnoughInBase = false;
			bool notEnoughForPvP = false;


			// Non-tc currencies get the generic text and no navigation button. For tc the vault
			// limit decides: a count of 5000 with maxVaultForSupply 4000 shows the upgrade-vault
			// text and button, while 3000 shows the go-to-PvP text and button.
			if( currency != CountableItem.Type.tc )
			{
				Title2.nonLocalizedText = Strings.GetString( "LID_CONVERSTION_TEXT" );
			}
			else
			{
				if ( count > Env.supplyCollector.maxVaultForSupply )
				{
					notEnoughInBase = true;
					Title2.nonLocalizedText = Strings.GetString( "LID_CONVERSTION_TEXT_TC_UPGRADE_VAULT" );
				}
				else
				{
					notEnoughForPvP = true;
					Title2.nonLocalizedText = Strings.GetString( "LID_CONVERSTION_TEXT_TC_GO_TO_PVP" );
				}
			}


			// The PvP button also stays hidden while the tutorial keeps PvP locked.
			GoToPVPButton.SetActive( notEnoughForPvP && !TutorialProps.PvPLocked );
			GoToBaseUpgradeButton.SetActive( notEnoughInBase );



			// The count is animated into the label with thousands grouping from the "n0" format.
			UIAnimationPresets.SetCountAndAnimate( MissingValue, count, ( f ) => { return f.ToString( "n0" ); } );

			// If currency is neither tc nor sc, both icons stay hidden.
			CurrencyTC.gameObject.SetActive( currency == CountableItem.Type.tc );
			CurrencySC.gameObject.SetActive( currency == CountableItem.Type.sc );


			StoreBuyButton.CreateButton( BuyButtonOffset, CountableItem.Type.hc, hcPrice, 0, 
				() =>
			{
				// Only the hc balance is checked. On success the dialog is destroyed before the
				// callback gets true. On failure the dialog stays open, the insufficiency UI is
				// shown and MessageBuyOperationFailed is sent.
				if ( Env.play.rules.HasEnoughCurrency( CountableItem.Type.hc, hcPrice ) )
				{
					Destroy();
					onClose( true );
				}
				else
				{
					Env.play.ShowInsufficiencyOf( Model.CountableItem.Type.hc );
					GameMessenger.Get<MessageBuyOperationFailed>().Send();
				}
			});
	
			// Base initialisation runs last, after every widget has been set up.
			base.Init();
		}

		public void Close()
		{
			_onClose( false );
			Destroy();
		}
		
		/// <summary>
		/// Navigation closes the dialog without invoking the close callback.
		/// </summary>
		public void OnGoToPvpClicked()
		{
			Destroy();
			Utils.FindObjectOfType<ScreensManager>().SwitchTo<PVPLandingScreen>();

		}
		
		/// <summary>
		/// UpgradesScreen is initialised with the equipped base descriptor inside the switch
		/// callback.
		/// </summary>
		public void OnGoToBaseUpgradeClicked()
		{
			Destroy();
			Utils.FindObjectOfType<ScreensManager>().SwitchTo<UpgradesScreen>( 
				( sc ) =>
			{
				( sc as UpgradesScreen ).Init( Env.play.GetEquippedBaseDescriptor() );
			} );
		}

	}
}
