using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The store of all equipment categories at once: armor, knives, grenades, rockets, medkits and
	/// the equipment category itself (the shield, the energy rechargers).
	/// </summary>
	public class EquipmentStoreScreen : StoreScreen
	{
		protected override string TitleCategoryId
		{
			get { return Config.EQUIPMENT_CATEGORY_ID; }
		}

		protected override IEnumerable<string> Categories
		{
			get
			{
				return new[] { Config.ARMOR_CATEGORY_ID, Config.KNIVES_CATEGORY_ID, Config.GRENADES_CATEGORY_ID, Config.ROCKETS_CATEGORY_ID, Config.MEDKITS_CATEGORY_ID, Config.EQUIPMENT_CATEGORY_ID };
			}
		}
	}
}
