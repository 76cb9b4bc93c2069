/*
 * Each TutorialElement adds itself to the static All list in Awake and removes itself in
 * OnDestroy. TutorialElements changes visibility and lock on every registered element or only on
 * those of one ItemType. Hiding deactivates the element's GameObject, and locking disables its
 * UIButton.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The controls a tutorial step may hide, lock or point at.
	/// </summary>
	public class TutorialElements
	{
		public enum ItemType
		{
			Fire,
			ZoomButton,
			CoverButton,
			ChangeCoverLeft,
			ChangeCoverRight,
			ChangeCoverForward,
			KnifeButon,
			LawRocketButton,
			FindMatch,
			Collect,
		}

		public void SetAllLocked(bool locked)
		{
			foreach (var element in TutorialElement.All)
			{
				element.Locked = locked;
			}
		}

		public void SetAllVisible(bool visible)
		{
			foreach (var element in TutorialElement.All)
			{
				element.Visible = visible;
			}
		}

		public void Set(ItemType type, bool visible, bool locked)
		{
			// Every element of the type is changed; if none is registered, nothing happens.
			foreach (var element in TutorialElement.All.FindAll(e => e.Type == type))
			{
				element.Visible = visible;
				element.Locked = locked;
			}
		}

		public TutorialElement GetFirst(ItemType type)
		{
			// Returns the first match in registration order, or null.
			return TutorialElement.All.Find(e => e.Type == type);
		}
	}

	/// <summary>
	/// Marks a control as a tutorial element: hiding deactivates it, locking disables its button.
	/// </summary>
	public class TutorialElement : MonoBehaviour
	{
		/// <summary>
		/// Unity runs Awake only once an object is first active, so an element that starts inactive
		/// is not in All until then.
		/// </summary>
		public static readonly List<TutorialElement> All = new List<TutorialElement>();

		public TutorialElements.ItemType Type;

		bool _visible = true;
		bool _locked;

		public UISprite Sprite
		{
			get { return GetComponentInChildren<UISprite>(true); }
		}

		public bool Visible
		{
			get { return _visible; }
			set
			{
				_visible = value;
				// A hidden element stays in All, because deactivating does not call OnDestroy.
				gameObject.SetActive(value);
			}
		}

		public bool Locked
		{
			get { return _locked; }
			set
			{
				_locked = value;
				// On an element without a UIButton, the flag is stored but nothing is disabled.
				var button = GetComponent<UIButton>();
				if (button != null)
				{
					button.isEnabled = !value;
				}
			}
		}

		void Awake()
		{
			All.Add(this);
		}

		void OnDestroy()
		{
			All.Remove(this);
		}
	}
}
