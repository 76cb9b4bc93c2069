/*
 * Abstract base for menu screens. Subclasses supply a top panel title and a bottom board category,
 * and can override whether a bottom board or back button appears. OnOpened turns on the optional
 * tutorial overlay and raises a static event carrying the opened screen. OnClosed turns the
 * overlay off again.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public abstract class BaseScreen : UIElement
	{
		#region Fields 

		public TutorialHUD TutorialHUD;

		public abstract string TopPanelTitle { get; }
		public abstract BottomBoard.Category BottomBoardCategory { get; }

		#endregion 

		#region Events 

		/// <summary>
		/// Static, so a single subscription hears every screen that opens; OnOpened raises it with
		/// the screen itself as the argument.
		/// </summary>
		public static event Action<BaseScreen> OnScreenOpened;


		#endregion 

		#region UIElement 

		/// <summary>
		/// Screens report themselves as not cached unless a subclass overrides this.
		/// </summary>
		public override bool IsCached()
		{
			return false;
		}

		public virtual void OnOpened()
		{
			Env.playhaven.NextPlayhavenOnGUI();
			if (TutorialHUD != null)
			{
				TutorialHUD.Activate();
			}
			
			// A static event with no subscribers is null, so it is checked before being raised.
			if(OnScreenOpened != null)
			{
				OnScreenOpened(this);
			}
		}

		public virtual void OnClosed()
		{
			if (TutorialHUD != null)
			{
				TutorialHUD.Deactivate();
			}
		}

		public virtual string GetScreenName()
		{
			// For example Zenmetor.ContractKiller3.ShopScreen gives "Shop"; every "Screen" in the
			// name is removed.
			return GetType().ToString().Replace("Zenmetor.ContractKiller3.", string.Empty).Replace("Screen", string.Empty);
		}

		public virtual Action Play
		{
			get
			{
				return null;
			}
		}

		public virtual bool HasBottomBoard
		{
			get { return true; }
		}

		public virtual bool HasBackButton
		{
			get
			{
				// For example, a subclass that returns false from HasBottomBoard always gets a
				// back button, whatever its category.
				return !HasBottomBoard || BottomBoardCategory == BottomBoard.Category.None;
			}
		}

		#endregion
	}
}
