/*
 * Reports whether a file named like the last segment of the pack url exists under
 * StreamingAssets/AssetBundles; a url of "root/P/weapons_pack.version" checks
 * "AssetBundles/weapons_pack.version".
 */
using System.IO;
using UnityEngine;

namespace DLC
{
	public static class AssetBundlePackStreamingAssetsChecker
	{
        public static bool AssetPackPresentInStreamingAssets(IAssetBundlePackData data)
        {
	        var fileName = Path.GetFileName( data.url );
            var filePath = Application.streamingAssetsPath + "/AssetBundles/" + fileName;	                       
            return File.Exists(filePath);
        }
	}
}
