namespace Zenmetor.Destructible
{
	/// <summary>
	/// Whatever deals damage: a player weapon, an enemy, an explosion.
	/// </summary>
	public interface IWeapon
	{
		DamageDescription GetDamage();
	}
}
