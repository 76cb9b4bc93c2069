using System;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// A loaded sound that can be fired any number of times.
	/// </summary>
	public interface ISoundEffect : IDisposable
	{
		void Play();
		void Play(Vector3 position);
	}

	/// <summary>
	/// One playing copy of a sound that can be stopped.
	/// </summary>
	public interface ISoundEffectInstance : IDisposable
	{
		void Play();
		void Stop();
	}
}
