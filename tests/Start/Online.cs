using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Zenmetor.DynamicContentPipeline;
using Zenmetor.JSON;

namespace Tests.Start
{
	/// <summary>
	/// The online build as the README starts it: the content server up (here on a loopback port,
	/// serving the stand-in's files), the online GameProperties in the resources folder the player
	/// adds, and the game server stand-in the player registers on the back end.
	/// </summary>
	public class Online : Game, IDisposable
	{
		protected readonly ContentServer Content = new ContentServer();

		public Online()
		{
			Content.ServeStandInContent();
			string resources = NewFolder();
			Directory.CreateDirectory(resources);
			File.WriteAllText(Path.Combine(resources, GameProperties.ResourcePath + ".json"), JSONCodec.Encode(new GameProperties { Online = true, UseAssetBundles = true, ContentUrl = Content.Url }));
			Environment.SetEnvironmentVariable("PLAYER_RESOURCES", resources);
		}

		public static new void Boot(string data)
		{
			Game.Boot(data);
			GameServer.Register();
		}

		/// <summary>Runs frames until the condition holds, each frame a real millisecond or more, as the network answers in real time.</summary>
		public static bool Until(Func<bool> condition, float seconds = 60f)
		{
			var clock = Stopwatch.StartNew();
			for (float t = 0f; !condition(); t += Runner.StepSeconds)
			{
				if (t >= seconds && clock.Elapsed.TotalSeconds >= 10) return false;
				Runner.Step();
				Thread.Sleep(1);
			}
			return true;
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("PLAYER_RESOURCES", null);
			DynamicContent.ABTestingResolution.Data.Clear();
			Content.Dispose();
		}
	}
}
