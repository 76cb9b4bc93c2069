using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The safe of a PvP base; opening it shows its Opened object in place of its Closed one.
	/// </summary>
	public class PVPSafeController : MonoBehaviour
	{
		public GameObject Closed;
		public GameObject Opened;

		public bool IsOpen { get; private set; }

		public void Open()
		{
			IsOpen = true;
			if (Closed != null)
			{
				Closed.SetActive(false);
			}
			if (Opened != null)
			{
				Opened.SetActive(true);
			}
		}
	}
}
