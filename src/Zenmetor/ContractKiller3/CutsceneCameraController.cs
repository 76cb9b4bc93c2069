using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Takes the camera from the player for a cutscene and gives it back when removed.
	/// </summary>
	public class CutsceneCameraController : CameraController
	{
		PlayerCameraController _playerCamera;

		public void Init()
		{
			_playerCamera = GameplayController.PlayerController.PlayerCameraController;
			_playerCamera.SetControl(false);
		}

		void OnDestroy()
		{
			if (_playerCamera != null)
			{
				_playerCamera.SetControl(true);
			}
		}
	}
}
