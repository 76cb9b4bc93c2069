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

		public static void SetButtonFocus(Button button, bool focus)
		{
			var widget = GetButtonWidget(button);
			var uiButton = widget.GetComponent<UIButton>();
			if (uiButton != null && focus)
			{
				uiButton.isEnabled = true;
			}
			var sprite = widget as UISprite;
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
			var board = ScreensManager.Instance.BottomBoard;
			var tab = button == Button.PVP ? board.PVPButton : board.HomeButton;
			return tab.GetComponentInChildren<UIWidget>(true);
		}
	}
}
