using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows the one child named after the weapon type (e.g. "Sniper") and hides the others.
	/// </summary>
	public class BaseWeaponPlate : MonoBehaviour
	{
		public List<GameObject> TypeIcons = new List<GameObject>();

		public void Init(WeaponType type)
		{
			foreach (var icon in TypeIcons)
			{
				icon.SetActive(icon.name == type.ToString());
			}
		}
	}
}
