/*
 * Item-pack card that lists the pack's weapons and countables and sells the whole pack. Init
 * resolves each store item in the pack, adds a weapon or countable sub-plate for it, creates the
 * buy button, then lays both grids out to the given width. A buy press goes through
 * Env.play.TryToBuy, which calls Buy. Buy completes the purchase, hides the button and plays the
 * card's buy animation. OnBuyComplete runs when the longest animation ends, shows a story dialog
 * and then raises the onBuy callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Zenmetor;
using Zenmetor.UIAnimation;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ItemPackContentPlate : BaseItemPlate
	{
		public LabelLocalization	NameLabel;
		public GameObject			NameGlow;
		public UIGrid	WeaponsGrid;
		
		public UIGrid	CountablesGrid;
		public Transform BuyButtonOffset;

		public UISprite				Border;
		public Color				BorderBlueColor;

		public UIAnimationAutoPlay BuyAnimation;

		/// <summary>
		/// Margins in widget pixels used by Resize: a per-cell gap for each grid and a margin on
		/// each side of the card.
		/// </summary>
		public int					WeaponPlatesMargin = 50;
		public int					CountablesPlatesMargin = 50;
		public int					SideMargin = 100;
		
		private List< ItemPackContentWeaponPlate > _weaponPlates = new List< ItemPackContentWeaponPlate >();
		private List< ItemPackContentCountablePlate > _countablesPlates = new List< ItemPackContentCountablePlate >();

		private ItemPackRef _itemPackRef;
		private UIWidget	_widget;
		private Action		_onBuy;
		private StoreBuyButton _buyButton;
		


		public static ItemPackContentPlate Create()
		{
			return UIElement.Create< ItemPackContentPlate >( "GUI/Menu/Prefabs/Store/ItemPackContentPlate" );
		}

		public override bool IsCached()
		{
			return false;
		}

		public void Init( ItemPackRef itemPackRef, int width, Action onBuy )
		{
			base.Init( itemPackRef );

			_itemPackRef = itemPackRef;
			
			_widget.width = width;

			_onBuy = onBuy;
			
			NameLabel.nonLocalizedText = Strings.GetString( _itemPackRef.Get_lid() );
			
			// Player weapons go to the weapons grid, other countables to the countables grid, and
			// any other entity is not shown.
			foreach( string storeItemId in _itemPackRef.store_item_ids )
			{
				Model.StoreItemRef storeItem = Env.play.reference.Get< Model.StoreItemRef >( storeItemId );
				EntityRef itemRef = Env.play.reference.Get< EntityRef >( storeItem.Get_item_id() );
				
				if ( itemRef is PlayerWeaponRef )
				{
					AddWeaponPlate( storeItem, itemRef as WeaponRef );
				}
				else if ( itemRef is ICountableRef )
				{
					AddCountablePlate( storeItem, itemRef as ICountableRef );
				}
			}



			_buyButton = StoreBuyButton.CreateButton( _itemPackRef, 
				BuyButtonOffset, 
				OnBuy );
				
			// Resize has to follow the loop, since cell widths depend on how many plates were
			// added.
			Resize();
		}

		/// <summary>
		/// De-emphasises a card by removing the name glow and gradient and recolouring the border.
		/// </summary>
		public void TurnOffHighlight()
		{
			NameGlow.gameObject.SetActive( false );
			NameLabel.gameObject.GetComponent<UILabel>().applyGradient = false;
			Border.color = BorderBlueColor;
		}

		private void AddWeaponPlate( StoreItemRef storeItem, WeaponRef weaponRef )
		{
			ItemPackContentWeaponPlate weaponPlate = ItemPackContentWeaponPlate.Create();
			Utils.PlaceUnder( weaponPlate.gameObject, WeaponsGrid.transform );
			weaponPlate.Init( storeItem );
			
			_weaponPlates.Add( weaponPlate );
			
			var weaponAnimation = weaponPlate.gameObject.AddComponent< UIAnimationScaleAbsolute >();
			// The third Setup argument grows by 0.1 per weapon plate (0.1, 0.2, ...), staggering
			// their scale-in. Countables below add 0.3 on top (0.4, 0.5, ...).
			weaponAnimation.Setup( 1.0f, 0.001f, _weaponPlates.Count * 0.1f, 0.2f, Interpolators.EasingType.CircularOut );
		}
		
		private void AddCountablePlate( StoreItemRef storeItem, ICountableRef countableRef )
		{
			ItemPackContentCountablePlate countTablePlate = ItemPackContentCountablePlate.Create();
			Utils.PlaceUnder( countTablePlate.gameObject, CountablesGrid.transform );
			countTablePlate.Init( storeItem );
				
			_countablesPlates.Add( countTablePlate );
				
			var countableAnimation = countTablePlate.gameObject.AddComponent< UIAnimationScaleAbsolute >();
			countableAnimation.Setup( 1.0f, 0.001f, _countablesPlates.Count * 0.1f + 0.3f, 0.2f, Interpolators.EasingType.CircularOut );
		}

		private void Resize()
		{
			int count = _weaponPlates.Count;
			// Width per plate is the card width minus both side margins and one gap per plate,
			// split evenly. Example: 900 wide, side margin 100, 3 weapons and gap 50 give (900 -
			// 200 - 150) / 3 = 183, with grid cells of 233.
			int weaponItemWidth = ( int )( ( _widget.width - SideMargin * 2 - count * WeaponPlatesMargin ) / (float)count );

			_weaponPlates.ForEach( ( p ) => { p.SetWidth( weaponItemWidth ); } );
			
			WeaponsGrid.cellWidth = weaponItemWidth + WeaponPlatesMargin;
			WeaponsGrid.Reposition();

			int countablesCount = _countablesPlates.Count;
			int countablesItemWidth = ( int )( ( _widget.width - SideMargin * 2 - countablesCount * CountablesPlatesMargin ) / (float)countablesCount );

			_countablesPlates.ForEach( ( p ) => { p.SetWidth( countablesItemWidth ); } );

			CountablesGrid.cellWidth = countablesItemWidth + CountablesPlatesMargin;
			CountablesGrid.Reposition();
		}

		//Handling events
		private void OnBuy( CountableItem.Type currency, int price )
		{
			// Conversion is allowed (true), and Buy runs only through TryToBuy's callback.
			Env.play.TryToBuy( _itemPackRef, currency, price, true, Buy );
		}
		
		private void Buy( StoreItemRef itemPack, CountableItem.Type currency, int price, bool withConversion )
		{
			Env.play.BuyItemPack( _itemPackRef, currency, price, withConversion );
			UIButtonSound.PlaySound( UIButtonSound.ButtonSound.Buy );

			GameMessenger.Get<MessageItemBought>().Send( _itemPackRef.id, CountableItem.id( currency ) );

			_buyButton.gameObject.SetActive( false );
			BuyAnimation.Rescan();

			// Rescan collects the animations before the longest one is picked. OnBuyComplete is
			// tied to that animation's end, or runs at once, even before Play, when there is none.
			Zenmetor.UIAnimation.UIAnimation longestCollectedAnimation = BuyAnimation.collectedAnimations.GetLongest();
			if( longestCollectedAnimation != null )
			{
				longestCollectedAnimation.onFinish = OnBuyComplete;
			}
			else
			{
				OnBuyComplete();
			}

			BuyAnimation.Play();
		}

		private void OnBuyComplete()
		{
			StoryDialog.Create( Strings.GetString( "LID_AFTER_BUYING_ITEM_PACK_TITLE" ), Strings.GetString( "LID_AFTER_BUYING_ITEM_PACK_TEXT" ) );
			// The callback runs after the story dialog is created; LimitedTimeOfferDialog uses it
			// to close itself.
			LangUtils.InvokeEvent( _onBuy );
		}
		
		//////////////////////////////////////////////////

		private void Awake()
		{
			_widget = GetComponent<UIWidget>();
		}
	}
}
