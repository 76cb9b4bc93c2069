using System;
using System.Collections;
using UnityEngine;
using Zenmetor.AsyncOperations.Coroutines;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// Hands an asset to the handlers: at once when it is loaded already, else once its bundle
	/// request is done.
	/// </summary>
	public class AssetBundlesOperation<T> where T : UnityEngine.Object
	{
		readonly Action<T>[] _handlers;

		public AssetBundlesOperation(AssetBundleRequest assetBundleRequest, params Action<T>[] handlers)
		{
			_handlers = handlers;
			new CoroutineStarter().StartCoroutine(WaitFor(assetBundleRequest));
		}

		public AssetBundlesOperation(T asset, params Action<T>[] handlers)
		{
			_handlers = handlers;
			Complete(asset);
		}

		IEnumerator WaitFor(AssetBundleRequest request)
		{
			yield return request;
			Complete(request.asset as T);
		}

		void Complete(T asset)
		{
			foreach (var handler in _handlers)
			{
				handler(asset);
			}
		}
	}
}
