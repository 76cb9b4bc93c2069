namespace Zenmetor.Destructible
{
	/// <summary>
	/// An enemy's hit points; its head is a separate hitable (headshots).
	/// </summary>
	public class AIDestructible : BaseDestructible
	{
		public Hitable HeadHitable;
	}
}
