/*
 * Connects the game to Play Games Services or, on Amazon builds, to the Amazon plugin. It signs
 * the player in, adds menu buttons for sign-in, achievements and leaderboards, forwards
 * achievement and score updates, and keeps one string in cloud storage: the PlayerPrefs "udid"
 * value exposed as mTelbeToID. On PGS builds SignIn runs Init once, which hooks the plugin events
 * and starts the service; onConnectedToPGS then calls CloudLoad, and onCloudLoadSuccess compares
 * the cloud copy with the local value. Cloud data is a level descriptor, a semicolon and the
 * value; ParseCloudSaveOnLoad splits it into the shared _conflict fields that the dialogs and
 * resolve methods read.
 */
using static AJavaTools;//New JavaTools for Android
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Zenmetor.Plugins.ASocial; // Used for Android and Social features
using Zenmetor.ContractKiller3;

public class AndroidGameServicesManager 
{
	/// <summary>
	/// Set by Init whether or not PGS is supported, so SignIn calls Init at most once and calls
	/// PlayGameServices.SignIn directly afterwards.
	/// </summary>
	private bool mHasInitialized = false;
	/// <summary>
	/// Set when a PGS sign-in starts and cleared only by onConnectedToPGS or
	/// onConnectionToPGSFailed.
	/// </summary>
	private bool mIsLoggingIn = false;
	
	/// <summary>
	/// Static, so CheckGoogleSignInState runs at most once at a time across all instances while its
	/// five-second wait is pending.
	/// </summary>
	private static bool _lock = false;
	/// <summary>
	/// Remembers which side the player picked in the conflict dialog, so the "Yes" confirmation
	/// knows which resolve method to run.
	/// </summary>
	private bool _chooseCloud = false;
	/// <summary>
	/// True when the conflict was found by onCloudLoadSuccess rather than raised by the plugin; the
	/// resolve methods then act on mTelbeToID instead of asking the plugin to resolve.
	/// </summary>
	private bool _internalCloudConflictResolution = false;
	private string _conflictCloudDescriptor = string.Empty;
	private string _conflictLocalDescriptor = string.Empty;
	/// <summary>
	/// Holds the value part of the last parsed cloud data, that is, the text after the first
	/// semicolon.
	/// </summary>
	private string _conflictSaveData = string.Empty;
	
	/// <summary>
	/// Static, computed once from MoreGamesButton's position shifted 200 units down; Vector3.zero
	/// means it has not been computed yet.
	/// </summary>
	private static Vector3 _leftButtonAnchor = Vector3.zero;
	
	/// <summary>
	/// Each read and write goes straight to PlayerPrefs under "udid"; an unset key reads as an
	/// empty string.
	/// </summary>
	public string mTelbeToID
	{
	    get { return PlayerPrefs.GetString("udid", string.Empty); }
		set { 
			ADebug.Log("DDD: mTelbeToID is set to " + value);
			PlayerPrefs.SetString("udid", value); 
		}
	}
	
	private string mCurrentDisplayName = string.Empty;
	private string mTelbetoEmail;
	private string mTelbetoPass;
	
	/// <summary>
	/// Static, so every instance shares the same buttons; the null checks in InitASocialButtons
	/// rely on Unity treating destroyed objects as null, so destroyed buttons get recreated.
	/// </summary>
	private static GameObject _googlePlusSignInButton { get; set; }
	private static GameObject _googlePlusAchievementButton { get; set; }
	private static GameObject _googlePlusLeaderboardButton { get; set; }
	private static GameObject _googlePlusControllerButton { get; set; }
	private static GameObject _gameCircleButton { get; set; }
	private static GameObject _moreGamesButton { get; set; }
	private static GameObject _settingsButton { get; set; }
	
	/// <summary>
	/// Both flags are read by CheckGoogleSignInState: the first enables the check, the second
	/// decides whether it calls SignIn.
	/// </summary>
	public bool _checkGooglePlusState = false;
	public bool _isSignedIn = false;
	
	public bool IsUserLoggingIn
	{
		get
		{
			return mIsLoggingIn;
		}
	}
	
	/// <summary>
	/// True for Google, TStore and "samsung" builds; those builds take the PGS paths throughout.
	/// </summary>
	public bool IsPgsSupported
	{
		get
		{
			return (Properties.IsBuildGoogle() || Properties.IsBuildTStore() || Properties.GetBuildType() == "samsung");
		}
	}
	
	public bool IsSignedIn
	{
		get
		{
			if (Properties.IsBuildAmazon())
			{
				return Zenmetor.Plugins.ASocial.Amazon.IsSignedIn();
			}
			else
			{
				return Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn;
			}
		}
	}
	
