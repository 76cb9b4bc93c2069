/*
 * Each public driving method forwards to one protected hook, so a subclass overrides only
 * OnPrepare, OnStart, OnFinish and IsComplete. Steps reach the tutorial layer through hud, and the
 * element helpers set an element's visibility and lock state together.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// One step of the tutorial. The tutorial service drives it: Prepare, Start, then IsCompleted
	/// each frame until it returns true, then Finish. A step built with a chapter starts that
	/// saved chapter of TutorialData.
	/// </summary>
	public abstract class TutorialStep
	{
		protected TutorialStep()
		{
		}

		/// <summary>
		/// Only this constructor sets HasChapter. After the parameterless one, Chapter keeps the
		/// enum's default value and HasChapter stays false.
		/// </summary>
		protected TutorialStep(TutorialData.Step chapter)
		{
			Chapter = chapter;
			HasChapter = true;
		}

		public TutorialData.Step Chapter { get; private set; }
		public bool HasChapter { get; private set; }

		#region Driving

		public void Prepare()
		{
			OnPrepare();
		}

		public void Start()
		{
			OnStart();
		}

		public bool IsCompleted()
		{
			return IsComplete();
		}

		public void Finish()
		{
			OnFinish();
		}

		#endregion

		protected virtual void OnPrepare()
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnFinish()
		{
		}

		protected abstract bool IsComplete();

		/// <summary>
		/// The id of the step's text.
		/// </summary>
		protected virtual string Text()
		{
			return string.Empty;
		}

		protected string LocalizedText
		{
			get { return Strings.GetString(Text()); }
		}

		/// <summary>
		/// This is read anew on each use, so it follows whichever TutorialHUD was activated last.
		/// The element helpers below need one to be current.
		/// </summary>
		protected TutorialHUD hud
		{
			get { return TutorialHUD.Current; }
		}

		protected static UnityEngine.Object FindObjectOfType(Type type)
		{
			return UnityEngine.Object.FindObjectOfType(type);
		}

		#region Elements

		/// <summary>
		/// HideAll also locks every element, and ShowAll also unlocks them.
		/// </summary>
		protected void HideAll()
		{
			hud.Elements.SetAllVisible(false);
			hud.Elements.SetAllLocked(true);
		}

		protected void ShowAll()
		{
			hud.Elements.SetAllVisible(true);
			hud.Elements.SetAllLocked(false);
		}

		protected void HideCovers()
		{
			Hide(TutorialElements.ItemType.CoverButton, TutorialElements.ItemType.ChangeCoverLeft,
				TutorialElements.ItemType.ChangeCoverRight, TutorialElements.ItemType.ChangeCoverForward);
		}

		protected void HideWeaponSwitch()
		{
			Hide(TutorialElements.ItemType.ZoomButton);
		}

		protected void HideConsumables()
		{
			Hide(TutorialElements.ItemType.KnifeButon, TutorialElements.ItemType.LawRocketButton);
		}

		protected void ShowAndUnlock(TutorialElements.ItemType type)
		{
			hud.Elements.Set(type, true, false);
		}

		/// <summary>
		/// Each listed element is hidden and locked, which is the reverse of ShowAndUnlock.
		/// </summary>
		void Hide(params TutorialElements.ItemType[] types)
		{
			foreach (var type in types)
			{
				hud.Elements.Set(type, false, true);
			}
		}

		#endregion
	}
}
