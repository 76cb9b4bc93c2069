/*
 * Moves the game's downloadable asset-bundle packs through a fixed chain of states, advancing at
 * most one state per Update. StartGame stores the idle callback and the localization-only flag,
 * then enters Start. Entering a state runs its handler, which either calls CompleteState at once
 * or hands DLC.Check or DLC.Load a callback that completes it later. The next Update sees
 * _stateCompleted and moves on, until Idle invokes the callback once. Any DLC error moves to
 * Error, which has no outgoing transition, so the flow halts there unless the loading-error
 * dialog's retry re-enters CheckStatus.
 */
using static Zenmetor.AssetBundles.IndexInfo;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using System;
using System.Collections.Generic;
using DLC;

namespace Services
{
    public class DLCFlow : Service
    {
        /// <summary>
        /// Calls to Logger inside DLCFlow bind to this nested class, so its messages go out under
        /// the name set here rather than through any outer Logger type.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.Flow");
            }

        }

        /// <summary>
        /// Member order is not the flow order; the transitions live in UpdateState. Error is the
        /// first member, so it is value 0 and the default of _state.
        /// </summary>
        private enum State
        {
            Error,
            Idle,
            Start,
            CollectPacks,
            CheckStatus,
            CollectPacksForLoading,
            CollectPacksFromInventory,
            CollectPacksFromStore,
            CollectPacksLocalization,
            Load
        }

        /// <summary>
        /// Starts as Error because that is the enum default, so Update before StartGame changes
        /// nothing.
        /// </summary>
        private State _state;

        /// <summary>
        /// Cleared on entering each state and set by CompleteState; UpdateState advances only while
        /// it is true.
        /// </summary>
        private bool _stateCompleted;

        /// <summary>
        /// Read only when leaving CheckStatus, to skip the inventory and store collection.
        /// </summary>
        private bool _processLocalizationOnly;

        private DLC.DLC _dlc;

        /// <summary>
        /// Invoked at most once per StartGame, on reaching Idle.
        /// </summary>
        private Action _onIdleHandler;

        public DLC.DLC dlc
        {
			get
			{
				return _dlc;
			}
        }

        /// <summary>
        /// The subscription is made once here, so an error raised by any DLC call goes through
        /// OnError.
        /// </summary>
        public DLCFlow()
        {
			_dlc = new DLC.DLC();
            _dlc.OnError += OnError;
        }

        /// <summary>
        /// Calling this again restarts the chain from Start and replaces any callback that has not
        /// fired yet.
        /// </summary>
        public void StartGame(bool processLocalizationOnly, Action onGameStateSequenceCompleted)
        {
            _onIdleHandler = onGameStateSequenceCompleted;
            _processLocalizationOnly = processLocalizationOnly;
            SetState(State.Start);
        }

        public override void Update()
        {
            base.Update();
            UpdateState();
        }

        /// <summary>
        /// While in Load, progress is logged on every call, before the completion check. Once a
        /// state is complete, exactly one transition happens and the method returns. With the flag
        /// false the chain runs Start, CollectPacks, CheckStatus, CollectPacksForLoading,
        /// CollectPacksFromInventory, CollectPacksFromStore, CollectPacksLocalization, Load, Idle.
        /// With the flag true it goes from CheckStatus straight to CollectPacksLocalization. Idle
        /// and Error have no case, so they stay put.
        /// </summary>
        private void UpdateState()
        {
            if (_state == State.Load)
            {
                UpdateLoading();
            }
            if (_stateCompleted)
            {
                switch (_state)
                {
                    case State.Start:
                        {
                            SetState(State.CollectPacks);
                            return;
                        }
                    case State.CollectPacks:
                        {
                            SetState(State.CheckStatus);
                            return;
                        }
                    case State.CheckStatus:
                        {
                            if (_processLocalizationOnly)
                            {
                                this.SetState(State.CollectPacksLocalization);
                                return;
                            }
                            this.SetState(State.CollectPacksForLoading);
                            return;
                        }
                    case State.CollectPacksForLoading:
                        {
                            SetState(State.CollectPacksFromInventory);
                            return;
                        }
                    case State.CollectPacksFromInventory:
                        {
                            SetState(State.CollectPacksFromStore);
                            return;
                        }
                    case State.CollectPacksFromStore:
                        {
                            SetState(State.CollectPacksLocalization);
                            return;
                        }
                    case State.CollectPacksLocalization:
                        {
                            SetState(State.Load);
                            return;
                        }
                    case State.Load:
                        {
                            SetState(State.Idle);
                            return;
                        }
                }
            }
        }

        /// <summary>
        /// The entry handler runs before this returns, so a state that completes synchronously is
        /// already marked complete here. Its transition still waits for the next Update.
        /// </summary>
        private void SetState(State state)
        {
            this._state = state;
            StartState();
        }

        private void StartState()
        {
            Logger.Info("state started -> {0}", _state);
            LoadingLogger.Info("DLCFlow.StartState" + _state);
            // This must come before the handler runs; otherwise the handler's own CompleteState
            // call would be overwritten.
            this._stateCompleted = false;
            switch (this._state)
            {
                case State.Idle:
                    this.OnIdle();
                    break;
                case State.Start:
                    this.Start();
                    break;
                case State.CollectPacks:
                    this.CollectPacks();
                    break;
                case State.CheckStatus:
                    this.CheckStatus();
                    break;
                case State.CollectPacksForLoading:
                    this.CollectPacksForLoading();
                    break;
                case State.CollectPacksFromInventory:
                    this.CollectPacksFromInventory();
                    break;
                case State.CollectPacksFromStore:
                    this.CollectPacksFromStore();
                    break;
                case State.CollectPacksLocalization:
                    this.CollectPacksLocalization();
                    break;
                case State.Load:
                    this.Load();
                    break;
            }
        }

        /// <summary>
        /// Only marks the state done. The move to the next state happens in a later UpdateState,
        /// not here.
        /// </summary>
        private void CompleteState()
        {
            this._stateCompleted = true;
            Logger.Info("state completed -> {0}", _state);
        }

        private void Start()
        {
            CompleteState();
        }

        /// <summary>
        /// Chooses the online or offline pack provider from Env.props.Online; both are built over
        /// one shared size provider. DLC.Init runs each time the chain passes through this state.
        /// </summary>
        private void CollectPacks()
        {
            DLC.IAssetBundlePacksSizeProvider abTestingPacksSizeProvider = new DLC.ABTestingPacksSizeProvider();
            DLC.IAssetBundlePacksProvider assetBundlePacksProvider = null;
            if (Env.props.Online)
            {
                assetBundlePacksProvider = new DLC.ABTestingPacksProvider(abTestingPacksSizeProvider);
            }
            else
            {
                assetBundlePacksProvider = new DLC.ABTestingPacksProviderOffline(abTestingPacksSizeProvider);
            }
            _dlc.Init(assetBundlePacksProvider);
            CompleteState();
        }

        /// <summary>
        /// Completes only when DLC calls OnCheckStatusComplete. A failure arrives through OnError
        /// instead.
        /// </summary>
        private void CheckStatus()
        {
			_dlc.Check(OnCheckStatusComplete);
        }

        private void CollectPacksForLoading()
        {
			_dlc.AddPacksToLoad();
            CompleteState();
        }

        /// <summary>
        /// Queues the pack of each equipped weapon whose pack_id is non-empty and whose pack is
        /// NotPresent or Outdated. Weapons with other statuses, or with a null or empty pack id,
        /// add nothing.
        /// </summary>
        private void CollectPacksFromInventory()
        {
            InventoryRef inventory = Env.play.rules.gameState.Inventory;
            List<string> equippedWeaponIds = inventory.GetEquippedWeaponIds();
            foreach (string weaponId in equippedWeaponIds)
            {
                string pack_id = Env.play.reference.Get<PlayerWeaponRef>(weaponId).pack_id;
                if (pack_id != null && pack_id.Length > 0)
                {
                    DLC.AssetBundlePack.Status packStatus = _dlc.GetPackStatus(pack_id);
                    if (packStatus == DLC.AssetBundlePack.Status.NotPresent || packStatus == DLC.AssetBundlePack.Status.Outdated)
                    {
                        Logger.Info("weapon \"{0}\" in inventory, but it's pack \"{1}\" is not present -> will be loaded", weaponId, pack_id);
						_dlc.AddPackToLoad(pack_id);
                    }
                }
            }
            CompleteState();
        }

        /// <summary>
        /// Applies the same status filter to the pack of every store item in the reference data,
        /// whether or not the player owns it.
        /// </summary>
        private void CollectPacksFromStore()
        {
            List<StoreItemRef> all = Env.play.reference.GetAll<StoreItemRef>();
            foreach (StoreItemRef storeItem in all)
            {
                string pack_id = storeItem.Get_pack_id();
                if (pack_id != null && pack_id.Length > 0)
                {
                    DLC.AssetBundlePack.Status packStatus = _dlc.GetPackStatus(pack_id);
                    if (packStatus == DLC.AssetBundlePack.Status.NotPresent || packStatus == DLC.AssetBundlePack.Status.Outdated)
                    {
                        Logger.Info("Store item \"{0}\" uses pack \"{1}\" -> will be loaded", storeItem.id, pack_id);
						_dlc.AddPackToLoad(pack_id);
                    }
                }
            }
            CompleteState();
        }

        /// <summary>
        /// Takes the first localization pack containing the current locale, falling back to one
        /// containing "en". Unlike the inventory and store states, it queues the pack without
        /// checking its status.
        /// </summary>
        private void CollectPacksLocalization()
        {
            List<PackRef> all = Env.play.reference.GetAll<PackRef>();
            List<PackRef> localizationPacks = all.FindAll((PackRef pack) => pack.IsLocalization());
            string locale = Zenmetor.Localization.Strings.Locale;
            PackRef localizationPack = localizationPacks.Find((PackRef pack) => pack.ContainsLocale(locale));
            if (localizationPack == null)
            {
                Logger.Warn("Locale \"{0}\" was not found, using default \"{1}\"", locale, "en");
                localizationPack = localizationPacks.Find((PackRef pack) => pack.ContainsLocale("en"));
            }
			// If no localization pack contains the locale or "en", localizationPack is null here and this
			// line throws.
			_dlc.AddPackToLoad(localizationPack.id);
            CompleteState();
        }

        /// <summary>
        /// Completion arrives through OnLoadComplete; errors during loading go to OnError while
        /// _state is still Load.
        /// </summary>
        private void Load()
        {
			_dlc.Load(OnLoadComplete);
        }

        /// <summary>
        /// Reports only the pack named by packIDOnLoad, once per Update while the state is Load.
        /// </summary>
        private void UpdateLoading()
        {
            Logger.Info("load pack " + _dlc.packIDOnLoad + " progress = " + _dlc.GetLoadingProgress(_dlc.packIDOnLoad));
        }

        /// <summary>
        /// The loading dialog is created while _state is still Load. SetState(Error) then stops the
        /// chain until the dialog's button runs.
        /// </summary>
        private void OnError(Error error)
        {
            Logger.Info("error {0} in state {1}", error, _state);
            if (_state == State.Load)
            {
                OnLoadingError();
            }
            SetState(State.Error);
        }

        /// <summary>
        /// Retry resumes at CheckStatus, not Start. The providers set up by CollectPacks are kept,
        /// and the collection states run again before Load.
        /// </summary>
        private void OnLoadingError()
        {
            LoadingScreen.HideImmediately();
            StandardDialog.CreateWithButton("DLC status", "Error during bundles loading", delegate ()
            {
                SetState(State.CheckStatus);
                LoadingScreen.ShowBootLoading();
            }, "RETRY");
        }

        private void OnCheckStatusComplete()
        {
            CompleteState();
        }

        private void OnLoadComplete()
        {
            CompleteState();
        }

        /// <summary>
        /// The handler is cleared after it runs, so reaching Idle again without a new StartGame
        /// invokes nothing.
        /// </summary>
        private void OnIdle()
        {
            if (_onIdleHandler != null)
            {
                _onIdleHandler();
                _onIdleHandler = null;
            }
        }
    }
}
