using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// A set of animations gathered from an object tree, played together.
	/// </summary>
	public class UIAnimationList
	{
		private readonly List<UIAnimation> _animations;

		public UIAnimationList(int capacity)
		{
			_animations = new List<UIAnimation>(capacity);
		}

		/// <summary>
		/// Replaces the list with the animations under root that pass the filter (all if null).
		/// </summary>
		public void PopulateFrom(GameObject root, bool includeInactive, Func<UIAnimation, bool> filter)
		{
			_animations.Clear();
			foreach (var animation in root.GetComponentsInChildren<UIAnimation>(includeInactive))
			{
				if (filter == null || filter(animation))
				{
					_animations.Add(animation);
				}
			}
		}

		public void ForEach(Action<UIAnimation> action)
		{
			_animations.ForEach(action);
		}

		public void ForcePlay()
		{
			ForEach(a => a.ForcePlay());
		}

		public bool IsPlaying()
		{
			return _animations.Exists(a => a.IsPlaying());
		}

		/// <summary>
		/// The animation that ends last, or null if there is none.
		/// </summary>
		public UIAnimation GetLongest()
		{
			UIAnimation longest = null;
			foreach (var animation in _animations)
			{
				if (longest == null || animation.GetTotalDuration() > longest.GetTotalDuration())
				{
					longest = animation;
				}
			}
			return longest;
		}
	}
}
