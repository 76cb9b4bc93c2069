namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Loads the boot and menu scenes behind the loading screen.
	/// </summary>
	public static class LevelLoader
	{
		public const string MENU_SCENE = "Menu";
		public const int BOOT_SCENE = 0;

		public static void LoadMenu()
		{
			LoadingScreen.ShowDefaultLoading();
			UnityEngine.Application.LoadLevel(MENU_SCENE);
		}

		public static void LoadBoot()
		{
			UnityEngine.Application.LoadLevel(BOOT_SCENE);
		}
	}
}
