/*
 * This is the offline counterpart of the A/B testing provider. Collect registers a fixed list of
 * pack ids, then every PackRef in Env.play.reference for which IsLocalization holds, and
 * GetAssetBundlePacks wraps each record in a new AssetBundlePack. Sizes come from the injected
 * size provider. The ABTestingPacksSizeProvider defined here reads sizes from the same reference
 * data and reports -1 for an id it can't find.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace DLC
{
    public class ABTestingPacksProviderOffline : IAssetBundlePacksProvider
    {
        private readonly List<AssetBundlePackData> _packsData = new List<AssetBundlePackData>();
        private IAssetBundlePacksSizeProvider _sizeProvider;

        public ABTestingPacksProviderOffline(IAssetBundlePacksSizeProvider sizeProvider)
        {
            _sizeProvider = sizeProvider;
        }

        /// <summary>
        /// Packs are appended in call order, so the localization packs always come after the fixed
        /// list, in the order GetAll returns them.
        /// </summary>
        public void Collect()
        {
            AddPack("weapons_pack");
            AddPack("location_rs_pack");
            AddPack("location_sh_pack");
            AddPack("location_ts_pack");
            AddPack("Storeicons_assault_pack");
            AddPack("Storeicons_energy_pack");
            AddPack("Storeicons_heavy_pack");
            AddPack("Storeicons_sniper_pack");
            AddPack("Assault_Commando_XM7Reskin1_pack");
            AddPack("Assault_Demon_H17_pack");
            AddPack("Assault_Kraken_AK200_pack");
            AddPack("Assault_Kraken_AK200Reskin1_pack");
            AddPack("Assault_Kraken_AK200Reskin2_pack");
            AddPack("Assault_Kraken_AK200Reskin3_pack");
            AddPack("Assault_Kraken_AK200Reskin4_pack");
            AddPack("Assault_Kraken_Elite_pack");
            AddPack("Assault_Raptor_Elite_pack");
            AddPack("Assault_Raptor_MAR21_pack");
            AddPack("Assault_Raptor_MAR21Reskin1_pack");
            AddPack("Assault_Viper_Elite_pack");
            AddPack("Assault_Viper_X72Reskin1_pack");
            AddPack("Assault_XM8_pack");
            AddPack("Heavy_ACR_88_pack");
            AddPack("Heavy_ACR_Elite_pack");
            AddPack("Heavy_ACR88Reskin2_pack");
            AddPack("Heavy_ACR88Reskin3_pack");
            AddPack("Heavy_Hellfire_Elite_pack");
            AddPack("Heavy_Hellfire_pack");
            AddPack("Heavy_Mortara_M75_pack");
            AddPack("Heavy_RP9_Elite_pack");
            AddPack("Heavy_RP9_LMG_pack");
            AddPack("Heavy_RP9_LMGReskin2_pack");
            AddPack("Sniper_DSR1_Elite_pack");
            AddPack("Sniper_DSR1_pack");
            AddPack("Sniper_HKSL9_pack");
            AddPack("Sniper_Talon_SR9Reskin1_pack");
            AddPack("Sniper_HKSL9UrbanCamo_pack");
            AddPack("Sniper_Longshot_50_pack");
            AddPack("Sniper_Longshot_50Reskin1_pack");
            AddPack("Sniper_Longshot_50Reskin2_pack");
            AddPack("Sniper_Longshot_50Reskin3_pack");
            AddPack("Sniper_Longshot_50Reskin4_pack");
            AddPack("Sniper_Longshot_Elite_pack");
            AddPack("Sniper_Ranger_338LMReskin1_pack");
            AddPack("Sniper_Scout_M390Reskin1_pack");
            AddPack("Sniper_Sparhawk_SR308_pack");
            AddPack("Tesla_rifle_T1_pack");
            AddPack("Tesla_rifle_T2_Elite_pack");
            AddPack("Tesla_rifle_T2_pack");
            AddPack("Tesla_rifle_M-25_TerminatorReskin2_pack");
            AddPack("Tesla_rifle_T3_Elite_pack");
            AddPack("Tesla_rifle_T3_pack");
            AddPack("Tesla_rifle_TR3Reskin2_pack");
            AddPack("Tesla_rifle_T4_Elite_pack");
            AddPack("Tesla_rifle_T4_pack");
            AddPack("Tesla_rifle_T5_Elite_pack");
            AddPack("Tesla_rifle_T5_pack");
            AddPack("Tesla_rifle_TR4Reskin2_pack");
            AddPack("Tesla_rifle_TR4Reskin3_pack");
            // Which localization packs get added depends on the reference data at the time of the
            // call, not on this list.
            var localizationPacksRef = Env.play.reference
                .GetAll<PackRef>()
                .FindAll(pack => pack.IsLocalization());
            foreach (var pack in localizationPacksRef)
            {
                AddPack(pack.id);
            }
        }

        public List<IAssetBundlePack> GetAssetBundlePacks()
        {
            return _packsData.ConvertAll<IAssetBundlePack>(data => new AssetBundlePack(data));
        }

        /// <summary>
        /// The url is just the id plus ".version", for example "weapons_pack" gets
        /// "weapons_pack.version". It has no "/", so when AssetBundlePack finds a cached index that
        /// is neither Outdated nor UpToDate, it assumes the pack ships in StreamingAssets and
        /// reports UpToDate.
        /// </summary>
        private void AddPack(string packId)
        {
            _packsData.Add(new AssetBundlePackData(packId, packId + ".version",_sizeProvider.GetSize(packId)));
        }
    }

    public class ABTestingPacksSizeProvider : IAssetBundlePacksSizeProvider
    {
        public int GetSize(string packId)
        {
            // A missing reference record is logged as an error and turned into a return value
            // rather than thrown.
            var pack = Env.play.reference.Get<PackRef>(packId);
            if (pack == null)
            {
                AppLogger.Error("Can not find pack with id {0}", packId);
                // The -1 passes unchanged into AssetBundlePackData.size, so a negative size there
                // means the id was not in the reference data.
                return -1;
            }
            return pack.size;
        }
    }
}
