using System.Collections.Generic;

namespace Zenmetor.SoundManager
{
	/// <summary>
	/// A set of background sounds played together until released.
	/// </summary>
	public class AmbientSounds
	{
		private readonly List<ISoundEffectInstance> _sounds = new List<ISoundEffectInstance>();

		public AmbientSounds(params string[] names)
		{
			foreach (var name in names)
			{
				var sound = SoundManager.Instance.GetEffectInstance(name);
				sound.Play();
				_sounds.Add(sound);
			}
		}

		public void Release()
		{
			_sounds.ForEach(s => s.Dispose());
			_sounds.Clear();
		}
	}
}
