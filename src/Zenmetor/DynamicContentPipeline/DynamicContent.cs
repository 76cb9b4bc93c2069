using System.Collections.Generic;

namespace Zenmetor.DynamicContentPipeline
{
	/// <summary>
	/// Content settings resolved by the dynamic content pipeline.
	/// </summary>
	public static class DynamicContent
	{
		/// <summary>
		/// The A/B test values resolved for this player, key to value (bundle URLs among them).
		/// </summary>
		public static class ABTestingResolution
		{
			public static readonly IDictionary<string, string> Data = new Dictionary<string, string>();
		}
	}
}
