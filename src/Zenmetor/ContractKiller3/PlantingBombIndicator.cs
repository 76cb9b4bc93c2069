/*
 * Shows bomb-planting progress on a slider. It hides after subscribing in Start, shows and resets
 * to zero when planting starts, and updates with each progress value.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class PlantingBombIndicator : MonoBehaviour, MessageBombPlantingProgress.ISubscriber, MessageBombPlantingStarted.ISubscriber
	{
		public UISlider _bar;

		//==================================================
		
		// Unity Methods
		//==================================================
		
		void Start()
		{
			GameMessenger.Get<MessageBombPlantingStarted>().Subscribe(this);
			GameMessenger.Get<MessageBombPlantingProgress>().Subscribe(this);
			// Deactivation comes after the subscriptions, so the handlers stay registered while
			// the indicator is hidden.
			SetVisible(false);
		}
		
		void OnDestroy()
		{
			GameMessenger.Get<MessageBombPlantingStarted>().Unsubscribe(this);
			GameMessenger.Get<MessageBombPlantingProgress>().Unsubscribe(this);
		}

		
		// Private methods
		//==================================================
		
		void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		
		// Listener methods
		//==================================================
		
		public void OnBombPlantingStarted()
		{
			SetVisible(true);
			// The bar is set to zero on every start, so a value from an earlier planting does not
			// show.
			SetValue(0f);
		}

		public void OnBombPlantingProgress(float t)
		{
			SetValue(t);
		}


		// Protected methods
		//==================================================

		void SetValue(float t)
		{
			SetBarValue( t );
		}

		void SetBarValue(float t)
		{
			// t is written to the slider unchanged; nothing here clamps it.
			_bar.value = t;
		}
	}
}
