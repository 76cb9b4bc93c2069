/*
 * Entry for one mystery box reward. It shows the icon and an amount-formatted name, plus power and
 * stars when the item is a player weapon, and an optional badge. Widget and Label are exposed to
 * other code. SetRotationState arms a click sound that plays whenever the plate is enabled.
 */
using System;

using UnityEngine;

using Zenmetor;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MysteryBoxContentItemPlate : UIElement
	{
		public StoreItemIcon		Icon;
		public LabelLocalization	NameLabel;
		public GameObject			PowerGroup;
		public LabelLocalization	PowerLabel;
		public ItemStarsPlate		StarsPlate;

		public LabelLocalization	BadgeLabel;
	
		
		private bool				_autoRotation;




		public static MysteryBoxContentItemPlate Create()
		{
			return UIElement.Create<MysteryBoxContentItemPlate>( "GUI/Menu/Prefabs/Store/MysteryBoxContentItemPlate" );
		}

		public Zenmetor.ContractKiller3.Model.StoreItemRef Item { get; private set; }
		public UIWidget Widget { get; private set; }
		public UILabel Label { get; private set; }

		public void Init( Zenmetor.ContractKiller3.Model.StoreItemRef storeItem, bool desired )
		{
			Item = storeItem;

			Icon.Init( storeItem );
			// The store item's lid is used as a format string with the amount as its argument.
			NameLabel.nonLocalizedText = Strings.GetStringFormat( storeItem.Get_lid(), storeItem.Get_amount() );

			// Find is null-checked below; a null result hides the power group and, through
			// SetCount, the stars plate.
			EntityRef weaponEntity = Env.play.reference.Find< PlayerWeaponRef >( storeItem.Get_item_id() );
			
			PowerGroup.SetActive( weaponEntity != null );
			StarsPlate.SetCount( weaponEntity );

			if( weaponEntity != null )
			{
				PowerLabel.nonLocalizedText = ( weaponEntity as PlayerWeaponRef ).power.ToString();
			}
			string badgeText = storeItem.Get_lid_box_badge_text();
			if(!String.IsNullOrEmpty(badgeText))
			{
				BadgeLabel.gameObject.SetActive(true);
				BadgeLabel.nonLocalizedText = Strings.GetString(badgeText);
			}
			else
			{
				BadgeLabel.gameObject.SetActive(false);
			}
			// Every Init resets auto-rotation, so SetRotationState must be called afterwards to
			// enable the sound.
			_autoRotation = false;
		}

		public void SetRotationState( bool autoRotation )
		{
			_autoRotation = autoRotation;
		}

		private void Awake()
		{
			// AddMissingComponent reuses an existing UIWidget or adds one.
			Widget = NGUITools.AddMissingComponent<UIWidget>( gameObject );
			Label = NameLabel.gameObject.GetComponent< UILabel >();
		}

		private void OnEnable()
		{
			if( _autoRotation )
			{
				// The effect is disposed right after Play by the using block.
				using( Zenmetor.SoundManager.ISoundEffect effect = Zenmetor.SoundManager.SoundManager.Instance.GetEffect( "mystery_box_click" ) )
				{
					effect.Play();
				}
			}
		}
	}
}
