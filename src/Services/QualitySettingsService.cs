using UnityEngine;
using Zenmetor.JSON;

namespace Services
{
	/// <summary>
	/// Device quality switches read by the UI, the gameplay loader and analytics. The full-quality
	/// preset is the default; a "QualitySettings" text asset in Resources overrides it.
	/// </summary>
	public class QualitySettingsService : Service
	{
		public const string ResourcePath = "QualitySettings";

		public class Preset
		{
			public bool disableRuntimeAnalytics = false;
			public bool uiMenuCache = true;
			public int uiAnimationsLod = 1;
		}

		public class Settings
		{
			public Preset currentQuality = new Preset();
		}

		public Settings Quality { get; private set; }

		public override void StartUp()
		{
			base.StartUp();
			TextAsset asset = Resources.Load<TextAsset>(ResourcePath);
			Quality = asset != null ? JSONCodec.Decode<Settings>(asset.text) : new Settings();
		}
	}
}
