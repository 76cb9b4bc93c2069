/*
 * Keeps a persistent object named Env across scene loads and forwards Unity lifecycle events to
 * Env and the Android helpers. Start initializes CustomAndroidUtils and then Env, and Update pumps
 * both each frame. Pause and quit notify Env, and resume also calls OnResume. It also shows an
 * account-conflict alert.
 */
using UnityEngine;
using Zenmetor;

namespace Zenmetor.ContractKiller3
{
	public class EnvComponent : MonoBehaviour
	{
		static EnvComponent _instance;
		
		public static void Create()
		{
			GameObject env = new GameObject("Env");
			env.AddComponent<EnvComponent>();
		}
		
		void Awake()
		{
			GameObject.DontDestroyOnLoad(this.gameObject);
		}
		
		void Start()
		{
			// The first instance to start becomes Instance; any later one still runs startup and
			// updates.
			if( _instance == null ) 
			{
				_instance = this;
			}
			
			
			CustomAndroidUtils.Init();
			Env.Startup();
		}

		void Update()
		{
			if (CustomAndroidUtils.Instance != null)
			{
				CustomAndroidUtils.Instance.HandleUpdates();
			}
			
			Env.Update();
		}
		
		void OnApplicationPause(bool pause)
		{
			Env.OnApplicationPause(pause);
			if (!pause) CustomAndroidUtils.Instance.OnResume();
			
		}
		
		public static EnvComponent Instance
		{	
			get
			{
				return _instance;
			}
		}

		void OnDestroy()
		{
			ASocial_Wrapper.Instance.AndroidGameServices.OnDestroy();
		}
	
		/// <summary>
		/// Quitting is passed on as a pause, so Env gets the same notification.
		/// </summary>
		void OnApplicationQuit()
		{
			OnApplicationPause(true);
		}
		
		public void QuitGame()
		{
			StartCoroutine(CustomAndroidUtils.Instance.QuitGame());
		}

		public void UserAccountConflictPopup()
		{
			ADebug.Log("DDD: UserAccountConflictPopup()");
			// Passes this object's name and the handler name UserAccountConflictButtons, the
			// method below. That method resolves the conflict if the user is still signed in.
			AJavaTools.UI.ShowAlert(this.gameObject.name, "UserAccountConflictButtons",  "User Already Signed In", "User is already signed in from a different device.", "Ok", string.Empty, string.Empty);
		}

		void UserAccountConflictButtons(string info)
		{
			ADebug.Log("DDD: UserAccountConflictButtons()");

            if (ASocial_Wrapper.Instance.AndroidGameServices.IsSignedIn)
            {
                ASocial_Wrapper.Instance.AndroidGameServices.UserAlreadySignedInResolution();
            }
        }
	}
}
