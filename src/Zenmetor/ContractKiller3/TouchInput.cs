using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Turns NGUI touch drag into camera drag messages scaled by sensitivity and zoom.
	/// </summary>
	public class TouchInput : MonoBehaviour, MessageSensitivityChanged.ISubscriber
	{
		MessageDrag _messageDrag;
		MessageTouch _messageTouch;

		Vector2 _pressLastPosition;
		bool _pressedFirstTime;

		float _degrees_per_dot;
		
		Camera _camera;

		// Unity Callbacks
		//==================================================

		void Awake()
		{
			_messageDrag = GameMessenger.Get<MessageDrag>();
			_messageTouch = GameMessenger.Get<MessageTouch>();
		}

		void Start()
		{
			GameMessenger.Get<MessageSensitivityChanged>().Subscribe(this);
			
			// Applies the stored setting once; later changes come by message.
			OnSensitivityChanged(Env.play.rules.gameState.gameSettingsData.SensivityLevel);
		}

		void OnDestroy()
		{
			_messageDrag = null;
			_messageTouch = null;
			
			GameMessenger.UnsubscribeFromAll(this);
		}

		// Listeners
		//==================================================

		public void OnSensitivityChanged(int level)
		{
			// Levels outside 0..2 keep the previous value, which starts at zero and stops camera
			// drag.
			switch (level)
			{
				case 0:
					_degrees_per_dot = RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_low");
					break;
				case 1:
					_degrees_per_dot = RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_medium");
					break;
				case 2:
					_degrees_per_dot = RefUtils.GetFloat(Env.play.reference, "degrees_per_dot_high");
					break;
			}
		}

		// Event Handlers
		//==================================================

		public void OnDrag(Vector2 delta)
		{
			// The first drag after each press is dropped.
			if (_pressedFirstTime)
			{
				_pressedFirstTime = false;
				return; // Вероятно баг камеры NGUI 
			}

			if (_camera == null)
			{
				_camera = Utils.FindObjectOfType<PlayerCameraController>().Camera;
			}

			// Дефолтный FOV в 2D корректируется на коэффициент FOV камеры относительно дефолтного FOV.
			_messageDrag.Send(delta * _degrees_per_dot * _camera.fieldOfView / CameraFOV.Value);
		}

		public void OnPress( bool pressed )
		{
			// По какой-то причине событие Pressed летит не только про события начала нажатия.
			// Видимо, действие, сопровождающее движением пальцем.
			// A release with no drag since the press is a click.
			bool clicked = !pressed && _pressedFirstTime;
			_pressedFirstTime = true;

			if (pressed)
			{
				_messageTouch.Send(MessageTouch.Type.Pressed, UICamera.lastTouchPosition);
			}
			else
			{
				if (clicked)
				{
					_messageTouch.Send(MessageTouch.Type.Clicked, UICamera.lastTouchPosition);
				}
				_messageTouch.Send(MessageTouch.Type.Released, UICamera.lastTouchPosition);
			}
		}
	}
}
