/*
 * Row showing a weapon from an item pack: Init resolves the WeaponRef behind the store item and
 * fills the icon, localized name and power. Its width is set by ItemPackContentPlate.Resize
 * through the widget cached in Awake.
 */
using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ItemPackContentWeaponPlate : UIElement
	{
		public StoreItemIcon		Icon;
		public LabelLocalization	NameLabel;
		public LabelLocalization	PowerLabel;
		
		private UIWidget			_widget;



		public static ItemPackContentWeaponPlate Create()
		{
			return UIElement.Create<ItemPackContentWeaponPlate>( "GUI/Menu/Prefabs/Store/ItemPackContentWeaponPlate" );
		}

		public override bool IsCached()
		{
			return false;
		}

		public void Init( StoreItemRef storeItem )
		{
			WeaponRef weaponRef = Env.play.reference.Get< WeaponRef >( storeItem.Get_item_id( ) );
			
			Icon.Init( storeItem );
			NameLabel.nonLocalizedText = Strings.GetString( storeItem.Get_lid( ) );
			PowerLabel.nonLocalizedText = weaponRef.power.ToString( );
		}

		public void SetWidth( int width )
		{
			_widget.width = width;
		}

		//////////////////////////////////////////////////

		private void Awake()
		{
			_widget = GetComponent<UIWidget>();
		}
	}
}
