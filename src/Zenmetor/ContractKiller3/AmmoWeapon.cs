using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A firearm whose bullets spread: a dispersion is the tangent of the spread half-angle.
	/// </summary>
	public class AmmoWeapon : PlayerWeapon
	{
		public float Dispersion = 0.05f;

		public static float DispersionToSpreadAngle(float dispersion)
		{
			return 2f * Mathf.Atan(dispersion) * Mathf.Rad2Deg;
		}
	}
}
