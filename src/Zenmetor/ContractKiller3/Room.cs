using System.Collections;
using UnityEngine;
using Zenmetor.ContractKiller3.Scene;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A room of the level: its nodes, its explosives and the waves of units it spawns once the
	/// player enters. Each wave is a comma-separated list of unit views; the next wave comes
	/// WaveDelay seconds after the previous one is killed.
	/// </summary>
	public class Room : MonoBehaviour
	{
		public string[] Waves = new string[0];
		public Transform[] SpawnPoints = new Transform[0];
		public PlayerNode StartNode;
		public float WaveDelay = 1f;

		public RoomNodes Nodes { get; private set; }
		public UnitController UnitController { get; private set; }

		bool _entered;
		int _nextWave;

		public bool IsAtWar
		{
			get { return _entered && UnitController.Units.Count > 0; }
		}

		public bool IsCleared
		{
			get { return _entered && _nextWave >= Waves.Length && UnitController.Units.Count == 0; }
		}

		void Awake()
		{
			Nodes = new RoomNodes(GetComponentsInChildren<UnitNode>(true));
			foreach (var node in Nodes.GetAllNodes())
			{
				node.ParentRoom = this;
			}
			UnitController = new UnitController();
			UnitController.Explosives.AddRange(GetComponentsInChildren<ExplosiveActor>(true));
		}

		public void Enter()
		{
			_entered = true;
			if (Waves.Length > 0)
			{
				SpawnNextWave();
			}
		}

		void SpawnNextWave()
		{
			var paths = Waves[_nextWave++].Split(',');
			for (int i = 0; i < paths.Length; i++)
			{
				var unit = Utils.LoadAndInstantiate(paths[i].Trim()).GetComponent<Unit>();
				unit.transform.parent = transform;
				if (SpawnPoints.Length > 0)
				{
					unit.transform.position = SpawnPoints[i % SpawnPoints.Length].position;
				}
				unit.roomBehaviour.CurrentRoom = this;
				UnitController.Units.Add(unit);
				GameMessenger.Get<MessageUnitBorn>().Send(unit, true);
			}
			if (_nextWave > 1)
			{
				GameMessenger.Get<MessageScript>().Send(MessageScript.Type.WaveSpawned);
			}
			// The last wave of the last room is the one the kill-all objective waits for.
			if (_nextWave == Waves.Length && Level.Instance.IsLastRoom(this))
			{
				GameMessenger.Get<MessageScript>().Send(MessageScript.Type.Exfiltrate);
			}
		}

		public void OnUnitRemoved(Unit unit)
		{
			UnitController.Units.Remove(unit);
			if (UnitController.Units.Count == 0)
			{
				GameMessenger.Get<MessageLastUnitDied>().Send();
				if (_nextWave < Waves.Length)
				{
					StartCoroutine(SpawnNextWaveDelayed());
				}
			}
		}

		IEnumerator SpawnNextWaveDelayed()
		{
			yield return new WaitForSeconds(WaveDelay);
			SpawnNextWave();
		}
	}
}
