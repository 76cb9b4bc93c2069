/*
 * Runs a slow-motion bullet-camera finishing sequence on the player camera. Create attaches the
 * component and stores the target and death callback. StartSequence spawns a bullet at the weapon,
 * computes the camera's start and end points, and lowers the time scale and physics step. OnUpdate
 * then flies the camera with the bullet while easing time scale and field of view. When the
 * bullet's progress completes, a final phase removes the bullet, invokes the callback, refocuses
 * on the target, holds, ramps time scale toward 1, restores fixedDeltaTime and calls
 * FinishSequence.
 */
using UnityEngine;
using Zenmetor.Destructible;
using Zenmetor.CalcUtil;
using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class BulletCamera : FinalSequence
	{
		/// <summary>
		/// Resource paths CreateEffect falls back to when the weapon has no bullet or trail prefab
		/// of its own.
		/// </summary>
		private const string DEFAULT_BULLET_NAME = "BulletCamera/Models/rifle_bullet";
		private const string DEFAULT_BULLET_FX_NAME = "BulletCamera/Prefabs/BulletTrail_SlowMo";

		private BulletCameraData m_data;
		private Hitable m_target;
		
		private MathUtil.InterpFloat m_bulletInterp = new MathUtil.InterpFloat();
		private float m_bulletInterp_startedSpeedingBackUpTime = 0f;
		/// <summary>
		/// Blend timers in real time: the start transition from the original camera pose, the
		/// final-phase refocus on the target, and the distance the camera looks ahead of the
		/// bullet.
		/// </summary>
		private MathUtil.InterpFloat m_startTransitionTimer = new MathUtil.InterpFloat();
		private MathUtil.InterpFloat m_refocusOnAnimalTimer = new MathUtil.InterpFloat();
		private MathUtil.InterpFloat m_lookAheadDist = new MathUtil.InterpFloat();
		
		private Vector3  m_targetPosition;
		
		private Vector3  m_lookTarget;
		private Vector3  m_lookTargetStart;
		
		private Vector3 m_hitPosition;
		private Vector3 m_originalPosition;
		private Vector3 m_startPosition;
		private Vector3 m_endPosition;

		private float m_fovStart;
		private float m_fov;		

		private Quaternion m_startRotation;

		private Vector3 m_animalBoundsCenter_Look;
		private Vector3 m_animalBoundsCenter_Pos;
		
		/// <summary>
		/// Switches OnUpdate from bullet flight to the final refocus, hold and speed-up phase; it
		/// is set once, when the bullet's progress is done.
		/// </summary>
		private bool m_inFinalSloMo = false;
		private bool m_firstUpdate = true;
		private GameObject m_bullet;
		private Vector3 m_bulletStartPosition;

		private float m_realTimeAccum = 0;
		/// <summary>
		/// Saved so the final phase can restore Time.fixedDeltaTime after StartSequence cut it to a
		/// tenth.
		/// </summary>
		private float m_fixedDeltaTimeAtStart = 0;
		/// <summary>
		/// Each is non-null only while its step runs: the hold timer first, then the speed-back-up
		/// timer, and each is nulled when done.
		/// </summary>
		private MathUtil.InterpFloat m_SpeedHitHoldTimer;
		private MathUtil.InterpFloat m_SpeedHitBackUpTime;

		private float m_fovFirstPerson;
		private System.Action _onUnitDeath;

		/// <summary>
		/// Adds the component to the player camera's GameObject. OnUpdate does nothing until
		/// StartSequence has run, because m_data stays null until then.
		/// </summary>
		public static BulletCamera Create( Hitable hitable, System.Action onUnitDeath )
		{
			PlayerCameraController cam = GameplayController.PlayerController.PlayerCameraController;
			BulletCamera bulletCam = cam.gameObject.AddComponent<BulletCamera>();

			bulletCam._onUnitDeath = onUnitDeath;
			bulletCam.m_target = hitable;

			return bulletCam;
		}

		public override void StartSequence()
		{
			GameMessenger.Get<MessageFinalSequence>().Send(MessageFinalSequence.Type.Started);
            GameMessenger.Get<MessageHUDState>().Send(HUDState.FinalSequence);

			// Pauses non-dialogue audio and plays the bullet-cam cue from the reference data.
			SoundManager.SoundManager.Instance.PauseSoundSystem( 0.5f, Zenmetor.SoundManager.AudioType.NonDialogue );
			SoundManager.SoundManager.Instance.GetEffect( RefUtils.GetString( Env.play.reference, "cutscene_bullet_cam" ) ).Play();


			m_data = new BulletCameraData();
			
			m_fovFirstPerson = GameplayController.PlayerController.PlayerCameraController.FirstPersonCamera.fieldOfView;
			m_fovStart = m_fovFirstPerson;
			
			PlayerCameraController camController = GameplayController.PlayerController.PlayerCameraController;
			
			camController.SetControl(false);

			camController.Camera.fieldOfView = m_fovStart;

			// SpawnBullet must run first: CalcCameraParams turns m_bullet toward the hit point,
			// and the flight time below needs m_bulletStartPosition.
			SpawnBullet();
			
			CalcCameraParams();
			
			// Flight time is distance over BulletSpeed. For example, 100 units at 250 per second
			// gives 0.4 s for the 0-to-1 progress. OnUpdate advances it with Time.deltaTime, so it
			// follows the game's time scale rather than real time.
			float bulletDist = (m_target.transform.position - m_bulletStartPosition).magnitude;
			float bulleteTime = bulletDist/m_data.BulletSpeed;
			m_bulletInterp.InterpTo( 1.0f, bulleteTime, MathUtil.EInterpType.INTERP_TYPE_LINEAR );
			

			Env.playTime.SetTimeScale(m_data.GameSpeedStart);
			m_fixedDeltaTimeAtStart = Time.fixedDeltaTime;
			// The physics step is cut to a tenth; the final phase restores it from
			// m_fixedDeltaTimeAtStart.
			Time.fixedDeltaTime *= 0.1f;
			
			// A bullet starting closer than CorrectFovDistance pulls the zoomed StartFov toward
			// the first-person FOV in proportion. At 3 of 6 units it lands halfway between the
			// two.
			float startOfHit = (m_bulletStartPosition - m_targetPosition).magnitude;
			if (startOfHit < m_data.CorrectFovDistance)
			{
				m_data.StartFov = Mathf.Lerp(m_fovFirstPerson, m_data.StartFov, startOfHit/m_data.CorrectFovDistance);
			}
			m_fov = m_fovStart;

			m_startTransitionTimer.InterpTo(1.0f, m_data.StartTransitionTime, MathUtil.EInterpType.INTERP_TYPE_EASE_BETWEEN);

			m_lookAheadDist.Set(m_data.LookAheadDistStart);
			m_lookAheadDist.InterpTo(m_data.LookAheadDistEnd, m_data.LookAheadTransitionTime, MathUtil.EInterpType.INTERP_TYPE_EASE_BETWEEN);
			
			base.StartSequence();
		}

		protected override void OnUpdate()
		{
			if (m_data == null)
				return;
			
			// Skips the first frame after start, then waits until the base class marks the
			// sequence started.
			if (m_firstUpdate)
			{
				m_firstUpdate = false;
				return;
			}
			
			if( ! _started )
				return;
			
			// The real-time delta drives most timers and the elapsed-time windows, so they keep
			// normal pace during slow motion.
			float d = Env.realTime.Delta;
			m_realTimeAccum += d;
			float time = m_realTimeAccum;
			
			m_bulletInterp.Update(Time.deltaTime);
			m_startTransitionTimer.Update(d);
			
			Vector3 pos = this.transform.position;
			float fov = m_fov;
			
// Hack for speed hit - need to do final animation after the character has been killed
// 1. fly to hit zone... using Slow Mo Fx
// 2. at hit point.. speed up to game speed
// 3. hold for a while
// 4. increase time speed from 0 to 1
// 5. seamlessly transition over to the final animation
			if(m_inFinalSloMo)
			{
				// A zero vector marks the first frame of the final phase. That frame captures the
				// camera position and look target as blend starts and seeds both smoothed target
				// centres.
				if(m_animalBoundsCenter_Look == Vector3.zero)
				{
					m_animalBoundsCenter_Look = m_targetPosition;
					m_animalBoundsCenter_Pos = m_targetPosition;
					m_startPosition = this.transform.position;
					m_lookTargetStart = m_lookTarget;
				}
				
				m_animalBoundsCenter_Look = MathUtil.SmoothTo(m_animalBoundsCenter_Look, m_targetPosition, m_data.AnimalTargetSmoothSpeed_Look, d );
				m_animalBoundsCenter_Pos = MathUtil.SmoothTo(m_animalBoundsCenter_Pos, m_targetPosition, m_data.AnimalTargetSmoothSpeed_Pos, d );
				
				Vector3 camGoalFinalSlowMo;
				// The goal sits CamDieOffset2d from the smoothed target horizontally, on the side
				// the camera is already on, and CamDieOffsety above it.
				Vector3 camGoalFinalSlowMo_BaseVec = this.transform.position - m_animalBoundsCenter_Pos;
				camGoalFinalSlowMo_BaseVec.y = 0;
				camGoalFinalSlowMo_BaseVec.Normalize();
				
				Vector3 camGoalFinalSlowMo_Offset = camGoalFinalSlowMo_BaseVec * m_data.CamDieOffset2d;
				camGoalFinalSlowMo_Offset[1] = m_data.CamDieOffsety;
				
				camGoalFinalSlowMo = m_animalBoundsCenter_Pos + camGoalFinalSlowMo_Offset;
				
				
				m_refocusOnAnimalTimer.Update(d);

				// The refocus timer spans the hold time plus the speed-back-up time, so position,
				// look target and FOV reach their goals as the time scale ramp ends.
				pos = Vector3.Lerp(m_startPosition, camGoalFinalSlowMo, m_refocusOnAnimalTimer);
				m_lookTarget = Vector3.Lerp(m_lookTargetStart, m_animalBoundsCenter_Look, m_refocusOnAnimalTimer);
				fov = MathUtil.ClampScale(m_refocusOnAnimalTimer, 0.0f, 1.0f, m_fovStart, m_fovFirstPerson);


				// Once the hold has run in real time, the time scale ramps from its current value
				// to 1 over GameSpeedHit_SpeedBackUpTime.
				if( m_SpeedHitHoldTimer != null )
				{
					m_SpeedHitHoldTimer.Update(d);
					if( m_SpeedHitHoldTimer.IsDone() )
					{
						m_SpeedHitHoldTimer = null;
						m_SpeedHitBackUpTime = new MathUtil.InterpFloat( Time.timeScale );
						m_SpeedHitBackUpTime.InterpTo( 1.0f, m_data.GameSpeedHit_SpeedBackUpTime );
					}
				}
				
				if( m_SpeedHitBackUpTime != null )
				{
					// When the ramp completes, the saved fixedDeltaTime comes back and
					// FinishSequence ends the sequence.
					Env.playTime.SetTimeScale(m_SpeedHitBackUpTime.Get());
					m_SpeedHitBackUpTime.Update(d);
					if( m_SpeedHitBackUpTime.IsDone() )
					{
						m_SpeedHitBackUpTime = null;
						Time.fixedDeltaTime = m_fixedDeltaTimeAtStart;
						FinishSequence();
					}
				}
			}
			// end of FinalSequence Hack
			
			// Play the Slow-Mo bullet cam up to character death
			else
			{
				// On bullet arrival the code enters the final phase at GameSpeedHit, starts the
				// hold and keeps the current FOV as the refocus start. It then removes the bullet
				// and tells the caller the unit died.
				if( m_bulletInterp.IsDone() )
				{
					m_inFinalSloMo = true;
					Env.playTime.SetTimeScale(m_data.GameSpeedHit);
					m_SpeedHitHoldTimer = new MathUtil.InterpFloat();
					m_SpeedHitHoldTimer.InterpTo( 1.0f, m_data.GameSpeedHit_HoldTime );
					
					m_fovStart = m_fov;
					
					m_refocusOnAnimalTimer.InterpTo(1.0f, m_data.GameSpeedHit_HoldTime + m_data.GameSpeedHit_SpeedBackUpTime, MathUtil.EInterpType.INTERP_TYPE_EASE_BETWEEN);
					
					if (m_bullet)
					{
						UnityEngine.Object.Destroy(m_bullet);
						m_bullet = null;
					}
					
					if (_onUnitDeath != null)
						_onUnitDeath();
				}
				else if (time >= m_data.SpeedUpEndTime)
				{
					// Past SpeedUpEndTime (2.6 s real time by default), the game runs at
					// GameSpeedTravel with the first-person FOV.
					Env.playTime.SetTimeScale(m_data.GameSpeedTravel);
					fov = m_fovFirstPerson;
				}
				else if(time >= m_data.SpeedUpStartTime)
				{
					if (m_bulletInterp_startedSpeedingBackUpTime == 0)
						m_bulletInterp_startedSpeedingBackUpTime = m_bulletInterp.Get();

					// Maps real time across the SpeedUpStartTime to SpeedUpEndTime window onto
					// GameSpeedStart to GameSpeedTravel, and onto StartFov to the first-person
					// FOV.
					float speed = MathUtil.ClampScale(time, m_data.SpeedUpStartTime, m_data.SpeedUpEndTime, m_data.GameSpeedStart, m_data.GameSpeedTravel);
					Env.playTime.SetTimeScale(speed);
					fov = MathUtil.ClampScale(time, m_data.SpeedUpStartTime, m_data.SpeedUpEndTime, m_data.StartFov, m_fovFirstPerson);
				}
				else
				{
					// Before speed-up, the FOV zooms from the start FOV to StartFov during the
					// first 0.15 s of real time.
					fov = MathUtil.ClampScale(time, 0, 0.15f, m_fovStart, m_data.StartFov);
				}
				
				// A path point from the original camera position to the end point near the target,
				// at the bullet's progress.
				Vector3 camPathPos = Vector3.Lerp(m_originalPosition, m_endPosition, m_bulletInterp.Get() );
				Vector3 camPathStart = m_startPosition;
				
				// Extrude path ease?
				float extrusionEase = time/Mathf.Max(m_data.SpeedUpStartTime, 0.001f);
				// Real time as a fraction of SpeedUpStartTime, kept from dividing by zero, then
				// eased and squared. It moves the camera from the offset start onto the path.
				extrusionEase = MathUtil.EaseFrom(extrusionEase);
				extrusionEase *= extrusionEase;
				
				
				pos = Vector3.Lerp(camPathStart, camPathPos, extrusionEase );
				
				if (m_bullet != null)
				{
					// The bullet moves with the same progress from its start to the hit point. The
					// look target sits m_lookAheadDist ahead of it along that line.
					m_bullet.transform.position = Vector3.Lerp(m_bulletStartPosition, m_hitPosition, m_bulletInterp.Get() );
					m_lookAheadDist.Update(d);

					Vector3 bulletPos = m_bullet.transform.position;
					m_lookTarget = bulletPos +(m_hitPosition - bulletPos).normalized*m_lookAheadDist;
				}
			}
			// end of Slow-Mo Bullet Cam
			
			
			this.transform.position = Vector3.Lerp(m_originalPosition, pos, m_startTransitionTimer );
			// m_startTransitionTimer blends position and rotation in from the original camera pose
			// over StartTransitionTime.
			Quaternion newRotation = Quaternion.LookRotation( m_lookTarget - this.transform.position );
			this.transform.rotation = Quaternion.Slerp(m_startRotation, newRotation, m_startTransitionTimer );
			// The FOV is kept in m_fov, so the next frame and the final phase start from the value
			// actually shown.
			GameplayController.PlayerController.PlayerCameraController.Camera.fieldOfView = fov;
			m_fov = fov;
		}
		
		
		/// <summary>
		/// Places the start point beside and above the original camera position and the end point
		/// near the target, and saves the starting rotation.
		/// </summary>
		void CalcCameraParams()
		{
			m_originalPosition = this.transform.position;
			
			m_targetPosition = m_target.transform.position;
			
			// Get hit posiiton
			m_hitPosition = m_target.transform.position;
			

			// Calc Start AND End positions
			Vector3 hitDir = this.transform.position - m_hitPosition;
			// Flattened, so the offsets built from it lie in the horizontal plane.
			hitDir.y = 0;
			hitDir.Normalize();

			
			// Start Pos
			Vector3 camStartOffset = Vector3.zero;
			// Outside zoom mode, the start is shifted sideways by CamStartOffsetX, perpendicular
			// to hitDir in the horizontal plane.
			if (!GameplayController.PlayerController.WeaponController.CurrentWeapon.zoomMode)
			{
				camStartOffset += new Vector3(-hitDir.z, 0, hitDir.x)*m_data.CamStartOffsetX;
			}
			camStartOffset += Vector3.up*m_data.CamStartOffsetY;

			m_startPosition = m_originalPosition + camStartOffset;
			
			// End Pos
			Vector3 camHitOffset;
			// The end point is CamHitOffset2d (2.25) back toward the camera from the target and
			// CamHitOffsety (0.6) above it.
			camHitOffset = hitDir*m_data.CamHitOffset2d;
			camHitOffset[1] = m_data.CamHitOffsety;
			
			m_endPosition = m_hitPosition + camHitOffset;

			m_startRotation = this.transform.rotation;

			m_bullet.transform.LookAt( m_hitPosition );
		}
		
		/// <summary>
		/// Moves the weapon's bullet dummy to the camera's BulletCameraDummy pose. The weapon model
		/// is parented under the dummy for the move, so it keeps its offset. The dummy is then made
		/// a child of the unparented model again.
		/// </summary>
		void SpawnBullet()
		{
			Transform cameraDummy = GameplayController.PlayerController.PlayerCameraController.Camera.transform.FindChild("BulletCameraDummy");
			PlayerWeapon weapon = GameplayController.PlayerController.WeaponController.CurrentWeapon;
			
			// In zoom mode, the dummy is centred horizontally in camera space.
			if (weapon.zoomMode)
			{
				cameraDummy.localPosition = new Vector3(0, cameraDummy.localPosition.y, cameraDummy.localPosition.z);				
			}
			
			GameObject weaponModel = weapon.Model;
			
			weaponModel.gameObject.SetActive( true );
			weaponModel.transform.parent = null;
			weapon.bulletDummyTransform.parent = null;
			weaponModel.transform.parent = weapon.bulletDummyTransform;
			
			weapon.bulletDummyTransform.rotation = cameraDummy.rotation;
			weapon.bulletDummyTransform.position = cameraDummy.position;
			
			weaponModel.transform.parent = null;
			weapon.bulletDummyTransform.parent = weaponModel.transform;
			
			m_bulletStartPosition = weapon.bulletDummyTransform.position;
			
			// The bullet and trail come from the weapon's prefabs or the default resources. The
			// trail is parented to the bullet so it follows it.
			m_bullet = CreateEffect(weapon.bulletCameraProjectileEffect, DEFAULT_BULLET_NAME);	
			m_bullet.transform.position = m_bulletStartPosition;
			m_bullet.transform.LookAt(m_target.transform.position);
			
			GameObject bulletTrail = CreateEffect(weapon.bulletCameraTrailEffect, DEFAULT_BULLET_FX_NAME);
			bulletTrail.transform.parent = m_bullet.transform;
			bulletTrail.transform.position = m_bullet.transform.position;
			bulletTrail.transform.rotation = m_bullet.transform.rotation;
			weapon.StopFiring();
			weapon.ReplayMuzzleEffect( m_bulletStartPosition, ( m_target.transform.position - m_bulletStartPosition ).normalized );
		}

		/// <summary>
		/// Instantiates the given prefab, or loads and instantiates the resource at path when the
		/// prefab is null.
		/// </summary>
		private GameObject CreateEffect( GameObject prefab, string path )
		{
			if( prefab != null )
				return Instantiate( prefab ) as GameObject;

			return Utils.LoadAndInstantiate( path );
		}
	}
}
