/*
 * Drives the first-person firing crosshair. Message handlers record the current dispersion, the
 * aimed-at target and view changes, and Update pushes the four bars outward from the centre in
 * proportion to the spread angle relative to the camera's field of view. In third-person mode the
 * bars and centre are disabled, ThirdViewImage is shown instead, and Update does no work. Start
 * makes the subscriptions and OnDestroy drops all of them.
 */
using System.Collections.Generic;
using Zenmetor.Actor;
using Zenmetor.Destructible;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class PlayerFiringCrosshair : MonoBehaviour,
		MessageAimingToDestructable.ISubscriber,
		MessagePlayerAccuracyChanged.ISubscriber,
		MessageCrosshairVisibility.ISubscriber,
		MessageViewChangeStarted.ISubscriber,
		MessageUnitDied.ISubscriber,
		MessageViewChangeImmediately.ISubscriber
	{
		[SerializeField]
		UISprite 		LeftBar = null;
		[SerializeField]
		UISprite 		RightBar = null;
		[SerializeField]
		UISprite 		TopBar = null;
		[SerializeField]
		UISprite 		BottomBar = null;
		[SerializeField]
		Transform 		Center = null;
		[SerializeField]
		UISprite		ThirdViewImage = null;


		/// <summary>
		/// Holds the four bars so that visibility changes can recolour them together;
		/// ThirdViewImage and Center are not in this list.
		/// </summary>
		List<UISprite>	_sprites;
		/// <summary>
		/// Last actor reported as aimed at; it is cleared only when that same unit dies.
		/// </summary>
		DestructibleActor _target;

		float 			_currentDispersion;
		Camera			_camera;
		bool			_thirdViewMode = true;

		//=================================================================================================
		#region Init / Destroy
		void Awake()
		{
			_currentDispersion = 0;

			_sprites = new List<UISprite>();
			_sprites.Add(LeftBar);
			_sprites.Add(RightBar);
			_sprites.Add(TopBar);
			_sprites.Add(BottomBar);
			
			// Awake starts in third-person mode, so the bars stay disabled until a view message
			// selects another view.
			SwitchView(true);
		}

		void Start()
		{
			GameMessenger.Get<MessageAimingToDestructable>().Subscribe(this);
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
			GameMessenger.Get<MessagePlayerAccuracyChanged>().Subscribe(this);
			GameMessenger.Get<MessageCrosshairVisibility>().Subscribe(this);
			GameMessenger.Get<MessageViewChangeStarted>().Subscribe(this);
			GameMessenger.Get<MessageViewChangeImmediately>().Subscribe(this);
		}

		void Update()
		{
			if (_thirdViewMode)
				return;
			
			if (_camera == null)
			{
				// The camera is fetched on the first first-person frame and then cached.
				_camera = GameplayController.PlayerController.PlayerCameraController.Camera;
			}
			
			float angle = _camera.fieldOfView;
			float spreadAngle = AmmoWeapon.DispersionToSpreadAngle(_currentDispersion);
			// The spread becomes a fraction of the field of view scaled by 1280; for example, a
			// spread angle one twentieth of the field of view puts each bar 64 units from the
			// centre.
			float norm = spreadAngle / angle * 1280f;
			
			LeftBar.transform.localPosition = Vector3.left * norm;
			RightBar.transform.localPosition = Vector3.right * norm;
			TopBar.transform.localPosition = Vector3.up * norm;
			BottomBar.transform.localPosition = Vector3.down * norm;
		}

		void OnDestroy()
		{
			// Every subscription made in Start is removed together here.
			GameMessenger.UnsubscribeFromAll(this);
		}

		#endregion
		//=================================================================================================
		//=================================================================================================
		#region Message handling
		public void OnAccuracyChanged(float dispersion)
		{
			_currentDispersion = dispersion;
		}

		public void OnAimingToDestructable(DestructibleActor actor)
		{
			if (actor == _target)
			{
				return;
			}
			
			_target = actor;
		}

		public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
		{
			if (_target != unit)
			{
				return;
			}

			_target = null;
		}
		
		public void OnCrosshairVisibilityChanged(bool visible)
		{
			// Hiding makes the bars fully transparent instead of disabling them, so the enabled
			// flags set by SwitchView are left alone.
			var color = visible ? Color.white : new Color(0,0,0,0);
			foreach (var sprite in _sprites)
			{
				sprite.color = color;
			}
		}

		public void OnViewChangeImmediately(ViewType viewType)
		{
			// Both view messages are handled the same way: third person shows the image, and every
			// other view type shows the bars.
			if (viewType == ViewType.ThirdPerson)
				SwitchView(true);

			if (viewType != ViewType.ThirdPerson)
				SwitchView(false);
		}

		public void OnViewChangeStarted(ViewType viewType)
		{
			if (viewType == ViewType.ThirdPerson)
				SwitchView(true);

			if (viewType != ViewType.ThirdPerson)
				SwitchView(false);
		}
		#endregion
		//=================================================================================================
		//=================================================================================================
		#region Private methods
		void SwitchView(bool thirdView)
		{
			// Update reads this flag and skips the bar layout while in third person.
			_thirdViewMode = thirdView;
	
			ThirdViewImage.enabled = thirdView;
			
			LeftBar.enabled = !thirdView;
			RightBar.enabled = !thirdView;
			TopBar.enabled = !thirdView;
			BottomBar.enabled = !thirdView;
			Center.gameObject.SetActive(!thirdView);
		}

		#endregion
		//=================================================================================================
	}
}
