using System;
using System.IO;
using Services;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;
using Xunit;

namespace Tests.Model
{
	/// <summary>
	/// Starts what the offline back end needs, as Env does: the properties, the reference from
	/// Resources (as DCPUpdate loads it), server time, analytics, the offline inbox and the session
	/// log, in the Env of a test based on Tests.Start.Game.
	/// </summary>
	public static class ModelFixture
	{
		public static void StartUp()
		{
			Env.props = GameProperties.Load();
			Env.serverTime = new ServerTime();
			Env.kontagent = new Kontagent();
			Env.mail = new MailOffline();
			Env.sessionWriter = new Assets.Scripts.Services.Network.SessionWriter();
			Env.play = new Play();
			Env.play.AssignReference(Resources.Load<TextAsset>("Reference").bytes);
			Env.play.CacheAllReferences();
		}

		/// <summary>Runs frames until the answer has come (at most one second).</summary>
		public static T Answer<T>(Action<Action<T>> send) where T : class
		{
			T answer = null;
			send(r => answer = r);
			Assert.Null(answer);
			for (int i = 0; i < 30 && answer == null; i++)
			{
				Runner.Step();
			}
			Assert.NotNull(answer);
			return answer;
		}

		public static GameState Saved()
		{
			return JSONCodec.Decode<GameState>(File.ReadAllText(CGSOffline.SavePath));
		}
	}
}
