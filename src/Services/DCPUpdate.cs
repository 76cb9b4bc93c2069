using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Zenmetor.AssetBundles.Internal;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.JSON;

namespace Services
{
	/// <summary>
	/// Loads the reference tables shipped in Resources into Play. Without SkipDCP (the online build)
	/// it first reads the dynamic content, the A/B test values the packs are found by, from the
	/// content server GameProperties.ContentUrl names. The content read last is kept in the data
	/// folder and is used while the server cannot be reached; with none kept, the operation fails.
	/// </summary>
	public class DCPUpdate : NetworkOperation
	{
		public const string ReferencePath = "Reference";
		public const string DynamicContentFile = "dynamic_content.json";
		private const int TimeoutMs = 15000;

		private PrefetchedFile _file;

		private static string CachePath
		{
			get { return Path.Combine(Application.persistentDataPath, DynamicContentFile); }
		}

		protected override void Execute()
		{
			if (Env.flags.Has(EnvFlags.SkipDCP))
			{
				LoadReference();
				return;
			}
			_file = new PrefetchedFile(Env.props.ContentUrl + "/" + DynamicContentFile, TimeoutMs, DynamicContentFile);
			_file.Prefetch();
		}

		protected override void Update()
		{
			if (_file == null || _file.result == PrefetchedFile.Result.Prefetching || _file.result == PrefetchedFile.Result.Checking)
			{
				return;
			}
			if (_file.result == PrefetchedFile.Result.Ready)
			{
				File.Copy(_file.localURL.Substring("file://".Length), CachePath, true);
				_file.Dismiss();
			}
			else
			{
				GlobalLogger.Warn("DCP: content server not reached ({0}), using the content read last", _file.result);
			}
			_file = null;
			if (!File.Exists(CachePath))
			{
				Fail("Dynamic content not found");
				return;
			}
			IDictionary<string, string> data = DynamicContent.ABTestingResolution.Data;
			data.Clear();
			foreach (KeyValuePair<string, string> value in JSONCodec.Decode<Dictionary<string, string>>(File.ReadAllText(CachePath)))
			{
				data[value.Key] = value.Value;
			}
			LoadReference();
		}

		private void LoadReference()
		{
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
