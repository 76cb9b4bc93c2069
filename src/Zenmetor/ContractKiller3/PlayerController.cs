using System.Collections;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's side of a mission: the protagonist, its camera and weapons. It turns fire
	/// input into shots, moves the protagonist between the nodes of a room, tells the movement
	/// buttons where it can go, and takes it into the next room once its room is cleared.
	/// </summary>
	public class PlayerController : MonoBehaviour,
		Message.ISubscriber,
		MessageInput.ISubscriber,
		MessagePlayerMoveToNode.ISubscriber
	{
		public PlayerUnit Protagonist;
		public PlayerCameraController PlayerCameraController;
		public WeaponController WeaponController;
		public ConsumableWeaponController ConsumableWeaponController;
		public float MoveTime = 0.5f;

		bool _moving;

		public float CurrentArmorSufferedDamage
		{
			get { return Protagonist.GetComponent<ArmoredDestructible>().GetArmor().SufferedDamage; }
		}

		void Awake()
		{
			var equipped = Env.play.rules.gameState.Inventory.GetEquippedArmor();
			if (equipped != null)
			{
				Protagonist.GetComponent<ArmoredDestructible>().armor = new Armor(Env.play.reference.Get<ArmorRef>(equipped.Id), equipped);
			}
			GameMessenger.Get<MessageInput>().Subscribe(this);
			GameMessenger.Get<MessagePlayerMoveToNode>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnInput(MessageInput.Type inputType, bool pressed)
		{
			if (inputType != MessageInput.Type.Fire)
			{
				return;
			}
			if (pressed)
			{
				if (ConsumableWeaponController.TryFireRocket())
				{
					return;
				}
				WeaponController.CurrentWeapon.StartFiring();
			}
			else
			{
				WeaponController.CurrentWeapon.StopFiring();
			}
		}

		/// <summary>
		/// Puts the protagonist at the room's start node; the room spawns its first wave.
		/// </summary>
		public void EnterRoom(Room room, bool changed)
		{
			Protagonist.roomBehaviour.CurrentRoom = room;
			PlaceAt(room.StartNode);
			if (changed)
			{
				GameMessenger.Get<MessagePlayerChangedRoom>().Send(room);
			}
			room.Enter();
			GameplayController.ObjectiveController.Objective.ChooseObjectiveNodes();
			PublishDirections();
		}

		public void OnPlayerMoveToNode(PlayerNode node)
		{
			StartCoroutine(MoveTo(node));
		}

		IEnumerator MoveTo(PlayerNode node)
		{
			_moving = true;
			GameMessenger.Get<MessagePlayerNodeChangeStarted>().Send(node);
			yield return new WaitForSeconds(MoveTime);
			PlaceAt(node);
			_moving = false;
			GameMessenger.Get<MessagePlayerNodeChangeFinished>().Send(node);
			PublishDirections();
		}

		/// <summary>
		/// A cleared room is left for the next one as soon as the objective lets the player go
		/// forward.
		/// </summary>
		void Update()
		{
			var room = Protagonist.roomBehaviour.CurrentRoom;
			if (room != null && !_moving && room.IsCleared && !Level.Instance.IsLastRoom(room)
				&& GameplayController.ObjectiveController.Objective.CanChangeFrontline)
			{
				StartCoroutine(ChangeRoom(Level.Instance.GetNextRoom(room)));
			}
		}

		IEnumerator ChangeRoom(Room next)
		{
			_moving = true;
			yield return new WaitForSeconds(MoveTime);
			_moving = false;
			EnterRoom(next, true);
		}

		void PlaceAt(PlayerNode node)
		{
			Protagonist.travelingBehaviour.CurrentNode = node;
			Protagonist.transform.position = node.transform.position;
		}

		public void PublishDirections()
		{
			var message = GameMessenger.Get<MessageAvailableDirectionsChanged>();
			foreach (PlayerNodeLink.SideType side in System.Enum.GetValues(typeof(PlayerNodeLink.SideType)))
			{
				var node = Protagonist.travelingBehaviour.CurrentNode.GetLinked(side);
				message.Send(side, node != null && CanMoveTo(node) ? node : null);
			}
		}

		/// <summary>
		/// Nodes further forward are open only when the objective allows changing the frontline.
		/// </summary>
		bool CanMoveTo(PlayerNode node)
		{
			return node.Frontline <= Protagonist.travelingBehaviour.CurrentNode.Frontline
				|| GameplayController.ObjectiveController.Objective.CanChangeFrontline;
		}
	}
}
