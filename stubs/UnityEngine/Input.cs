// Stands in for the engine's Input: keys the host (player or test) feeds for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static int fedFrame;

		/// <summary>Host feed: the key counts as pressed down during the next frame.</summary>
		public static void SetKeyDown(KeyCode key)
		{
			down.Add(key);
			fedFrame = Time.frameCount;
		}

		internal static void EndFrame()
		{
			if (Time.frameCount > fedFrame) Clear();
		}

		internal static void Clear() { down.Clear(); }

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
	}
}
