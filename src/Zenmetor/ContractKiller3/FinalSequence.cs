using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What plays once the objective is decided. Only the sequence the objective controller
	/// kept starts (on its first frame); others remove themselves. FinishSequence reports the end,
	/// after which gameplay is finished.
	/// </summary>
	public class FinalSequence : MonoBehaviour
	{
		protected bool _started;

		protected static T CreateOnController<T>() where T : FinalSequence
		{
			return GameplayController.ObjectiveController.gameObject.AddComponent<T>();
		}

		void Start()
		{
			if (GameplayController.ObjectiveController.FinalSequence == this)
			{
				StartSequence();
			}
			else
			{
				Destroy(this);
			}
		}

		void Update()
		{
			OnUpdate();
		}

		public virtual void StartSequence()
		{
			_started = true;
		}

		protected virtual void OnUpdate()
		{
		}

		protected void FinishSequence()
		{
			_started = false;
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Finished);
		}

		/// <summary>
		/// Starts a sequence that only holds the final view for some seconds of game time.
		/// </summary>
		protected void StartTimed(float seconds)
		{
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
			GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);
			_started = true;
			StartCoroutine(FinishAfter(seconds));
		}

		IEnumerator FinishAfter(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			FinishSequence();
		}
	}
}
