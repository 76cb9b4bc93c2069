// Stands in for NGUI's helpers NGUITools and NGUIText.
using UnityEngine;

public static class NGUITools
{
	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		return comp != null ? comp : go.AddComponent<T>();
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		return go != null ? FindInParents<T>(go.transform) : null;
	}

	/// <summary>The object's own component or the nearest one above it.</summary>
	public static T FindInParents<T>(Transform t) where T : Component
	{
		for (; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	/// <summary>The first camera that draws the given layer.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera cam in Object.FindObjectsOfType(typeof(Camera)))
			if ((cam.cullingMask & (1 << layer)) != 0) return cam;
		return null;
	}
}

public static class NGUIText
{
	/// <summary>Colour from six hex digits "rrggbb" at the offset; a character that is not a hex digit counts as f.</summary>
	public static Color ParseColor(string text, int offset = 0)
	{
		return new Color(Hex(text, offset) / 255f, Hex(text, offset + 2) / 255f, Hex(text, offset + 4) / 255f);
	}

	static int Hex(string s, int i)
	{
		return (Digit(s[i]) << 4) | Digit(s[i + 1]);
	}

	static int Digit(char c)
	{
		if (c >= '0' && c <= '9') return c - '0';
		if (c >= 'a' && c <= 'f') return c - 'a' + 10;
		if (c >= 'A' && c <= 'F') return c - 'A' + 10;
		return 0xF;
	}
}
