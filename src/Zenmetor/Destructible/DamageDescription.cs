namespace Zenmetor.Destructible
{
	/// <summary>
	/// One hit: the hit points it takes before the hitable's multiplier.
	/// </summary>
	public class DamageDescription
	{
		public float damage;

		public DamageDescription(float damage)
		{
			this.damage = damage;
		}
	}
}
