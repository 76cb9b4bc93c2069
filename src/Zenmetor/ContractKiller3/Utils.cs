using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Loading views from Resources and placing objects in the UI hierarchy.
	/// </summary>
	public static class Utils
	{
		public static Object Load(string path)
		{
			return Resources.Load(path);
		}

		/// <summary>
		/// A new instance of the view at path, or null if there is none.
		/// </summary>
		public static GameObject LoadAndInstantiate(string path)
		{
			var prefab = Load(path);
			return prefab == null ? null : Instantiate(prefab) as GameObject;
		}

		public static Object Instantiate(Object original)
		{
			return Object.Instantiate(original);
		}

		/// <summary>
		/// Makes go a child of parent, keeping its own local position, rotation and scale.
		/// </summary>
		public static void PlaceUnder(GameObject go, Transform parent)
		{
			var t = go.transform;
			var position = t.localPosition;
			var rotation = t.localRotation;
			var scale = t.localScale;
			t.parent = parent;
			t.localPosition = position;
			t.localRotation = rotation;
			t.localScale = scale;
		}

		/// <summary>
		/// PlaceUnder, then puts go and everything under it on the parent's layer.
		/// </summary>
		public static void PlaceUnderAndApplyLayer(GameObject go, Transform parent)
		{
			PlaceUnder(go, parent);
			SetLayer(go.transform, parent.gameObject.layer);
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return Object.FindObjectOfType(typeof(T)) as T;
		}

		public static float GetWidth()
		{
			return UIUtil.ScreenWidth();
		}

		/// <summary>
		/// Where a world point seen by the main camera falls in the space of the HUD camera.
		/// depth is the point's distance in front of the main camera (negative behind it) and
		/// isCorrect tells whether it is inside the main camera's view.
		/// </summary>
		public static Vector3 TransformCoordFromMainCameraSpace(Camera hudCamera, Vector3 point, out float depth, out bool isCorrect)
		{
			Vector3 viewport = Camera.main.WorldToViewportPoint(point);
			depth = viewport.z;
			isCorrect = depth >= 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
			return hudCamera.ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 0f));
		}

		private static void SetLayer(Transform t, int layer)
		{
			t.gameObject.layer = layer;
			foreach (Transform child in t)
			{
				SetLayer(child, layer);
			}
		}
	}
}
