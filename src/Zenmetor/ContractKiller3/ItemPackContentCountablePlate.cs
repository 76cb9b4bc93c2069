/*
 * Row showing a countable store item's icon and amount inside an item pack; the amount is printed
 * as "X" plus the number, so 5 reads "X5".
 */
using UnityEngine;

using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ItemPackContentCountablePlate : UIElement
	{
		public LabelLocalization	CountLabel;
		public StoreItemIcon		Icon;
		
		private UIWidget			_widget;



		public static ItemPackContentCountablePlate Create()
		{
			return UIElement.Create<ItemPackContentCountablePlate>( "GUI/Menu/Prefabs/Store/ItemPackContentCountablePlate" );
		}

		public override bool IsCached()
		{
			return false;
		}

		public void Init( StoreItemRef storeItem )
		{
			Icon.Init( storeItem );
			CountLabel.nonLocalizedText = "X" + storeItem.Get_amount();
		}

		/// <summary>
		/// Called by ItemPackContentPlate.Resize; relies on the widget cached in Awake.
		/// </summary>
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
