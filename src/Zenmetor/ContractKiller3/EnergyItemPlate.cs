/*
 * Store plate for an energy refill item that doubles as a use button. On Start it binds to the
 * refill item chosen by Full and subscribes to energy and countable-amount messages, which refresh
 * the owned amount. OnDestroy unsubscribes from all of them. RefreshSale shows the buy button when
 * buying is allowed and the use button otherwise.
 */
using System;

using UnityEngine;

using Zenmetor;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	///<summary>
	///Плашка предмета "заряд"
	///</summary>
	public class EnergyItemPlate : PurchasableItemPlate,  
		Message.ISubscriber,
		MessageCountableAmountChanged.ISubscriber,
		MessageEnergyChanged.ISubscriber
	{
		public bool Full = false;

		public LabelLocalization Amount;
		public GameObject ButtonUse;

		public override void Refresh()
		{
			Amount.nonLocalizedText = GetAmount().ToString();
			
			base.Refresh();
		}

		public override void RefreshSale()
		{
			base.RefreshSale();
			ButtonBuy.gameObject.SetActive( CanBePurchased );
			ButtonUse.SetActive( !CanBePurchased );
			
		}
		protected override bool CanBePurchased
		{
			// Buying is offered when energy is already full or none of the item is owned; for
			// example, energy not full with 2 owned shows Use instead.
			get { return Env.play.IsEnergyFull() || GetAmount() == 0; }
		}

		protected override void Start()
		{
			base.Start();	
			
			Init( Env.play.rules.GetRefillEnergyItem( Full ), -1 );
			
			GameMessenger.Get< MessageEnergyChanged >().Subscribe( this );
			GameMessenger.Get< MessageCountableAmountChanged >().Subscribe( this );
		}
		
		protected override void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll( this );
			
			base.OnDestroy();
		}

		protected override void Buy( StoreItemRef storeItem, CountableItem.Type currency, int price, bool withConversion )
		{
			// The countable is credited before the base class finishes the purchase.
			Env.play.BuyCountable( storeItem, currency, price, withConversion );
			base.Buy( storeItem, currency, price, withConversion );
		}


		public void Use()
		{
			// A full bar only gets an explanatory dialog. Otherwise the item id is mapped to its
			// CountableItem.Type and consumed if the rules allow it.
			if( Env.play.IsEnergyFull() )
			{
				StandardDialog.CreateOK( Strings.GetString( "LID_FULL_ENERGY_TITLE" ), Strings.GetString( "LID_FULL_ENERGY_MESSAGE" ) );
			}
			else
			{
				CountableItem.Type itemType = CountableItem.fromString( Item.Get_item_id() );
				if ( Env.play.rules.CanConsumeItem( itemType ) )
				{
					Env.play.ConsumeEnergyItem( itemType );
				}
			}
		}
		
		//Handling events
		public void OnEnergyChanged( int amount )
		{
			Refresh();
		}
		
		public void OnCountableAmountChanged( string id, int amount )
		{
			// Only amount changes of this plate's own countable trigger a refresh.
			if ( id == Item.Get_item_id() )
			{
				Refresh();
			}
		}
			
		private int GetAmount()
		{
			return Env.play.rules.GetAmount( Item.Get_item_id() );
		}
	}
}
