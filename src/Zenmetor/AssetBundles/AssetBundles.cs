using System.Collections.Generic;

namespace Zenmetor.AssetBundles
{
	/// <summary>
	/// The pack indexes, one shared index per set of URLs.
	/// </summary>
	public static class AssetBundles
	{
		static readonly Dictionary<string, IndexInfo> _indexes = new Dictionary<string, IndexInfo>();

		public static IndexInfo GetOrCreateIndex(string[] urls)
		{
			var key = string.Join("|", urls);
			IndexInfo index;
			if (!_indexes.TryGetValue(key, out index))
			{
				index = new IndexInfo(urls);
				_indexes[key] = index;
			}
			return index;
		}
	}
}
