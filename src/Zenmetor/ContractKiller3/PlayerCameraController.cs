/*
 * Drag and input messages arrive through the subscriptions made in Awake, which OnDestroy drops.
 * Drags add up in _yaw and _pitch and rebuild the rotation from them. Update recomputes the aimed
 * actor each frame but sends messages only when it changes. PlayerWeapon.Fire calls GetAimedActor
 * as well, so shots hit the same actor.
 */
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The first-person camera: drags turn it while the player has control, and the actor
	/// nearest to its line of sight within AimAngle degrees is the aimed one. The zoom button
	/// puts the weapon in zoom mode and narrows the view by ZoomFactor, or takes it back.
	/// </summary>
	public class PlayerCameraController : CameraController, Message.ISubscriber, MessageDrag.ISubscriber, MessageInput.ISubscriber
	{
		public Camera Camera;
		public float AimAngle = 10f;
		public float ZoomFactor = 2f;

		bool _control = true;
		float _yaw;
		float _pitch;
		DestructibleActor _aimed;

		public Camera FirstPersonCamera
		{
			get { return Camera; }
		}

		void Awake()
		{
			GameMessenger.Get<MessageDrag>().Subscribe(this);
			GameMessenger.Get<MessageInput>().Subscribe(this);
		}

		void Start()
		{
			GameMessenger.Get<MessageViewChangeImmediately>().Send(ViewType.FirstPerson);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void SetControl(bool control)
		{
			_control = control;
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (inputType != MessageInput.Type.Zoom || !pressed)
			{
				return;
			}
			var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
			weapon.zoomMode = !weapon.zoomMode;
			// The zoomed view is always derived from the base value, so toggling never drifts. For
			// example, a base of 60 with ZoomFactor 2 gives 30 while zoomed and 60 again when zoom
			// is turned off.
			Camera.fieldOfView = weapon.zoomMode ? CameraFOV.Value / ZoomFactor : CameraFOV.Value;
			GameMessenger.Get<MessageViewChangeStarted>().Send(weapon.zoomMode ? ViewType.Zoom : ViewType.FirstPerson);
		}

		public void OnDrag(Vector2 delta)
		{
			if (!_control)
			{
				return;
			}
			_yaw += delta.x;
			// Pitch is clamped to plus or minus 80 degrees so the view cannot flip over the
			// vertical; yaw is not limited.
			_pitch = Mathf.Clamp(_pitch - delta.y, -80f, 80f);
			Camera.transform.rotation = Quaternion.Euler(_pitch, _yaw, 0f);
		}

		void Update()
		{
			// Aiming waits until the gameplay controller, the player and the level all exist.
			if (!GameplayController.Present || GameplayController.PlayerController == null || Level.Instance == null)
			{
				return;
			}
			var aimed = GetAimedActor();
			if (aimed != _aimed)
			{
				_aimed = aimed;
				GameMessenger.Get<MessageAimingToDestructable>().Send(aimed);
				// Aiming at a boss tags it.
				var unit = aimed as Unit;
				if (unit != null && unit.IsBoss)
				{
					GameMessenger.Get<MessageBossTagged>().Send();
				}
			}
		}

		public DestructibleActor GetAimedActor()
		{
			var room = GameplayController.CurrentRoom;
			if (room == null)
			{
				return null;
			}
			DestructibleActor best = null;
			// Starting at AimAngle means nothing outside that cone is chosen. For example, with
			// AimAngle 10, a unit at 7 degrees and an explosive at 4, the explosive wins.
			float bestAngle = AimAngle;
			var eye = Camera.transform.position;
			var forward = Camera.transform.forward;
			foreach (var unit in room.UnitController.Units)
			{
				Consider(unit, eye, forward, ref best, ref bestAngle);
			}
			foreach (var explosive in room.UnitController.Explosives)
			{
				if (!explosive.Exploded)
				{
					Consider(explosive, eye, forward, ref best, ref bestAngle);
				}
			}
			return best;
		}

		static void Consider(DestructibleActor actor, Vector3 eye, Vector3 forward, ref DestructibleActor best, ref float bestAngle)
		{
			if (!actor.IsAlive)
			{
				return;
			}
			var angle = Vector3.Angle(forward, actor.transform.position - eye);
			// With <= an equal angle goes to the actor checked later, so an explosive beats a unit
			// at the same angle.
			if (angle <= bestAngle)
			{
				best = actor;
				bestAngle = angle;
			}
		}
	}
}
