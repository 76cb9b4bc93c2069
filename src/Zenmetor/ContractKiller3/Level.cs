using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The rooms of a mission scene, in the order the player goes through them. Once the player
	/// controller exists it puts the player into the first room and reports the level loaded.
	/// </summary>
	public class Level : MonoBehaviour
	{
		public static Level Instance { get; private set; }

		List<Room> _rooms;

		void Awake()
		{
			Instance = this;
			_rooms = new List<Room>(GetComponentsInChildren<Room>(true));
		}

		void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		IEnumerator Start()
		{
			while (!GameplayController.Present || GameplayController.PlayerController == null)
			{
				yield return null;
			}
			GameplayController.PlayerController.EnterRoom(_rooms[0], false);
			GameMessenger.Get<LevelLoadedMessage>().Send();
		}

		public bool IsLastRoom(Room room)
		{
			return _rooms.IndexOf(room) == _rooms.Count - 1;
		}

		public Room GetNextRoom(Room room)
		{
			return _rooms[_rooms.IndexOf(room) + 1];
		}
	}
}
