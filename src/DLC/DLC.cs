/*
 * Coordinates all packs as one batch. Init gets the packs from a provider and subscribes to each
 * pack's OnSuccess and OnFail. Check passes every pack its hash from the super pack data and
 * expects one success per pack. AddPacksToLoad and AddPackToLoad fill a stack, and Load works
 * through it one pack at a time. The shared _operationsLeft counter counts successes down and runs
 * the completion handler and the caller's action at zero; a failure instead clears the load queue
 * and raises OnError without touching the counter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Zenmetor.AssetBundles;
using UnityEngine;

namespace DLC
{
    public class DLC
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.DLC");
            }
        }

        /// <summary>
        /// Written into DownloadManager by the constructor, so creating a DLC limits downloading to
        /// one thread.
        /// </summary>
        private const int DOWNLOADING_THREAD_COUNT = 1;
        public event Action<IndexInfo.Error> OnError;

        /// <summary>
        /// Until SetSuperPackData runs, every hash lookup returns null and each pack runs a full
        /// check.
        /// </summary>
        private SuperPack _superPack = SuperPack.Empty;

        private List<IAssetBundlePack> _packs;
        private Stack<IAssetBundlePack> _packsToLoad;

        /// <summary>
        /// Empty when idle or after a failure. LoadNextPack compares against it to decide whether
        /// to continue the chain.
        /// </summary>
        public string packIDOnLoad { get; private set; }

        /// <summary>
        /// Check and Load share these three fields, so starting one before the other finishes
        /// replaces the pending handler, count and callback.
        /// </summary>
        private Action _operationCompleteHandler;
        private int _operationsLeft;
        private Action _onCompleteAction;

        public DLC()
        {
            DownloadManager.ThreadCount = DOWNLOADING_THREAD_COUNT;
        }

        public void Init(IAssetBundlePacksProvider packsProvider)
        {
            Logger.Info("Init started");
            // Releases the packs from an earlier Init before collecting, so the old packs lose
            // their subscriptions.
            Reset();
            packsProvider.Collect();
            _packs = packsProvider.GetAssetBundlePacks();
            foreach (var pack in _packs)
            {
                pack.OnSuccess += OnBundlePackOperationSucceeded;
                pack.OnFail += OnBundlePackOperationFailed;
            }
            // A fresh stack discards any loads queued for the previous set of packs.
            _packsToLoad = new Stack<IAssetBundlePack>();
            packIDOnLoad = string.Empty;
            Logger.Info("Init completed");
        }
        
        public void SetSuperPackData(byte[] super_pack_data)
        {
            using (var stream = new MemoryStream(super_pack_data))
            {
                 _superPack = SuperPack.CreateFromXML(stream);
            }
        }

        public void _tempSetAsNotPresent()
        {
            foreach (var pack in _packs)
            {
                if (pack.status == AssetBundlePack.Status.Unknown)
                {
                    pack._tempSetAsNotPresent();
                }
            }
        }

        public void Check(Action onCompleteAction)
        {
            Logger.Info("Check started");
            // Wrapped so the null check happens inside, which lets the completion path call it
            // unconditionally.
            _onCompleteAction = () =>
            {
                if (onCompleteAction != null)
                {
                    onCompleteAction();
                }
            };
            // With no packs there are no events to count, so both completion steps run right here.
            if (_packs.Count == 0)
            {
                OnCheckCompleted();
                _onCompleteAction();
            }
            else
            {
                SetOperationCompleteHandler(OnCheckCompleted, _packs.Count);
                foreach (var pack in _packs)
                {
                    Logger.Info("Check " + pack.id);
                    pack.Check(_superPack.GetHashById(pack.id));
                }
            }
            // Logged as soon as the checks have been issued; the counted completion is reported by
            // OnCheckCompleted.
            Logger.Info("Check completed");
        }

        public void Load(Action onCompleteAction)
        {
            Logger.Info("Load started");
            // Unlike Check, this action is not wrapped, so it may be null.
            _onCompleteAction = onCompleteAction;
            if (_packsToLoad.Count == 0)
            {
                OnLoadCompleted();
                if (_onCompleteAction != null)
                {
                    _onCompleteAction();
                }
            }
            else
            {
                // One success is expected per pack queued at this moment.
                SetOperationCompleteHandler(OnLoadCompleted, _packsToLoad.Count);
                LoadNextPack();
            }
        }

        /// <summary>
        /// The stack makes the last-added pack load first: packs A, B and C pushed in that order
        /// load as C, B, A.
        /// </summary>
        private void LoadNextPack()
        {
            if (_packsToLoad.Count > 0)
            {
                var pack = _packsToLoad.Pop();
                pack.Load();
                packIDOnLoad = pack.id;
                // Subscribed after Load, for this load only: the handler removes itself, and chains
                // the next pack only while this one is still the pack on load (a failure clears it).
                Action onLoaded = null;
                // On success, OnBundlePackOperationSucceeded (added in Init, so invoked first)
                // runs before this handler, so the counter is decremented before the next pack
                // starts.
                onLoaded = () =>
                {
                    pack.OnSuccess -= onLoaded;
                    if (packIDOnLoad == pack.id)
                    {
                        LoadNextPack();
                    }
                };
                pack.OnSuccess += onLoaded;
            }
        }

        public AssetBundlePack.Status GetPackStatus(string packId)
        {
            var pack = _packs.Find(p => p.id == packId);
            Assertion.Check(pack != null, "Couldn't find pack with id = {0}", packId);
            return pack.status;
        }

        /// <summary>
        /// Queues only packs whose status is UpToDate (see GetPacksToLoad); AssetBundlePack.Load
        /// loads those from the cache.
        /// </summary>
        public void AddPacksToLoad()
        {
            var packsToLoad = GetPacksToLoad();
            foreach (var pack in packsToLoad)
            {
                Logger.Info("Adding pack \"{0}\" to load, reason - status is \"{1}\"", pack.id, pack.status);
                AddPackToLoad(pack.id);
            }
        }

        public void AddPackToLoad(string packId)
        {
            var pack = _packs.Find(p => p.id == packId);
            Assertion.Check(pack != null, "Couldn't find pack with id = {0}", packId);
            // The Contains test keeps a pack from being queued twice.
            if (!_packsToLoad.Contains(pack))
            {
                _packsToLoad.Push(pack);
                Logger.Info("-> \"{0}\" added to load", packId);
            }
            else
            {
                Logger.Info("-> \"{0}\" already added to load", packId);
            }
        }

        /// <summary>
        /// Averages the per-pack progress over packs in Loading, so two loading packs at 0.5 and
        /// 1.0 give 0.75. With none loading, the result is 0.
        /// </summary>
        public float GetLoadingProgress()
        {
            var progress = 0f;
            var count = 0;
            foreach (var pack in _packs)
            {
                if (pack.status == AssetBundlePack.Status.Loading)
                {
                    progress += GetLoadingProgress(pack.id);
                    count++;
                }
            }
            if (count != 0)
            {
                progress /= count;
            }
            return Mathf.Clamp(progress, 0f, 1f);
        }

        public float GetLoadingProgress(string packId)
        {
            var pack = _packs.Find(p => p.id == packId);
            Assertion.Check(pack != null, "Couldn't find pack with id = {0}", packId);
            var progress = pack.loadingProgress;
            // A NaN from a pack with download info but no bundles is treated as no progress.
            if (float.IsNaN(progress))
            {
                progress = 0f;
            }
            return Mathf.Clamp(progress, 0f, 1f);
        }

        private void OnCheckCompleted()
        {
            Logger.Info("Check completed");
        }

        private void OnLoadCompleted()
        {
            Logger.Info("Load completed");
        }

        private void OnBundlePackOperationSucceeded()
        {
            OnBundlePackOperationCompleted();
        }

        /// <summary>
        /// Failures don't decrement _operationsLeft, so no completion is counted for the failed
        /// pack. Clearing packIDOnLoad also stops the chain in LoadNextPack.
        /// </summary>
        private void OnBundlePackOperationFailed(IndexInfo.Error error)
        {
            _packsToLoad.Clear();
            packIDOnLoad = String.Empty;
            Logger.Info("All packs in load queue were cleared due to load error");
            if (OnError != null)
            {
                OnError(error);
            }
        }

        private void OnBundlePackOperationCompleted()
        {
            --_operationsLeft;
            Logger.Info("Operation completed, operations left = {0}", _operationsLeft);
            if (_operationsLeft <= 0)
            {
                _operationCompleteHandler();
                if (_onCompleteAction != null)
                {
                    _onCompleteAction();
                }
            }
        }

        /// <summary>
        /// Clears each pack's subscriptions through pack.Reset before dropping the list; _packs
        /// stays null until Init assigns the new one.
        /// </summary>
        private void Reset()
        {
            if (_packs != null)
            {
                foreach (var pack in _packs)
                {
                    pack.Reset();
                }
                _packs.Clear();
                _packs = null;
            }
        }

        List<IAssetBundlePack> GetPacksToLoad()
        {
            var packsToLoad = new List<IAssetBundlePack>();
            foreach (var pack in _packs)
            {
                switch (pack.status)
                {
                    case AssetBundlePack.Status.UpToDate:
                        packsToLoad.Add(pack);
                        break;
                }
            }
            return packsToLoad;
        }

        private void SetOperationCompleteHandler(Action handler, int operationCount)
        {
            _operationCompleteHandler = handler;
            _operationsLeft = operationCount;
        }
    }
}
