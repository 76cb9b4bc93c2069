/*
 * Starts the first campaign mission from the menu and checks the firing crosshair. Zooming halves
 * the camera's field of view and doubles the left bar's offset from the centre, and unzooming
 * restores both. With the knife in hand the bar is hidden until the touch area is pressed.
 */
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.HUD;
using Tests.UI;

namespace Tests.Missions
{
	/// <summary>
	/// The firing crosshair of a campaign mission follows the camera's view and the weapon in hand.
	/// </summary>
	[Collection("Engine")]
	public class CrosshairTests : InMenu
	{
		/// <summary>
		/// Sends a button the press, release and click messages without requiring a receiver, then
		/// runs a frame so the game reacts before the next assertion.
		/// </summary>
		private static void Press(string button)
		{
			GameObject.Find(button).SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			GameObject.Find(button).SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			GameObject.Find(button).SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			Runner.Step();
		}

		[Fact]
		public void ZoomNarrowsTheViewAndTheCrosshairSpreadsWithItHidingWhileTheKnifeIsInHand()
		{
			ScreensManager.Instance.BottomBoard.PlayButton.SendMessage("OnClick");
			Runner.Step();
			((PVECampaignScreen)ScreensManager.Instance.GetCurrentScreen()).MissionsGrid.GetComponentInChildren<PVECampaignMissionPlate>().SendMessage("OnClick");
			PlayerFiringCrosshair crosshair = null;
			// The condition both waits and captures the crosshair; gameplay must also be active
			// and the player controller must exist before their parts are read.
			Assert.True(Runner.RunUntil(() => (crosshair = Object.FindObjectOfType<PlayerFiringCrosshair>()) != null
				&& GameplayController.PlayerController != null && GameplayController.isGameplayActive, 30f));
			// An extra second lets the crosshair settle at its resting spread before it is
			// measured.
			Runner.Run(1f);
			var bar = crosshair.transform.Find("LeftBar").GetComponent<UISprite>();
			var camera = GameplayController.PlayerController.PlayerCameraController.Camera;
			var weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
			Assert.True(bar.enabled);
			Assert.False(crosshair.transform.Find("ThirdView").GetComponent<UISprite>().enabled);
			// The left bar's local x is the spread, and it is negative because the bar sits left
			// of the centre.
			float spread = bar.transform.localPosition.x;
			Assert.True(spread < 0f);

			Press("HUD/ZoomButton");
			Assert.True(weapon.zoomMode);
			// A zoom halves the field of view and moves the bar twice as far out, so a resting
			// spread of -10 becomes -20.
			Assert.Equal(CameraFOV.Value / 2f, camera.fieldOfView, 3);
			Assert.Equal(2f * spread, bar.transform.localPosition.x, 2);
			Press("HUD/ZoomButton");
			Assert.False(weapon.zoomMode);
			Assert.Equal(spread, bar.transform.localPosition.x, 2);

			// With the knife in hand the bar is fully transparent; after a press on the touch area
			// it is opaque again.
			Press("HUD/KnifeButton");
			Assert.Equal(0f, bar.color.a);
			Press("HUD/TouchInput");
			Assert.Equal(1f, bar.color.a);
		}
	}
}
