/*
 * Planting is driven by touch messages, subscribed in Awake and dropped in OnDestroy: a click
 * while the protagonist stands at Node runs a coroutine that reports started, per-frame progress
 * and planted messages. The two flags stop a second tap from starting another planting.
 */
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A place for a bomb: a tap while the player stands at its node plants the bomb over
	/// PlantTime seconds.
	/// </summary>
	public class BombPlace : MonoBehaviour, Message.ISubscriber, MessageTouch.ISubscriber
	{
		public PlayerNode Node;
		public float PlantTime = 2f;

		bool _planting;
		bool _planted;

		void Awake()
		{
			GameMessenger.Get<MessageTouch>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void OnTouch(MessageTouch.Type type, Vector2 position)
		{
			if (type == MessageTouch.Type.Clicked && !_planting && !_planted && GameplayController.isGameplayActive
				&& GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode == Node)
			{
				StartCoroutine(Plant());
			}
		}

		IEnumerator Plant()
		{
			_planting = true;
			GameMessenger.Get<MessageBombPlantingStarted>().Send();
			// Progress runs from 0 to just under 1, e.g. PlantTime 2 at 60 fps sends about 120
			// values; with PlantTime 0 the loop never runs and the bomb is planted at once.
			for (float t = 0; t < PlantTime; t += Time.deltaTime)
			{
				GameMessenger.Get<MessageBombPlantingProgress>().Send(t / PlantTime);
				yield return null;
			}
			_planting = false;
			_planted = true;
			GameMessenger.Get<MessageBombPlanted>().Send();
		}
	}
}
