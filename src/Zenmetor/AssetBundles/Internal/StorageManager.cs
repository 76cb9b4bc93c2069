namespace Zenmetor.AssetBundles.Internal
{
	/// <summary>
	/// Writable folders of the asset bundle library.
	/// </summary>
	public static class StorageManager
	{
		public static string TemporaryCachePath
		{
			get { return UnityEngine.Application.temporaryCachePath; }
		}
	}
}
