using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.Cinematic
{
	/// <summary>
	/// The opening cinematic: shows the "Cinematic/Intro" view, when the project ships one, for
	/// DurationSec, then removes it and calls back.
	/// </summary>
	public class Intro : MonoBehaviour
	{
		public const string ViewPath = "Cinematic/Intro";
		public const float DurationSec = 2f;

		private Action _onFinished;
		private GameObject _view;

		public static void Play(Action onFinished)
		{
			GameObject host = new GameObject("Intro");
			Intro intro = host.AddComponent<Intro>();
			intro._onFinished = onFinished;
			GameObject view = Resources.Load<GameObject>(ViewPath);
			if (view != null)
			{
				intro._view = (GameObject)Instantiate(view);
			}
			intro.StartCoroutine(intro.Run());
		}

		private IEnumerator Run()
		{
			yield return new WaitForSeconds(DurationSec);
			if (_view != null)
			{
				Destroy(_view);
			}
			Destroy(gameObject);
			_onFinished.InvokeEvent();
		}
	}
}
