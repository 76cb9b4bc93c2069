using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A player's firearm: it shoots when fire is pressed and, while fire is held, every
	/// FireInterval seconds, at the actor the camera aims at, hitting the part aimed at for
	/// Damage.
	/// </summary>
	public class PlayerWeapon : MonoBehaviour, IWeapon
	{
		public WeaponType type;
		public float Damage = 25f;
		public float FireInterval = 0.3f;
		public float Range = 100f;
		public bool zoomMode;
		public GameObject Model;
		public GameObject HudScope;
		public Transform bulletDummyTransform;
		public GameObject bulletCameraProjectileEffect;
		public GameObject bulletCameraTrailEffect;

		bool _firing;
		float _nextShot;

		public void Init(PlayerWeaponRef weaponRef, PlayerWeaponDescriptor weapon)
		{
			type = weaponRef.type;
			Damage = weapon.GetParameter(WeaponParameter.id(WeaponParameter.Type.damage));
			FireInterval = 1f / weapon.GetParameter(WeaponParameter.id(WeaponParameter.Type.fire_rate));
		}

		public DamageDescription GetDamage()
		{
			return new DamageDescription(Damage);
		}

		public void StartFiring()
		{
			_firing = true;
			Update();
		}

		public void StopFiring()
		{
			_firing = false;
		}

		void Update()
		{
			if (_firing && Time.time >= _nextShot && GameplayController.isGameplayActive)
			{
				_nextShot = Time.time + FireInterval;
				Fire();
			}
		}

		void Fire()
		{
			var cameraController = GameplayController.PlayerController.PlayerCameraController;
			var target = cameraController.GetAimedActor();
			ReplayMuzzleEffect(cameraController.Camera.transform.position, cameraController.Camera.transform.forward);
			if (target != null)
			{
				HitPart(target, cameraController.Camera.transform).Hit(this);
			}
		}

		/// <summary>
		/// The part of the target a shot hits: a zoomed shot flies along the sight line and hits
		/// the head when the crosshair is nearer the head than the body; any other shot hits the
		/// body.
		/// </summary>
		Hitable HitPart(DestructibleActor target, Transform eye)
		{
			var ai = target.destructible as AIDestructible;
			if (zoomMode && ai != null
				&& Vector3.Angle(eye.forward, ai.HeadHitable.transform.position - eye.position) < Vector3.Angle(eye.forward, target.transform.position - eye.position))
			{
				return ai.HeadHitable;
			}
			return target.destructible;
		}

		/// <summary>
		/// Shows the muzzle flash, if the weapon has one, at the muzzle facing the shot.
		/// </summary>
		public void ReplayMuzzleEffect(Vector3 position, Vector3 direction)
		{
			var muzzle = transform.Find("Muzzle");
			if (muzzle != null)
			{
				muzzle.position = position;
				muzzle.rotation = Quaternion.LookRotation(direction);
				muzzle.gameObject.SetActive(true);
			}
		}
	}
}