	/// <summary>
	/// Signs out of PGS only when already signed in; the Amazon side is not touched.
	/// </summary>
	public void UserAlreadySignedInResolution()
	{
		if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
		{
            Zenmetor.Plugins.ASocial.PlayGameServices.SignOut();
		}
	}
	
	public void SignIn()
	{
		ADebug.Log("DDD: ASocial_Wrapper.SignIn()");
		
		if (IsPgsSupported)
		{
			mIsLoggingIn = true;
			
			// The first call goes through Init, which registers the event handlers before
			// initializing, so connection results reach onConnectedToPGS.
			if (mHasInitialized == false)
			{
				Init();
			}
			else
			{
				Zenmetor.Plugins.ASocial.PlayGameServices.SignIn();
			}
		}
		else if (Properties.IsBuildAmazon())
		{
			if (!IsSignedIn)
			{
				// This class is not a MonoBehaviour, so the coroutine is run on
				// EnvComponent.Instance.
				EnvComponent.Instance.StartCoroutine(AmazonInit());
			}
		}
	}
	
	private IEnumerator AmazonInit()
	{
		Amazon.Init(Amazon.GameCircleFeatures.Achievements | Amazon.GameCircleFeatures.Leaderboards | Amazon.GameCircleFeatures.Whispersync, 12.0f);
		
		// Polls once per frame until the Amazon plugin reports its Whispersync data loaded; if
		// that never happens, the coroutine never reaches SetPopUpLocation.
		while (!Amazon.bWhispersyncDataLoaded)
		{
			yield return null;
		}

		if (Util.IsFirstLaunch())
		{
		}

		Amazon.SetPopUpLocation(Amazon.PopUpLocation.BOTTOM_CENTER);
		
		yield break;
	}
	
	/// <summary>
	/// Removes the buttons and, on non-Amazon builds, pushes the current descriptor and id to PGS
	/// before unhooking the event handlers.
	/// </summary>
	public void OnDestroy()
	{
		ADebug.Log("DDD: ASocial_Wrapper.OnDestroy()");

		DestroyASocialButtons();
		
		if (!Properties.IsBuildAmazon())
		{
			PlayGameServices.SaveOnExit(GetSaveDescriptor(), Encoding.ASCII.GetBytes(mTelbeToID));
			RemoveGPGSCallbacks();
		}
	}
	
