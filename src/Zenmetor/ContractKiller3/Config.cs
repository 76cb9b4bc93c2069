namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Ids of the store categories the menu knows by name.
	/// </summary>
	public static class Config
	{
		public const string ARMOR_CATEGORY_ID = "category_armor";
		public const string KNIVES_CATEGORY_ID = "category_knives";
		public const string GRENADES_CATEGORY_ID = "category_grenades";
		public const string ROCKETS_CATEGORY_ID = "category_rockets";
		public const string MEDKITS_CATEGORY_ID = "category_medkits";
		public const string EQUIPMENT_CATEGORY_ID = "category_equipment";
	}
}
