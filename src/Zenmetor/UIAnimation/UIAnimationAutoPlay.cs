using UnityEngine;

namespace Zenmetor.UIAnimation
{
	/// <summary>
	/// Gathers the animations under its object and plays them together, on Play or, when the view
	/// sets PlayOnStart, once it starts.
	/// </summary>
	public class UIAnimationAutoPlay : MonoBehaviour
	{
		public bool PlayOnStart;

		public readonly UIAnimationList collectedAnimations = new UIAnimationList(16);

		public void Rescan()
		{
			collectedAnimations.PopulateFrom(gameObject, true, null);
		}

		public void Play()
		{
			collectedAnimations.ForcePlay();
		}

		public bool IsPlaying()
		{
			return collectedAnimations.IsPlaying();
		}

		private void Awake()
		{
			Rescan();
		}

		private void Start()
		{
			if (PlayOnStart)
			{
				Play();
			}
		}
	}
}
