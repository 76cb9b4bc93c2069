/*
 * Runs game start-up as a static hub. Every service is created through StartupService, kept in one
 * list and driven by Update, OnApplicationPause and DrawUnityGUI. Boot is a chain of steps:
 * Startup, StartUpdateFlow, StartDCPUpdate, StartGameloadFlow, LoadPlayState, OnStateLoaded,
 * PrepareToStartGameplay, then ProcessDLC or StartGamePlay. Most steps are passed on as success,
 * response or completion callbacks. The shared flags pick the branches and keep started services
 * from being started again, since StartupService throws on a second start. Restart re-enters the
 * chain at StartUpdateFlow and SoftRestart at StartGameloadFlow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Services.Network;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using Services;

public static class Env
{
	/// <summary>
	/// Shared state bits that steer the boot chain. EnvRunning gates the per-frame calls,
	/// GameServicesStarted and SessionStarted guard one-time service starts, GameplayRunning marks
	/// a load in progress, and SkipDLC set by SoftRestart skips DLC for one pass.
	/// </summary>
	public static FlagsWrapper<EnvFlags> flags = new FlagsWrapper<EnvFlags>();
	public static string version;
	public static Events events;
	public static QualitySettingsService qualitySettings;
	public static GameProperties props;
	public static Play play;
	public static Overrides overrides;
	public static TelbeTo telbeto;
	public static CGS cgs;
	public static IAPs iaps;
	public static Netflow netflow;
	public static SessionWriter sessionWriter;
	public static RealTime realTime;
	public static ServerTime serverTime;
	public static RateMe rateMe;
	public static PlayTime playTime;
	public static AutoRestarter autoRestarter;
	public static Mail mail;
	public static MailDispatcher mailDispatcher;
	public static Watchdog watchdog;
	public static NetworkWatchdog networkWatchdog;
	public static Energy energy;
	public static SupplyCollector supplyCollector;
	public static Offers offers;
	public static Leaderboards leaderboards;
	public static Tutorial tutorial;
	public static ContextualTutorial contextualTutorial;
	public static Player player;
	public static Compatibility compatibility;
	public static Kontagent kontagent;
	public static AdX adx;
	public static Nanigans nanigans;
	public static Playhaven playhaven;
	public static VideoAds videoAds;
	public static TrialPay trialPay;
	public static ChartBoost chartBoost;
	public static Notifications notifications;
	public static StaticData staticData;
	public static Achievements achievements;
	public static HelpShift helpShift;
	public static DLCFlow dlc;
	public static IDs ids = new IDs();
	public static bool isBankOpen;
	public static bool isSidePanel;
	public static bool isPause;
	public static bool pauseAction;
	public static bool isContinue;
	public static bool isBattleLog;
	public static bool isOfferWallClosed;
	public static bool isTutorialText;
	public static bool isVIPText;
	/// <summary>
	/// Created anew by each Startup that gets past the compatibility check.
	/// </summary>
	public static Dictionary<string, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs> androidreceipt;
	public static string ab_group = "Unresolved";
	/// <summary>
	/// Stays null until something assigns it; being nullable keeps the unset state apart from
	/// false.
	/// </summary>
	public static bool? canAvoidMaintenance = null;
	public static bool pvpLockedByThrottle = false;

	/// <summary>
	/// True only when the loaded properties allow online play and the connection status is WWAN or
	/// WiFi; any other status gives false. Reading it before props is assigned, as Startup does,
	/// throws a NullReferenceException.
	/// </summary>
	public static bool Online
	{
		get
		{
			if (!props.Online)
			{
				return false;
			}
			switch (Zenmetor.Platform.Networking.connectionStatus)
			{
				case Zenmetor.Platform.Networking.InternetConnectionStatus.WWAN:
				case Zenmetor.Platform.Networking.InternetConnectionStatus.WiFi:
					return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Registry of running services: StartupService adds to it, ShutdownService removes from it,
	/// and the per-frame methods walk it.
	/// </summary>
	private static List<Service> services = new List<Service>();
	/// <summary>
	/// Invoked after every service's Update on each Update call while EnvRunning is set.
	/// </summary>
	public static Action OnUpdate;

	public static void Startup()
	{
		LoadingLogger.Info("Env.Startup");
		UnityEngine.Application.targetFrameRate = 60;
		UnityEngine.Screen.sleepTimeout = UnityEngine.SleepTimeout.NeverSleep;
		// The properties are reloaded on every call, even when the EnvRunning check below returns
		// early, so a repeated Startup refreshes props but starts nothing.
		props = GameProperties.Load();
		if (flags.Has(EnvFlags.EnvRunning))
		{
			return;
		}
		flags.Set(EnvFlags.EnvRunning);
		// Offline builds set these flags before any service starts, so the proxy choices below and
		// in StartMailService pick the offline variants, and GameplayRunning starts out set.
		if (!props.Online)
		{
			flags.Set(EnvFlags.UsesOfflineProxy);
			flags.Set(EnvFlags.SkipDCP);
			flags.Set(EnvFlags.SaveProgressionInOfflineBuild);
			flags.Set(EnvFlags.GameplayRunning);
		}
		compatibility = StartupService<Compatibility>();
		// An unsupported device stops start-up here, clears EnvRunning and shuts the check down, so
		// Update, pause and GUI calls do nothing and a later Startup call checks again.
		if (!compatibility.CheckDeviceCompatibility())
		{
			StandardDialog.Create(Zenmetor.Localization.Strings.GetString("DEVICE NOT SUPPORTED"), Zenmetor.Localization.Strings.GetString("THE IPOD TOUCH (4TH GENERATION) IS NOT SUPPORTED AT THIS TIME, DUE TO MEMORY REQUIREMENTS"));
			flags.Reset(EnvFlags.EnvRunning);
			// Removing Compatibility from the registry is what lets the next Startup create it
			// again without StartupService throwing.
			ShutdownService(compatibility);
			return;
		}
		qualitySettings = StartupService<QualitySettingsService>();
		networkWatchdog = StartupService<NetworkWatchdog>();
		kontagent = StartupService<Kontagent>();
		netflow = StartupService<Netflow>();
		// Both the telbeto and the cgs proxies follow UsesOfflineProxy, so they must stay in step
		// with each other and with the mail proxy.
		telbeto = (!flags.Has(EnvFlags.UsesOfflineProxy)) ? StartupService<TelbeTo>() : StartupService<TelbeToOffline>();
		cgs = ((!flags.Has(EnvFlags.UsesOfflineProxy)) ? StartupService<CGS>() : StartupService<CGSOffline>());
		sessionWriter = StartupService<SessionWriter>();
		play = StartupService<Play>();
		realTime = StartupService<RealTime>();
		serverTime = StartupService<ServerTime>();
		overrides = StartupService<Overrides>();
		events = StartupService<Events>();
		dlc = StartupService<DLCFlow>();
		achievements = StartupService<Achievements>();
		isBankOpen = false;
		isSidePanel = false;
		isPause = false;
		pauseAction = false;
		isContinue = false;
		isBattleLog = false;
		isOfferWallClosed = false;
		isTutorialText = false;
		isVIPText = false;
		androidreceipt = new Dictionary<string, Zenmetor.Plugins.AInAppPurchase.ReceiptReceivedEventArgs>();
		SysInfoLogger.LogSysInfo();
		Logging.DefaultFormatter = new LogTimeStamper();
		StartUpdateFlow();
	}

	private static void StartUpdateFlow()
	{
		LoadingLogger.Info("Env.StartUpdateFlow");
		// Any loading screen is dropped at once before the boot loading screen is shown;
		// SoftRestart does the same before its own reload.
		LoadingScreen.HideImmediately();
		LoadingScreen.ShowBootLoading();
		// The next step, StartDCPUpdate, runs only from this operation's OnSucceed callback, and
		// StartGameloadFlow likewise only from DCPUpdate's.
		netflow.ExecuteOperation(new TelbeToInit
		{
			OnSucceed = delegate
			{
				StartDCPUpdate();
			}
		});
	}

	private static void StartDCPUpdate()
	{
		LoadingLogger.Info("Env.StartDCPUpdate");
		AJavaTools.UI.StopIndeterminateProgress();
		netflow.ExecuteOperation(new DCPUpdate
		{
			OnSucceed = delegate
			{
				StartGameloadFlow();
			}
		});
	}

	private static void StartGameloadFlow()
	{
		LoadingLogger.Info("Env.StartGameloadFlow");
		// A Restart comes back through here. The flag stops these still-registered services from
		// being started again, which StartupService would reject with an exception.
		if (!flags.Has(EnvFlags.GameServicesStarted))
		{
			iaps = StartupService<IAPs>();
			adx = StartupService<AdX>();
			rateMe = StartupService<RateMe>();
			playTime = StartupService<PlayTime>();
			nanigans = StartupService<Nanigans>();
			notifications = StartupService<Notifications>();
			playhaven = StartupService<Playhaven>();
			chartBoost = StartupService<ChartBoost>();
			staticData = StartupService<StaticData>();
			player = StartupService<Player>();
			helpShift = StartupService<HelpShift>();
			flags.Set(EnvFlags.GameServicesStarted);
		}
		LoadPlayState();
	}

	private static void LoadPlayState()
	{
		LoadingLogger.Info("Env.LoadPlayState");
		// Clearing these first makes SyncMailLeaderboards return at once and marks the game as not
		// started while the state request is pending.
		flags.Reset(EnvFlags.PlayStateLoaded);
		flags.Reset(EnvFlags.GameStarted);
		// The first load sends startSession and starts the session-bound services. SessionStarted
		// is set at the end of that handler, so every later load, after Restart or SoftRestart,
		// takes the Cmd_load branch, which starts no services.
		if (!flags.Has(EnvFlags.SessionStarted))
		{
			cgs.SendCmd_startSession(new Zenmetor.ContractKiller3.Game.Server.Cmd_startSession.Request.Parameters(), delegate(Zenmetor.ContractKiller3.Game.Server.Cmd_startSession.Response response)
			{
				GlobalLogger.Info("CK3 TELBETO: LOADED NEW SESSION PLAYSTATE.");
				play.AssignGameState(response.data);
				ids.cgsBuildTag = response.buildTag;
				// Mail and leaderboards start before OnStateLoaded, which calls
				// leaderboards.UpdateLeaderboards; mailDispatcher is polled later by StartGamePlay
				// and SyncMailLeaderboards.
				StartMailService();
				watchdog = StartupService<Watchdog>();
				energy = StartupService<Energy>();
				supplyCollector = StartupService<SupplyCollector>();
				offers = StartupService<Offers>();
				autoRestarter = StartupService<AutoRestarter>();
				StartLeaderboardsService();
				contextualTutorial = StartupService<ContextualTutorial>();
				playhaven.InitPushNotifications();
				OnStateLoaded(response.serverTime, response.activeLeaderboards, response.lastLeaderboardSync);
				flags.Set(EnvFlags.SessionStarted);
				flags.Reset(EnvFlags.GameplayRunning);
				ADebug.Log("DDD: Set isGameLoaded to true");
				CustomAndroidUtils.isGameLoaded = true;
			});
		}
		else
		{
			cgs.SendCmd_load(new Zenmetor.ContractKiller3.Game.Server.Cmd_load.Request.Parameters(), delegate(Zenmetor.ContractKiller3.Game.Server.Cmd_load.Response response)
			{
				GlobalLogger.Info("CK3 TELBETO: RE-LOADED PLAYSTATE.");
				play.AssignGameState(response.data);
				// A reload sends the energy bars out as a message; the first load sends none.
				GameMessenger.Get<MessageEnergyChanged>().Send(response.data.PlayerData.EnergyBars);
				OnStateLoaded(response.serverTime, response.activeLeaderboards, response.lastLeaderboardSync);
			});
		}
	}

	private static void OnStateLoaded(DateTime serverTime, List<Zenmetor.ContractKiller3.Game.Server.LeaderboardInfo> activeLeaderboards, DateTime lastLeaderboardSync)
	{
		// Leaderboard parameters and the game rules are refreshed from the response first. The
		// player service is then rebuilt from play.rules.gameState and the server clock updated.
		play.rules.UpdateLeaderboardsParams(activeLeaderboards, lastLeaderboardSync);
		leaderboards.UpdateLeaderboards(activeLeaderboards);
		play.rules.StartGame();
		UpdatePlayerService();
		kontagent.AssignPlaystate(play.rules.gameState);
		Env.serverTime.UpdateServerTime(serverTime);
		// PlayStateLoaded set together with GameplayRunning cleared is the state in which
		// SyncMailLeaderboards syncs leaderboards.
		flags.Set(EnvFlags.PlayStateLoaded);
		flags.Reset(EnvFlags.GameplayRunning);
		// Lost IAP transactions are restored first, then the netflow queue is flushed, and only
		// the flush callback moves on to PrepareToStartGameplay.
		iaps.RestoreLostTransactionsIfAny(delegate
		{
			netflow.FlushOperationsQueue(PrepareToStartGameplay);
		});
	}

	public static void SyncMailLeaderboards(Action onComplete)
	{
		// Before any play state is loaded, or while a reload is pending, the callback runs at once
		// and mail is not polled.
		if (!flags.Has(EnvFlags.PlayStateLoaded))
		{
			onComplete.InvokeEvent();
			return;
		}
		mailDispatcher.Poll();
		// Leaderboards sync only while GameplayRunning is clear. During a restart, which sets that
		// flag, onComplete runs straight after the mail poll.
		if (!flags.Has(EnvFlags.GameplayRunning) && flags.Has(EnvFlags.PlayStateLoaded))
		{
			GlobalLogger.Info("CK3 TELBETO: RE-LOADED PLAYSTATE.");
			leaderboards.SyncIfNeeded(onComplete, true);
		}
		else
		{
			onComplete.InvokeEvent();
		}
	}

	private static void PrepareToStartGameplay()
	{
		// SoftRestart sets SkipDLC, so a soft restart goes straight to StartGamePlay without
		// ProcessDLC.
		if (!flags.Has(EnvFlags.SkipDLC))
		{
			ProcessDLC();
		}
		else
		{
			StartGamePlay();
		}
		// Cleared on both branches, right after ProcessDLC starts and before its callback runs, so
		// the skip covers one pass only.
		flags.Reset(EnvFlags.SkipDLC);
	}

	private static void UpdatePlayerService()
	{
		LoadingLogger.Info("Env.UpdatePlayerService");
		// Restart followed by Init rebuilds the player from the current reference data and game
		// state on every load, first or reload.
		player.Restart();
		player.Init(play.reference, play.rules.gameState);
	}

	private static void StartMailService()
	{
		mailDispatcher = StartupService<MailDispatcher>();
		mailDispatcher.MailReceived += new EventHandler<MailReceivedEventArgs>(mailDispatcher_MailReceived);
		mailDispatcher.MailRecieveFailed += delegate
		{
			GameMessenger.Get<MessageMailReceiveFailed>().Send();
		};
		// Picks the offline mail proxy under the same flag as telbeto and cgs.
		mail = ((!flags.Has(EnvFlags.UsesOfflineProxy)) ? StartupService<Mail>() : StartupService<MailOffline>());
		mail.OnUnreadMailCountChanged += OnUnreadMailCountChanged;
	}

	private static void StartPartnersServices()
	{
	}

	private static void StartLeaderboardsService()
	{
		leaderboards = StartupService<Leaderboards>();
		leaderboards.Init();
	}

	public static void UpdateTutorialService()
	{
		// Keeps the tutorial service in step with the game state. It is started when the tutorial
		// is in progress and not running, and shut down and nulled when it is over. The null check
		// stops StartupService from throwing on a second start.
		if (play.rules.gameState.TutorialData.InProgress())
		{
			if (tutorial == null)
			{
				tutorial = StartupService<Tutorial>();
			}
		}
		else if (tutorial != null)
		{
			ShutdownService(tutorial);
			tutorial = null;
		}
	}

	private static void ProcessDLC()
	{
		LoadingLogger.Info("Env.ProcessDLC");
		dlc.StartGame(!props.UseAssetBundles, delegate
		{
			// Assigning Locale to itself is not a no-op when it is a property: its setter runs
			// again.
			Strings.Locale = Strings.Locale;
			StartGamePlay();
		});
	}

	private static void StartGamePlay()
	{
		LoadingLogger.Info("Env.StartGame");
		playTime.ResetTimeScale();
		flags.Set(EnvFlags.GameStarted);
		// Tutorial state is settled first because every branch below depends on whether tutorial
		// is null.
		UpdateTutorialService();
		// Without a tutorial, playhaven's game-launch content is queued and mail is polled. With
		// one, tutorial.Continue runs instead of loading the menu, and netflow exception handling
		// is not enabled here.
		if (tutorial == null)
		{
			playhaven.SetNextPlayhavenOnGUI(playhaven.GameLaunch);
			mailDispatcher.Poll();
		}
		ScreensManager.PreloadUI();
		if (tutorial != null)
		{
			tutorial.Continue();
		}
		else
		{
			netflow.EnableExceptionsHandling();
			LevelLoader.LoadMenu();
		}
	}

	/// <summary>
	/// Full restart: drops loaded state, shuts down telbeto and runs the whole update flow again, DCP
	/// included. Services started earlier stay registered.
	/// </summary>
	public static void Restart()
	{
		flags.Reset(EnvFlags.PlayStateLoaded);
		flags.Reset(EnvFlags.GameStarted);
		// GameplayRunning marks a reload in progress; OnStateLoaded clears it again.
		flags.Set(EnvFlags.GameplayRunning);
		cgs.Restart();
		netflow.Restart();
		if (tutorial != null)
		{
			tutorial.Restart();
		}
		if (iaps != null)
		{
			iaps.EndIAPs();
			iaps.Restart();
		}
		if (telbeto != null)
		{
			telbeto.Shutdown();
		}
		if (staticData != null)
		{
			staticData.Restart();
		}
		if (mail != null)
		{
			mail.Reset();
		}
		// Level 0 is treated as the boot scene here: LoadBoot is skipped when that level is
		// already loaded.
		if (UnityEngine.Application.loadedLevel != 0)
		{
			LevelLoader.LoadBoot();
		}
		UIElement.manager.ClearCache();
		version = string.Empty;
		// GameServicesStarted and SessionStarted stay set, so the rerun starts no new game
		// services and reloads state through Cmd_load.
		StartUpdateFlow();
	}

	public static void SoftRestart()
	{
		// Unlike Restart, telbeto is not shut down, version is kept, and the flow re-enters at
		// StartGameloadFlow, skipping TelbeToInit and DCPUpdate; SkipDLC also skips ProcessDLC.
		LoadingScreen.HideImmediately();
		LoadingScreen.ShowBootLoading();
		flags.Reset(EnvFlags.PlayStateLoaded);
		flags.Reset(EnvFlags.GameStarted);
		flags.Set(EnvFlags.GameplayRunning);
		flags.Set(EnvFlags.SkipDLC);
		cgs.Restart();
		netflow.Restart();
		if (tutorial != null)
		{
			tutorial.Restart();
		}
		if (iaps != null)
		{
			iaps.EndIAPs();
			iaps.Restart();
		}
		if (staticData != null)
		{
			staticData.Restart();
		}
		if (mail != null)
		{
			mail.Reset();
		}
		if (dlc != null)
		{
			dlc.dlc._tempSetAsNotPresent();
		}
		if (UnityEngine.Application.loadedLevel != 0)
		{
			LevelLoader.LoadBoot();
		}
		UIElement.manager.ClearCache();
		// After one real-time second, any connection status other than Offline continues the load.
		// Offline shows a retry dialog whose retry runs SoftRestart again, so each retry repeats
		// the full reset.
		new ActionSequence(new ActionDelayRealtimeSec(1f), new ActionCall(delegate
		{
			if (Zenmetor.Platform.Networking.connectionStatus != Zenmetor.Platform.Networking.InternetConnectionStatus.Offline)
			{
				StartGameloadFlow();
			}
			else
			{
				NetworkErrorDesc networkErrorDesc = new NetworkErrorDesc();
				networkErrorDesc.caption = Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR");
				networkErrorDesc.message = Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN");
				networkErrorDesc.dialogType = Zenmetor.ContractKiller3.ErrorDialogType.Retry;
				networkWatchdog.ErrorDispatch(networkErrorDesc, SoftRestart);
			}
		})).Start();
	}

	public static void Update()
	{
		if (!flags.Has(EnvFlags.EnvRunning))
		{
			return;
		}
		// Iterates a copy so that a service which starts or shuts down services during its call
		// does not break the loop; a List enumerator would throw on such a change.
		foreach (Service service in services.ToArray())
		{
			service.Update();
		}
		OnUpdate.InvokeEvent();
	}

	public static void OnApplicationPause(bool pause)
	{
		if (!flags.Has(EnvFlags.EnvRunning))
		{
			return;
		}
		foreach (Service service in services.ToArray())
		{
			service.OnApplicationPause(pause);
		}
	}

	public static void OnOverrideChanged()
	{
		// Reference data is refreshed before the change message is sent.
		play.RefreshAllReferences();
		GameMessenger.Get<MessageOverrideChanged>().Send();
	}

	private static void OnUnreadMailCountChanged()
	{
		GameMessenger.Get<MessageUnreadMailCountChanged>().Send();
	}

	private static void mailDispatcher_MailReceived(object sender, MailReceivedEventArgs e)
	{
		GameMessenger.Get<MessageMailReceived>().Send(e.Messages);
	}

	public static void DrawUnityGUI()
	{
		if (!flags.Has(EnvFlags.EnvRunning))
		{
			return;
		}
		foreach (Service service in services.ToArray())
		{
			service.DrawUnityGUI();
		}
	}

	public static T StartupService<T>() where T : Service
	{
		LoadingLogger.Info("Env.StartupService " + typeof(T));
		// OfType<T> also matches instances of types derived from T, so a registered subclass
		// counts as T already running.
		T service = services.OfType<T>().FirstOrDefault();
		if (service == null)
		{
			service = (T)Activator.CreateInstance(typeof(T));
			// The instance is added before StartUp runs, so it stays registered even if StartUp
			// throws, and a later start of the same type then throws.
			services.Add(service);
			service.StartUp();
		}
		else
		{
			// Starting an already registered type always throws; callers guard against this with
			// flags or null checks.
			throw new Exception("Services cannot be runned twice");
		}
		return service;
	}

	public static void ShutdownService(Service service)
	{
		// ShutDown runs before removal. A service not in the list is still shut down, and Remove
		// then does nothing.
		service.ShutDown();
		services.Remove(service);
	}

	public static void ShutdownTutorial()
	{
		// Requires a running tutorial: with tutorial null, ShutdownService throws a
		// NullReferenceException at service.ShutDown.
		ShutdownService(tutorial);
		tutorial = null;
	}
}
