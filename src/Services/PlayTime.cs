using System.Collections.Generic;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Owns Time.timeScale: Push sets a scale and remembers the one it replaced, Pop brings that
	/// back, Set changes the current scale, Reset drops every pushed scale and runs at normal speed.
	/// </summary>
	public class PlayTime : Service
	{
		private readonly Stack<float> _saved = new Stack<float>();

		public void PushTimeScale(float scale)
		{
			_saved.Push(Time.timeScale);
			Time.timeScale = scale;
		}

		public void PopTimeScale()
		{
			if (_saved.Count > 0)
			{
				Time.timeScale = _saved.Pop();
			}
		}

		public void SetTimeScale(float scale)
		{
			Time.timeScale = scale;
		}

		public void ResetTimeScale()
		{
			_saved.Clear();
			Time.timeScale = 1f;
		}
	}
}
