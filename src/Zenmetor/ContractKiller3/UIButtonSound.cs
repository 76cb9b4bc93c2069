using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Sounds of button actions; each sound's path is the reference sound key "button_" plus the
	/// lower-case sound name.
	/// </summary>
	public static class UIButtonSound
	{
		public enum ButtonSound
		{
			Buy
		}

		public static void PlaySound(ButtonSound sound)
		{
			string path = SoundsRef.GetString(Env.play.reference, "button_" + sound.ToString().ToLowerInvariant());
			SoundManager.SoundManager.Instance.GetEffect(path).Play();
		}
	}
}
