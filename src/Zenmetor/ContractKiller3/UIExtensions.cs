using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Small helpers on engine types that the UI code calls as methods of those types.
	/// </summary>
	public static class UIExtensions
	{
		public static void SetLocalPosition(this Transform t, float x, float y, float z)
		{
			t.localPosition = new Vector3(x, y, z);
		}

		public static void SetLocalY(this Transform t, float y)
		{
			var position = t.localPosition;
			position.y = y;
			t.localPosition = position;
		}

		/// <summary>
		/// Destroys every child of t (at the end of the frame).
		/// </summary>
		public static void DestroyChilds(this Transform t)
		{
			foreach (Transform child in t)
			{
				Object.Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// The NGUI colour tag for c, e.g. "[ff8000]".
		/// </summary>
		public static string ToNGUIString(this Color c)
		{
			return string.Format("[{0:x2}{1:x2}{2:x2}]", (int)(Mathf.Clamp01(c.r) * 255), (int)(Mathf.Clamp01(c.g) * 255), (int)(Mathf.Clamp01(c.b) * 255));
		}
	}
}
