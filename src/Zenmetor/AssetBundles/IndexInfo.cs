using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DLC.Workers;
using UnityEngine;
using Zenmetor.AssetBundles.Internal;
using Zenmetor.AsyncOperations.Coroutines;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// One pack's index (its ".version" file) and bundles. A URL without a folder names a pack
	/// shipped in StreamingAssets/AssetBundles; an http(s) URL a pack on the content server.
	/// Checked and loaded packs are kept in the cache under StorageManager.TemporaryCachePath.
	/// Every outcome is reported on a later frame.
	/// </summary>
	public class IndexInfo
	{
		public enum State
		{
			Idle,
			InProgress,
			Ready,
			Failed,
		}

		public enum CheckStatus
		{
			Unknown,
			Outdated,
			UpToDate,
		}

		public enum Error
		{
			None,
			VersionNotFound,
			BundleNotFound,
			DiskOutOfFreeSpace,
		}

		/// <summary>
		/// Lets the owner decide how a failed download goes on.
		/// </summary>
		public class Resolver
		{
			readonly Action _retry;
			readonly Action _fallback;
			readonly Action _fail;

			public Resolver(Error error, Action retry, Action fallback, Action fail)
			{
				this.error = error;
				_retry = retry;
				_fallback = fallback;
				_fail = fail;
			}

			public Error error { get; private set; }

			/// <summary>Downloads again.</summary>
			public void Retry()
			{
				_retry();
			}

			/// <summary>Goes on with the cached pack, or fails when there is none.</summary>
			public void Fallback()
			{
				_fallback();
			}

			/// <summary>Stops; the owner reports the failure itself.</summary>
			public void Fail()
			{
				_fail();
			}
		}

		public class DownloadInfo
		{
			PrefetchedFile _file;

			public float ReceivingProgress { get; private set; }

			public void Track(PrefetchedFile file)
			{
				_file = file;
			}

			public void Complete()
			{
				_file = null;
				ReceivingProgress = 1f;
			}

			public void Update()
			{
				if (_file != null)
				{
					ReceivingProgress = _file.progress;
				}
			}
		}

		public class AssetBundleInfo
		{
			public string name;
			public DownloadInfo downloadInfo = new DownloadInfo();
		}

		public event Action onCheckFinished;
		public event Action<bool> onSuccess;
		public event Action<Error> onFail;
		public event Action<Resolver> onDownloadingFailed;

		public State state { get; private set; }
		public CheckStatus checkStatus { get; private set; }
		public bool isCached { get; private set; }
		/// <summary>Set while and after the index is loaded; null before.</summary>
		public DownloadInfo IndexDownloadInfo { get; private set; }
		public List<AssetBundleInfo> assetBundleInfo { get; private set; }

		readonly string _url;
		readonly string _name;
		readonly ICoroutineStarter _coroutines = new CoroutineStarter();

		public IndexInfo(string[] urls)
		{
			_url = urls[0];
			_name = Path.GetFileName(_url);
			assetBundleInfo = new List<AssetBundleInfo>();
		}

		bool IsRemote
		{
			get { return _url.StartsWith("http://") || _url.StartsWith("https://"); }
		}

		static string CacheDirectory
		{
			get { return Path.Combine(StorageManager.TemporaryCachePath, "AssetBundles"); }
		}

		static string StreamingDirectory
		{
			get { return Path.Combine(Application.streamingAssetsPath, "AssetBundles"); }
		}

		/// <summary>
		/// The cached copy of a file of the pack, or the one shipped in StreamingAssets.
		/// </summary>
		static string FindLocal(string fileName)
		{
			var cached = Path.Combine(CacheDirectory, fileName);
			return File.Exists(cached) ? cached : Path.Combine(StreamingDirectory, fileName);
		}

		#region Check

		/// <summary>
		/// Finds whether the pack is cached and whether the cached version is the current one:
		/// the given hash, else the server's index; a StreamingAssets pack is current.
		/// </summary>
		public void CheckForUpdates(string onlineHash = null)
		{
			state = State.InProgress;
			_coroutines.StartCoroutine(Check(onlineHash));
		}

		IEnumerator Check(string onlineHash)
		{
			yield return null;
			var cached = IndexFile.Read(FindLocal(_name));
			isCached = cached != null;
			checkStatus = CheckStatus.Unknown;
			if (isCached)
			{
				if (onlineHash != null)
				{
					checkStatus = cached.version == onlineHash ? CheckStatus.UpToDate : CheckStatus.Outdated;
				}
				else if (!IsRemote)
				{
					checkStatus = CheckStatus.UpToDate;
				}
				else
				{
					IndexFile online = null;
					yield return DownloadManager.Fetch(_url, "check_" + _name, file => online = ReadPrefetched(file));
					// A server that cannot be read leaves the cached copy unconfirmed: it counts as
					// outdated, and loading it falls back to the cached copy.
					checkStatus = online != null && cached.version == online.version ? CheckStatus.UpToDate : CheckStatus.Outdated;
				}
			}
			state = State.Ready;
			Raise(onCheckFinished);
		}

		#endregion

		#region Load

		/// <summary>
		/// Loads the pack as cached (or shipped), without any download.
		/// </summary>
		public void LoadFromCache()
		{
			state = State.InProgress;
			_coroutines.StartCoroutine(Load(false));
		}

		/// <summary>
		/// Fetches the index, then the bundles the cache lacks or that changed, then loads.
		/// </summary>
		public void LoadFromCacheOrDownload()
		{
			state = State.InProgress;
			_coroutines.StartCoroutine(Load(true));
		}

		IEnumerator Load(bool download)
		{
			yield return null;
			IndexDownloadInfo = new DownloadInfo();
			var cached = IndexFile.Read(FindLocal(_name));
			var index = cached;
			if (download)
			{
				index = null;
				if (IsRemote)
				{
					yield return DownloadManager.Fetch(_url, _name, file => index = ReadPrefetched(file));
				}
				else
				{
					index = IndexFile.Read(Path.Combine(StreamingDirectory, _name));
				}
			}
			if (index == null)
			{
				DownloadFailed(Error.VersionNotFound, download, cached != null);
				yield break;
			}
			IndexDownloadInfo.Complete();
			var wasUpdated = cached == null || cached.version != index.version;
			assetBundleInfo = index.bundles.ConvertAll(b => new AssetBundleInfo { name = b });
			foreach (var bundle in assetBundleInfo)
			{
				var error = Error.None;
				if (download && (wasUpdated || !File.Exists(FindLocal(bundle.name))))
				{
					yield return FetchBundle(bundle, e => error = e);
				}
				else if (!File.Exists(FindLocal(bundle.name)))
				{
					error = Error.BundleNotFound;
				}
				if (error != Error.None)
				{
					DownloadFailed(error, download, false);
					yield break;
				}
				bundle.downloadInfo.Complete();
			}
			if (download)
			{
				Store(index);
			}
			isCached = true;
			checkStatus = CheckStatus.UpToDate;
			state = State.Ready;
			if (onSuccess != null)
			{
				onSuccess(wasUpdated);
			}
		}

		IEnumerator FetchBundle(AssetBundleInfo bundle, Action<Error> onError)
		{
			if (!IsRemote)
			{
				var source = Path.Combine(StreamingDirectory, bundle.name);
				if (!File.Exists(source))
				{
					onError(Error.BundleNotFound);
					yield break;
				}
				Directory.CreateDirectory(CacheDirectory);
				File.Copy(source, Path.Combine(CacheDirectory, bundle.name), true);
				yield break;
			}
			var url = _url.Substring(0, _url.LastIndexOf('/') + 1) + bundle.name;
			var coroutine = DownloadManager.Fetch(url, bundle.name, file =>
			{
				bundle.downloadInfo.Update();
				if (file.result == PrefetchedFile.Result.Ready)
				{
					MoveToCache(file, bundle.name);
				}
				else
				{
					onError(file.result == PrefetchedFile.Result.NoFreeSpace ? Error.DiskOutOfFreeSpace : Error.BundleNotFound);
				}
			}, bundle.downloadInfo.Track);
			while (coroutine.MoveNext())
			{
				bundle.downloadInfo.Update();
				yield return coroutine.Current;
			}
		}

		void DownloadFailed(Error error, bool download, bool canFallBack)
		{
			onDownloadingFailed(new Resolver(error,
				() => _coroutines.StartCoroutine(Load(download)),
				() =>
				{
					if (canFallBack)
					{
						LoadFromCache();
					}
					else
					{
						state = State.Failed;
						onFail(error);
					}
				},
				() => state = State.Failed));
		}

		#endregion

		#region Files

		IndexFile ReadPrefetched(PrefetchedFile file)
		{
			if (file.result != PrefetchedFile.Result.Ready)
			{
				return null;
			}
			var path = LocalPath(file);
			var index = IndexFile.Read(path);
			file.Dismiss();
			return index;
		}

		void Store(IndexFile index)
		{
			Directory.CreateDirectory(CacheDirectory);
			var lines = new List<string> { index.version };
			lines.AddRange(index.bundles);
			File.WriteAllLines(Path.Combine(CacheDirectory, _name), lines.ToArray());
		}

		static void MoveToCache(PrefetchedFile file, string fileName)
		{
			Directory.CreateDirectory(CacheDirectory);
			File.Copy(LocalPath(file), Path.Combine(CacheDirectory, fileName), true);
			file.Dismiss();
		}

		static string LocalPath(PrefetchedFile file)
		{
			return file.localURL.Substring("file://".Length);
		}

		static void Raise(Action action)
		{
			if (action != null)
			{
				action();
			}
		}

		#endregion
	}
}
