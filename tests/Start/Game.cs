using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Services;
using UnityEngine;
using Zenmetor.AssetBundles;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.JSON;

namespace Tests.Start
{
	/// <summary>
	/// The one way a test starts, as a new process would: the former game's services are shut down
	/// while its views still exist, Env is as a new process has it, and the engine is fresh over a
	/// new data folder, with none of the former game's actions left running. A test based on this
	/// class then starts what it needs; Boot starts the whole game as the player host does.
	/// </summary>
	public class Game
	{
		private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Static;
		private static readonly FieldInfo[] EnvFields = typeof(Env).GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static);

		public Game()
		{
			NewProcess(NewFolder());
		}

		private static void NewProcess(string data)
		{
			var services = (List<Service>)EnvFields.Single(f => f.Name == "services").GetValue(null);
			foreach (Service service in Enumerable.Reverse(services.ToArray()))
			{
				Env.ShutdownService(service);
			}
			foreach (FieldInfo field in EnvFields)
			{
				field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
			}
			Env.flags = new FlagsWrapper<EnvFlags>();
			Env.ids = new IDs();
			Env.ab_group = "Unresolved";
			EnvFields.Single(f => f.Name == "services").SetValue(null, new List<Service>());
			Runner.Reset();
			Runner.DataPath = data;
			// The running actions, message subscribers, asset bundle indexes and plug-in (stand-in)
			// listeners of the former game die with its process too.
			foreach (FieldInfo registry in new[] { typeof(GameAction).GetField("_running", Private), typeof(GameMessenger).GetField("_messages", Private), typeof(AssetBundles).GetField("_indexes", Private) })
			{
				registry.FieldType.GetMethod("Clear").Invoke(registry.GetValue(null), null);
			}
			foreach (Type type in typeof(Zenmetor.Plugins.AInAppPurchase.AInAppPurchase).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
				{
					if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral)
					{
						field.SetValue(null, null);
					}
				}
			}
			// Nor are the ad SDKs started, nor is its back-end client connected or logged in yet.
			typeof(AAds_Wrapper).GetField("_aAdsInitialized", Private).SetValue(null, false);
			zenmetor.Telbeto.TelbetoClient.Instance.Disconnect();
			zenmetor.Telbeto.Telbeto.Instance.session = null;
		}

		public static string NewFolder()
		{
			return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>A new data folder holding a new player's save with the given change.</summary>
		public static string NewFolder(Action<GameState> change)
		{
			string data = NewFolder();
			Directory.CreateDirectory(data);
			var play = new Play();
			play.AssignReference(Resources.Load<TextAsset>("Reference").bytes);
			GameState state = GameStateFactory.CreateInitial(play.reference);
			change(state);
			File.WriteAllText(Path.Combine(data, CGSOffline.SaveFileName), JSONCodec.Encode(state, true));
			return data;
		}

		/// <summary>Starts the game over the data folder in a new process: the boot scene's object on a fresh engine.</summary>
		public static void Boot(string data)
		{
			NewProcess(data);
			new GameObject("Boot").AddComponent<Boot>();
		}

		public static bool OnLandingScreen()
		{
			return Env.flags.Has(EnvFlags.GameStarted) && ScreensManager.Exists() && ScreensManager.Instance.GetCurrentScreen() is LandingScreen;
		}
	}
}
