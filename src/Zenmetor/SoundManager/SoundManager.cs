using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// Loads sound clips from Resources by name and keeps the playing instances, the volumes and
	/// the instances that a paused group holds. A sound is heard only if the sound volume is above
	/// zero.
	/// </summary>
	public class SoundManager
	{
		private class Effect : ISoundEffect, ISoundEffectInstance
		{
			public readonly string Name;
			public readonly Object Clip;
			private readonly bool _kept;

			public Effect(string name, bool kept)
			{
				Name = name;
				Clip = Resources.Load(name);
				_kept = kept;
			}

			public void Play()
			{
				Instance.Start(this, _kept);
			}

			public void Play(Vector3 position)
			{
				Play();
			}

			public void Stop()
			{
				Instance._playing.Remove(this);
			}

			public void Dispose()
			{
				Stop();
			}
		}

		private static SoundManager _instance;

		private readonly List<Effect> _playing = new List<Effect>();
		private readonly Dictionary<AudioType, List<Effect>> _paused = new Dictionary<AudioType, List<Effect>>();

		public static SoundManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new SoundManager();
				}
				return _instance;
			}
		}

		public float VolumeMusic = 1f;
		public float VolumeSounds = 1f;


		public ISoundEffect GetEffect(string name)
		{
			return new Effect(name, false);
		}

		public ISoundEffectInstance GetEffectInstance(string name)
		{
			return new Effect(name, true);
		}

		/// <summary>
		/// Holds the instances playing now until the group resumes; sounds started later play.
		/// </summary>
		public void PauseSoundSystem(float fadeTime, AudioType type)
		{
			_paused[type] = new List<Effect>(_playing);
			_playing.Clear();
		}

		public void ResumeSoundSystem(float fadeTime, AudioType type)
		{
			List<Effect> held;
			if (_paused.TryGetValue(type, out held))
			{
				_paused.Remove(type);
				_playing.AddRange(held);
			}
		}

		/// <summary>
		/// Starts a sound effect; an instance is kept as playing until it is stopped.
		/// </summary>
		private void Start(Effect effect, bool kept)
		{
			if (kept && !_playing.Contains(effect))
			{
				_playing.Add(effect);
			}
			if (VolumeSounds > 0f)
			{
				Debug.Log("Sound: " + effect.Name);
			}
		}
	}
}
