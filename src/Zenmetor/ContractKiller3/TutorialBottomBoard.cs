/*
 * Finds the PVP or Home tab on the current screens manager's bottom board. It starts or stops that
 * tab's tutorial blinking, and gives the widget a tutorial arrow can point at.
 */
using NGUIControlsLibrary;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The bottom board buttons a tutorial step leads to: a focused one can be tapped and blinks.
	/// </summary>
	public static class TutorialBottomBoard
	{
		public enum Button
		{
			PVP,
			Home,
		}

		/// <summary>
		/// Focusing enables the tab's button, but unfocusing only stops the blinking and leaves the
		/// button enabled.
		/// </summary>
		public static void SetButtonFocus(Button button, bool focus)
		{
			var tab = GetTab(button);
			var uiButton = tab.GetComponentInChildren<UIButton>(true);
			if (uiButton != null && focus)
			{
				uiButton.isEnabled = true;
			}
			var sprite = tab.GetComponentInChildren<UISprite>(true);
			if (focus)
			{
				UIAnimationPresets.StartTutorialBlinking(sprite);
			}
			else
			{
				UIAnimationPresets.StopTutorialBlinking(sprite);
			}
		}

		public static UIWidget GetButtonWidget(Button button)
		{
			return GetTab(button).GetComponentInChildren<UIWidget>(true);
		}

		/// <summary>
		/// ScreensManager.Instance must already be set, which happens in its Awake; any value other
		/// than PVP maps to the Home tab.
		/// </summary>
		static TabButton GetTab(Button button)
		{
			var board = ScreensManager.Instance.BottomBoard;
			return button == Button.PVP ? board.PVPButton : board.HomeButton;
		}
	}
}
