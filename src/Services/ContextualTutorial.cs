using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// In-mission hints for countable items (medkit, grenade). When a mission starts outside the
	/// main tutorial, the first hint the player has not completed and whose item the player holds
	/// runs until the item is used; a completed hint is remembered in PlayerPrefs and never shown
	/// again. A hint left unused when the mission ends comes back in a later mission.
	/// </summary>
	public class ContextualTutorial : Service
	{
		public const string DonePrefsKeyPrefix = "contextual_tutorial_done_";

		private TutorialStep _active;
		private string _activeItemId;

		public TutorialStep GetActiveTutorial()
		{
			return _active;
		}

		public void StartMission()
		{
			Stop();
			if (Env.tutorial != null)
			{
				return;
			}
			foreach (KeyValuePair<CountableItem.Type, TutorialStep> hint in CreateHints())
			{
				string itemId = CountableItem.id(hint.Key);
				if (PlayerPrefs.GetInt(DonePrefsKeyPrefix + itemId, 0) == 0 && Env.play.rules.gameState.Inventory.GetCountableItemCount(itemId) > 0)
				{
					_active = hint.Value;
					_activeItemId = itemId;
					_active.Prepare();
					_active.Start();
					return;
				}
			}
		}

		public override void Update()
		{
			base.Update();
			if (_active == null)
			{
				return;
			}
			if (!GameplayController.Present)
			{
				Stop();
			}
			else if (_active.IsCompleted())
			{
				PlayerPrefs.SetInt(DonePrefsKeyPrefix + _activeItemId, 1);
				PlayerPrefs.Save();
				Stop();
			}
		}

		private static Dictionary<CountableItem.Type, TutorialStep> CreateHints()
		{
			return new Dictionary<CountableItem.Type, TutorialStep>
			{
				{ CountableItem.Type.medkit, new ContextualTutorialStep_Medkit() },
				{ CountableItem.Type.sticky_grenade, new ContextualTutorialStep_Grenade() }
			};
		}

		private void Stop()
		{
			if (_active != null)
			{
				_active.Finish();
				_active = null;
			}
		}
	}
}
