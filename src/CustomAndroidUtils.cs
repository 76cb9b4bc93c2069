/*
 * Creates a singleton once that starts the Android plugins and wrappers, then offers helpers for
 * back-key polling, credits and about text, restart and quit, resume handling and a Flurry key
 * lookup. Init must run first: PingTools goes through the static _instance, which stays null until
 * then.
 */
using System.Collections;
using UnityEngine;
using Zenmetor.Localization;

public class CustomAndroidUtils
{
	public static bool networkSignInErrorPopupShowing;

	public static bool isMysteryBoxActive;

	private static CustomAndroidUtils _instance;

	private bool _pingTools;
	
	public static CustomAndroidUtils Instance
	{
		get { return _instance; }
	}
	
	public bool PingTools
	{
		// This reads and writes _instance rather than this, so it throws a NullReferenceException
		// before Init has run.
		get { return _instance._pingTools; }
		set { _instance._pingTools = value; }
	}

	public static bool isGameLoaded = false;
	
	public static void Init()
	{
		Debug.Log("DDD: CustomAndroidUtils.Init()");
		// Later calls do nothing, so the plugins and wrappers start only once.
		if (_instance == null)
		{
			_instance = new CustomAndroidUtils();
			_instance._pingTools = false;
			
			ADebug.Init();
			
			// InitPlugins runs first, so AJavaTools.Init has already been called when the wrappers
			// start.
			Instance.InitPlugins();
			Instance.InitWrappers();
			
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			BackKeyManager.Init();
		}
	}

    private void InitPlugins()
    {
		ADebug.Log("DDD: CustomAndroidUtils.InitPlugins()");
		AJavaTools.Init(Zenmetor.ContractKiller3.EnvComponent.Instance.gameObject);
		
		AJavaTools.Util.VerifySignature();
		AJavaTools.Util.LogEventOBB();
		AJavaTools.Util.LogEventDataRestored();
		AJavaTools.UI.StartIndeterminateProgress(85);
		
		AStats.Init();
		AStats.Nanigans.Init(string.Empty);
        Zenmetor.Plugins.AStats.Kontagent.Init();
	}
		
	private void InitWrappers()
	{
		ADebug.Log("DDD: CustomAndroidUtils.InitWrappers()");	
		AIAP_Wrapper.Init();
		AAds_Wrapper.Init();
		ASocial_Wrapper.Init();
		ANM_Wrapper.Init(true);
		ACS_Wrapper.Init();
        Zenmetor.Plugins.AStats.AdX.Init();
	}

    public void HandleUpdates()
    {
        if (BackKeyManager.Instance != null)
        {
            BackKeyManager.Instance.CheckBackKey();
        }
    }

	public void SendQueries()
	{
	}
	
	public string AddAndroidCredits(string credits_text)
	{
		string insert_string = 	
		"Android:\n" + 
		"Avery Stone\n" + 
		"Blake Rivers\n" +
		"Casey Hollis\n" +
		"Drew Marsh\n" +
        "Elliot Brand\n" +
		"Finley Cross\n" +
		"Gray Winters\n" +
		"Harper Vale\n" +
		"Jordan Pike\n" +
		"Morgan Quill\n\n";
				  
		// The Android block goes just before the localized special-thanks heading. If that heading
		// is missing, IndexOf returns -1 and Insert throws ArgumentOutOfRangeException.
		string output = credits_text.Insert ( credits_text.IndexOf ( Strings.GetString("special_thanks_credits") ), insert_string );
		return output;
	}

	public string AddAndroidBuildTag(string about_text)
	{
		// A null or empty tag becomes "local". For example, "About" turns into "About\nlocal :
		// TEST3" when the endpoint is TEST3.
		string buildTag = string.IsNullOrEmpty(AJavaTools.Properties.GetBuildTag()) ? "local" : AJavaTools.Properties.GetBuildTag();
		string env = Env.ids.telbeToEndPoint.ToString().ToUpper();
		return about_text + "\n" + buildTag + " : " + env;
	}
	public void RestartGame()
	{
		AStats.Flurry.EndSession();
		Debug.Log("DDD: Application.RestartGame()");
		AJavaTools.Util.RelaunchGame(4000);
	}
	
	/// <summary>
	/// This must run as a coroutine. The yield puts off Application.Quit by one frame.
	/// </summary>
	public IEnumerator QuitGame()
	{
		AStats.Flurry.EndSession();
		Debug.Log("DDD: QuitGame()");
		// add delay before quitting so that AStats.Flurry.EndSession() can finish work.
		yield return null;
		
		Debug.Log("DDD: Application.Quit();");
		Application.Quit();
	}

	public void OnResume()
	{
        ANM_Wrapper.Instance.ClearActive();
        ANM_Wrapper.Instance.ClearScheduled();

        // Rewards are queried only once isGameLoaded has been set.
        if (isGameLoaded)
        {
            AAds_Wrapper.Instance.QueryRewards();
        }
	}

    public string getFlurryKey()
	{
		// Only the TEST3 endpoint picks the "_STAGE" key and every other endpoint picks "_LIVE". A
		// missing property gives an empty string, and the log shows only whether the key is set.
		string keysuffix = Env.ids.telbeToEndPoint.ToString().ToUpper().Equals("TEST3") ?  "_STAGE" : "_LIVE";
        ADebug.Log("DDD: Flurry Key = " + (string.IsNullOrEmpty(AJavaTools.Properties.GetProperty("FLURRY_KEY" + keysuffix, string.Empty)) ? "<empty>" : "<set>"));
		return AJavaTools.Properties.GetProperty("FLURRY_KEY" + keysuffix, string.Empty);
	}
}
