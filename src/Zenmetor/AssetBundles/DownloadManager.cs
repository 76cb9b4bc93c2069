using System;
using System.Collections;
using Zenmetor.AssetBundles.Internal;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// Runs prefetches of remote files, at most ThreadCount at a time.
	/// </summary>
	public static class DownloadManager
	{
		const int TIMEOUT_MS = 30000;

		static int _running;

		public static int ThreadCount { get; set; }

		static DownloadManager()
		{
			ThreadCount = 1;
		}

		/// <summary>
		/// A coroutine that prefetches url into the temporary cache under fileName, then hands the
		/// finished prefetch to onDone; onStart, if given, gets the prefetch once it starts.
		/// </summary>
		public static IEnumerator Fetch(string url, string fileName, Action<PrefetchedFile> onDone, Action<PrefetchedFile> onStart = null)
		{
			while (_running >= ThreadCount)
			{
				yield return null;
			}
			_running++;
			var file = new PrefetchedFile(url, TIMEOUT_MS, fileName);
			file.Prefetch();
			if (onStart != null)
			{
				onStart(file);
			}
			while (file.result == PrefetchedFile.Result.Prefetching || file.result == PrefetchedFile.Result.Checking)
			{
				yield return null;
			}
			_running--;
			onDone(file);
		}
	}
}
