using UnityEngine;

namespace Services
{
	/// <summary>
	/// Loads the reference tables into Play. There is no content server to ask for newer tables, so
	/// the tables shipped in Resources are used whether or not SkipDCP is set.
	/// </summary>
	public class DCPUpdate : NetworkOperation
	{
		public const string ReferencePath = "Reference";

		protected override void Execute()
		{
			if (!Env.flags.Has(EnvFlags.SkipDCP))
			{
				LoggerSingleton<GlobalLogger>.Info("DCP: no content server, using the shipped reference");
			}
			TextAsset asset = Resources.Load<TextAsset>(ReferencePath);
			if (asset == null)
			{
				Fail("Reference tables not found");
				return;
			}
			Env.play.AssignReference(asset.bytes);
			Env.play.CacheAllReferences();
			Succeed();
		}
	}
}
