/*
 * Exercises gameplay parts in the engine without the menus. It covers a unit killed by hits and
 * the death messages and objective count that follow, a node mark shown after it was set up
 * hidden, two tutorial steps completed by messages, and the DLC start-up's report of which packs
 * are present. The constructor starts the offline back end through ModelFixture before each test,
 * because xUnit builds a new instance for every test.
 */
using System;
using System.Collections.Generic;
using DLC;
using Services;
using Tests.Model;
using Tests.Start;
using UnityEngine;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.Destructible;
using Xunit;

namespace Tests.Gameplay
{
	[Collection("Engine")]
	public class GameplayTests : Game
	{
		public GameplayTests()
		{
			ModelFixture.StartUp();
		}

		/// <summary>
		/// Each hit deals a fixed 30 damage, so the test can count hits to death.
		/// </summary>
		class Rifle : IWeapon
		{
			public DamageDescription GetDamage()
			{
				return new DamageDescription(30f);
			}
		}

		/// <summary>
		/// Records both death messages in the order they arrive, so the message sent during the hit
		/// can be told apart from the one sent in later frames.
		/// </summary>
		class Listener : Message.ISubscriber, MessageUnitReadyToDie.ISubscriber, MessageUnitDied.ISubscriber
		{
			public readonly List<string> Log = new List<string>();

			public void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
			{
				Log.Add("ready to die");
			}

			public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
			{
				Log.Add("died");
			}
		}

		[Fact]
		public void UnitHitToZeroHpDiesThroughTheObjective()
		{
			var objective = new GameObject("Objective").AddComponent<ObjectiveKillAll>();
			var guard = (UnityEngine.Object.Instantiate(Resources.Load("Units/Prefabs/Guard")) as GameObject).GetComponent<Unit>();
			var listener = new Listener();
			GameMessenger.Get<MessageUnitReadyToDie>().Subscribe(listener);
			GameMessenger.Get<MessageUnitDied>().Subscribe(listener);
			try
			{
				// A first frame lets the objective and the spawned guard start before the guard is
				// hit.
				Runner.Step();
				var rifle = new Rifle();
				// With this guard prefab, one 30-damage hit leaves the guard alive and a second
				// hit kills it.
				guard.destructible.Hit(rifle);
				Assert.True(guard.IsAlive);
				Assert.Empty(listener.Log);
				guard.destructible.Hit(rifle);
				Assert.False(guard.IsAlive);
				// Only the ready-to-die message is sent during the killing hit; the died message
				// follows in later frames.
				Assert.Equal(new[] { "ready to die" }, listener.Log);

				// Two frames later the died message has arrived, the objective has counted the
				// kill, and the guard's object is destroyed, which Unity's == null reports as
				// true.
				Runner.Step();
				Runner.Step();
				Assert.Equal(new[] { "ready to die", "died" }, listener.Log);
				Assert.Equal(1, objective.EnemiesKilled);
				Assert.True(guard == null);
			}
			finally
			{
				// Subscriptions outlive the test, so the listener is removed even when an
				// assertion fails.
				GameMessenger.UnsubscribeFromAll(listener);
			}
		}

		[Fact]
		public void ANodeMarkSetUpHiddenThenShownAppears()
		{
			var node = new GameObject("Node").AddComponent<PlayerNode>();
			node.IsVisible = false;
			var mark = new GameObject("Mark").AddComponent<PlayerNodeMark>();
			mark.Setup(node);
			mark.Show();
			// Show on a mark whose node is hidden must still leave the mark active after a second
			// of frames.
			Runner.Run(1f);

			Assert.True(mark.gameObject.activeSelf);
		}

		[Fact]
		public void TutorialStepCompletesAndTheNextStarts()
		{
			// The HUD and a Fire element are created first, so the finish step has an element to
			// make visible when it starts.
			new GameObject("TutorialHUD").AddComponent<TutorialHUD>().Activate();
			var fire = new GameObject("Fire").AddComponent<TutorialElement>();
			fire.Type = TutorialElements.ItemType.Fire;
			TutorialStep plant = new TutorialStep_Mission_004_PlantBomb();
			TutorialStep finish = new TutorialStep_Mission_004_Finish();

			plant.Prepare();
			plant.Start();
			Assert.False(plant.IsCompleted());
			// MessageBombPlanted alone completes the plant step.
			GameMessenger.Get<MessageBombPlanted>().Send();
			Assert.True(plant.IsCompleted());
			plant.Finish();

			finish.Prepare();
			finish.Start();
			Assert.True(fire.Visible);
			// GameplayFinished does not complete the finish step; only LevelFinished does.
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.GameplayFinished);
			Assert.False(finish.IsCompleted());
			GameMessenger.Get<MessageGame>().Send(MessageGame.Type.LevelFinished);
			Assert.True(finish.IsCompleted());
			finish.Finish();
		}

		[Fact]
		public void DlcStartUpFindsTheLocalizationPackInStreamingAssets()
		{
			var flow = new DLCFlow();
			bool done = false;
			flow.StartGame(true, () => done = true);
			// The loop runs at most 60 frames and steps both the engine and the flow until the
			// callback reports completion.
			for (int i = 0; i < 60 && !done; i++)
			{
				Runner.Step();
				flow.Update();
			}

			Assert.True(done);
			// The English localization pack must be found up to date, and the weapons pack
			// reported as not present.
			Assert.Equal(AssetBundlePack.Status.UpToDate, flow.dlc.GetPackStatus("pack_localization_en"));
			Assert.Equal(AssetBundlePack.Status.NotPresent, flow.dlc.GetPackStatus("weapons_pack"));
		}
	}
}
