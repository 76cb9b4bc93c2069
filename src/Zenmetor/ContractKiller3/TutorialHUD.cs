using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The layer tutorial steps draw on (elements, messages, focus, arrow). It shows while its
	/// screen or mission HUD is open and tells the steps when it becomes active.
	/// </summary>
	public class TutorialHUD : MonoBehaviour
	{
		public static TutorialHUD Current { get; private set; }

		public UILabel MessageLabel;
		/// <summary>Set on the mission HUD, which no screen activates.</summary>
		public bool ActivateOnStart;

		public TutorialElements Elements { get; private set; }
		public TutorialMessage Message { get; private set; }
		public TutorialFocus Focus { get; private set; }
		public TutorialArrow Arrow { get; private set; }

		void Awake()
		{
			Elements = new TutorialElements();
			Message = new TutorialMessage(MessageLabel);
			Focus = new TutorialFocus(Elements);
			Arrow = new TutorialArrow();
		}

		void Start()
		{
			if (ActivateOnStart)
			{
				Activate();
			}
		}

		void OnDestroy()
		{
			if (Current == this)
			{
				Current = null;
			}
		}

		public void Activate()
		{
			gameObject.SetActive(true);
			Current = this;
			GameMessenger.Get<TutorialHUDStartedMessage>().Send(this);
		}

		public void Deactivate()
		{
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The tutorial's text line.
	/// </summary>
	public class TutorialMessage
	{
		readonly UILabel _label;

		public TutorialMessage(UILabel label)
		{
			_label = label;
		}

		public string Text { get; private set; }

		public void Show(string text)
		{
			Text = text;
			if (_label != null)
			{
				_label.text = text;
				_label.gameObject.SetActive(true);
			}
		}

		public void ShowLocalized(string lid)
		{
			Show(Strings.GetString(lid));
		}

		public void Hide()
		{
			Text = null;
			if (_label != null)
			{
				_label.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Locks every element but the focused one.
	/// </summary>
	public class TutorialFocus
	{
		readonly TutorialElements _elements;

		public TutorialFocus(TutorialElements elements)
		{
			_elements = elements;
		}

		public TutorialElements.ItemType? Focused { get; private set; }

		public void FocusOn(TutorialElements.ItemType type)
		{
			Focused = type;
			_elements.SetAllLocked(true);
			_elements.Set(type, true, false);
		}

		public void ClearFocus()
		{
			Focused = null;
			_elements.SetAllLocked(false);
		}
	}

	/// <summary>
	/// The arrow pointing at a widget, from the side of the given pivot.
	/// </summary>
	public class TutorialArrow
	{
		public UIWidget Target { get; private set; }
		public UIWidget.Pivot Pivot { get; private set; }

		public void PointAt(UIWidget widget, UIWidget.Pivot pivot)
		{
			Target = widget;
			Pivot = pivot;
		}

		public void PointAt(TutorialElement element, UIWidget.Pivot pivot)
		{
			PointAt(element.Sprite, pivot);
		}

		public void PointAtCenter(UIWidget widget)
		{
			PointAt(widget, UIWidget.Pivot.Center);
		}

		public void Hide()
		{
			Target = null;
		}
	}
}
