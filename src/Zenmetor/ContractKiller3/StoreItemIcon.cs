using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Holds the large icon of a store item, loaded from the item's icon path.
	/// </summary>
	public class StoreItemIcon : MonoBehaviour
	{
		private GameObject _icon;

		public void Init(StoreItemRef item)
		{
			if (_icon != null)
			{
				Destroy(_icon);
			}
			_icon = Utils.LoadAndInstantiate(item.Get_icon_large_path());
			if (_icon != null)
			{
				Utils.PlaceUnderAndApplyLayer(_icon, transform);
			}
		}
	}
}
