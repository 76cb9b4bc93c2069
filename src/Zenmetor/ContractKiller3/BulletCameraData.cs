/*
 * Tuning values for BulletCamera. Most times are seconds of real time, the speeds are time scales,
 * and the offsets are distances that place the camera at the start, at the hit and for the final
 * focus.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BulletCameraData
	{
		public float StartTransitionTime = 0.25f;
		
		public float CamStartOffsetX = -0.1f;
		public float CamStartOffsetY = 0.3f;
		public float CamHitOffset2d = 2.25f;
		public float CamHitOffsety = 0.6f;
		public float CamDieOffset2d = 1.688f;       
		public float CamDieOffsety = 2.325f;
		   
		public float BulletSpeed = 250;
		public float BulletRotateRate = -200;
		/// <summary>
		/// Time scale during the first flight. It rises to GameSpeedTravel (0.1), drops to
		/// GameSpeedHit (0.06) on arrival, then ramps back toward 1.
		/// </summary>
		public float GameSpeedStart = 0.006f;

		public float LookAheadDistStart = 0.25f;
		public float LookAheadDistEnd = 0.25f;
		public float LookAheadTransitionTime = 1.2f;

		public float SpeedUpStartTime = 1.6f;
		public float SpeedUpEndTime = 2.6f;
		
		public float CharacterExtrudeDelay = 1.7f;
		
		public float GameSpeedTravel = 0.1f;
		
		public float GameSpeedHit = 0.06f;
		public float GameSpeedHit_HoldTime = 1.5f;
		public float GameSpeedHit_SpeedBackUpTime = 1.5f;
		
		public float StartFov = 12.5f;

		public float AnimalTargetSmoothSpeed_Look = 4f;
		public float AnimalTargetSmoothSpeed_Pos = 2.5f;

		public float CorrectFovDistance = 6.0f;
	}
}
