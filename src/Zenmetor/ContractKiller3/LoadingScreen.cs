using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Full-screen loading cover kept across scene loads: the boot look while the game starts,
	/// the default look while a scene loads. Its objects sit on LoadingLayer. It hides once a
	/// mission's level reports it is loaded; the menu hides it when it opens its first screen.
	/// </summary>
	public class LoadingScreen : MonoBehaviour, Message.ISubscriber, LevelLoadedMessage.ISubscriber
	{
		public const int LoadingLayer = 30;

		private const string RESOURCE_PATH = "GUI/Common/Prefabs/LoadingScreen";

		public GameObject BootLoading;
		public GameObject DefaultLoading;

		private static LoadingScreen _instance;

		public static void ShowBootLoading()
		{
			Show(true);
		}

		public static void ShowDefaultLoading()
		{
			Show(false);
		}

		public static void HideImmediately()
		{
			if (_instance != null)
			{
				_instance.gameObject.SetActive(false);
			}
		}

		public void OnLevelLoaded()
		{
			HideImmediately();
		}

		private void Awake()
		{
			GameMessenger.Get<LevelLoadedMessage>().Subscribe(this);
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		private static void Show(bool boot)
		{
			if (_instance == null)
			{
				_instance = Utils.LoadAndInstantiate(RESOURCE_PATH).GetComponent<LoadingScreen>();
				_instance.gameObject.layer = LoadingLayer;
				DontDestroyOnLoad(_instance.gameObject);
			}
			_instance.BootLoading.SetActive(boot);
			_instance.DefaultLoading.SetActive(!boot);
			_instance.gameObject.SetActive(true);
		}
	}
}
