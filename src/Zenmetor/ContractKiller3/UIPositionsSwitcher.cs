using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Moves a set of objects between layouts: position number n puts each object at its n-th
	/// local position.
	/// </summary>
	public class UIPositionsSwitcher : MonoBehaviour
	{
		[System.Serializable]
		public class Item
		{
			public Transform Target;
			public List<Vector3> Positions = new List<Vector3>();
		}

		public List<Item> Items = new List<Item>();

		public void SetPositionNumber(int number)
		{
			foreach (var item in Items)
			{
				item.Target.localPosition = item.Positions[number];
			}
		}
	}
}
