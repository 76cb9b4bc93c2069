using System.Collections.Generic;
using System.IO;

namespace DLC.Workers
{
	/// <summary>
	/// A pack's ".version" index: the pack version on the first line, then one bundle file name a
	/// line (bundles sit next to the index).
	/// </summary>
	public class IndexFile
	{
		public string version { get; private set; }
		public List<string> bundles { get; private set; }

		public static IndexFile Read(string path)
		{
			if (!File.Exists(path))
			{
				return null;
			}
			var lines = new List<string>(File.ReadAllLines(path)).FindAll(l => l.Trim().Length > 0);
			if (lines.Count == 0)
			{
				return null;
			}
			return new IndexFile { version = lines[0].Trim(), bundles = lines.GetRange(1, lines.Count - 1).ConvertAll(l => l.Trim()) };
		}
	}
}
