/*
 * Tracks one downloadable pack through check and load, on top of the IndexInfo obtained for its
 * url. The constructor subscribes four handlers to that index. Check and Load start index
 * operations, and the index callbacks set _status and raise OnSuccess or OnFail, which DLC counts
 * to decide when a batch is finished. Loads are reported through Env.kontagent with BUNDLES_START
 * and BUNDLES_END, and Reset detaches the handlers and drops the data.
 */
using System;
using Zenmetor.AssetBundles;
using UnityEngine;

namespace DLC
{
    public class AssetBundlePack : IAssetBundlePack
    {
        /// <summary>
        /// Unknown is the starting state and the state after any failure. Loading is set once Load
        /// has started, or when a check finds the index already busy.
        /// </summary>
        public enum Status
        {
            Unknown,
            NotPresent,
            Outdated,
            UpToDate,
            Loading,
        }

        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.AssetBundlePack");
            }
        }

        /// <summary>
        /// Null after Reset.
        /// </summary>
        private IAssetBundlePackData _data;
        private IndexInfo _indexInfo;
        private Status _status;
        /// <summary>
        /// Set when Load starts an index operation and passed to BUNDLES_END, so the report covers
        /// how long the load took.
        /// </summary>
        private DateTime _startTime;

        public AssetBundlePack(IAssetBundlePackData data)
        {
            _data = data;
            _status = Status.Unknown;
            CreateIndexInfo();
        }

        public string id
        {
            get { return _data.id; }
        }

        public Status status
        {
            get { return _status; }
        }

        public float loadingProgress
        {
            get { return GetLoadingProgress(); }
        }

        public event Action OnSuccess;
        public event Action<IndexInfo.Error> OnFail;

        /// <summary>
        /// A null hash (no super pack record for this id) runs the index's own full check; a
        /// non-null hash is checked against. If the index is already InProgress, no new check
        /// starts: the status becomes Loading and the outcome depends on the operation already
        /// running.
        /// </summary>
        public void Check(string onlineHash)
        {
            Logger.Info("{0} -> check started", _data.id);
            if (onlineHash == null)
            {
                Logger.Info("{0} -> no online hash, using full check", _data.id);
                if (_indexInfo.state != IndexInfo.State.InProgress)
                    _indexInfo.CheckForUpdates();
                else
                    _status = Status.Loading;
            }
            else
            {
                Logger.Info("{0} -> checking with online hash {1}", _data.id, onlineHash);
                if (_indexInfo.state != IndexInfo.State.InProgress)
                    _indexInfo.CheckForUpdates(onlineHash);
                else
                    _status = Status.Loading;
            }
        }


        /// <summary>
        /// An UpToDate pack loads from the cache only. Any other status needs the network, so if
        /// the connection is Offline or still at its default value, the load fails at once with
        /// VersionNotFound, the status goes back to Unknown and no BUNDLES_START is sent.
        /// </summary>
        public void Load()
        {
            Logger.Info("{0} -> load started\nurl = {1}, status={2}", _data.id, _data.url, _status);
            if (_status != Status.UpToDate)
            {
                if (Zenmetor.Platform.Networking.connectionStatus ==
                    Zenmetor.Platform.Networking.InternetConnectionStatus.Offline ||
                    Zenmetor.Platform.Networking.connectionStatus ==
                    default(Zenmetor.Platform.Networking.InternetConnectionStatus))
                {
                    Fail(IndexInfo.Error.VersionNotFound);
                    _status = Status.Unknown;
                    return;
                }
                _indexInfo.LoadFromCacheOrDownload();
            }
            else
            {
                _indexInfo.LoadFromCache();
            }
            // Recorded after the index call and before the status becomes Loading; BUNDLES_END
            // reads it later.
            _startTime = DateTime.UtcNow;
            Env.kontagent.BUNDLES_START(_data.url);
            _status = Status.Loading;
        }


        public void _tempSetAsNotPresent()
        {
            _status = Status.NotPresent;
        }

        /// <summary>
        /// Unsubscribes from the index first so its later callbacks no longer reach this pack. It
        /// then drops every OnSuccess and OnFail subscriber, including those DLC.Init attached.
        /// </summary>
        public void Reset()
        {
            ResetIndexInfo();
            OnSuccess = null;
            OnFail = null;
            _data = null;
        }

        private void OnCheckFinished()
        {
            Logger.Info("{0} -> check finished", _data.id);
            // Loading is not handled in the switch, but UpdateStatusAfterCheck only produces
            // Unknown, NotPresent, Outdated or UpToDate, so each finished check raises exactly one
            // of OnSuccess or OnFail. NotPresent and Outdated count as success because the check
            // itself worked.
            UpdateStatusAfterCheck(_indexInfo.checkStatus);
            switch (_status)
            {
                case Status.NotPresent:
                case Status.Outdated:
                case Status.UpToDate:
                    Success();
                    break;
                case Status.Unknown:
                    Fail(IndexInfo.Error.VersionNotFound);
                    break;
            }
        }

        /// <summary>
        /// wasUpdated is only logged; a load from the cache and a download both end as UpToDate.
        /// </summary>
        private void OnLoadSucceeded(bool wasUpdated)
        {
            Logger.Info("{0} -> load succeeded, wasUpdated = {1}", _data.id, wasUpdated);
            _status = Status.UpToDate;
            Success();
            Env.kontagent.BUNDLES_END(_startTime,_indexInfo);
        }

        private void OnFailed(IndexInfo.Error error)
        {
            Logger.Error("{0} -> failed, error = {1}", _data.id, error);
            _status = Status.Unknown;
            Fail(error);
            Env.kontagent.BUNDLES_END(_startTime,_indexInfo);
        }

        private void OnDownloadingFailed(IndexInfo.Resolver res)
        {
            Logger.Error("{0} -> on downloading failed, error = {1}", _data.id, res.error);
            // VersionNotFound falls back when Env.telbeto reports a connection and fails
            // otherwise. BundleNotFound and DiskOutOfFreeSpace fail at once, and None retries. Any
            // other error value leaves the resolver untouched here.
            switch (res.error)
            {
                case IndexInfo.Error.VersionNotFound:
                    // just in case this error was produced not in index.xml but .version
                    if (Env.telbeto.IsConnectionEstablished())
                    {
                        res.Fallback();
                    }
                    else
                    {
                        res.Fail();
                        Fail(res.error);
                        _status = Status.Unknown;
                        Env.kontagent.BUNDLES_END(_startTime,_indexInfo);
                    }
                    break;
                case IndexInfo.Error.BundleNotFound:
                case IndexInfo.Error.DiskOutOfFreeSpace:
                    res.Fail();
                    _status = Status.Unknown;
                    Fail(res.error);
                    Env.kontagent.BUNDLES_END(_startTime,_indexInfo);
                    break;
                case IndexInfo.Error.None:
                    res.Retry();
                    break;
            }
        }

        private void CreateIndexInfo()
        {
            // The index is looked up with a one-element url array. The four handlers added here
            // are exactly the set that ResetIndexInfo removes.
            _indexInfo = AssetBundles.GetOrCreateIndex(new [] { _data.url });
            _indexInfo.onCheckFinished += OnCheckFinished;
            _indexInfo.onSuccess += OnLoadSucceeded;
            _indexInfo.onFail += OnFailed;
            _indexInfo.onDownloadingFailed += OnDownloadingFailed;
        }

        private void ResetIndexInfo()
        {
            _indexInfo.onCheckFinished -= OnCheckFinished;
            _indexInfo.onSuccess -= OnLoadSucceeded;
            _indexInfo.onFail -= OnFailed;
            _indexInfo.onDownloadingFailed -= OnDownloadingFailed;
            _indexInfo = null;
        }

        /// <summary>
        /// An index that isn't cached gives NotPresent. A cached one gives Outdated or UpToDate
        /// from the check result, and Unknown for any other check status.
        /// </summary>
        private void UpdateStatusAfterCheck(IndexInfo.CheckStatus checkStatus)
        {
            _status = Status.Unknown;
            if (_indexInfo.isCached)
            {
                switch (_indexInfo.checkStatus)
                {
                    case IndexInfo.CheckStatus.Outdated:
                        _status = Status.Outdated;
                        break;
                    case IndexInfo.CheckStatus.UpToDate:
                        _status = Status.UpToDate;
                        break;
                }
            }
            else
            {
                _status = Status.NotPresent;
            }
            // Only a cached index with another check status reaches this test. A url without "/"
            // (as the offline provider builds) is then taken to be present already and reported as
            // UpToDate.
            if (_status == Status.Unknown && !_data.url.Contains("/"))
            {
                Logger.Warn("{0} -> no folders in url \"{1}\", assuming pack already in StreamingAssets", _data.id, _data.url);
                _status = Status.UpToDate;
            }
            Logger.Info("{0} -> status = {1}", _data.id, _status);
        }

        private void Success()
        {
            if (OnSuccess != null)
            {
                OnSuccess();
            }
        }

        private void Fail(IndexInfo.Error error)
        {
            if (OnFail != null)
            {
                OnFail(error);
            }
        }

        /// <summary>
        /// Averages ReceivingProgress over the index's asset bundles, so 0.2 and 0.6 give 0.4. It
        /// returns 0 until IndexDownloadInfo exists. If download info exists but there are no
        /// bundles, 0f/0 yields NaN, which DLC.GetLoadingProgress turns into 0.
        /// </summary>
        private float GetLoadingProgress()
        {
            var progress = 0f;
            var indexDownloadInfo = _indexInfo.IndexDownloadInfo;
            if (indexDownloadInfo != null)
            {
                var count = 0;
                foreach (var assetBundleInfo in _indexInfo.assetBundleInfo)
                {
                    progress += assetBundleInfo.downloadInfo.ReceivingProgress;
                    count++;
                }
                progress /= count;
            }
            return progress;
        }
    }
}
