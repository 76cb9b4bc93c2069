using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3.HUD;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The level finished loading its rooms.
	/// </summary>
	public class LevelLoadedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLevelLoaded();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnLevelLoaded());
		}
	}

	/// <summary>
	/// The gameplay controller loaded the HUD and the player.
	/// </summary>
	public class GameplayLoadedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnGameplayLoaded();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnGameplayLoaded());
		}
	}

	/// <summary>
	/// Stages of finishing a mission.
	/// </summary>
	public class MessageGame : Message
	{
		public enum Type
		{
			GameplayFinished,
			LevelFinished,
			ResultDialogClosed,
			LevelUpDialogOpened,
			LevelUpDialogClosed,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnGame(Type type);
		}

		public void Send(Type type)
		{
			SendAll(s => (s as ISubscriber).OnGame(type));
		}
	}

	/// <summary>
	/// A final sequence started or finished.
	/// </summary>
	public class MessageFinalSequence : Message
	{
		public enum Type
		{
			Started,
			Finished,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnFinalSequence(Type type);
		}

		public void Send(Type type)
		{
			SendAll(s => (s as ISubscriber).OnFinalSequence(type));
		}
	}

	/// <summary>
	/// The objective was decided.
	/// </summary>
	public class MessageObjectiveResult : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnObjectiveResult(ObjectiveResult result);
		}

		public void Send(ObjectiveResult result)
		{
			SendAll(s => (s as ISubscriber).OnObjectiveResult(result));
		}
	}

	/// <summary>
	/// A HUD control was pressed or released.
	/// </summary>
	public class MessageInput : Message
	{
		public enum Type
		{
			Pause,
			Exit,
			Fire,
			Left,
			Forward,
			Right,
			Zoom,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnInput(Type inputType, bool pressed);
		}

		public void Send(Type inputType, bool pressed)
		{
			SendAll(s => (s as ISubscriber).OnInput(inputType, pressed));
		}
	}

	/// <summary>
	/// A unit reached 0 hp and waits for the objective to destruct it.
	/// </summary>
	public class MessageUnitReadyToDie : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable);
		}

		public void Send(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			SendAll(s => (s as ISubscriber).OnUnitReadyToDie(unit, weapon, damage, hitable));
		}
	}

	/// <summary>
	/// A unit was destructed.
	/// </summary>
	public class MessageUnitDied : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable);
		}

		public void Send(Unit unit, IWeapon weapon, Hitable hitable)
		{
			SendAll(s => (s as ISubscriber).OnUnitDied(unit, weapon, hitable));
		}
	}

	/// <summary>
	/// A unit was spawned in a room.
	/// </summary>
	public class MessageUnitBorn : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitBorn(Unit unit, bool isWarState);
		}

		public void Send(Unit unit, bool isWarState)
		{
			SendAll(s => (s as ISubscriber).OnUnitBorn(unit, isWarState));
		}
	}

	/// <summary>
	/// The last unit of the current room died.
	/// </summary>
	public class MessageLastUnitDied : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLastUnitDied();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnLastUnitDied());
		}
	}

	/// <summary>
	/// An actor's hp changed.
	/// </summary>
	public class MessageUnitHealthChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitHealthChanged(DestructibleActor actor);
		}

		public void Send(DestructibleActor actor)
		{
			SendAll(s => (s as ISubscriber).OnUnitHealthChanged(actor));
		}
	}

	/// <summary>
	/// An explosive reached 0 hp.
	/// </summary>
	public class MessageTargetExplosionOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTargetExplosionOccured(ExplosiveActor actor);
		}

		public void Send(ExplosiveActor actor)
		{
			SendAll(s => (s as ISubscriber).OnTargetExplosionOccured(actor));
		}
	}

	/// <summary>
	/// Player events.
	/// </summary>
	public class MessagePlayer : Message
	{
		public enum Type
		{
			ProtaginistRemoved,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayer(Type type);
		}

		public void Send(Type type)
		{
			SendAll(s => (s as ISubscriber).OnPlayer(type));
		}
	}

	/// <summary>
	/// The player entered another room.
	/// </summary>
	public class MessagePlayerChangedRoom : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerChangedRoom(Room room);
		}

		public void Send(Room room)
		{
			SendAll(s => (s as ISubscriber).OnPlayerChangedRoom(room));
		}
	}

	/// <summary>
	/// The player started moving to a node.
	/// </summary>
	public class MessagePlayerNodeChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerNodeChangeStarted(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll(s => (s as ISubscriber).OnPlayerNodeChangeStarted(node));
		}
	}

	/// <summary>
	/// The player reached a node.
	/// </summary>
	public class MessagePlayerNodeChangeFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerNodeChangeFinished(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll(s => (s as ISubscriber).OnPlayerNodeChangeFinished(node));
		}
	}

	/// <summary>
	/// A request to move the player to a node.
	/// </summary>
	public class MessagePlayerMoveToNode : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerMoveToNode(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll(s => (s as ISubscriber).OnPlayerMoveToNode(node));
		}
	}

	/// <summary>
	/// The node reachable on a side changed (null: none).
	/// </summary>
	public class MessageAvailableDirectionsChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAvailableDirectionsChanged(PlayerNodeLink.SideType side, PlayerNode node);
		}

		public void Send(PlayerNodeLink.SideType side, PlayerNode node)
		{
			SendAll(s => (s as ISubscriber).OnAvailableDirectionsChanged(side, node));
		}
	}

	/// <summary>
	/// The player takes another weapon.
	/// </summary>
	public class MessagePlayerWeaponChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponChangeStarted(PlayerWeapon weapon);
		}

		public void Send(PlayerWeapon weapon)
		{
			SendAll(s => (s as ISubscriber).OnPlayerWeaponChangeStarted(weapon));
		}
	}

	/// <summary>
	/// Level script events.
	/// </summary>
	public class MessageScript : Message
	{
		public enum Type
		{
			Exfiltrate,
			WaveSpawned,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnScriptMessage(Type type);
		}

		public void Send(Type type)
		{
			SendAll(s => (s as ISubscriber).OnScriptMessage(type));
		}
	}

	/// <summary>
	/// A bomb was planted.
	/// </summary>
	public class MessageBombPlanted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlanted();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnBombPlanted());
		}
	}

	/// <summary>
	/// A boss was tagged.
	/// </summary>
	public class MessageBossTagged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBossTagged();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnBossTagged());
		}
	}

	/// <summary>
	/// Bomb planting started.
	/// </summary>
	public class MessageBombPlantingStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingStarted();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnBombPlantingStarted());
		}
	}

	/// <summary>
	/// Bomb planting progress, 0..1.
	/// </summary>
	public class MessageBombPlantingProgress : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingProgress(float t);
		}

		public void Send(float t)
		{
			SendAll(s => (s as ISubscriber).OnBombPlantingProgress(t));
		}
	}

	/// <summary>
	/// Seconds left in the mission.
	/// </summary>
	public class MessageMissionTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTimeRemaining(int time);
		}

		public void Send(int time)
		{
			SendAll(s => (s as ISubscriber).OnMissionTimeRemaining(time));
		}
	}

	/// <summary>
	/// The countdown was reset.
	/// </summary>
	public class MessageMissionTimeUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTimeUpdated();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnMissionTimeUpdated());
		}
	}

	/// <summary>
	/// The game was paused.
	/// </summary>
	public class MessagePauseStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPauseStarted();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnPauseStarted());
		}
	}

	/// <summary>
	/// The game was resumed.
	/// </summary>
	public class MessagePauseFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPauseFinished();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnPauseFinished());
		}
	}

	/// <summary>
	/// The HUD must drop its per-room state.
	/// </summary>
	public class MessageHUDReset : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnHUDReset();
		}

		public void Send()
		{
			SendAll(s => (s as ISubscriber).OnHUDReset());
		}
	}

	/// <summary>
	/// The HUD entered another state.
	/// </summary>
	public class MessageHUDState : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnHUDStateChanged(HUDState state);
		}

		public void Send(HUDState state)
		{
			SendAll(s => (s as ISubscriber).OnHUDStateChanged(state));
		}
	}

	/// <summary>
	/// A text to show on the HUD.
	/// </summary>
	public class MessageShowHUDMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnShowHUDMessage(GUIMessage.Message message);
		}

		public void Send(GUIMessage.Message message)
		{
			SendAll(s => (s as ISubscriber).OnShowHUDMessage(message));
		}
	}

	/// <summary>
	/// The plate of a unit or an explosive must go.
	/// </summary>
	public class MessageUnitPlateRemove : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitPlateRemove(Zenmetor.Actor.DestructibleActor actor);
		}

		public void Send(Zenmetor.Actor.DestructibleActor actor)
		{
			SendAll(s => (s as ISubscriber).OnUnitPlateRemove(actor));
		}
	}

	/// <summary>
	/// Shows or hides a part of a unit's plate.
	/// </summary>
	public class MessageUnitPlatePart : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitPlatePart(UnitPlate.PlateType type, bool hidden, Unit unit);
		}

		public void Send(UnitPlate.PlateType type, bool hidden, Unit unit)
		{
			SendAll(s => (s as ISubscriber).OnUnitPlatePart(type, hidden, unit));
		}
	}

	/// <summary>
	/// The amount of a countable item changed.
	/// </summary>
	public class MessageCountableAmountChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCountableAmountChanged(string itemId, int amount);
		}

		public void Send(string itemId, int amount)
		{
			SendAll(s => (s as ISubscriber).OnCountableAmountChanged(itemId, amount));
		}
	}

	/// <summary>
	/// The look sensitivity level changed.
	/// </summary>
	public class MessageSensitivityChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnSensitivityChanged(int level);
		}

		public void Send(int level)
		{
			SendAll(s => (s as ISubscriber).OnSensitivityChanged(level));
		}
	}

	/// <summary>
	/// A look drag, in degrees.
	/// </summary>
	public class MessageDrag : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDrag(Vector2 delta);
		}

		public void Send(Vector2 delta)
		{
			SendAll(s => (s as ISubscriber).OnDrag(delta));
		}
	}

	/// <summary>
	/// A touch on the gameplay area.
	/// </summary>
	public class MessageTouch : Message
	{
		public enum Type
		{
			Clicked,
			Pressed,
			Released,
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnTouch(Type type, Vector2 position);
		}

		public void Send(Type type, Vector2 position)
		{
			SendAll(s => (s as ISubscriber).OnTouch(type, position));
		}
	}

	/// <summary>
	/// A tutorial HUD became active.
	/// </summary>
	public class TutorialHUDStartedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDStarted(TutorialHUD hud);
		}

		public void Send(TutorialHUD hud)
		{
			SendAll(s => (s as ISubscriber).OnTutorialHUDStarted(hud));
		}
	}

	/// <summary>
	/// The crosshair is over an actor (null: none).
	/// </summary>
	public class MessageAimingToDestructable : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAimingToDestructable(DestructibleActor actor);
		}

		public void Send(DestructibleActor actor)
		{
			SendAll(s => (s as ISubscriber).OnAimingToDestructable(actor));
		}
	}

	/// <summary>
	/// The player's weapon dispersion changed.
	/// </summary>
	public class MessagePlayerAccuracyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAccuracyChanged(float dispersion);
		}

		public void Send(float dispersion)
		{
			SendAll(s => (s as ISubscriber).OnAccuracyChanged(dispersion));
		}
	}

	/// <summary>
	/// The crosshair is shown or hidden.
	/// </summary>
	public class MessageCrosshairVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCrosshairVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll(s => (s as ISubscriber).OnCrosshairVisibilityChanged(visible));
		}
	}

	/// <summary>
	/// The camera starts changing view.
	/// </summary>
	public class MessageViewChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnViewChangeStarted(ViewType viewType);
		}

		public void Send(ViewType viewType)
		{
			SendAll(s => (s as ISubscriber).OnViewChangeStarted(viewType));
		}
	}

	/// <summary>
	/// The camera changed view at once.
	/// </summary>
	public class MessageViewChangeImmediately : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnViewChangeImmediately(ViewType viewType);
		}

		public void Send(ViewType viewType)
		{
			SendAll(s => (s as ISubscriber).OnViewChangeImmediately(viewType));
		}
	}

	/// <summary>
	/// A unit's action button was pressed.
	/// </summary>
	public class MessageUsableWeaponPressed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUsableWeaponPressed(Unit unit);
		}

		public void Send(Unit unit)
		{
			SendAll(s => (s as ISubscriber).OnUsableWeaponPressed(unit));
		}
	}

}
