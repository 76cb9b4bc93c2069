/*
 * Builds download-pack descriptions from the key-value data in DynamicContent.ABTestingResolution.
 * Collect copies that data and keeps each entry whose key ends in "_bundle_url". For each one it
 * expands the "__platform__" and "__base_url__" placeholders in the value, takes the file name
 * without extension as the pack id, and asks the size provider for the pack's size.
 * GetAssetBundlePacks then wraps each collected record in a new AssetBundlePack, so Collect has to
 * run first or the list comes back empty.
 */
using System.Collections.Generic;
using System.IO;
using Zenmetor.DynamicContentPipeline;

namespace DLC
{
    public class ABTestingPacksProvider : IAssetBundlePacksProvider
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("DLC.ABTestingPacksProvider");
            }
        }

        private const string BUNDLE_URL_POSTFIX = "_bundle_url";

        private const string PLATFORM = "__platform__";
        private const string BASE_URL = "__base_url__";

        private readonly List<AssetBundlePackData> _packsData = new List<AssetBundlePackData>();
        private readonly IAssetBundlePacksSizeProvider _sizeProvider;

        public ABTestingPacksProvider(IAssetBundlePacksSizeProvider sizeProvider)
        {
            _sizeProvider = sizeProvider;
        }

        public void Collect()
        {
            // The copy gives ProcessBundlePacks a snapshot to enumerate, so later changes to the
            // shared resolution data don't affect the loop.
            var abTesting = new Dictionary<string, string>(DynamicContent.ABTestingResolution.Data);
            ProcessBundlePacks(abTesting);
        }

        public List<IAssetBundlePack> GetAssetBundlePacks()
        {
            return _packsData.ConvertAll<IAssetBundlePack>(data => new AssetBundlePack(data));
        }

        private void ProcessBundlePacks(Dictionary<string, string> abTesting)
        {
            // Without a "__base_url__" entry, that placeholder stays in every pack url unchanged.
            var baseUrl = abTesting.ContainsKey(BASE_URL) ? abTesting[BASE_URL] : null;
            foreach (var key in abTesting.Keys)
            {
                if (key.EndsWith(BUNDLE_URL_POSTFIX))
                {
                    ProcessBundlePack(abTesting[key], baseUrl);
                }
            }
        }

        private void ProcessBundlePack(string packUrl, string baseUrl)
        {
            // The platform is replaced before the base url, so the base url value is inserted as
            // is. For example, "__base_url__/__platform__/weapons_pack.version" with platform "P"
            // and base "root" becomes "root/P/weapons_pack.version", and its id becomes
            // "weapons_pack".
            packUrl = ApplyPlatform(packUrl);
            if (baseUrl != null)
            {
                packUrl = ApplyBaseDir(packUrl, baseUrl);
            }
            var packId = Path.GetFileNameWithoutExtension(packUrl);
            var size = _sizeProvider.GetSize(packId);
            var packData = new AssetBundlePackData(packId, packUrl, size);
            _packsData.Add(packData);
            Logger.Info("{0}", packData);
        }

        private static string ApplyPlatform(string url)
        {
            return url.Replace(PLATFORM, ContentLayout.platformDirectory);
        }

        private static string ApplyBaseDir(string url, string baseUrl)
        {
            return url.Replace(BASE_URL, baseUrl);
        }
    }
}
