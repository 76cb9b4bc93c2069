/*
 * Sets the attached camera's vertical field of view from the horizontal field of view in
 * Env.play.reference, converted with the screen aspect ratio. The result is cached in a static
 * shared through Value.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent
		(typeof(Camera))]
	public class CameraFOV : MonoBehaviour
	{
		private const string HFOV_PARAMETER_NAME = "horizontal_fov";
		
		private static float _verticalFOV = 0;
		public static float Value {get{return _verticalFOV;}}
		
		
		
		void Awake()
		{
			// Only initialize the first time via a static
			if (_verticalFOV == 0)
			{ 
				float horizontal_fov = ContractKiller3.Model.RefUtils.GetFloat( Env.play.reference, HFOV_PARAMETER_NAME);
				
				_verticalFOV = HFOV_to_VFOV(horizontal_fov);
			}
			
			camera.fieldOfView = _verticalFOV;
		}

		private static float HFOV_to_VFOV( float hFOV)
		{
			float aspectRatio = (float) Screen.width / (float) Screen.height;
			float hfov_rad = 0.0174532925f * hFOV;
			// Tan of half the vertical angle equals tan of half the horizontal angle over
			// width/height. For example, 90° horizontal at 16:9 gives about 58.7° vertical.
			float vfov_rad = 2 * Mathf.Atan( Mathf.Tan( hfov_rad / 2 ) / aspectRatio );
			float vfov = 57.2957795f * vfov_rad;
			return vfov;
		}
	}
}
