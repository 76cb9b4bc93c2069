using System;
using System.Collections.Generic;
using Zenmetor.AssetBundles;

namespace DLC
{
	/// <summary>
	/// A pack of asset bundles: checked against its index, then loaded.
	/// </summary>
	public interface IAssetBundlePack
	{
		string id { get; }
		AssetBundlePack.Status status { get; }
		float loadingProgress { get; }
		event Action OnSuccess;
		event Action<IndexInfo.Error> OnFail;
		void Check(string onlineHash);
		void Load();
		void _tempSetAsNotPresent();
		void Reset();
	}

	/// <summary>
	/// Where a pack is and how big it is (bytes, -1 when unknown).
	/// </summary>
	public interface IAssetBundlePackData
	{
		string id { get; }
		string url { get; }
		int size { get; }
	}

	public interface IAssetBundlePacksProvider
	{
		void Collect();
		List<IAssetBundlePack> GetAssetBundlePacks();
	}

	public interface IAssetBundlePacksSizeProvider
	{
		int GetSize(string packId);
	}
}
