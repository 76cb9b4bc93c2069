namespace Zenmetor.SoundManager
{
	/// <summary>
	/// Groups of sounds that can be paused together.
	/// </summary>
	public enum AudioType
	{
		NonDialogue,
		Music
	}
}
