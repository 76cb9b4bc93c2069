/*
 * Fixes the generic asset bundle operation to UnityEngine.Object, passing either a pending
 * AssetBundleRequest or an already loaded asset, plus result handlers, to the base.
 */
using System;
using UnityEngine;

namespace Zenmetor.AssetBundles
{
  public class AssetBundlesOperation : AssetBundlesOperation<UnityEngine.Object>
  {
    public AssetBundlesOperation(AssetBundleRequest assetBundleRequest, params Action<UnityEngine.Object>[] handlers) : base(assetBundleRequest, handlers) {}
    public AssetBundlesOperation(UnityEngine.Object asset, params Action<UnityEngine.Object>[] handlers) : base(asset, handlers) {}
  }
}
