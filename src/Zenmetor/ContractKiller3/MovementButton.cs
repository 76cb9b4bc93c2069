/*
 * Movement arrow for one cover side. Its owner gives it a target node or null; it shows itself
 * only after a short delay but hides at once. On a matching pressed input it sends
 * MessagePlayerMoveToNode for that node.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MovementButton : MonoBehaviour, MessageInput.ISubscriber
	{
		public PlayerNodeLink.SideType CoverSide;

		private bool _visible;

		PlayerNode _targetNode;

		// в течении этого времени не изменяется видимость кнопки
		const float ACTIVE_DELAY_TIME = 0.5f;

		//=================================================================================
		public bool Visible
		{
			get { return _visible; }
		}

		//=================================================================================
		void Awake()
		{
			// Visibility starts from the object's active state as set in the scene.
			_visible    = gameObject.activeSelf;
			GameMessenger.Get<MessageInput>().Subscribe(this);		
		}
		
		void OnDestroy()
		{
			GameMessenger.Get<MessageInput>().Unsubscribe(this);
		}

		public void OnInput(MessageInput.Type inputType, bool pressed) 
		{
			if (!pressed)
				return; 

			if (_targetNode == null)
				return;

			var hasTarget = false;
			// Only a press whose direction equals this button's CoverSide counts; the Left,
			// Forward and Right inputs match the sides of the same name.
			if ((inputType == MessageInput.Type.Left) && (CoverSide == PlayerNodeLink.SideType.Left)
				|| ((inputType == MessageInput.Type.Forward && CoverSide == PlayerNodeLink.SideType.Forward) 
				|| (inputType == MessageInput.Type.Right && CoverSide == PlayerNodeLink.SideType.Right)))
			{
				hasTarget = true;
			}

			if (!hasTarget)
				return;
			
			MoveToNode();
		}

		public void SetNode(PlayerNode node)
		{
			if (TutorialProps.InProgress)
			{
				// нужно запомнить оригинальное состояние, чтобы не теряли свойства
				_visible = gameObject.activeSelf;
				var tutorialElement = GetComponent<TutorialElement>();
				if( tutorialElement != null && !tutorialElement.Visible)
				{
					// During a tutorial, a hidden tutorial element gets no node, so it stays
					// hidden and ignores input.
					node = null;
				}
			}

			_targetNode = node;
			SetVisible(_targetNode != null);
		}

		void SetVisible(bool visible)
		{
			if (_visible)
			{
				if (!visible)
				{
					gameObject.SetActive(false);
				}
			}
			else
			{
				if (visible)
				{
					// Showing waits ACTIVE_DELAY_TIME. If SetVisible(false) runs in that time,
					// SetVisibleDelayed sees _visible as false and leaves the object inactive.
					Invoke("SetVisibleDelayed", ACTIVE_DELAY_TIME);
				}
			}
			_visible = visible;
		}

		void SetVisibleDelayed()
		{
			if (_visible)
			{
				gameObject.SetActive(true);
			}
		}

		void MoveToNode()
		{
			GameMessenger.Get<MessagePlayerMoveToNode>().Send(_targetNode);
		}
	}
}
