/*
 * Places a HUD marker for a fixed world point. Create instantiates the prefab and picks the icon;
 * Start parents it under the HUD camera's panel and activates it. Each frame, Update projects the
 * point, clamps it into an inset region with rounded corners, turns the arrow toward the point
 * when clamped, refreshes the whole-metre distance label, and applies the size and optional pulse.
 * The icon stays half transparent until HideArrow restores its original colour.
 */
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MissionTag : MonoBehaviour
	{
		public enum IconType
		{
			RunningMan,
			Bomb
		}

		/// <summary>
		/// Offset for the second projection in UpdateIcon; because it is zero, both projections use
		/// the same point.
		/// </summary>
		static readonly Vector3 LABEL_SHIFT = Vector3.zero;
		private const float NORMAL_SIZE = 1f;
		/// <summary>
		/// Scale used while the marker is clamped to the edge; NORMAL_SIZE applies while the point
		/// is on screen.
		/// </summary>
		private const float OFF_SIZE = 0.75f;

		public UISprite IconMan;
		public UISprite IconBomb;
		public UISprite Arrow;
		public LabelLocalization Distance;

		Vector3 _pos;
		UISprite _icon;
		/// <summary>
		/// Last whole-metre distance shown. The label text is rebuilt only when this value changes,
		/// and Start sets it to int.MinValue so that the first frame always writes it.
		/// </summary>
		int _cachedDistInt;
		bool _isPulse;
		bool _active;
		bool _arrowIsHidden;
		bool _hideWhenOnScreen;
		Color _normalColor;
		Color _transparentColor;
		Vector3 _pointPos;
		Transform _playerTransform;
		Camera _hudCamera;

		//=================================================================================================
		#region Init / Destroy
		public static MissionTag Create(Vector3 pointPos, IconType iconType)
		{
			var go = Utils.LoadAndInstantiate("GUI/HUD/Prefabs/MissionObjectTag");
			var tag = go.GetComponent<MissionTag>();
			tag._pointPos = pointPos;
			// The icon is chosen right after instantiation, so _icon is set before Start and
			// Update use it.
			tag.ChooseIcon(iconType);
			return tag;
		}

		public static void Destroy(MissionTag tag)
		{
			Object.Destroy(tag.gameObject);
		}

		void Start()
		{
			if (_hudCamera == null)
			{
				var cameras = FindObjectsOfType(typeof (Camera)).Cast<Camera>().ToList();
				// The HUD camera is the first loaded Camera found on the HUD layer; Start asserts
				// that one exists.
				_hudCamera = cameras.Find(c => c.gameObject.layer == LayerMask.NameToLayer("HUD"));
				Assertion.Check(_hudCamera != null, "Cannot find HUD camera");
			}
			
			// Moves the tag under the UIPanel that sits on the HUD camera's parent.
			Utils.PlaceUnderAndApplyLayer(gameObject, _hudCamera.transform.parent.GetComponent<UIPanel>().transform);

			_cachedDistInt = int.MinValue;
			_playerTransform = GameplayController.PlayerController.Protagonist.transform;

			SetActive(true);
		}

		private void OnDestroy()
		{
			_hudCamera = null;
			_playerTransform = null;
		}

		#endregion
		//=================================================================================================
		//=================================================================================================
		#region Public methods

		void Update()
		{
			// SetActive(false) stops all per-frame updates and hides every part.
			if (!_active) return;
			
			UpdateIcon();
			UpdatePulse();
		}

		public void SetPulse(bool isPulse)
		{
			_isPulse = isPulse;
			// Setting the pulse also hides the arrow for the rest of the tag's life, because
			// nothing here sets _arrowIsHidden back to false.
			HideArrow();
		}

		public void HideArrow()
		{
			_arrowIsHidden = true;
			SetColor(_normalColor);
		}

		public void HideWhenOnScreen()
		{
			_hideWhenOnScreen = true;
		}

		public void SetActive(bool active)
		{
			_active = active;
			AllPartsSetActive(active);
		}

		#endregion
		//=================================================================================================
		//=================================================================================================
		#region Private

		void ChooseIcon(IconType iconType)
		{
			switch (iconType)
			{
				case IconType.RunningMan:
					_icon = IconMan;
					IconBomb.gameObject.SetActive(false);
					break;
				case IconType.Bomb:
					_icon = IconBomb;
					IconMan.gameObject.SetActive(false);
					break;
				default:
					_icon = IconMan;
					IconBomb.gameObject.SetActive(false);
					break;
			}
			_normalColor = _transparentColor = _icon.color;
			// Both colours start from the icon's prefab colour; the tag begins at half alpha and
			// returns to full alpha only through HideArrow.
			_transparentColor.a = 0.5f;
			SetColor(_transparentColor);
		}

		void SetColor(Color newColor)
		{
			_icon.color = newColor;
			Arrow.color = newColor;

			var label = Distance.GetComponent<UILabel>();
					label.color = newColor;
		}

		float NormalizeAngle(float angle)
		{
			// Steps by 180 rather than 360, so an input of 200 comes back as 20.
			for (; angle > 180; angle -= 180) 
			{}
			for (; angle < -180; angle += 180)
			{}
			return angle;
		}

		bool WorldToHUD(Vector3 point, ref Vector3 hudPosition)
		{
			float depth;
			bool isCorrect;
			// The returned flag is the clipped flag from ClipPosition, not a depth test.
			hudPosition = Utils.TransformCoordFromMainCameraSpace(_hudCamera, point, out depth, out isCorrect); // isCorrect - не используется

			// A negative depth is passed as not positive, which makes ClipPosition put the point
			// on the edge.
			var isZPositive = depth >= 0.0f;

			return ClipPosition(isZPositive, ref hudPosition);
		}

		void UpdateIcon()
		{
			// True when the marker was clipped: it sits on the edge and the arrow should show.
			var clipped = WorldToHUD(_pointPos, ref _pos);
			// When the point itself fits, it is projected again with LABEL_SHIFT. If that shifted
			// point is clipped, the unshifted position is clamped as if it were behind the camera;
			// otherwise the shifted position is used.
			if (!clipped)
			{
				Vector3 pivotIsSameToPoint = _pos;
				clipped = WorldToHUD(_pointPos + LABEL_SHIFT, ref pivotIsSameToPoint);
				if (clipped)
				{
					ClipPosition(false, ref _pos);
				}
				else
				{
					_pos = pivotIsSameToPoint;
				}
			}
			
			transform.position = _pos;

			var angle = 0f;
			if (clipped)
			{
				AllPartsSetActive(true);

				// The angle is measured from straight down: pos (0,-1) gives 0 degrees, pos (1,0)
				// gives 90, and pos (-1,0) gives -90 after the sign flip.
				var direct = new Vector2(_pos.x, -_pos.y);
				angle = NormalizeAngle(Mathf.Acos(direct.normalized.y) * Mathf.Rad2Deg);

				if (_pos.x < 0)
				{
					angle = -angle;
				}
			}
			else
			{
				if (_hideWhenOnScreen)
				{
					// While the point is on screen the angle stays 0. All parts are hidden only
					// for HideWhenOnScreen tags, and the arrow is hidden only after HideArrow.
					AllPartsSetActive(false);
				}

				if (_arrowIsHidden)
				{
					Arrow.gameObject.SetActive(false);
				}
			}

			// Rotating the arrow's parent around the view axis turns the arrow toward the clamped
			// position.
			Arrow.transform.parent.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

			// Update distance
			var distance = Vector3.Distance(_playerTransform.position, _pointPos);
			// Distance from the player to the point is measured in the world and floored, so 12.9
			// shows as 12 m.
			var distInt = Mathf.FloorToInt(distance);
			if (_cachedDistInt != distInt)
			{
				_cachedDistInt = distInt;
				Distance.nonLocalizedText = string.Format("{0} m", _cachedDistInt);
			}
			

			// The scale is set again every frame here, which is why UpdatePulse must run after
			// UpdateIcon and multiplies this value.
			transform.localScale = ( clipped ? OFF_SIZE : NORMAL_SIZE) * Vector3.one;
		}

		void AllPartsSetActive(bool active)
		{
			_icon.gameObject.SetActive(active);
			Distance.gameObject.SetActive(active);
			Arrow.gameObject.SetActive(active);
		}

		void UpdatePulse()
		{
			if (!_isPulse) return;

			const float speed = 5.0f;		
			const float amplitude = 0.2f;

			// Oscillates between 0.8 and 1.2 times the base scale, at about 0.8 cycles per second
			// with speed 5.
			var scale = 1f + Mathf.Sin(Time.time * speed) * amplitude;

			transform.localScale *= scale;
		}

		//=========================================================================================

		bool ClipPosition(bool isZPositive, ref Vector3 pos)
		{
			// The base limits are (aspect, 1) minus the edge insets, then reduced by a further
			// 1/3.5. At 16:9 this gives limits of about (1.216, 0.586), and the corner zones begin
			// at half of that, about (0.608, 0.293).
			bool clipped = false;
			
			// ребра эллипса в HUD
			var ellispeEdges = new Vector2(7.5f, 18);
			// полуоси эллипса в HUD
			var halfEllipseEdges = new Vector2(GetAspect(), 1) - ellispeEdges / 100;

			var ellipseDelta = halfEllipseEdges / 3.5f;
			halfEllipseEdges -= ellipseDelta;
			var exclusionZones = halfEllipseEdges * 0.5f;
			
			// определяем фактически знак координаты
			var xyPositivity = new Vector2(Mathf.Sign(pos.x), Mathf.Sign(pos.y));
			// ставим на границу эллипса, если не удовлетворяет условиям
			if (pos.x > halfEllipseEdges.x || pos.x < -halfEllipseEdges.x || !isZPositive)
			{
				// Scaling y by the same factor as x keeps the direction from the centre: (2.4,
				// 0.3) with an x limit of 1.2 becomes (1.2, 0.15).
				pos.y *= (xyPositivity.x * halfEllipseEdges.x) / pos.x;
				pos.x = xyPositivity.x * halfEllipseEdges.x;
				clipped = true;
			}
			if (pos.y > halfEllipseEdges.y || pos.y < -halfEllipseEdges.y || !isZPositive)
			{
				pos.x *= (xyPositivity.y * halfEllipseEdges.y) / pos.y;
				pos.y = xyPositivity.y * halfEllipseEdges.y;
				clipped = true;
			}

			// Behind the camera both clamps run, and the y clamp can push x back past its limit,
			// so x is clamped once more.
			if (!isZPositive)
			{
				if (pos.x > halfEllipseEdges.x || pos.x < -halfEllipseEdges.x)
				{
					pos.y *= (xyPositivity.x * halfEllipseEdges.x) / pos.x;
					pos.x = xyPositivity.x * halfEllipseEdges.x;
				}
			}

			// проверка на попадание в запретную зону
			if ((pos.x > exclusionZones.x) && (pos.y > exclusionZones.y) ||
			    (pos.x > exclusionZones.x) && (pos.y < -exclusionZones.y) ||
					(pos.x < -exclusionZones.x) && (pos.y > exclusionZones.y) ||
					(pos.x < -exclusionZones.x) && (pos.y < -exclusionZones.y))
			{
				exclusionZones.x *= xyPositivity.x;
				exclusionZones.y *= xyPositivity.y;

				// условие попадания в одну из запрещенных зон
				var posIsOutside = 
							// x
							(pos.x - exclusionZones.x) * (pos.x - exclusionZones.x) / (exclusionZones.x * exclusionZones.x) +
							// y
							(pos.y - exclusionZones.y) * (pos.y - exclusionZones.y) / (exclusionZones.y * exclusionZones.y);

				if (posIsOutside > 1)
				{
					// Solves for the factor t that puts t·pos on that ellipse. The sign term picks
					// the root with the larger factor, and the point then moves along its line
					// from the centre.
					var hx = pos.x * exclusionZones.y;	
					var hy = pos.y * exclusionZones.x;
					var scaleCoord = Mathf.Abs(
						(exclusionZones.x * exclusionZones.y) *
						(hx + hy + (xyPositivity.x * xyPositivity.y * Mathf.Sqrt(2 * hx * hy)) ) /
						(hx * hx + hy * hy));
					
					pos.x *= scaleCoord;
					pos.y *= scaleCoord;

					clipped = true;
				}
			}
					
			return clipped;
		}

		#endregion
		//=================================================================================
		float GetAspect()  {
			// Screen width over height; for example, 1920×1080 gives about 1.778.
			return ( (float)Screen.width / (float)Screen.height);
		}
	}
}
