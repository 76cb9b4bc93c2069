/*
 * Tints the throwing crosshair sprites every frame. While a consumable weapon is selected, it
 * raycasts from the main camera along its forward direction, up to the weapon's range, against the
 * KnifeArea layer. It uses TargetedColor when the hit collider belongs to a BaseAIUnit and
 * NormalColor otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	public class PlayerThrowingCrosshair : MonoBehaviour
	{
		public Color NormalColor = Color.white;
		public Color TargetedColor = Color.red;
		
		Color				_targetColor;
		[SerializeField]
		List<UISprite>		_sprites;
		PlayerController	_playerController;

		int KNIFE_AREA_MASK;

		void Awake()
		{
			// Layer mask with only the KnifeArea layer's bit set; it is computed once, in Awake.
			KNIFE_AREA_MASK = 1 << LayerMask.NameToLayer("KnifeArea");
		}

		void Start()
		{
			_playerController = GameplayController.PlayerController;
		}

		void OnDestroy()
		{
			
		}

		void Update()
		{
			if (_playerController.ConsumableWeaponController.GetCurrentWeapon() == null)
			{
				// With no weapon selected, the sprites keep the colour they had last.
				return;
			}
			
			RaycastHit rHit;
			float distance = _playerController.ConsumableWeaponController.GetCurrentWeaponRange();
			if (Physics.Raycast(Camera.main.transform.position, Camera.main.transform.forward,out rHit, distance, KNIFE_AREA_MASK))
			{
				var unit = NGUITools.FindInParents<Unit>(rHit.collider.transform);
				if (unit is BaseAIUnit)
				{
					_targetColor = TargetedColor;
				}
				else
				{
					_targetColor = NormalColor;
				}
			}
			else
			{
				_targetColor = NormalColor;
			}
			
			UpdateColor();
		}

		void UpdateColor()
		{
			foreach(var sprite in _sprites)
			{
				sprite.color = _targetColor;
			}
		}
	}
}
