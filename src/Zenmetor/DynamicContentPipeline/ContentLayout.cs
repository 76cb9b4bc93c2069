namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Where a platform's content lives on the content server.
	/// </summary>
	public static class ContentLayout
	{
		public static string platformDirectory
		{
			get { return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android ? "Android" : "Standalone"; }
		}
	}
}