	public void InitASocialButtons()
	{
		ADebug.Log("DDD: ASocial_Wrapper.InitASocialButtons()");
		
		if (Properties.IsBuildAmazon())
		{
			// The Amazon build creates only one button, placed at the shared anchor and wired to
			// ShowAchievements.
			if (_gameCircleButton == null)
			{
				ADebug.Log("DDD: ASocial_Wrapper.InitASocialButtons() -> Init Buttons for Amazon");
				
				_moreGamesButton = GameObject.Find("MoreGamesButton");
				
				try
				{
					if (_leftButtonAnchor == Vector3.zero)
					{	
						_leftButtonAnchor = new Vector3(_moreGamesButton.transform.position.x, _moreGamesButton.transform.position.y - 200, _moreGamesButton.transform.position.z);
					}
					
					// Achievements
					_gameCircleButton = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GameCircle_Button"));
					_gameCircleButton.transform.parent = _moreGamesButton.transform.parent;
					_gameCircleButton.transform.position = _leftButtonAnchor;
					UIButton gameCircle_Button = _gameCircleButton.GetComponent<UIButton>();
					gameCircle_Button.onClick.Add(new EventDelegate(this.ShowAchievements));
				}
				catch (Exception ex)
				{
					ADebug.LogError("DDD: Failed to initialize GameCircle button. " + ex);
				}			
			}
		}
		else
		{
			if (_googlePlusSignInButton == null)
			{
				ADebug.Log("DDD: ASocial_Wrapper.InitASocialButtons() -> Init Buttons for Google");
				
				_moreGamesButton = GameObject.Find("MoreGamesButton");
				_settingsButton = GameObject.Find("SettingsButton");
				
				// Each further button sits 110 units below the one above it; with an anchor y of
				// 300 the achievements button lands at 190 and the leaderboard button at 80.
				Vector3 verticalOffset = new Vector3(0f, -110f, 0f);
				
				try
				{
					if (_leftButtonAnchor == Vector3.zero)
					{	
						_leftButtonAnchor = new Vector3(_moreGamesButton.transform.position.x, _moreGamesButton.transform.position.y - 200, _moreGamesButton.transform.position.z);
					}
					
					// Sign In / Sign Out
					_googlePlusSignInButton = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_SignIn_Button"));
					_googlePlusSignInButton.transform.parent = _settingsButton.transform.parent;
					_googlePlusSignInButton.transform.position = _leftButtonAnchor;
					UIButton gpgsButton = _googlePlusSignInButton.GetComponent<UIButton>();
					gpgsButton.onClick.Add(new EventDelegate(OnASocialButtonPressed));
					
					// Achievements
					_googlePlusAchievementButton = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_Achievement_Button"));
					_googlePlusAchievementButton.transform.parent = _settingsButton.transform.parent;
					_googlePlusAchievementButton.transform.position = new Vector3(_leftButtonAnchor.x, _googlePlusSignInButton.transform.position.y + verticalOffset.y, _leftButtonAnchor.z);
					UIButton achieveButton = _googlePlusAchievementButton.GetComponent<UIButton>();
					achieveButton.onClick.Add(new EventDelegate(this.ShowAchievements));
					
					// Leaderboards
					_googlePlusLeaderboardButton = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_Leaderboard_Button"));
					_googlePlusLeaderboardButton.transform.parent = _settingsButton.transform.parent;
					_googlePlusLeaderboardButton.transform.position = new Vector3(_leftButtonAnchor.x, _googlePlusAchievementButton.transform.position.y + verticalOffset.y, _leftButtonAnchor.z);
					UIButton leaderBoardButton = _googlePlusLeaderboardButton.GetComponent<UIButton>();
					leaderBoardButton.onClick.Add(new EventDelegate(this.ShowLeaderboards));
					
					// Controller Info
					_googlePlusControllerButton = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("XPlatform/Prefabs/Menu/GPGS_Controller_Button"));
					_googlePlusControllerButton.transform.parent = _settingsButton.transform.parent;
					// Shares the sign-in button's position; CheckASocialButtonStates shows only
					// one of the two at a time, depending on sign-in state.
					_googlePlusControllerButton.transform.position = _leftButtonAnchor;
					UIButton controllerButton = _googlePlusControllerButton.GetComponent<UIButton>();
					controllerButton.onClick.Add(new EventDelegate(this.OnASocialButtonPressed));
				}
				catch (Exception ex)
				{
					ADebug.LogError("DDD: Failed to initialize GPGS button. " + ex);
				}
			}
		}
	}
	
	/// <summary>
	/// Amazon builds destroy nothing here, so their GameCircle button stays in the static field.
	/// </summary>
	public void DestroyASocialButtons()
	{
		if (Properties.IsBuildAmazon())
		{
		}
		else
		{
			UnityEngine.Object.Destroy(_googlePlusSignInButton);
			UnityEngine.Object.Destroy(_googlePlusAchievementButton);
			UnityEngine.Object.Destroy(_googlePlusLeaderboardButton);
			UnityEngine.Object.Destroy(_googlePlusControllerButton);
		}
	}

	public void CheckASocialButtonStates()
	{
		ADebug.Log("DDD: ASocial_Wrapper.CheckASocialButtonStates() -> " + PlayGameServices.IsSignedIn.ToString());
		
		if (IsPgsSupported)
		{
			if (_googlePlusSignInButton != null)
			{
				// Shows sign-in while signed out, and shows the controller, achievement and
				// leaderboard buttons while signed in; the check needs only the sign-in button to
				// be non-null.
				_googlePlusSignInButton.SetActive(!PlayGameServices.IsSignedIn);
				_googlePlusControllerButton.SetActive(PlayGameServices.IsSignedIn);
				_googlePlusAchievementButton.SetActive(PlayGameServices.IsSignedIn);	
				_googlePlusLeaderboardButton.SetActive(PlayGameServices.IsSignedIn);
			}
		}
	}
	
	/// <summary>
	/// Coroutine that waits five seconds, then calls SignIn if _isSignedIn is set; it exits at once
	/// if another run holds the lock, the buttons are not built, or checking is disabled.
	/// </summary>
	public System.Collections.IEnumerator CheckGoogleSignInState()
	{
		if (_lock || _googlePlusSignInButton == null || _checkGooglePlusState == false) 
		{
			yield break;
		}
		
		_lock = true;
		ADebug.Log("DDD: ASocial_Wrapper.CheckGoogleSignInState()");
		
		yield return new WaitForSeconds(5);
		
		if (_isSignedIn)
		{
			SignIn();	
		}
		
		_lock = false;
	}

	/// <summary>
	/// Builds the text the parsers below read back. Example: level 12 at 0.375 progress gives "Lv:
	/// 12, Lv Progress: 37%". Before the play state is loaded the level is -1 and progress 0.
	/// </summary>
	public string GetSaveDescriptor()
	{
		string saveDescriptor = string.Empty;
		int level = -1;
		int levelProgress = 0;
		
		if (Env.flags.Has(EnvFlags.PlayStateLoaded))
		{
			level = Env.play.rules.GetPlayerLevel();
			// The int cast truncates, so a progress of 0.999 is written as 99.
			levelProgress = (int)(Env.play.GetLevelProgress() * 100);
		}
		saveDescriptor = "Lv: " + level + ", Lv Progress: " + levelProgress + "%";
		
		ADebug.Log("DDD: ASocial_Wrapper.GetSaveDescriptor -> " + saveDescriptor + " -> " + mTelbeToID);
		
		return saveDescriptor;
	}
	
	/// <summary>
	/// Splits at the first semicolon: "Lv: 3, Lv Progress: 40%;abc" gives descriptor "Lv: 3, Lv
	/// Progress: 40%" and data "abc". Without a semicolon the whole text becomes the data and the
	/// cloud descriptor keeps its previous value.
	/// </summary>
	public void ParseCloudSaveOnLoad(string saveData)
	{
		if (saveData.Contains(";") == true)
		{
			_conflictSaveData = saveData.Substring(saveData.IndexOf(";") + 1);
			_conflictCloudDescriptor = saveData.Remove(saveData.IndexOf(";"));
		}
		else
		{
			_conflictSaveData = saveData;
		}
		
		ADebug.Log("DDD: ASocial_Wrapper.ParseCloudSaveOnLoad -> _conflictSaveData = " + _conflictSaveData);
		ADebug.Log("DDD: ASocial_Wrapper.ParseCloudSaveOnLoad -> _conflictCloudDescriptor = " + _conflictCloudDescriptor);
	}
	
	public void CloudSave(string saveData)
	{
		// The descriptor prefix lets ParseCloudSaveOnLoad and the conflict dialog recover level
		// and progress from the stored bytes.
		saveData = GetSaveDescriptor() + ";" + saveData;
		PlayGameServices.SaveToCloud(GetSaveDescriptor(), Encoding.ASCII.GetBytes(saveData));
	}
	
	public void CloudLoad()
	{
		ADebug.Log("DDD: ASocial_Wrapper.CloudLoad()");
		PlayGameServices.LoadFromCloud();
	}
	
	private void OnASocialButtonPressed()
	{
		ADebug.Log("DDD: ASocial_Wrapper.OnASocialButtonPressed()");

		// When signed in the button opens leaderboards; otherwise it starts sign-in. Non-PGS
		// builds always open Amazon leaderboards.
		if (IsPgsSupported)
		{
			if (PlayGameServices.IsSignedIn)
			{
				PlayGameServices.ShowLeaderboards();
			}
			else
			{
				PlayGameServices.SignIn();
			}
		}
		else
		{
			Amazon.ShowLeaderBoards();
		}
	}
	
	private void onConnectedToPGS(object sender, EventArgs args)
	{
		Debug.Log("DDD: ASocial_Wrapper.onConnectedToPGS()");
		
		// Achievements are pushed only once the game is loaded, while the cloud load and the
		// button refresh run on every connection.
		if (CustomAndroidUtils.isGameLoaded)
		{
			Env.achievements.UpdateAllAchievements();
		}
		
		CloudLoad();
		CheckASocialButtonStates();
		mIsLoggingIn = false;
	}
	
	private void onConnectionToPGSFailed(object sender, EventArgs args)
	{
		Debug.Log("DDD: ASocial_Wrapper.onConnectionToPGSFailed()");
		
		CheckASocialButtonStates();
		mIsLoggingIn = false;
	}
	
	public void onCloudLoadSuccess(object sender, CloudDataLoadedEventArgs args) 
	{
		string cloudSaveData = Encoding.UTF8.GetString(args.GetRawSaveData());

		ADebug.Log("DDD: ASocial_Wrapper.onCloudLoadSuccess() -> " + cloudSaveData);
		
		// Empty cloud data means nothing is stored yet, so the local id is uploaded instead.
		if (!string.IsNullOrEmpty(cloudSaveData))
		{
			ADebug.Log("DDD: ASocial_Wrapper.onCloudLoadSuccess() -> Processing -> " + mTelbeToID + " -> " + cloudSaveData + " -> " + CustomAndroidUtils.isGameLoaded);
			
			ParseCloudSaveOnLoad(cloudSaveData);
			
			// After the game has loaded, a cloud value that differs from the local id is a
			// conflict and the player must choose a side.
			if (CustomAndroidUtils.isGameLoaded && !mTelbeToID.Equals(_conflictSaveData))
			{
				ADebug.Log("DDD: ASocial_Wrapper.onCloudLoadSuccess() -> Internal Cloud Conflict Resolution");
				_internalCloudConflictResolution = true;
				ShowAndroidCloudConflictPopup(_conflictCloudDescriptor);			
			}
			else if (CustomAndroidUtils.isGameLoaded)
			{
				// Same id: the save is re-sent so the cloud descriptor reflects current level and
				// progress.
				ADebug.Log("DDD: ASocial_Wrapper.onCloudLoadSuccess() -> Same id -> Cloud Save to update any changes.");
				CloudSave(mTelbeToID);
			}
			else
			{
				// Before the game has loaded, the cloud value simply replaces the local id with no
				// prompt.
				ParseCloudSaveOnLoad(cloudSaveData);
				mTelbeToID = _conflictSaveData;
				ADebug.Log("DDD: ASocial_Wrapper.onCloudLoadSuccess() -> mTelbeToID set to " + mTelbeToID);	
			}
		}
		else
		{
			CloudSave(mTelbeToID);
		}
	}
	
	public void onCloudPushSuccess(object sender, EventArgs args) 
	{
		ADebug.Log ("DDD: ASocial_Wrapper.onCloudPushSuccess()");
	}
	
	public void onCloudLoadSuccessPostConflictResolution(object sender, CloudDataLoadedEventArgs args) 
	{
		string saveData = Encoding.UTF8.GetString(args.GetRawSaveData());
		
		ADebug.Log("DDD: ASocial_Wrapper.onCloudLoadSuccessPostConflictResolution() -> " + saveData);
		
		if (!string.IsNullOrEmpty(saveData))
		{
			ParseCloudSaveOnLoad(saveData);
			// The data returned after a plugin-side resolution becomes the local id.
			mTelbeToID = _conflictSaveData;
		}
	}
	
	public void onCloudLoadNoData(object sender, EventArgs args) 
	{
		ADebug.Log ("DDD: ASocial_Wrapper.onCloudLoadNoData()");
		
		// Nothing is stored in the cloud yet, so the local id is uploaded.
		CloudSave(mTelbeToID);
	}
	
	public static void onCloudLoadNetworkError(object sender, EventArgs args) 
	{
		ADebug.Log ("DDD: ASocial_Wrapper.onCloudLoadNetworkError()");
	}
	
	// If this is called when using PgsSupported, that means the PGS saved data conflicts with the Zenmetor saved data.
	private void onCloudConflictHandler(object sender, CloudConflictEventArgs args) 
	{
		ADebug.Log ("DDD: ASocial_Wrapper.onCloudConflictHandler()");

		if (Properties.IsBuildAmazon())
		{
		}
		else
		{
			// Always passes false, the same argument ResolveConflictWithLocal uses, so
			// plugin-raised conflicts are resolved without asking the player.
			PlayGameServices.ResolveConflict (false);
		}
	}
	
	private void ShowAndroidCloudConflictPopup(string cloudDescriptor)
	{
		ADebug.Log("DDD: ShowAndroidCloudConflictPopup");
		
		_conflictCloudDescriptor = cloudDescriptor;
		// The local descriptor is rebuilt at display time, so it shows current level and progress.
		_conflictLocalDescriptor = GetSaveDescriptor();
			
		ADebug.Log("DDD: Conflict Message Cloud = " + _conflictCloudDescriptor);
		ADebug.Log("DDD: Conflict Message Local = " + _conflictLocalDescriptor);
		
		// The two descriptors are passed alongside the callbacks, so each button carries the level
		// text of its save.
		StandardDialog.CreateTwoButton(UI.GetString("attention"), 
								UI.GetString("which_Save_Data_To_Use"), 
								AndroidCloudConflictCallback_SelectCloud, 
								AndroidCloudConflictCallback_SelectLocal, 
								_conflictCloudDescriptor, 
								_conflictLocalDescriptor);
	}
	
	private void AndroidCloudConflictCallback_SelectCloud()
	{
		ADebug.Log("DDD: AndroidCloudConflictCallback_SelectCloud()");
		
		// Parse level and progress from local and remote
		int cloudLevel = GetLevelFromSaveDescriptor(_conflictCloudDescriptor);
		// Both descriptors go through the same parsers; an empty or unparsable one yields -1, so
		// it ranks below any real level.
		float cloudLevelProgress = GetLevelProgressFromSaveDescriptor(_conflictCloudDescriptor);
		int localLevel = GetLevelFromSaveDescriptor(_conflictLocalDescriptor);
		float localLevelProgress = GetLevelProgressFromSaveDescriptor(_conflictLocalDescriptor);
		
		ADebug.Log("DDD: " + cloudLevel + " / " + cloudLevelProgress + " -> " + localLevel + " / " + localLevelProgress);
		
		bool isCloudLevelHigher = (cloudLevel > localLevel);
		bool isCloudLevelProgressHigher = (cloudLevelProgress > localLevelProgress);
		bool isLocalLevelHigher = (cloudLevel < localLevel);
		bool isLocalLevelProgressHigher = (cloudLevelProgress < localLevelProgress);
		
		_chooseCloud = true;
		
		// Check for loss of progress and confirm resolution
		if (isLocalLevelHigher || (cloudLevel == localLevel && isLocalLevelProgressHigher))
		{
			// Confirmation is needed when the local save is ahead. For example, cloud 10/50
			// against local 12/0 is lower by level; cloud 12/40 against local 12/60 is lower by
			// progress at the same level.
			AndroidShowConfirmChooseLowerSaveFromConflict(isCloudLevelHigher, isCloudLevelProgressHigher, isLocalLevelHigher, isLocalLevelProgressHigher);
		}
		else
		{
			// An equal or higher cloud save is applied without a second prompt.
			ResolveConflictWithCloud();
		}
	}
	
	private void AndroidCloudConflictCallback_SelectLocal()
	{
		ADebug.Log("DDD: AndroidCloudConflictCallback_SelectLocal()");

		// Parse level and progress from local and remote
		int cloudLevel = GetLevelFromSaveDescriptor(_conflictCloudDescriptor);
		float cloudLevelProgress = GetLevelProgressFromSaveDescriptor(_conflictCloudDescriptor);
		int localLevel = GetLevelFromSaveDescriptor(_conflictLocalDescriptor);
		float localLevelProgress = GetLevelProgressFromSaveDescriptor(_conflictLocalDescriptor);
		
		ADebug.Log("DDD: " + cloudLevel + " / " + cloudLevelProgress + " -> " + localLevel + " / " + localLevelProgress);
		
		bool isCloudLevelHigher = (cloudLevel > localLevel);
		bool isCloudLevelProgressHigher = (cloudLevelProgress > localLevelProgress);
		bool isLocalLevelHigher = (cloudLevel < localLevel);
		bool isLocalLevelProgressHigher = (cloudLevelProgress < localLevelProgress);
		
		_chooseCloud = false;
		
		// Check for loss of progress and confirm resolution
		if (isCloudLevelHigher || (cloudLevel == localLevel && isCloudLevelProgressHigher))
		{
			// The mirror of SelectCloud: asks first when the cloud save is ahead by level, or by
			// progress at the same level.
			AndroidShowConfirmChooseLowerSaveFromConflict(isCloudLevelHigher, isCloudLevelProgressHigher, isLocalLevelHigher, isLocalLevelProgressHigher);
		}
		else
		{
			ResolveConflictWithLocal();
		}
	}
	
	private void RestartGamePopup()
	{
		// Used after adopting the cloud id, so the game reloads with it.
		Env.Restart();
	}
	
	/// <summary>
	/// Takes the text between the first colon plus a space and the first comma. For "Lv: 12, Lv
	/// Progress: 37%" that is index 4 to 6, giving "12". It expects the shape built by
	/// GetSaveDescriptor.
	/// </summary>
	private int GetLevelFromSaveDescriptor(string saveDescriptor)
	{
		if (string.IsNullOrEmpty(saveDescriptor))
			return -1;
		
		int startIndex = saveDescriptor.IndexOf(":") + 2;
		int length = saveDescriptor.IndexOf(",") - startIndex;
		string level = saveDescriptor.Substring(startIndex, length);
		
		ADebug.Log("DDD: GetLevelFromSaveDescriptor(" + saveDescriptor + ") - TryParse(" + level + ", out)");
		int levelNumber = -1;
		if (Int32.TryParse(level, out levelNumber))
		{
			return levelNumber;
		}
		
		return -1;
	}
	
	private float GetLevelProgressFromSaveDescriptor(string saveDescriptor)
	{
		if (string.IsNullOrEmpty(saveDescriptor))
			return -1;
		
		// Takes the text from the last colon plus a space up to the percent sign. For "Lv: 12, Lv
		// Progress: 37%" that is index 21 to 23, giving "37" and returning 37.
		int startIndex = saveDescriptor.LastIndexOf(":") + 2;
		int length = saveDescriptor.IndexOf("%") - startIndex;
		string levelProgress = saveDescriptor.Substring(startIndex, length);
		
		ADebug.Log("DDD: GetLevelProgressFromSaveDescriptor(" + saveDescriptor + ") - TryParse(" + levelProgress + ", out)");
		float levelProgressFloat = -1;
		if (Single.TryParse(levelProgress, out levelProgressFloat))
		{
			return levelProgressFloat;
		}
		
		return -1;
	}

	private void ResolveConflictWithCloud()
	{
		Debug.Log("DDD: ResolveConflictWithCloud()");
		
		// For an internal conflict the cloud id replaces the local one and the game restarts;
		// otherwise the signed-in plugin is told to keep server data.
		if (_internalCloudConflictResolution)
		{
			_internalCloudConflictResolution = false;
			mTelbeToID =  _conflictSaveData;
			RestartGamePopup();
		}
		else
		{
			if (Zenmetor.Plugins.ASocial.Amazon.IsSignedIn())
			{
				Zenmetor.Plugins.ASocial.Amazon.ResolveConflictUsingServerData();
				// On Amazon the server data is parsed the same way as a cloud load and its value
				// is adopted as the local id.
				ParseCloudSaveOnLoad(Encoding.UTF8.GetString(Zenmetor.Plugins.ASocial.Amazon.GetServerData()));
				mTelbeToID = _conflictSaveData;
			}
			else if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
			{
				Zenmetor.Plugins.ASocial.PlayGameServices.ResolveConflict(true);
			}
		}
	}
	
	private void ResolveConflictWithLocal()
	{
		ADebug.Log("DDD: ResolveConflictWithLocal()");
		
		if (_internalCloudConflictResolution)
		{
			_internalCloudConflictResolution = false;
			// For an internal conflict the local id is uploaded, overwriting the cloud copy.
			CloudSave(mTelbeToID);
		}
		else
		{
			if (Zenmetor.Plugins.ASocial.Amazon.IsSignedIn())
			{
				// Amazon receives the current descriptor and id as the chosen local data.
				Zenmetor.Plugins.ASocial.Amazon.ResolveConflictUsingLocalData(GetSaveDescriptor(), Encoding.ASCII.GetBytes(mTelbeToID));
			}
			else if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
			{
				Zenmetor.Plugins.ASocial.PlayGameServices.ResolveConflict(false);
			}
		}
	}
	
	private void AndroidShowConfirmChooseLowerSaveFromConflict(bool isCloudLevelHigher, bool isCloudLevelProgressHigher, bool isLocalLevelHigher, bool isLocalLevelProgressHigher)
	{
		ADebug.Log("DDD: AndroidShowConfirmChooseLowerSaveFromConflict()");
		// Neither argument is used; the dialog text is fixed.
		StandardDialog.CreateYesNo("Are You Sure?", "You have selected a save with lower progress.\nDo you wish to continue with this save?", AndroidConfirmChooseLowerSaveCallback_Yes, AndroidConfirmChooseLowerSaveCallback_No);
	}
	
	private void AndroidConfirmChooseLowerSaveCallback_Yes()
	{
		ADebug.Log("DDD: AndroidConfirmChooseLowerSaveCallback_Yes() -> " + _chooseCloud);
		
		// Continues with the side stored in _chooseCloud when the player picked it.
		if (_chooseCloud)
		{
			ResolveConflictWithCloud();
		}
		else
		{
			ResolveConflictWithLocal();
		}
	}

	private void AndroidConfirmChooseLowerSaveCallback_No()
	{
		ADebug.Log("DDD: AndroidConfirmChooseLowerSaveCallback()");
		// "No" reopens the choice with the same cloud descriptor, so the player can pick again.
		ShowAndroidCloudConflictPopup(_conflictCloudDescriptor);
	}
	
	private void onLeaderboardScoresRetrieval(object sender, RetrievedLeaderboardScoresArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.onLeaderboardScoresRetrieval()");
	}
	
	private void onLeaderboardScoresNoData(object sender, RetrievedLeaderboardScoresArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.onLeaderboardScoresNoData()");
	}
	
	private void onLeaderboardScoresFailed(object sender, EventArgs args)
	{
		ADebug.Log("DDD: ASocial_Wrapper.onLeaderboardScoresFailed()");
	}
		
	/// <summary>
	/// The percentage defaults to 100. Amazon builds always send it; on PGS builds the update is
	/// dropped with a log line when not signed in.
	/// </summary>
	public void UpdateAchievementProgress(string achievementID, float percentageComplete = 100)
	{
		ADebug.Log("DDD: ASocial_Wrapper.UpdateAchievementProgress -> " + achievementID + " = " + percentageComplete + "%");
		
		if (Properties.IsBuildAmazon())
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateAchievementProgress -> Sending to Amazon -> " + achievementID + " = " + percentageComplete + "%");
			
			Amazon.UpdateProgress(achievementID, percentageComplete);
		}
		else
		{
			if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
			{
				ADebug.Log("DDD: ASocial_Wrapper.UpdateAchievementProgress -> Sending to Google -> " + achievementID + " = " + percentageComplete + "%");
				
				Zenmetor.Plugins.ASocial.PlayGameServices.UpdateProgress(achievementID, percentageComplete);
			}
			else
			{
				ADebug.Log("DDD: ASocial_Wrapper.UpdateAchievementProgress -> No data was sent.");
			}
		}
	}
	
	public void ShowAchievements()
	{
		ADebug.Log("DDD: ASocial_Wrapper.ShowAchievements()");
		
		if (Properties.IsBuildAmazon())
		{
			Amazon.ShowAchievements();
		}
		else
		{
			if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
			{
				Zenmetor.Plugins.ASocial.PlayGameServices.ShowAchievements();
			}
		}
	}
	
	private void AchievementUpdateHandler(object sender, EventArgs args) 
	{
		ADebug.Log("DDD: ASocial_Wrapper.AchievementUpdateHandler()");
	}
	
	/// <summary>
	/// Same routing as achievements: always sent on Amazon, and sent on PGS only while signed in.
	/// </summary>
	public void UpdateLeaderboardProgress(string leaderboardID, int score)
	{
		ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> " + leaderboardID + " = " + score);
		
		if (Properties.IsBuildAmazon())
		{
			ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> Sending to Amazon -> " + leaderboardID + " = " + score);
			
			Amazon.SubmitScore(leaderboardID, score);
		}
		else
		{
			if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
			{
				ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> Sending to Google Play -> " + leaderboardID + " = " + score);
				
				Zenmetor.Plugins.ASocial.PlayGameServices.SubmitScore(leaderboardID, score);
			}
			else
			{
				ADebug.Log("DDD: ASocial_Wrapper.UpdateLeaderboardProgress -> Not signed in. Leaderboard not updated.");
			}
		}
	}

	public void ShowLeaderboards()
	{
		ADebug.Log("DDD: ASocial_Wrapper.ShowLeaderboards()");
		
		if (Properties.IsBuildAmazon())
		{
			Amazon.ShowLeaderBoards();
		}
		else
		{
			if (Zenmetor.Plugins.ASocial.PlayGameServices.IsSignedIn)
			{
				Zenmetor.Plugins.ASocial.PlayGameServices.ShowLeaderboards();
			}
		}
	}
	
	private void LeaderboardUpdateHandler(object sender, EventArgs args) 
	{
		ADebug.Log("DDD: ASocial_Wrapper.LeaderboardUpdateHandler()");
	}
	
	private void Init()
	{
		ADebug.Log("DDD: ASocial_Wrapper.AndroidGameServicesManager.Init()");
		
		// Guards against a second initialization, which would register every handler twice.
		if (mHasInitialized == true)
		{
			return;
		}
		
		if (IsPgsSupported)
		{
			ADebug.Log("DDD: ASocial_Wrapper.AndroidGameServicesManager.Init -> GPGS Init");
			AddGPGSCallbacks();
			// Set again here because SignIn is not the only possible caller; the connection
			// callbacks clear it.
			mIsLoggingIn = true;
			PlayGameServices.Initialize(false, true, 7);
		}
		
		// Marked as initialized even when PGS is unsupported, so later SignIn calls do not retry
		// Init.
		mHasInitialized = true;
	}
	
	/// <summary>
	/// Each handler is added once per Init, and Init runs once per instance; RemoveGPGSCallbacks
	/// removes the same set.
	/// </summary>
	private void AddGPGSCallbacks()
	{
		PlayGameServices.onConnectedToPGSHandler += onConnectedToPGS;
		PlayGameServices.onConnectionToPGSFailed += onConnectionToPGSFailed;
		PlayGameServices.onCloudLoadSuccessHandler += onCloudLoadSuccess;
		PlayGameServices.onCloudPushSuccessHandler += onCloudPushSuccess;
		PlayGameServices.onCloudLoadSuccessPostConflictResolutionHandler += onCloudLoadSuccessPostConflictResolution;
		PlayGameServices.onCloudLoadNetworkErrorHandler += onCloudLoadNetworkError;
		PlayGameServices.onCloudConflictHandler += onCloudConflictHandler;
		PlayGameServices.onLeaderboardScoresRetrievalCompleteHandler += onLeaderboardScoresRetrieval;
		PlayGameServices.onLeaderboardScoresRetrievalCompleteNoDataHandler += onLeaderboardScoresNoData;
		PlayGameServices.onLeaderboardScoresRetrievalFailedHandler += onLeaderboardScoresFailed;
	}
	
	private void RemoveGPGSCallbacks()
	{
		// Uses the same condition under which Init added the handlers; removing a handler that was
		// never added leaves the event unchanged.
		if (IsPgsSupported)
		{
			PlayGameServices.onConnectedToPGSHandler -= onConnectedToPGS;
			PlayGameServices.onConnectionToPGSFailed -= onConnectionToPGSFailed;
			PlayGameServices.onCloudLoadSuccessHandler -= onCloudLoadSuccess;
			PlayGameServices.onCloudPushSuccessHandler -= onCloudPushSuccess;
			PlayGameServices.onCloudLoadSuccessPostConflictResolutionHandler -= onCloudLoadSuccessPostConflictResolution;
			PlayGameServices.onCloudLoadNetworkErrorHandler -= onCloudLoadNetworkError;
			PlayGameServices.onCloudConflictHandler -= onCloudConflictHandler;
			PlayGameServices.onLeaderboardScoresRetrievalCompleteHandler -= onLeaderboardScoresRetrieval;
			PlayGameServices.onLeaderboardScoresRetrievalCompleteNoDataHandler -= onLeaderboardScoresNoData;
			PlayGameServices.onLeaderboardScoresRetrievalFailedHandler -= onLeaderboardScoresFailed;
		}
	}
}
